/*
 * Models three resource-exposure policy options (AllowDebugging, AllowDownloadingSource and
 * IncludeSourceInSymbolFile) as an F# struct union whose only state is an integer tag from 0 to 2.
 * Values come from the static case properties and are told apart by the Is properties. Every
 * Equals, GetHashCode and CompareTo overload looks only at that tag, so options compare and sort
 * in declaration order and any two values of one case are equal. A single value names one option,
 * not a combination of them.
 */
namespace Vallavan.Workspace
{
[System.Serializable]
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 1, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
[Microsoft.FSharp.Core.Struct]
[Microsoft.FSharp.Core.RequireQualifiedAccess]
[System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
[Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
public readonly partial struct ResourceExposurePolicyAppProperty : System.IEquatable<global::Vallavan.Workspace.ResourceExposurePolicyAppProperty>, System.Collections.IStructuralEquatable, System.IComparable<global::Vallavan.Workspace.ResourceExposurePolicyAppProperty>, System.IComparable, System.Collections.IStructuralComparable
{
    /// <summary>
    /// Holds 0 for AllowDebugging, 1 for AllowDownloadingSource and 2 for
    /// IncludeSourceInSymbolFile. Zero-initialised storage, such as default or a new array element,
    /// therefore reads as AllowDebugging.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly int _tag;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public static global::Vallavan.Workspace.ResourceExposurePolicyAppProperty AllowDebugging {
        [System.Diagnostics.DebuggerNonUserCode]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
        get {
            // Each read builds a fresh value with tag 0. Identity does not matter because only
            // tags are compared.
            return new global::Vallavan.Workspace.ResourceExposurePolicyAppProperty(0);
        }
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsAllowDebugging {
        [System.Diagnostics.DebuggerNonUserCode]
        get {
            return Tag == 0;
        }
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public static global::Vallavan.Workspace.ResourceExposurePolicyAppProperty AllowDownloadingSource {
        [System.Diagnostics.DebuggerNonUserCode]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
        get {
            return new global::Vallavan.Workspace.ResourceExposurePolicyAppProperty(1);
        }
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsAllowDownloadingSource {
        [System.Diagnostics.DebuggerNonUserCode]
        get {
            return Tag == 1;
        }
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public static global::Vallavan.Workspace.ResourceExposurePolicyAppProperty IncludeSourceInSymbolFile {
        [System.Diagnostics.DebuggerNonUserCode]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
        get {
            // Tag 2 is the highest case, so IncludeSourceInSymbolFile sorts after the other two
            // options.
            return new global::Vallavan.Workspace.ResourceExposurePolicyAppProperty(2);
        }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsIncludeSourceInSymbolFile {
        [System.Diagnostics.DebuggerNonUserCode]
        get {
            // Reads Tag, which returns _tag, so these tests agree with Equals.
            return Tag == 2;
        }
    }
    /// <summary>
    /// Preserves fields and properties under trimming so the reflection-based %A formatting in
    /// ToString and __DebugDisplay can still read them.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.DynamicDependency((System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties), typeof(global::Vallavan.Workspace.ResourceExposurePolicyAppProperty))]
    [System.Diagnostics.DebuggerNonUserCode]
    internal ResourceExposurePolicyAppProperty(int _tag) {
        // Stores the tag unchanged; the case properties supply 0, 1 and 2.
        this._tag = _tag;
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Tag {
        [System.Diagnostics.DebuggerNonUserCode]
        get {
            return this._tag;
        }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Runtime.CompilerServices.SpecialName]
    internal object __DebugDisplay() {
        // Builds the DebuggerDisplay text with F# sprintf and the %+0.8A specifier, and the
        // attribute's nq drops the surrounding quotes.
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Workspace.ResourceExposurePolicyAppProperty, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Workspace.ResourceExposurePolicyAppProperty, string>, global::Microsoft.FSharp.Core.Unit, string, string>("%+0.8A")).Invoke(this);
    }

    public override string ToString() {
        // Prints the case name, for example "IncludeSourceInSymbolFile", so output shows the
        // option rather than the number 2.
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Workspace.ResourceExposurePolicyAppProperty, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Workspace.ResourceExposurePolicyAppProperty, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Vallavan.Workspace.ResourceExposurePolicyAppProperty>("%+A")).Invoke(this);
    }
    /// <summary>
    /// Returns the sign of the tag difference. IncludeSourceInSymbolFile against AllowDebugging
    /// gives 2 − 0 = 2, meaning it sorts later, and the reverse gives −2. Equal tags short-circuit
    /// to 0.
    /// </summary>
    public int CompareTo(global::Vallavan.Workspace.ResourceExposurePolicyAppProperty obj) {
        int tag = obj._tag;
        if (this._tag == tag) {
            return 0;
        }
        return this._tag - tag;
    }

    public int CompareTo(object obj) {
        // Casts obj to this struct, so a wrong type raises InvalidCastException and null raises
        // NullReferenceException.
        return CompareTo((global::Vallavan.Workspace.ResourceExposurePolicyAppProperty)obj);
    }

    public int CompareTo(object obj, System.Collections.IComparer comp) {
        // The comparer is ignored, and the result is the same tag difference as the typed
        // overload.
        global::Vallavan.Workspace.ResourceExposurePolicyAppProperty other = (global::Vallavan.Workspace.ResourceExposurePolicyAppProperty)obj;
        int tag = other._tag;
        if (this._tag == tag) {
            return 0;
        }
        return this._tag - tag;
    }

    public int GetHashCode(System.Collections.IEqualityComparer comp) {
        // The hash is the tag (0, 1 or 2), which keeps it consistent with tag-based equality; comp
        // is not used.
        return _tag;
    }

    public override int GetHashCode() {
        // Delegates to the comparer overload with F# GenericEqualityComparer, which that overload
        // ignores, so the result is again the tag.
        return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(global::Vallavan.Workspace.ResourceExposurePolicyAppProperty obj, System.Collections.IEqualityComparer comp) {
        // Values are equal exactly when their tags match; comp is not consulted.
        int otherTag = obj._tag;
        return _tag == otherTag;
    }

    public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
        // A non-matching type or null yields false instead of throwing, unlike CompareTo(object).
        if (obj is global::Vallavan.Workspace.ResourceExposurePolicyAppProperty) {
            global::Vallavan.Workspace.ResourceExposurePolicyAppProperty other = (global::Vallavan.Workspace.ResourceExposurePolicyAppProperty)obj;
            return Equals(other, comp);
        }

        return false;
    }

    public bool Equals(global::Vallavan.Workspace.ResourceExposurePolicyAppProperty obj) {
        // Typed overload for IEquatable callers that performs the same tag test without boxing.
        return _tag == obj._tag;
    }

    public override bool Equals(object obj) {
        // Boxed values of this type are unboxed and compared by tag, and anything else returns
        // false.
        if (obj is global::Vallavan.Workspace.ResourceExposurePolicyAppProperty) {
            return Equals((global::Vallavan.Workspace.ResourceExposurePolicyAppProperty)obj);
        }

        return false;
    }
}
}
