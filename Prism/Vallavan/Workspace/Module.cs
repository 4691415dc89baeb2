/*
 * Holds the module types of a workspace: the immutable Module with its 38 fields, the ModuleRef
 * and ModuleTarget unions, and small records for visibility, build, commit, id ranges and exposure
 * policy, plus helpers in ModuleExtensions. Module gets structural equality by listing its fields
 * in one array and comparing or hashing them pairwise with an F# generic comparer, so two modules
 * built from equal values are equal. ModuleRef, ModuleVisibility and IdRange carry an ordering,
 * which lets them serve as sorted keys or set elements. ModuleExtensions builds an empty template
 * module and derives version constraints and source-access answers from dependencies and policies.
 */
using System;
using System.Collections;
using System.Collections.Frozen;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.Syntax;

namespace Vallavan.Workspace;

// A module (AL extension) as app.json or NavxManifest.xml defines it: F# record of 38 fields in app.json property order (field 0 precedes Id); unnamed fields keep the names their one caller (ModuleExtensions.WithDependency) reads.
[Serializable]
public sealed class Module : IEquatable<Module>, IStructuralEquatable
{
    /// <summary>
    /// property0, property36 and property37 are typed object; TemplateModule and the NavxManifest
    /// parser both pass null for them, yet they still take part in equality and hashing through
    /// Fields.
    /// </summary>
    internal readonly object property0;
    internal readonly Guid id;
    internal readonly string name, publisher, property4;
    internal readonly FSharpOption<string> property5;
    internal readonly string version;
    internal readonly FSharpOption<Uri> property7, property8, property9, property10;
    internal readonly FSharpOption<string> property11;
    /// <summary>
    /// Dependencies is an F# set, so duplicate dependencies collapse and iteration follows the
    /// set's ordering rather than the order they were read in.
    /// </summary>
    internal readonly FSharpSet<ModuleDependency> dependencies;
    internal readonly FSharpSet<string> property13;
    internal readonly FSharpOption<string> applicationVersion;
    internal readonly FSharpSet<IdRange> property15;
    internal readonly FSharpOption<bool> showMyCode;
    internal readonly FSharpOption<ResourceExposurePolicy> resourceExposurePolicy;
    internal readonly FSharpOption<ModuleTarget> target;
    internal readonly FSharpOption<Uri> property19, property20;
    internal readonly FSharpSet<string> property21;
    internal readonly FSharpOption<string> property22;
    /// <summary>
    /// property23 is the only F# list among the collections, so it keeps input order and repeated
    /// entries, unlike the sets around it.
    /// </summary>
    internal readonly FSharpList<string> property23;
    internal readonly FSharpSet<ModuleVisibility> property24;
    internal readonly FSharpOption<string> property25, minimumVersion;
    internal readonly FSharpOption<bool> propagateDependencies;
    internal readonly FSharpSet<PreprocessorSymbol> property28;
    internal readonly FSharpOption<string> property29, property30;
    internal readonly FSharpSet<string> property31, property32;
    internal readonly FSharpOption<string> property33;
    internal readonly FSharpOption<ModuleCommit> property34;
    internal readonly FSharpOption<ModuleBuild> property35;
    internal readonly object property36, property37;

    /// <summary>
    /// Stores each argument reference as given, with no checks: null strings, None options and
    /// empty sets pass through, and version is not parsed until GetVersion is called, where a
    /// malformed string throws.
    /// </summary>
    public Module(object property0, Guid id, string name, string publisher, string property4, FSharpOption<string> property5, string version,
        FSharpOption<Uri> property7, FSharpOption<Uri> property8, FSharpOption<Uri> property9, FSharpOption<Uri> property10, FSharpOption<string> property11,
        FSharpSet<ModuleDependency> dependencies, FSharpSet<string> property13, FSharpOption<string> applicationVersion, FSharpSet<IdRange> property15,
        FSharpOption<bool> showMyCode, FSharpOption<ResourceExposurePolicy> resourceExposurePolicy, FSharpOption<ModuleTarget> target,
        FSharpOption<Uri> property19, FSharpOption<Uri> property20, FSharpSet<string> property21, FSharpOption<string> property22, FSharpList<string> property23,
        FSharpSet<ModuleVisibility> property24, FSharpOption<string> property25, FSharpOption<string> minimumVersion, FSharpOption<bool> propagateDependencies,
        FSharpSet<PreprocessorSymbol> property28, FSharpOption<string> property29, FSharpOption<string> property30, FSharpSet<string> property31,
        FSharpSet<string> property32, FSharpOption<string> property33, FSharpOption<ModuleCommit> property34, FSharpOption<ModuleBuild> property35,
        object property36, object property37)
    {
        this.property0 = property0;
        this.id = id;
        this.name = name;
        this.publisher = publisher;
        this.property4 = property4;
        this.property5 = property5;
        this.version = version;
        this.property7 = property7;
        this.property8 = property8;
        this.property9 = property9;
        this.property10 = property10;
        this.property11 = property11;
        this.dependencies = dependencies;
        this.property13 = property13;
        this.applicationVersion = applicationVersion;
        this.property15 = property15;
        this.showMyCode = showMyCode;
        this.resourceExposurePolicy = resourceExposurePolicy;
        this.target = target;
        this.property19 = property19;
        this.property20 = property20;
        this.property21 = property21;
        this.property22 = property22;
        this.property23 = property23;
        this.property24 = property24;
        this.property25 = property25;
        this.minimumVersion = minimumVersion;
        this.propagateDependencies = propagateDependencies;
        this.property28 = property28;
        this.property29 = property29;
        this.property30 = property30;
        this.property31 = property31;
        this.property32 = property32;
        this.property33 = property33;
        this.property34 = property34;
        this.property35 = property35;
        this.property36 = property36;
        this.property37 = property37;
    }

    public Guid Id => id;
    public string Name => name;
    public string Publisher => publisher;
    public string Version => version;
    public FSharpSet<ModuleDependency> Dependencies => dependencies;

    /// The module's version, parsed.
    public global::System.Version GetVersion() => global::System.Version.Parse(version);

    /// <summary>
    /// Lists the fields in constructor order, boxing the Guid; both Equals and GetHashCode walk
    /// this array, so a field added to the class but not here is ignored by equality and hashing.
    /// </summary>
    object[] Fields() => [property0, id, name, publisher, property4, property5, version, property7, property8, property9, property10, property11, dependencies, property13,
        applicationVersion, property15, showMyCode, resourceExposurePolicy, target, property19, property20, property21, property22, property23, property24, property25,
        minimumVersion, propagateDependencies, property28, property29, property30, property31, property32, property33, property34, property35, property36, property37];

    /// <summary>
    /// Pairs the two field arrays position by position (38 each, so Zip drops nothing) and asks
    /// comp about each pair; All stops at the first unequal pair, and a null obj is unequal.
    /// </summary>
    public bool Equals(Module obj, IEqualityComparer comp) => obj is not null && Fields().Zip(obj.Fields()).All(p => comp.Equals(p.First, p.Second));
    /// <summary>
    /// Any object that is not a Module, null included, is unequal.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) => obj is Module m && Equals(m, comp);
    /// <summary>
    /// Folds the field hashes starting from 0: each step takes the running hash shifted left 6 plus
    /// shifted right 2, adds the field's hash (0 for a null field) and then -1640531527. With
    /// property0 null the first step gives 0 + (0 + 0) - 1640531527 = -1640531527, and every later
    /// field mixes into that.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) => Fields().Aggregate(0, (h, f) => -1640531527 + ((f is null ? 0 : comp.GetHashCode(f)) + ((h << 6) + (h >> 2))));
    /// <summary>
    /// Typed equality uses F#'s ER comparer, under which NaN equals NaN, so a Module always equals
    /// itself; hashing below uses the other generic comparer.
    /// </summary>
    public bool Equals(Module obj) => Equals(obj, LanguagePrimitives.GenericEqualityERComparer);
    public override bool Equals(object obj) => obj is Module m && Equals(m);
    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    public override string ToString() => $"{publisher} / {name} / {version} ({id})";
}

// The identity of a built-in module and, for System, its implicit dependency (F# record).
[Serializable]
public sealed record BasicModuleData(Guid id, string name, string publisher, FSharpOption<ModuleDependency> dependency)
{
    /// <summary>
    /// Exposes the positional id under the same capitalised name Module uses.
    /// </summary>
    public Guid Id => id;
}

// A module a version constraint or resolution is about: the Application placeholder or a module id (F# union).
[Serializable]
public abstract class ModuleRef : IEquatable<ModuleRef>, IStructuralEquatable, IComparable<ModuleRef>, IComparable, IStructuralComparable
{
    /// <summary>
    /// The tag values double as the primary sort key: Application (0) sorts before every ModuleId
    /// (1).
    /// </summary>
    public static class Tags { public const int Application = 0, ModuleId = 1; }
    internal ModuleRef() { }
    /// <summary>
    /// Application is one shared instance, but equality still goes by Tag and Key, not by
    /// reference.
    /// </summary>
    public static ModuleRef Application { get; } = new _Application();
    public static ModuleRef NewModuleId(Guid item) => new ModuleId(item);
    public int Tag => this is ModuleId ? Tags.ModuleId : Tags.Application;
    public bool IsApplication => Tag == Tags.Application;
    public bool IsModuleId => Tag == Tags.ModuleId;
    /// <summary>
    /// Key is the ModuleId's Guid and Guid.Empty otherwise; equality, ordering and hashing all
    /// check Tag before Key, so Application never equals any ModuleId.
    /// </summary>
    Guid Key => this is ModuleId m ? m.item : Guid.Empty;

    /// <summary>
    /// Orders by tag, then by Guid.CompareTo; a null argument gives 1, so null sorts before every
    /// ModuleRef. Application against ModuleId x gives 0 - 1 = -1.
    /// </summary>
    public int CompareTo(ModuleRef obj) => obj is null ? 1 : Tag != obj.Tag ? Tag - obj.Tag : Key.CompareTo(obj.Key);
    /// <summary>
    /// Casts rather than type-tests, so an argument that is neither null nor a ModuleRef throws
    /// InvalidCastException; the comparer overload below ignores comp the same way.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((ModuleRef)obj);
    public int CompareTo(object obj, IComparer comp) => CompareTo((ModuleRef)obj);
    public bool Equals(ModuleRef obj) => obj is not null && Tag == obj.Tag && Key == obj.Key;
    public bool Equals(ModuleRef obj, IEqualityComparer comp) => Equals(obj);
    /// <summary>
    /// Objects of other types, and null, turn into null through the as-cast and come back unequal.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as ModuleRef);
    public override bool Equals(object obj) => Equals(obj as ModuleRef);
    public int GetHashCode(IEqualityComparer comp) => GetHashCode();
    /// <summary>
    /// Hashes the same Tag and Key that Equals compares, so equal refs hash alike.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(Tag, Key);
    public override string ToString() => this is ModuleId m ? $"ModuleId {m.item}" : "Application";

    [Serializable] public sealed class _Application : ModuleRef { internal _Application() { } }

    [Serializable]
    public sealed class ModuleId : ModuleRef
    {
        internal readonly Guid item;
        internal ModuleId(Guid item) => this.item = item;
        public Guid Item => item;
    }
}

// Where a module definition came from.
public enum ModuleSource { Workspace, Package }

// The deployment target of a module (F# union Cloud | OnPremise | Other of string).
[Serializable]
public class ModuleTarget : IEquatable<ModuleTarget>
{
    /// <summary>
    /// Cloud and OnPremise are singletons built from the tag alone; only NewOther creates the
    /// _Other subclass, which carries the text.
    /// </summary>
    public static class Tags { public const int Cloud = 0, OnPremise = 1, Other = 2; }
    internal readonly int _tag;
    internal ModuleTarget(int tag) => _tag = tag;
    public static ModuleTarget Cloud { get; } = new(Tags.Cloud);
    public static ModuleTarget OnPremise { get; } = new(Tags.OnPremise);
    public static ModuleTarget NewOther(string item) => new _Other(item);
    public int Tag => _tag;
    public bool IsCloud => _tag == Tags.Cloud;
    /// <summary>
    /// Equal tags settle Cloud and OnPremise; for Other the texts are compared with string ==,
    /// which is ordinal and case-sensitive, so Other "x" and Other "X" differ. Matching tags mean
    /// obj is also an _Other, so the cast holds.
    /// </summary>
    public bool Equals(ModuleTarget obj) => obj is not null && _tag == obj._tag && (this is not _Other o || o.item == ((_Other)obj).item);
    public override bool Equals(object obj) => Equals(obj as ModuleTarget);
    public override int GetHashCode() => this is _Other o ? HashCode.Combine(_tag, o.item) : _tag;
    /// <summary>
    /// Any tag that is neither Other nor Cloud prints as OnPremise.
    /// </summary>
    public override string ToString() => this is _Other o ? $"Other {o.item}" : IsCloud ? "Cloud" : "OnPremise";

    [Serializable]
    public sealed class _Other : ModuleTarget
    {
        internal readonly string item;
        internal _Other(string item) : base(Tags.Other) => this.item = item;
        public string Item => item;
    }
}

// A module allowed to see this one's internals (internalsVisibleTo entry; F# record).
[Serializable]
public sealed record ModuleVisibility(Guid id, string name, string publisher) : IComparable
{
    /// <summary>
    /// Compares id, then name, then publisher through the value tuple's default comparers; anything
    /// that is not a ModuleVisibility, null included, makes this one compare greater (1). The
    /// FSharpSet of internalsVisibleTo entries relies on this ordering to sort and to drop
    /// duplicates.
    /// </summary>
    public int CompareTo(object obj) => obj is ModuleVisibility o ? (id, name, publisher).CompareTo((o.id, o.name, o.publisher)) : 1;
}

// Who built a module, where, when and with which compiler (app.json build; F# record).
[Serializable]
public sealed record ModuleBuild(FSharpOption<string> by, FSharpOption<Uri> url, FSharpOption<string> timestamp, FSharpOption<string> compilerVersion);

// The repository and commit a module was built from (app.json source; F# record).
[Serializable]
public sealed record ModuleCommit(FSharpOption<Uri> repositoryUrl, FSharpOption<string> commit);

// An object id range of a module (F# record).
[Serializable]
public sealed record IdRange(int from, int to) : IComparable
{
    /// <summary>
    /// Orders by start, then by end: (50000, 50099) comes before (50100, 50149), and (1, 5) before
    /// (1, 9).
    /// </summary>
    public int CompareTo(object obj) => obj is IdRange o ? (from, to).CompareTo((o.from, o.to)) : 1;
}

// What a module lets its users do with its source (app.json resourceExposurePolicy; F# record).
[Serializable]
public sealed record ResourceExposurePolicy(FSharpOption<bool> allowDebugging, FSharpOption<bool> allowDownloadingSource, FSharpOption<bool> includeSourceInSymbolFile);

// Well-known modules by publisher.
public static class KnownModules
{
    // Microsoft's built-in modules.
    public static class Microsoft
    {
        /// <summary>
        /// Resolves to Modules.System on each access.
        /// </summary>
        public static BasicModuleData System => Modules.System;
    }
}

// The target names app.json accepts.
public static class ModuleTargets
{
    /// <summary>
    /// Reads the built-in catalog's lookup each time the property is read.
    /// </summary>
    public static FrozenDictionary<string, ModuleTarget> moduleTargets => Support.BuiltInModuleCatalog.ModuleTargetLookupValue;
}

// Module functions that ModuleExtensions.cs and Support/BuiltInModuleCatalog.cs call but do not hold.
public static partial class ModuleExtensions
{
    /// The template module: no id, names or properties.
    public static Module TemplateModule() => new(null, Guid.Empty, "", "", "", null, "0.0.0.0", null, null, null, null, null, SetModule.Empty<ModuleDependency>(), SetModule.Empty<string>(),
        null, SetModule.Empty<IdRange>(), null, null, null, null, null, SetModule.Empty<string>(), null, FSharpList<string>.Empty, SetModule.Empty<ModuleVisibility>(),
        null, null, null, SetModule.Empty<PreprocessorSymbol>(), null, null, SetModule.Empty<string>(), SetModule.Empty<string>(), null, null, null, null, null);

    /// A dependency's version constraint: at least its version (AL reads a dependency's version as its minimum), else at least its minVersion.
    public static FSharpOption<VersionConstraint> GetDependencyVersionConstraint(ModuleDependency dependency) =>
        Modules.TryParseVersion(dependency.versionNumber ?? dependency.minimumVersion ?? "") is { } v ? FSharpOption<VersionConstraint>.Some(VersionConstraint.NewAtLeast(v.Value)) : null;

    /// Whether the policy lets users reach the source (download or symbols).
    public static bool AllowsSourceAccess(ResourceExposurePolicy policy) =>
        policy.allowDownloadingSource is { Value: true } || policy.includeSourceInSymbolFile is { Value: true };
}
