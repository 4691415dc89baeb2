/*
 * Checks how version constraints combine and conflict, and how module references and dependencies
 * compare. ModuleOf builds one module template with a single minimum-version dependency on
 * Modules.BaseApplication. Exact wraps that module as a constraint on its own version, and AtLeast
 * wraps it as a constraint taken from its dependency. Resolve folds any number of these into
 * ResolvableVersionConstraints and returns either the combined constraint or the conflict.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.FileSystem;
using Vallavan.Prism.BcService;
using Vallavan.Workspace;

namespace Prism.Tests;

public class WorkspaceModelTests
{
    static readonly FilePath AppJson = FilePath.New("app", "app.json");

    // A module of the given version: application 22.0.0.0 or later, depending on Base Application 22.1.0.0 or later.
    static Module ModuleOf(string version) => ModuleExtensions.WithDependency(
        new Module(null, Guid.NewGuid(), "App", "Me", "", null, version, null, null, null, null, null, SetModule.Empty<ModuleDependency>(), SetModule.Empty<string>(),
            null, SetModule.Empty<IdRange>(), null, null, null, null, null, SetModule.Empty<string>(), null, FSharpList<string>.Empty, SetModule.Empty<ModuleVisibility>(),
            null, FSharpOption<string>.Some("22.0.0.0"), null, SetModule.Empty<Vallavan.Syntax.PreprocessorSymbol>(), null, null, SetModule.Empty<string>(),
            SetModule.Empty<string>(), null, null, null, null, null),
        new ModuleDependency(Modules.BaseApplication.Id, "Base Application", "Microsoft", "22.1.0.0", null, null, null));

    static TraceableVersionConstraint Exact(string version) => TraceableVersionConstraint.FromIntrinsic(AppJson, ModuleOf(version));

    static TraceableVersionConstraint AtLeast(Module module) =>
        TraceableVersionConstraint.FromDependency(AppJson, module, SeqModule.Head(module.Dependencies), ModuleSource.Workspace);

    /// <summary>
    /// Starts from an empty list and adds the constraints in argument order; with no arguments the
    /// result is the Unconstrained error.
    /// </summary>
    static FSharpResult<VersionConstraint, VersionConstraintsConflict> Resolve(params TraceableVersionConstraint[] constraints)
    {
        var resolvable = new ResolvableVersionConstraints(FSharpList<TraceableVersionConstraint>.Empty);
        foreach (var c in constraints) resolvable = resolvable.Add(FSharpOption<TraceableVersionConstraint>.Some(c));
        return resolvable.Resolve;
    }

    [Fact]
    public void VersionConstraintsMatchAsAlDependencyVersions()
    {
        var dependent = ModuleOf("1.0.0.0");
        Assert.Equal(VersionConstraint.NewAtLeast(new Version(22, 1, 0, 0)), ModuleExtensions.GetDependencyVersionConstraint(SeqModule.Head(dependent.Dependencies)).Value);
        Assert.Equal(VersionConstraint.NewAtLeast(new Version(22, 0, 0, 0)), ModuleExtensions.GetMinimumVersionConstraint(dependent).Value);

        var minimums = Resolve(AtLeast(dependent), AtLeast(ModuleOf("2.0.0.0")));
        Assert.Equal(VersionConstraint.NewAtLeast(new Version(22, 1, 0, 0)), minimums.ResultValue);
        Assert.Equal(VersionConstraint.NewExact(new Version(22, 5, 0, 0)), Resolve(AtLeast(dependent), Exact("22.5.0.0")).ResultValue);
        Assert.Equal(VersionConstraint.NewExact(new Version(22, 1, 0, 0)), Resolve(Exact("22.1.0.0"), AtLeast(dependent), Exact("22.1.0.0")).ResultValue);
    }

    [Fact]
    public void VersionConstraintsConflictAsAlDependencyVersions()
    {
        var dependent = ModuleOf("1.0.0.0");
        var below = Resolve(AtLeast(dependent), Exact("22.0.0.0"));
        Assert.True(below.IsError && below.ErrorValue.IsExactVersionBelowTopMinimumVersion);
        var twoExact = Resolve(Exact("22.1.0.0"), Exact("22.2.0.0"));
        Assert.True(twoExact.IsError && twoExact.ErrorValue.IsMultipleExactVersions);
        Assert.True(Resolve().ErrorValue.IsUnconstrained);
    }

    [Fact]
    public void ModuleReferencesCompareByIdNamePublisherAndVersion()
    {
        var id = Guid.NewGuid();
        // References compare by value, and Application is a case of its own; a set built from
        // three references, one of them repeated, keeps two.
        Assert.Equal(ModuleRef.NewModuleId(id), ModuleRef.NewModuleId(id));
        Assert.NotEqual(ModuleRef.NewModuleId(id), ModuleRef.NewModuleId(Guid.NewGuid()));
        Assert.NotEqual(ModuleRef.Application, ModuleRef.NewModuleId(Guid.Empty));
        Assert.True(SetModule.OfSeq(new[] { ModuleRef.NewModuleId(id), ModuleRef.Application, ModuleRef.NewModuleId(id) }).Count == 2);

        var module = ModuleOf("1.0.0.0");
        Assert.True(ModuleExtensions.MatchesModuleRef(module, ModuleRef.NewModuleId(module.Id)));
        Assert.False(ModuleExtensions.MatchesModuleRef(module, ModuleRef.Application));
        Assert.True(ModuleExtensions.MatchesModuleRef(Modules.Artificial, ModuleRef.NewModuleId(new Guid("054935ad-3a12-4346-9d37-4cb86a6b5c16"))));

        ModuleDependency Dep(Guid g, string name, string publisher, string version) => new(g, name, publisher, version, null, null, null);
        var a = Dep(id, "A", "P", "1.0.0.0");
        Assert.Equal(a, Dep(id, "A", "P", "1.0.0.0"));
        // With equal ids, a dependency that is lower in name alone, in publisher alone or in
        // version alone compares lower; a different id alone already makes the comparison
        // non-zero.
        Assert.True(a.CompareTo(Dep(id, "B", "P", "1.0.0.0")) < 0);
        Assert.True(a.CompareTo(Dep(id, "A", "Q", "1.0.0.0")) < 0);
        Assert.True(a.CompareTo(Dep(id, "A", "P", "2.0.0.0")) < 0);
        Assert.NotEqual(0, a.CompareTo(Dep(Guid.NewGuid(), "A", "P", "1.0.0.0")));
    }
}
