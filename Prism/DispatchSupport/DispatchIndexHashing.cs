/*
 * Computes structural hash codes for two dispatch index types and tests two page indexes for
 * equality field by field. Each hash method folds the hash of every frozen dictionary field into
 * one running int, in a fixed field order, so the same field contents in the same order give the
 * same result. The two page equality methods read the same thirteen fields the page hash reads,
 * one through a caller-supplied comparer and one without, and both stop at the first field that
 * differs. A field added to an index type has to be added to its hash and to both equality methods
 * to keep hashing and equality in agreement.
 */
namespace DispatchSupport;
using System.Collections;
using System.Collections.Generic;
using FSharp = Microsoft.FSharp;
using Microsoft.FSharp.Core;
using System.Collections.Frozen;
using Vallavan.Graph;

internal static class DispatchIndexHashing
{
    /// <summary>
    /// Hashes the seven table dispatch dictionaries in the order field events, events, field
    /// validation, manipulation, rename, read, init. Each step adds this field's hash, the previous
    /// value shifted left by six, the previous value shifted right by two, and a fixed constant.
    /// Because of this, a field's position decides how its hash is mixed, and reordering these
    /// lines changes every hash the method produces.
    /// </summary>
    internal static int ComputeTableDispatchHash(IEqualityComparer comp, TableDispatchIndex @this, Unit unitVar)
    {
        // Starting at zero makes both shift terms vanish on the first step, so the first result is
        // just the constant plus the first field hash.
        int num = 0;
        // Worked example: if the field event dictionary hashes to 5, num becomes -1640531527 + 5 +
        // (0 + 0) = -1640531522.
        num = -1640531527 + (FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FrozenDictionary<TableFieldEvent, int>>(comp, @this.fieldEventEntries) + ((num << 6) + (num >> 2)));
        // Continuing that example with num = -1640531522, both shifts act on a negative value (the
        // right shift keeps the sign bit). Their sum, this field's hash and the constant are
        // added, and the total wraps on overflow under C#'s default unchecked arithmetic instead
        // of failing.
        num = -1640531527 + (FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FrozenDictionary<TableEvent, int>>(comp, @this.eventEntries) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FrozenDictionary<TableFieldDispatch, int>>(comp, @this.fieldValidationEntries) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FrozenDictionary<TableManipulationDispatch, int>>(comp, @this.manipulationEntries) + ((num << 6) + (num >> 2)));
        // Three int-keyed dictionaries follow. Although they share a type, swapping the contents
        // of rename and read would change the hash, because each sits at a different step of the
        // fold.
        num = -1640531527 + (FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FrozenDictionary<int, int>>(comp, @this.renameEntries) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FrozenDictionary<int, int>>(comp, @this.readEntries) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FrozenDictionary<int, int>>(comp, @this.initEntries) + ((num << 6) + (num >> 2)));
        // The result can be any int, including zero and negative values.
        return num;
    }
    /// <summary>
    /// Uses the same fold as the table hash over thirteen page dictionaries: two event maps, four
    /// maps keyed by DeclarationNameDispatchKey, then seven int-keyed maps from
    /// afterGetRecordEntries through runEntries. The equality methods below read these same
    /// thirteen fields, so indexes they judge equal hash alike when the comparer's hashing matches
    /// its equality.
    /// </summary>
    internal static int ComputePageDispatchHash(IEqualityComparer comp, PageDispatchIndex @this, Unit unitVar)
    {
        int num = 0;
        num = -1640531527 + (FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FrozenDictionary<PageFieldEvent, int>>(comp, @this.fieldEventEntries) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FrozenDictionary<PageEvent, int>>(comp, @this.eventEntries) + ((num << 6) + (num >> 2)));
        // The four maps keyed by DeclarationNameDispatchKey share a type, so only their step in
        // the fold separates them in the hash.
        num = -1640531527 + (FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FrozenDictionary<DeclarationNameDispatchKey, int>>(comp, @this.actionEntries) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FrozenDictionary<DeclarationNameDispatchKey, int>>(comp, @this.fieldValidationEntries) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FrozenDictionary<DeclarationNameDispatchKey, int>>(comp, @this.fieldDrillDownEntries) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FrozenDictionary<DeclarationNameDispatchKey, int>>(comp, @this.fieldLookupEntries) + ((num << 6) + (num >> 2)));
        // The seven int-keyed maps close the fold; runEntries is hashed last and is the first
        // field both equality methods compare.
        num = -1640531527 + (FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FrozenDictionary<int, int>>(comp, @this.afterGetRecordEntries) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FrozenDictionary<int, int>>(comp, @this.newRecordEntries) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FrozenDictionary<int, int>>(comp, @this.deleteRecordEntries) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FrozenDictionary<int, int>>(comp, @this.modifyRecordEntries) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FrozenDictionary<int, int>>(comp, @this.insertRecordEntries) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FrozenDictionary<int, int>>(comp, @this.closePageEntries) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FrozenDictionary<int, int>>(comp, @this.runEntries) + ((num << 6) + (num >> 2)));
        // The value returned depends on all thirteen fields and on their order above.
        return num;
    }
    /// <summary>
    /// Compares two page indexes with the supplied comparer, going through the fields in reverse
    /// hash order, from runEntries back to fieldEventEntries. Each nested if passes only when its
    /// pair is equal. The first mismatch returns false, and the later fields are not examined.
    /// obj's fields are read with no null check, so obj must be non-null.
    /// </summary>
    internal static bool PageDispatchIndexEquals(PageDispatchIndex @this, PageDispatchIndex obj, IEqualityComparer comp, Unit unitVar)
    {
        // A runEntries mismatch returns false at once and skips the other twelve comparisons.
        if (FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FrozenDictionary<int, int>>(comp, @this.runEntries, obj.runEntries))
        {
            if (FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FrozenDictionary<int, int>>(comp, @this.closePageEntries, obj.closePageEntries))
            {
                if (FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FrozenDictionary<int, int>>(comp, @this.insertRecordEntries, obj.insertRecordEntries))
                {
                    if (FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FrozenDictionary<int, int>>(comp, @this.modifyRecordEntries, obj.modifyRecordEntries))
                    {
                        if (FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FrozenDictionary<int, int>>(comp, @this.deleteRecordEntries, obj.deleteRecordEntries))
                        {
                            if (FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FrozenDictionary<int, int>>(comp, @this.newRecordEntries, obj.newRecordEntries))
                            {
                                if (FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FrozenDictionary<int, int>>(comp, @this.afterGetRecordEntries, obj.afterGetRecordEntries))
                                {
                                    // From here on, the four maps keyed by
                                    // DeclarationNameDispatchKey are compared, and then the two
                                    // event maps.
                                    if (FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FrozenDictionary<DeclarationNameDispatchKey, int>>(comp, @this.fieldLookupEntries, obj.fieldLookupEntries))
                                    {
                                        if (FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FrozenDictionary<DeclarationNameDispatchKey, int>>(comp, @this.fieldDrillDownEntries, obj.fieldDrillDownEntries))
                                        {
                                            if (FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FrozenDictionary<DeclarationNameDispatchKey, int>>(comp, @this.fieldValidationEntries, obj.fieldValidationEntries))
                                            {
                                                if (FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FrozenDictionary<DeclarationNameDispatchKey, int>>(comp, @this.actionEntries, obj.actionEntries))
                                                {
                                                    if (FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FrozenDictionary<PageEvent, int>>(comp, @this.eventEntries, obj.eventEntries))
                                                    {
                                                        // Reaching this line means the twelve earlier fields
                                                        // matched, so the result depends only on
                                                        // fieldEventEntries.
                                                        return FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FrozenDictionary<PageFieldEvent, int>>(comp, @this.fieldEventEntries, obj.fieldEventEntries);
                                                    }
                                                    else
                                                    {
                                                        // Each else branch from here outward matches one
                                                        // failed comparison, innermost first: this one is
                                                        // eventEntries, and the outermost is runEntries.
                                                        return false;
                                                    }
                                                }
                                                else
                                                {
                                                    return false;
                                                }
                                            }
                                            else
                                            {
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            // runEntries differed, so no other field was compared.
            return false;
        }
    }
    /// <summary>
    /// Makes the same thirteen comparisons in the same order, but uses the F# equivalence-relation
    /// equality helper and takes no comparer argument.
    /// </summary>
    internal static bool PageDispatchIndexEqualsEr(PageDispatchIndex @this, PageDispatchIndex obj, Unit unitVar)
    {
        // As in the comparer version, a runEntries mismatch ends the check immediately.
        if (FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FrozenDictionary<int, int>>(@this.runEntries, obj.runEntries))
        {
            if (FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FrozenDictionary<int, int>>(@this.closePageEntries, obj.closePageEntries))
            {
                if (FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FrozenDictionary<int, int>>(@this.insertRecordEntries, obj.insertRecordEntries))
                {
                    if (FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FrozenDictionary<int, int>>(@this.modifyRecordEntries, obj.modifyRecordEntries))
                    {
                        if (FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FrozenDictionary<int, int>>(@this.deleteRecordEntries, obj.deleteRecordEntries))
                        {
                            if (FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FrozenDictionary<int, int>>(@this.newRecordEntries, obj.newRecordEntries))
                            {
                                if (FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FrozenDictionary<int, int>>(@this.afterGetRecordEntries, obj.afterGetRecordEntries))
                                {
                                    if (FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FrozenDictionary<DeclarationNameDispatchKey, int>>(@this.fieldLookupEntries, obj.fieldLookupEntries))
                                    {
                                        if (FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FrozenDictionary<DeclarationNameDispatchKey, int>>(@this.fieldDrillDownEntries, obj.fieldDrillDownEntries))
                                        {
                                            if (FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FrozenDictionary<DeclarationNameDispatchKey, int>>(@this.fieldValidationEntries, obj.fieldValidationEntries))
                                            {
                                                if (FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FrozenDictionary<DeclarationNameDispatchKey, int>>(@this.actionEntries, obj.actionEntries))
                                                {
                                                    if (FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FrozenDictionary<PageEvent, int>>(@this.eventEntries, obj.eventEntries))
                                                    {
                                                        // True only when all thirteen pairs were equal.
                                                        return FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FrozenDictionary<PageFieldEvent, int>>(@this.fieldEventEntries, obj.fieldEventEntries);
                                                    }
                                                    else
                                                    {
                                                        return false;
                                                    }
                                                }
                                                else
                                                {
                                                    return false;
                                                }
                                            }
                                            else
                                            {
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            // runEntries differed, so the remaining fields were never read.
            return false;
        }
    }
}
