/*
 * Represents one of 38 named application properties as a small immutable struct that holds only an
 * integer tag, from 0 for Id up to 37 for ResourceFolders. Each case comes from a static property
 * that builds a fresh value with its tag. Each case is tested by a matching Is property that
 * compares Tag against the same number. Equality, hashing and ordering all look only at the tag,
 * so any two values built from the same case are interchangeable and sort in declaration order.
 * Text for ToString and the debugger comes from F# structured printf formatting, not from a
 * hand-written table of names.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;
namespace Vallavan.Workspace;

[Serializable]
[StructLayout(LayoutKind.Sequential, Size = 1, CharSet = CharSet.Auto)]
[Struct]
[RequireQualifiedAccess]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[CompilationMapping(SourceConstructFlags.SumType)]
public readonly partial struct AppProperty : IEquatable<AppProperty>,
    IStructuralEquatable, IComparable<AppProperty>, IComparable,
    IStructuralComparable {
    /// <summary>
    /// The only state of the value; every case property, Is test, comparison and hash reads it.
    /// Because the struct is readonly, the tag cannot change after construction.
    /// default(AppProperty) leaves it at 0, so an uninitialized value is equal to Id and reports
    /// IsId as true.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _tag;
    /// <summary>
    /// Each case property returns a new value rather than a cached one; since equality is by tag
    /// alone, reading Id twice gives two equal values. For every case here, the UnionCase mapping
    /// number equals the tag passed to the constructor.
    /// </summary>
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty Id { [CompilationMapping(SourceConstructFlags.UnionCase, 0), DebuggerNonUserCode] get => new(0); }
    /// <summary>
    /// Every Is property tests Tag against its case's fixed number. A value made by the internal
    /// constructor with a tag outside 0 to 37 therefore answers false to all of them.
    /// </summary>
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsId {
        [DebuggerNonUserCode] get => Tag == 0;
    }
    /// <summary>
    /// Tag 1; the tag fixes ordering as well as identity, so Name sorts after Id (0) and before
    /// Publisher (2).
    /// </summary>
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty Name { [CompilationMapping(SourceConstructFlags.UnionCase, 1), DebuggerNonUserCode] get => new(1); }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsName {
        [DebuggerNonUserCode] get => Tag == 1;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty Publisher { [CompilationMapping(SourceConstructFlags.UnionCase, 2), DebuggerNonUserCode] get => new(2); }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsPublisher {
        [DebuggerNonUserCode] get => Tag == 2;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty Brief { [CompilationMapping(SourceConstructFlags.UnionCase, 3), DebuggerNonUserCode] get => new(3); }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsBrief {
        [DebuggerNonUserCode] get => Tag == 3;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty Description { [CompilationMapping(SourceConstructFlags.UnionCase, 4), DebuggerNonUserCode] get => new(4); }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsDescription {
        [DebuggerNonUserCode] get => Tag == 4;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty Version { [CompilationMapping(SourceConstructFlags.UnionCase, 5), DebuggerNonUserCode] get => new(5); }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsVersion {
        [DebuggerNonUserCode] get => Tag == 5;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty Eula { [CompilationMapping(SourceConstructFlags.UnionCase, 6), DebuggerNonUserCode] get => new(6); }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsEula {
        [DebuggerNonUserCode] get => Tag == 6;
    }
    /// <summary>
    /// Written in the longer new AppProperty(7) form, which builds the same value as the new(7)
    /// shorthand used by other cases.
    /// </summary>
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty PrivacyStatement {[CompilationMapping(SourceConstructFlags.UnionCase, 7), DebuggerNonUserCode] get => new AppProperty(7);}
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsPrivacyStatement {
        [DebuggerNonUserCode] get => Tag == 7;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty Help { [CompilationMapping(SourceConstructFlags.UnionCase, 8), DebuggerNonUserCode] get => new(8); }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsHelp {
        [DebuggerNonUserCode] get => Tag == 8;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty Url { [CompilationMapping(SourceConstructFlags.UnionCase, 9), DebuggerNonUserCode] get => new(9); }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsUrl {
        [DebuggerNonUserCode] get => Tag == 9;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty Logo { [CompilationMapping(SourceConstructFlags.UnionCase, 10), DebuggerNonUserCode] get => new(10); }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsLogo {
        [DebuggerNonUserCode] get => Tag == 10;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty Dependencies {[CompilationMapping(SourceConstructFlags.UnionCase, 11), DebuggerNonUserCode] get => new AppProperty(11);}
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsDependencies {
        [DebuggerNonUserCode] get => Tag == 11;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty Screenshots {[CompilationMapping(SourceConstructFlags.UnionCase, 12), DebuggerNonUserCode] get => new AppProperty(12);}
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsScreenshots {
        [DebuggerNonUserCode] get => Tag == 12;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty Platform { [CompilationMapping(SourceConstructFlags.UnionCase, 13), DebuggerNonUserCode] get => new(13); }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsPlatform {
        [DebuggerNonUserCode] get => Tag == 13;
    }
    /// <summary>
    /// IdRange (14) and IdRanges (15) are distinct cases with separate tags; nothing in this type
    /// relates one to the other.
    /// </summary>
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty IdRange { [CompilationMapping(SourceConstructFlags.UnionCase, 14), DebuggerNonUserCode] get => new(14); }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsIdRange {
        [DebuggerNonUserCode] get => Tag == 14;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty IdRanges {[CompilationMapping(SourceConstructFlags.UnionCase, 15), DebuggerNonUserCode] get => new AppProperty(15);}
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsIdRanges {
        [DebuggerNonUserCode] get => Tag == 15;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty ShowMyCode {[CompilationMapping(SourceConstructFlags.UnionCase, 16), DebuggerNonUserCode] get => new AppProperty(16);}
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsShowMyCode {
        [DebuggerNonUserCode] get => Tag == 16;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty ResourceExposurePolicy {[CompilationMapping(SourceConstructFlags.UnionCase, 17), DebuggerNonUserCode] get => new AppProperty(17);}
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsResourceExposurePolicy {
        [DebuggerNonUserCode] get => Tag == 17;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty Target { [CompilationMapping(SourceConstructFlags.UnionCase, 18), DebuggerNonUserCode] get => new(18); }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsTarget {
        [DebuggerNonUserCode] get => Tag == 18;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty ContextSensitiveHelpUrl {[CompilationMapping(SourceConstructFlags.UnionCase, 19), DebuggerNonUserCode] get => new AppProperty(19);}
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsContextSensitiveHelpUrl {
        [DebuggerNonUserCode] get => Tag == 19;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty HelpBaseUrl {[CompilationMapping(SourceConstructFlags.UnionCase, 20), DebuggerNonUserCode] get => new AppProperty(20);}
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsHelpBaseUrl {
        [DebuggerNonUserCode] get => Tag == 20;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty SupportedLocales {[CompilationMapping(SourceConstructFlags.UnionCase, 21), DebuggerNonUserCode] get => new AppProperty(21);}
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsSupportedLocales {
        [DebuggerNonUserCode] get => Tag == 21;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty Runtime { [CompilationMapping(SourceConstructFlags.UnionCase, 22), DebuggerNonUserCode] get => new(22); }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsRuntime {
        [DebuggerNonUserCode] get => Tag == 22;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty Features { [CompilationMapping(SourceConstructFlags.UnionCase, 23), DebuggerNonUserCode] get => new(23); }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsFeatures {
        [DebuggerNonUserCode] get => Tag == 23;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty InternalsVisibleTo {[CompilationMapping(SourceConstructFlags.UnionCase, 24), DebuggerNonUserCode] get => new AppProperty(24);}
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsInternalsVisibleTo {
        [DebuggerNonUserCode] get => Tag == 24;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty CompatibilityId {[CompilationMapping(SourceConstructFlags.UnionCase, 25), DebuggerNonUserCode] get => new AppProperty(25);}
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsCompatibilityId {
        [DebuggerNonUserCode] get => Tag == 25;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty Application {[CompilationMapping(SourceConstructFlags.UnionCase, 26), DebuggerNonUserCode] get => new AppProperty(26);}
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsApplication {
        [DebuggerNonUserCode] get => Tag == 26;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty PropagateDependencies {[CompilationMapping(SourceConstructFlags.UnionCase, 27), DebuggerNonUserCode] get => new AppProperty(27);}
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsPropagateDependencies {
        [DebuggerNonUserCode] get => Tag == 27;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty PreprocessorSymbols {[CompilationMapping(SourceConstructFlags.UnionCase, 28), DebuggerNonUserCode] get => new AppProperty(28);}
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsPreprocessorSymbols {
        [DebuggerNonUserCode] get => Tag == 28;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty ApplicationInsightsKey {[CompilationMapping(SourceConstructFlags.UnionCase, 29), DebuggerNonUserCode] get => new AppProperty(29);}
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsApplicationInsightsKey {
        [DebuggerNonUserCode] get => Tag == 29;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty ApplicationInsightsConnectionString {[CompilationMapping(SourceConstructFlags.UnionCase, 30), DebuggerNonUserCode] get => new AppProperty(30);}
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsApplicationInsightsConnectionString {
        [DebuggerNonUserCode] get => Tag == 30;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty KeyVaultUrls {[CompilationMapping(SourceConstructFlags.UnionCase, 31), DebuggerNonUserCode] get => new AppProperty(31);}
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsKeyVaultUrls {
        [DebuggerNonUserCode] get => Tag == 31;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty SuppressWarnings {[CompilationMapping(SourceConstructFlags.UnionCase, 32), DebuggerNonUserCode] get => new AppProperty(32);}
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsSuppressWarnings {
        [DebuggerNonUserCode] get => Tag == 32;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty Test { [CompilationMapping(SourceConstructFlags.UnionCase, 33), DebuggerNonUserCode] get => new(33); }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsTest {
        [DebuggerNonUserCode] get => Tag == 33;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty Source { [CompilationMapping(SourceConstructFlags.UnionCase, 34), DebuggerNonUserCode] get => new(34); }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsSource {
        [DebuggerNonUserCode] get => Tag == 34;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty Build { [CompilationMapping(SourceConstructFlags.UnionCase, 35), DebuggerNonUserCode] get => new(35); }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsBuild {
        [DebuggerNonUserCode] get => Tag == 35;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty AlternateIds {[CompilationMapping(SourceConstructFlags.UnionCase, 36), DebuggerNonUserCode] get => new AppProperty(36);}
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsAlternateIds {
        [DebuggerNonUserCode] get => Tag == 36;
    }
    /// <summary>
    /// Highest tag used by any case, so named values span 0 to 37. Differences computed by
    /// CompareTo between named values stay within -37 to 37.
    /// </summary>
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static AppProperty ResourceFolders {[CompilationMapping(SourceConstructFlags.UnionCase, 37), DebuggerNonUserCode] get => new AppProperty(37);}
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsResourceFolders {
        [DebuggerNonUserCode] get => Tag == 37;
    }
    /// <summary>
    /// Tells the trimmer that whenever this constructor is kept, all public and non-public fields
    /// and properties of AppProperty are kept too. This keeps the case properties and the tag
    /// reachable for reflection-based access.
    /// </summary>
    [DebuggerNonUserCode]
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AppProperty))]
    internal AppProperty(int _tag) {
        this._tag = _tag;
    }
    /// <summary>
    /// Public read of the tag; the Is properties go through it, while the comparison and equality
    /// members read _tag directly, which gives the same number.
    /// </summary>
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag { [DebuggerNonUserCode] get => _tag; }
    /// <summary>
    /// Target of the DebuggerDisplay attribute on the type; the nq specifier there shows the
    /// returned text without quotes. The %+0.8A format prints the value with F# structured
    /// formatting, which for these field-less cases produces the case name.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    [DebuggerNonUserCode]
    internal object __DebugDisplay() {
        return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AppProperty, string>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<AppProperty,string>,Microsoft.FSharp.Core.Unit,string,string,string>("%+0.8A")).Invoke(this);
    }
    /// <summary>
    /// Uses the same structured %+A printing as the debugger display, so
    /// AppProperty.Version.ToString() yields the case name Version. The text is produced by F#
    /// formatting on each call.
    /// </summary>
    public override string ToString() {
        return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AppProperty, string>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<AppProperty,string>,Microsoft.FSharp.Core.Unit,string,string,AppProperty>("%+A")).Invoke(this);
    }
    /// <summary>
    /// Orders by tag difference, so cases sort in declaration order: Name (1) against Version (5)
    /// gives 1 - 5 = -4, and Version against Name gives 4. Callers should rely only on the sign.
    /// The explicit equality branch returns 0, which the subtraction would also give.
    /// </summary>
    public int CompareTo(AppProperty obj) {
        return _tag == obj._tag ? 0 : _tag - obj._tag;
    }
    /// <summary>
    /// Unboxes obj before delegating, so a null argument or an object of another type throws
    /// instead of returning a result. Equals(object), by contrast, returns false for those.
    /// </summary>
    public int CompareTo(object obj) {
        return CompareTo((AppProperty) obj);
    }
    /// <summary>
    /// Structural form reached through IStructuralComparable. The comparer argument is ignored, so
    /// the result matches CompareTo(AppProperty) for the same pair, including the exception on null
    /// or foreign objects.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp) {
        var other = (AppProperty)obj;
        return _tag == other._tag ? 0 : _tag - other._tag;
    }
    /// <summary>
    /// The hash is the tag itself, so Id hashes to 0 and ResourceFolders to 37. The comparer is not
    /// consulted, which keeps hashing in line with tag-only equality.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp) {
        return _tag;
    }
    /// <summary>
    /// Passes F#'s generic equality comparer only to fill the overload's parameter; the result is
    /// still the plain tag.
    /// </summary>
    public override int GetHashCode() {
        return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }
    /// <summary>
    /// Tag comparison alone decides equality; the comparer is unused, so structural and plain
    /// equality give the same answer for any pair.
    /// </summary>
    public bool Equals(AppProperty obj, System.Collections.IEqualityComparer comp) {
        return this._tag == obj._tag;
    }
    /// <summary>
    /// The pattern match accepts only a boxed AppProperty. Null and values of any other type,
    /// including a bare int with the same number, return false.
    /// </summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
        switch (obj) {
            case AppProperty other:
                return this.Equals(other, comp);
            default:
                return false;
        }
    }
    /// <summary>
    /// IEquatable form that avoids boxing; AppProperty.Url.Equals(new AppProperty(9)) is true
    /// because both carry tag 9.
    /// </summary>
    public bool Equals(AppProperty obj) {
        return this._tag == obj._tag;
    }
    /// <summary>
    /// Object override used by boxing callers and non-generic collections. It forwards to
    /// Equals(AppProperty) after the type check, so it stays consistent with GetHashCode: equal
    /// values have equal tags and therefore equal hashes.
    /// </summary>
    public override bool Equals(object obj) {
        switch (obj) {
            case AppProperty other:
                return this.Equals(other);
            default:
                return false;
        }
    }
}
