/*
 * Holds one immutable snapshot of a workspace code graph as eleven lookup tables: modules keyed by
 * Guid, objects and reverse objects keyed by int, types keyed by TypeId, a DispatchIndex, nested
 * per-type and per-int name tables, and two int-to-Exception maps for syntax and name-resolution
 * errors. The constructor stores the tables as given, and Empty builds an instance with every
 * table empty. MetricsToString feeds the tables into a WorkspaceGraphMetricsStringBuilder and
 * returns its text. Equality and hashing compare the tables by content, with most of the work
 * passed to DispatchSupport.IndexComparers.
 */
using System;
using System.Collections;
using System.Collections.Frozen;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Vallavan.Syntax;
#nullable disable
namespace Vallavan.Graph;
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class WorkspaceCodeGraphIndex : IEquatable<WorkspaceCodeGraphIndex>, IStructuralEquatable
{
  /// <summary>
  /// Every table is a frozen dictionary, so it cannot be changed through these references; each
  /// public property below returns the same instance it wraps, not a copy.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FrozenDictionary<Guid, int> ModuleLookup;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FrozenDictionary<int, int> ObjectLookup;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FrozenDictionary<int, int> ReverseObjectLookup;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FrozenDictionary<TypeId, int> TypeLookup;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal DispatchIndex DispatchLookup;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FrozenDictionary<TypeId, FrozenDictionary<string, int>> BuiltInFunctionLookup;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FrozenDictionary<int, FrozenDictionary<int, int>> IdentifierLookup;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FrozenDictionary<int, FrozenDictionary<int, int>> DeclarationLookup;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FrozenDictionary<int, FrozenDictionary<string, int>> DotNetLookup;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FrozenDictionary<int, Exception> SyntaxErrorLookup;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FrozenDictionary<int, Exception> NameResolutionErrorLookup;

  /// <summary>
  /// The mapping numbers 0 to 10 give the record's field order, which matches the order of the
  /// constructor parameters.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Field, 0)]
  public FrozenDictionary<Guid, int> ModuleIndex { [DebuggerNonUserCode] get => this.ModuleLookup; }

  [CompilationMapping(SourceConstructFlags.Field, 1)]
  public FrozenDictionary<int, int> ObjectIndex { [DebuggerNonUserCode] get => this.ObjectLookup; }

  [CompilationMapping(SourceConstructFlags.Field, 2)]
  public FrozenDictionary<int, int> ReverseObjectIndex { [DebuggerNonUserCode] get => this.ReverseObjectLookup; }

  [CompilationMapping(SourceConstructFlags.Field, 3)]
  public FrozenDictionary<TypeId, int> TypeIndex { [DebuggerNonUserCode] get => this.TypeLookup; }

  [CompilationMapping(SourceConstructFlags.Field, 4)]
  public DispatchIndex DispatchIndex { [DebuggerNonUserCode] get => this.DispatchLookup; }

  [CompilationMapping(SourceConstructFlags.Field, 5)]
  public FrozenDictionary<TypeId, FrozenDictionary<string, int>> BuiltInFunctionIndex { [DebuggerNonUserCode] get => this.BuiltInFunctionLookup; }

  [CompilationMapping(SourceConstructFlags.Field, 6)]
  public FrozenDictionary<int, FrozenDictionary<int, int>> IdentifierIndices { [DebuggerNonUserCode] get => this.IdentifierLookup; }

  [CompilationMapping(SourceConstructFlags.Field, 7)]
  public FrozenDictionary<int, FrozenDictionary<int, int>> DeclarationIndices { [DebuggerNonUserCode] get => this.DeclarationLookup; }

  [CompilationMapping(SourceConstructFlags.Field, 8)]
  public FrozenDictionary<int, FrozenDictionary<string, int>> DotNetIndex { [DebuggerNonUserCode] get => this.DotNetLookup; }

  [CompilationMapping(SourceConstructFlags.Field, 9)]
  public FrozenDictionary<int, Exception> SyntaxTranslationErrors { [DebuggerNonUserCode] get => this.SyntaxErrorLookup; }

  [CompilationMapping(SourceConstructFlags.Field, 10)]
  public FrozenDictionary<int, Exception> NameResolutionTranslationErrors { [DebuggerNonUserCode] get => this.NameResolutionErrorLookup; }

  /// <summary>
  /// Assigns each argument to its field with no null check or copy, so a null table only fails
  /// later, when a member such as MetricsToString or Equals reads it.
  /// </summary>
  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (WorkspaceCodeGraphIndex))]
  public WorkspaceCodeGraphIndex(
    FrozenDictionary<Guid, int> moduleIndex,
    FrozenDictionary<int, int> objectIndex,
    FrozenDictionary<int, int> reverseObjectIndex,
    FrozenDictionary<TypeId, int> typeIndex,
    DispatchIndex dispatchIndex,
    FrozenDictionary<TypeId, FrozenDictionary<string, int>> builtInFunctionIndex,
    FrozenDictionary<int, FrozenDictionary<int, int>> identifierIndices,
    FrozenDictionary<int, FrozenDictionary<int, int>> declarationIndices,
    FrozenDictionary<int, FrozenDictionary<string, int>> dotNetIndex,
    FrozenDictionary<int, Exception> syntaxTranslationErrors,
    FrozenDictionary<int, Exception> nameResolutionTranslationErrors)
  {
    this.ModuleLookup = moduleIndex;
    this.ObjectLookup = objectIndex;
    this.ReverseObjectLookup = reverseObjectIndex;
    this.TypeLookup = typeIndex;
    this.DispatchLookup = dispatchIndex;
    this.BuiltInFunctionLookup = builtInFunctionIndex;
    this.IdentifierLookup = identifierIndices;
    this.DeclarationLookup = declarationIndices;
    this.DotNetLookup = dotNetIndex;
    this.SyntaxErrorLookup = syntaxTranslationErrors;
    this.NameResolutionErrorLookup = nameResolutionTranslationErrors;
  }

  public override string ToString()
  {
    // Uses F# "%+A" structured formatting on the whole record, so the text grows with the size of
    // every table.
    return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<WorkspaceCodeGraphIndex, string>>(new PrintfFormat<FSharpFunc<WorkspaceCodeGraphIndex, string>, Unit, string, string, WorkspaceCodeGraphIndex>("%+A")).Invoke(this);
  }

  public int GetHashCode(IEqualityComparer comp)
  {
    // Passes the comparer to the shared ComputeHash helper; if the fields that Equals compares are
    // changed, this helper must stay in step so that equal indexes still hash alike.
    return this == null ? 0 : DispatchSupport.IndexComparers.ComputeHash(comp, this, null);
  }

  /// <summary>
  /// Uses the F# generic equality comparer, the same one Equals(object) depends on, so the
  /// parameterless hash and equality agree.
  /// </summary>
  public sealed override int GetHashCode() => this.GetHashCode((IEqualityComparer) LanguagePrimitives.GenericEqualityComparer);

  public bool Equals(WorkspaceCodeGraphIndex obj, IEqualityComparer comp)
  {
    // Compares the module, object and reverse-object tables directly with the given comparer and
    // stops at the first mismatch; only when all three match does it hand the remaining fields to
    // EqualsWithComparer. A null obj gives false.
    if (this != null)
      return obj != null && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FrozenDictionary<Guid, int>>(comp, this.ModuleLookup, obj.ModuleLookup) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FrozenDictionary<int, int>>(comp, this.ObjectLookup, obj.ObjectLookup) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FrozenDictionary<int, int>>(comp, this.ReverseObjectLookup, obj.ReverseObjectLookup) && DispatchSupport.IndexComparers.EqualsWithComparer(this, obj, comp, null);
    return ((object) obj == null ? 1 : 0) != 0;
  }

  public bool Equals(object obj, IEqualityComparer comp)
  {
    // Any object that is not a WorkspaceCodeGraphIndex, including null, compares unequal instead
    // of throwing.
    return obj is WorkspaceCodeGraphIndex other && this.Equals(other, comp);
  }

  /// <summary>
  /// Returns the shared empty frozen dictionary for any key and value types, so no new table is
  /// allocated.
  /// </summary>
  internal static FrozenDictionary<K, V> EmptyLookup<K, V>() => FrozenDictionary<K, V>.Empty;

  public static WorkspaceCodeGraphIndex Empty
  {
    get
    {
      // Builds a new instance on every read, so two reads give different objects that still
      // compare equal because equality is by content.
      return new WorkspaceCodeGraphIndex(FrozenDictionary<Guid, int>.Empty, FrozenDictionary<int, int>.Empty, FrozenDictionary<int, int>.Empty, FrozenDictionary<TypeId, int>.Empty, DispatchIndex.Empty, FrozenDictionary<TypeId, FrozenDictionary<string, int>>.Empty, FrozenDictionary<int, FrozenDictionary<int, int>>.Empty, FrozenDictionary<int, FrozenDictionary<int, int>>.Empty, FrozenDictionary<int, FrozenDictionary<string, int>>.Empty, FrozenDictionary<int, Exception>.Empty, FrozenDictionary<int, Exception>.Empty);
    }
  }

  public string MetricsToString()
  {
    // A fresh builder is used for each call, so the text reflects only this index; its rows follow
    // the order of the Add calls below.
    WorkspaceGraphMetricsStringBuilder builder = new WorkspaceGraphMetricsStringBuilder();
    builder.AddModules(this.ModuleLookup);
    builder.AddObjects(this.ObjectLookup);
    builder.AddTypes(this.TypeLookup);
    // AddDispatch takes an option, so the dispatch index is always passed wrapped in Some.
    FSharpOption<DispatchIndex> fsharpOption = FSharpOption<DispatchIndex>.Some(this.DispatchLookup);
    builder.AddDispatch(fsharpOption);
    builder.AddBuiltInFunctions(this.BuiltInFunctionLookup);
    builder.AddIdentifiers(this.IdentifierLookup);
    builder.AddDeclarations(this.DeclarationLookup);
    builder.AddDotNet(this.DotNetLookup);
    builder.AddSyntaxTranslationErrors(this.SyntaxErrorLookup);
    builder.AddNameResolutionTranslationErrors(this.NameResolutionErrorLookup);
    return builder.ToString();
  }

  public bool Equals(WorkspaceCodeGraphIndex obj)
  {
    if (this != null)
    {
      if (obj != null)
      {
        // Checks the module table with F# equivalence-relation equality first, then passes both
        // instances to EqualsEquivalence for the remaining fields; a null obj gives false.
        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.ModuleLookup, obj.ModuleLookup) && DispatchSupport.IndexComparers.EqualsEquivalence(this, obj, null);
      }
      return false;
    }
    return ((object) obj == null ? 1 : 0) != 0;
  }

  /// <summary>
  /// Non-index objects and null return false, which keeps this override consistent with the sealed
  /// GetHashCode above.
  /// </summary>
  public sealed override bool Equals(object obj) => obj is WorkspaceCodeGraphIndex other && this.Equals(other);
}
