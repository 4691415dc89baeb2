/*
 * Builds the fixed module records the workspace code relies on: three basic records for System,
 * System Application and Application, a Base Application record that depends on System
 * Application, a placeholder module for workspaces without app.json files, two false flags, a
 * default target of Cloud, and a case-insensitive lookup from target names to targets. Each value
 * has a Create method, a small FSharpFunc factory that calls it, and a Lazy built from that
 * factory. The static constructor then reads every Lazy at once, so all values exist once the
 * class is first touched, and stores them in the matching Value fields.
 */
using System;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Workspace;

namespace Support;

/// <summary>
/// Each value is exposed twice: as a Lazy through the property of the same name, and as an
/// already-computed result in the matching Value field. Both give the same result, because the
/// static constructor forces every Lazy.
/// </summary>
internal static class BuiltInModuleCatalog
{
    /// <summary>
    /// The Lazy fields are filled first in the static constructor, because reading them through
    /// their properties before assignment would find null.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Lazy<BasicModuleData> SystemModuleDataLazy;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Lazy<BasicModuleData> SystemApplicationModuleDataLazy;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Lazy<BasicModuleData> ApplicationModuleDataLazy;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Lazy<BasicModuleData> BaseApplicationModuleDataLazy;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Lazy<Module> ArtificialModuleLazy;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Lazy<bool> FirstFlagLazy;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Lazy<ModuleTarget> DefaultModuleTargetLazy;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Lazy<bool> SecondFlagLazy;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Lazy<FrozenDictionary<string, ModuleTarget>> ModuleTargetLookupLazy;
    /// <summary>
    /// Copies of each Lazy's result, taken in the static constructor right after the Lazy fields
    /// are set.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly BasicModuleData SystemModuleDataValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly BasicModuleData SystemApplicationModuleDataValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly BasicModuleData ApplicationModuleDataValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly BasicModuleData BaseApplicationModuleDataValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Module ArtificialModuleValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly bool FirstFlagValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly ModuleTarget DefaultModuleTargetValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly bool SecondFlagValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly FrozenDictionary<string, ModuleTarget> ModuleTargetLookupValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int LoadCount;

    /// <summary>
    /// Returns a System record that lists a dependency on its own id, marked with
    /// DependencyMagic.System and version 15.0.0.0.
    /// </summary>
    internal static BasicModuleData CreateSystemModuleData()
    {
        // This first record has no dependency and only supplies the id for the dependency built
        // next.
        BasicModuleData data = new BasicModuleData(new Guid("8874ed3a-0643-4247-9ced-7a7002f7135d"), "System", "Microsoft", null);
        ModuleDependency dependency = new ModuleDependency(data.id, "System", "Microsoft", null, "15.0.0.0", null, FSharpOption<DependencyMagic>.Some(DependencyMagic.System));
        // Same id, name and publisher as the first record, now with the self-dependency attached.
        return new BasicModuleData(data.id, "System", "Microsoft", FSharpOption<ModuleDependency>.Some(dependency));
    }

    /// <summary>
    /// The CompilationMapping attribute from FSharp.Core marks this property as a module value. The
    /// same applies to the other Lazy properties.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Lazy<BasicModuleData> SystemModuleData { get { return SystemModuleDataLazy; } }

    internal static BasicModuleData CreateSystemApplicationModuleData()
    { return new BasicModuleData(new Guid("63ca2fa4-4f03-4f2b-a480-172fef340d3f"), "System Application", "Microsoft", null); }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Lazy<BasicModuleData> SystemApplicationModuleData { get { return SystemApplicationModuleDataLazy; } }

    internal static BasicModuleData CreateApplicationModuleData()
    { return new BasicModuleData(new Guid("c1335042-3002-4257-bf8a-75c898ccb1b8"), "Application", "Microsoft", null); }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Lazy<BasicModuleData> ApplicationModuleData { get { return ApplicationModuleDataLazy; } }

    /// <summary>
    /// Builds Base Application with one dependency on System Application, whose id, name and
    /// publisher are copied. Version and the other optional parts of that dependency are left null.
    /// </summary>
    internal static BasicModuleData CreateBaseApplicationModuleData()
    {
        // Reads another Lazy, so SystemApplicationModuleDataLazy must already be assigned when
        // this runs. The static constructor assigns it before forcing this one.
        BasicModuleData systemApplication = SystemApplicationModuleData.Value;
        ModuleDependency dependency = new ModuleDependency(systemApplication.id, systemApplication.name, systemApplication.publisher, null, null, null, null);
        return new BasicModuleData(new Guid("437dbf0e-84ff-417a-965d-ed2bb9650972"), "Base Application", "Microsoft", FSharpOption<ModuleDependency>.Some(dependency));
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Lazy<BasicModuleData> BaseApplicationModuleData { get { return BaseApplicationModuleDataLazy; } }

    /// <summary>
    /// Starts from TemplateModule and keeps most template fields unchanged. It replaces the id,
    /// name, publisher, description, brief text, dependencies, version and runtime version, and
    /// sets one optional bool to true.
    /// </summary>
    internal static Module CreateArtificialModule()
    {
        const string description = "Artificial module used for as a placeholder for directory workspaces without any app.json files.";
        // Only the template's fields are read. The returned Module is a new instance, so changes
        // to the template fields must be made in TemplateModule.
        Module template = ModuleExtensions.TemplateModule();
        Guid id = new Guid("054935ad-3a12-4346-9d37-4cb86a6b5c16");
        FSharpOption<string> brief = FSharpOption<string>.Some(description);
        FSharpOption<string> runtimeVersion = FSharpOption<string>.Some("0.0.0.0");
        FSharpOption<string> version = FSharpOption<string>.Some("0.0.0.0");
        // Arguments are positional. Inserting or reordering a Module constructor parameter shifts
        // every template field after it, so this call must be checked against the constructor. The
        // placeholder has no dependencies, and both of its version strings are 0.0.0.0.
        return new Module(
            null, id, "Artificial", "Vallavan", description, brief,
            template.version, template.property7, template.property8, template.property9, template.property10, template.property11,
            SetModule.Empty<ModuleDependency>(), template.property13, version, template.property15,
            FSharpOption<bool>.Some(true),
            template.resourceExposurePolicy, template.target, template.property19, template.property20, template.property21, template.property22,
            template.property23, template.property24, template.property25, runtimeVersion,
            template.propagateDependencies, template.property28, template.property29, template.property30, template.property31, template.property32,
            template.property33, template.property34, template.property35, template.property36, template.property37);
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Lazy<Module> ArtificialModule { get { return ArtificialModuleLazy; } }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Lazy<bool> FirstFlag { get { return FirstFlagLazy; } }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Lazy<ModuleTarget> DefaultModuleTarget { get { return DefaultModuleTargetLazy; } }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Lazy<bool> SecondFlag { get { return SecondFlagLazy; } }

    /// <summary>
    /// Maps target names to ModuleTarget values without regard to case. For example, "cloud" gives
    /// Cloud, and both "ONPREM" and "onpremise" give OnPremise. A name with surrounding spaces, or
    /// any other spelling, is not found.
    /// </summary>
    internal static FrozenDictionary<string, ModuleTarget> CreateModuleTargetLookup()
    {
        StringComparer comparer = StringComparer.OrdinalIgnoreCase;
        Dictionary<string, ModuleTarget> targets = new Dictionary<string, ModuleTarget>(comparer);
        targets["Cloud"] = ModuleTarget.Cloud;
        targets["OnPremise"] = ModuleTarget.OnPremise;
        // Second spelling for the same target, so the dictionary has three keys but only two
        // distinct values.
        targets["OnPrem"] = ModuleTarget.OnPremise;
        // The comparer is passed again so that the frozen, read-only copy keeps the
        // case-insensitive matching of the builder dictionary.
        return targets.ToFrozenDictionary(comparer);
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Lazy<FrozenDictionary<string, ModuleTarget>> ModuleTargetLookup { get { return ModuleTargetLookupLazy; } }

    /// <summary>
    /// Runs once, on first use of the class. Every Lazy is created before any is forced.
    /// </summary>
    static BuiltInModuleCatalog()
    {
        SystemModuleDataLazy = LazyExtensions.Create<BasicModuleData>(SystemModuleFactory.Instance);
        SystemApplicationModuleDataLazy = LazyExtensions.Create<BasicModuleData>(SystemApplicationModuleFactory.Instance);
        ApplicationModuleDataLazy = LazyExtensions.Create<BasicModuleData>(ApplicationModuleFactory.Instance);
        BaseApplicationModuleDataLazy = LazyExtensions.Create<BasicModuleData>(BaseApplicationModuleFactory.Instance);
        ArtificialModuleLazy = LazyExtensions.Create<Module>(ArtificialModuleFactory.Instance);
        FirstFlagLazy = LazyExtensions.Create<bool>(FirstFlagFactory.Instance);
        DefaultModuleTargetLazy = LazyExtensions.Create<ModuleTarget>(DefaultModuleTargetFactory.Instance);
        SecondFlagLazy = LazyExtensions.Create<bool>(SecondFlagFactory.Instance);
        ModuleTargetLookupLazy = LazyExtensions.Create<FrozenDictionary<string, ModuleTarget>>(ModuleTargetLookupFactory.Instance);
        // Forcing happens in declaration order. Base Application is forced after System
        // Application, and it would force that value itself if the order changed, since the Lazy
        // already exists.
        SystemModuleDataValue = SystemModuleData.Value;
        SystemApplicationModuleDataValue = SystemApplicationModuleData.Value;
        ApplicationModuleDataValue = ApplicationModuleData.Value;
        BaseApplicationModuleDataValue = BaseApplicationModuleData.Value;
        ArtificialModuleValue = ArtificialModule.Value;
        FirstFlagValue = FirstFlag.Value;
        DefaultModuleTargetValue = DefaultModuleTarget.Value;
        SecondFlagValue = SecondFlag.Value;
        ModuleTargetLookupValue = ModuleTargetLookup.Value;
    }

    /// <summary>
    /// Each factory below is a singleton FSharpFunc that ignores its Unit argument and returns one
    /// catalog value. LazyExtensions.Create turns it into the matching Lazy.
    /// </summary>
    [Serializable]
    internal sealed class SystemModuleFactory : FSharpFunc<Unit, BasicModuleData>
    {
        internal static readonly SystemModuleFactory Instance = new SystemModuleFactory();

        [DebuggerNonUserCode]
        internal SystemModuleFactory() { }

        /// <summary>
        /// Builds a fresh record on each call. The Lazy calls it only once, so the catalog holds a
        /// single result.
        /// </summary>
        public override BasicModuleData Invoke(Unit unit) { return CreateSystemModuleData(); }
    }

    [Serializable]
    internal sealed class SystemApplicationModuleFactory : FSharpFunc<Unit, BasicModuleData>
    {
        internal static readonly SystemApplicationModuleFactory Instance = new SystemApplicationModuleFactory();

        [DebuggerNonUserCode]
        internal SystemApplicationModuleFactory() { }

        public override BasicModuleData Invoke(Unit unit) { return CreateSystemApplicationModuleData(); }
    }

    [Serializable]
    internal sealed class ApplicationModuleFactory : FSharpFunc<Unit, BasicModuleData>
    {
        internal static readonly ApplicationModuleFactory Instance = new ApplicationModuleFactory();

        [DebuggerNonUserCode]
        internal ApplicationModuleFactory() { }

        public override BasicModuleData Invoke(Unit unit) { return CreateApplicationModuleData(); }
    }

    [Serializable]
    internal sealed class BaseApplicationModuleFactory : FSharpFunc<Unit, BasicModuleData>
    {
        internal static readonly BaseApplicationModuleFactory Instance = new BaseApplicationModuleFactory();

        [DebuggerNonUserCode]
        internal BaseApplicationModuleFactory() { }

        public override BasicModuleData Invoke(Unit unit) { return CreateBaseApplicationModuleData(); }
    }

    [Serializable]
    internal sealed class ArtificialModuleFactory : FSharpFunc<Unit, Module>
    {
        internal static readonly ArtificialModuleFactory Instance = new ArtificialModuleFactory();

        [DebuggerNonUserCode]
        internal ArtificialModuleFactory() { }

        public override Module Invoke(Unit unit) { return CreateArtificialModule(); }
    }

    [Serializable]
    internal sealed class FirstFlagFactory : FSharpFunc<Unit, bool>
    {
        internal static readonly FirstFlagFactory Instance = new FirstFlagFactory();

        [DebuggerNonUserCode]
        internal FirstFlagFactory() { }

        /// <summary>
        /// FirstFlag is the constant false and does not depend on the workspace.
        /// </summary>
        public override bool Invoke(Unit unit) { return false; }
    }

    [Serializable]
    internal sealed class DefaultModuleTargetFactory : FSharpFunc<Unit, ModuleTarget>
    {
        internal static readonly DefaultModuleTargetFactory Instance = new DefaultModuleTargetFactory();

        [DebuggerNonUserCode]
        internal DefaultModuleTargetFactory() { }

        /// <summary>
        /// DefaultModuleTarget is always Cloud. It matches the "Cloud" entry of the lookup, not
        /// either OnPremise spelling.
        /// </summary>
        public override ModuleTarget Invoke(Unit unit) { return ModuleTarget.Cloud; }
    }

    [Serializable]
    internal sealed class SecondFlagFactory : FSharpFunc<Unit, bool>
    {
        internal static readonly SecondFlagFactory Instance = new SecondFlagFactory();

        [DebuggerNonUserCode]
        internal SecondFlagFactory() { }

        /// <summary>
        /// SecondFlag is also the constant false, separate from FirstFlag.
        /// </summary>
        public override bool Invoke(Unit unit) { return false; }
    }

    [Serializable]
    internal sealed class ModuleTargetLookupFactory : FSharpFunc<Unit, FrozenDictionary<string, ModuleTarget>>
    {
        internal static readonly ModuleTargetLookupFactory Instance = new ModuleTargetLookupFactory();

        [DebuggerNonUserCode]
        internal ModuleTargetLookupFactory() { }

        /// <summary>
        /// Builds a new frozen dictionary per call. Through the Lazy, the catalog keeps exactly one
        /// of them.
        /// </summary>
        public override FrozenDictionary<string, ModuleTarget> Invoke(Unit unit) { return CreateModuleTargetLookup(); }
    }
}
