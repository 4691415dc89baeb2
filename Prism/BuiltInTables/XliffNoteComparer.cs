/*
 * Orders two XliffNote values field by field: From, then Priority, then Annotates, then Text. It
 * returns the first non-zero comparison, or the Text result when all earlier fields tie. Each
 * field is a value option compared through an IComparer, so a note that lacks a field (ValueNone)
 * sorts before one that has it. CompareNotes always uses the F# generic comparer.
 * CompareNotesWithPrior takes its comparer from the caller and also takes a prior result that can
 * end the comparison before any field is read.
 */
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace BuiltInTables {
    static class XliffNoteComparer {
        internal static int CompareNotes(Vallavan.Syntax.Xliff.XliffNote @this, Vallavan.Syntax.Xliff.XliffNote obj, Microsoft.FSharp.Core.Unit unitVar) {
            int temp;
            IComparer comporator = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            FSharpValueOption<string> t1 = @this.From;
            FSharpValueOption<string> temp1 = obj.From;
            // Only a non-zero result decides; zero falls through to the next field. For example,
            // two notes with equal From and priorities 1 and 2 get a negative value from the
            // Priority step.
            temp = t1.CompareTo(temp1, comporator);
            if (temp < 0) {
                return temp;
            }
            else {
                if (temp > 0) {
                    return temp;
                }
            }
            comporator = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            int temp2;
            FSharpValueOption<int> temp3 = @this.Priority;
            FSharpValueOption<int> temp4 = obj.Priority;
            temp2 = temp3.CompareTo(temp4, comporator);
            if (temp2 < 0) {
                return temp2;
            }
            else {
                if (temp2 > 0) {
                    return temp2;
                }
            }
            comporator = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            int temp5;
            FSharpValueOption<string> t4 = @this.Annotates;
            FSharpValueOption<string> t5 = obj.Annotates;
            temp5 = t4.CompareTo(t5, comporator);
            if (temp5 < 0) {
                return temp5;
            }
            else {
                if (temp5 > 0) {
                    return temp5;
                }
            }
            comporator = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            FSharpValueOption<string> t2 = @this.Text;
            FSharpValueOption<string> t3 = obj.Text;
            // Text is the last key, so its result is returned as it is, including zero when all
            // four fields tie.
            return t2.CompareTo(t3, comporator);
        }



        internal static int CompareNotesWithPrior(System.Collections.IComparer comp, Vallavan.Syntax.Xliff.XliffNote @this, Vallavan.Syntax.Xliff.XliffNote objTemp, int n, Microsoft.FSharp.Core.Unit unitVar) {
            // A positive prior result is returned unchanged. A zero or negative prior result is
            // ignored, and the fields are compared from the start.
            if (n > 0) {
                return n;
            }
            else {
                int temp;
                FSharpValueOption<string> temp1 = @this.From;
                FSharpValueOption<string> temp2 = objTemp.From;
                temp = temp1.CompareTo(temp2, comp);
                if (temp < 0) {
                    return temp;
                }
                else {
                    if (temp > 0) {
                        return temp;
                    }
                }
                var temp3 = @this.Priority;
                var temp4 = objTemp.Priority;
                var tTemp2 = temp3.CompareTo(temp4, comp);
                if (tTemp2 < 0) {
                    return tTemp2;
                }
                else {
                    if (tTemp2 > 0) {
                        return tTemp2;
                    }
                }
                var tTemp3 = @this.Annotates;
                var tTemp4 = objTemp.Annotates;
                var tTemp5 = tTemp3.CompareTo(tTemp4, comp);
                if (tTemp5 < 0) {
                    return tTemp5;
                }
                else {
                    if (tTemp5 > 0) {
                        return tTemp5;
                    }
                }
                var t11 = @this.Text;
                var t21 = objTemp.Text;
                return t11.CompareTo(t21, comp);
            }
        }
    }
}
