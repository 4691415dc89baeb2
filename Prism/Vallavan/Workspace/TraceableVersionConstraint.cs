/*
 * Pairs a version constraint with where it came from: a module's own version (Intrinsic), an
 * application's minimum version (Application) or a declared dependency (Dependency). The three
 * cases are nested subclasses of an abstract base laid out as an F# sum type. The From* factories
 * derive a constraint from a Module and build the matching case through the New* methods. The
 * shared properties switch on the runtime case to reach fields whose positions differ per case,
 * and equality checks Tag before handing the fields to StructuralEqualityHelper.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Support;

namespace Vallavan.Workspace;

/// <summary>
/// Specifies version constraint information for an intrinsic module, an 
/// application or a module dependency.
/// </summary>
[Serializable]
[RequireQualifiedAccess]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[CompilationMapping(SourceConstructFlags.SumType)]
public abstract partial class TraceableVersionConstraint : IEquatable<TraceableVersionConstraint>, IStructuralEquatable {
  /// <summary>
  /// The constraint is pinned to exactly the module's own version, so an intrinsic constraint never
  /// admits a range.
  /// </summary>
  public static TraceableVersionConstraint FromIntrinsic(FilePath path, Module moduleDefinition) {
    return NewIntrinsic(path, moduleDefinition, VersionConstraint.NewExact(moduleDefinition.GetVersion()));
  }

  public static FSharpOption<TraceableVersionConstraint> FromApplication(FilePath path, Module moduleDefinition, ModuleSource source) {
    var versionConstraint = ModuleExtensions.GetMinimumVersionConstraint(moduleDefinition);
    // Returns None instead of throwing when the module declares no minimum version, unlike
    // FromDependency, so callers must handle the empty case.
    return versionConstraint is not null
      ? FSharpOption<TraceableVersionConstraint>.Some(NewApplication(path, moduleDefinition, versionConstraint.Value, source))
      : FSharpOption<TraceableVersionConstraint>.None;
  }

  public static TraceableVersionConstraint FromDependency(FilePath path, Module moduleDefinition, ModuleDependency dependency, ModuleSource source) {
    // The dependency must be one of the module's declared Dependencies; a dependency from some
    // other module is rejected with a plain Exception.
    if (!moduleDefinition.Dependencies.Contains(dependency))
      throw new Exception("Attempt to create TraceableVersionConstraint from dependency not found in module definition.");

    var constraint = ModuleExtensions.GetDependencyVersionConstraint(dependency);

    // A dependency that declares no version constraint is an error here, not None as in
    // FromApplication.
    if (constraint is null)
      throw new Exception("Attempt to create TraceableVersionConstraint from dependency without version constraint");

    return NewDependency(path, moduleDefinition, dependency, constraint.Value, source);
  }

  /// <summary>
  /// The default arm casts to Intrinsic, so any instance that is neither Application nor Dependency
  /// is treated as Intrinsic; a different subclass would fail the cast.
  /// </summary>
  public FilePath SourcePath => this switch {
    TraceableVersionConstraint.Application application => application.item1,
    TraceableVersionConstraint.Dependency dependency => dependency.item1,
    _ => ((Intrinsic)this).item1
  };

  /// <summary>
  /// Intrinsic stores no source, so it reports ModuleSource.Workspace.
  /// </summary>
  public ModuleSource ModuleSource => this switch {
    TraceableVersionConstraint.Application application => application.item4,
    TraceableVersionConstraint.Dependency dependency => dependency.item5,
    _ => ModuleSource.Workspace
  };

  public Module SourceModule => this switch {
    TraceableVersionConstraint.Application application => application.item2,
    TraceableVersionConstraint.Dependency dependency => dependency.item2,
    _ => ((Intrinsic)this).item2
  };

  /// <summary>
  /// The constraint is item3 for Application and Intrinsic but item4 for Dependency, because
  /// Dependency keeps its ModuleDependency in item3.
  /// </summary>
  public VersionConstraint Constraint => this switch {
    TraceableVersionConstraint.Application application => application.item3,
    TraceableVersionConstraint.Dependency dependency => dependency.item4,
    _ => ((Intrinsic)this).item3
  };

  /// <summary>
  /// The internal constructor keeps new cases from being declared outside this assembly.
  /// </summary>
  internal TraceableVersionConstraint() { }

  /// <summary>
  /// The case index in each attribute (0, 1, 2) matches the value Tag returns for that case.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
  public static TraceableVersionConstraint NewIntrinsic(FilePath item1, Module item2, VersionConstraint item3) {
    return new Intrinsic(item1, item2, item3);
  }

  [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
  public static TraceableVersionConstraint NewApplication(FilePath item1, Module item2, VersionConstraint item3, ModuleSource item4) {
    return new Application(item1, item2, item3, item4);
  }

  [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
  public static TraceableVersionConstraint NewDependency(FilePath item1, Module item2, ModuleDependency item3, VersionConstraint item4, ModuleSource item5) {
    return new Dependency(item1, item2, item3, item4, item5);
  }

  public bool IsIntrinsic => this is Intrinsic;

  public bool IsApplication => this is Application;

  public bool IsDependency => this is Dependency;

  /// <summary>
  /// Equality compares Tag first, so two cases with equal-looking fields never compare equal;
  /// Intrinsic is the fallback 0.
  /// </summary>
  public int Tag => this switch {
    Dependency => 2,
    Application => 1,
    _ => 0
  };

  /// <summary>
  /// The debugger display and ToString both render with F# structured %A formatting, the debugger
  /// variant with extra format flags.
  /// </summary>
  internal object __DebugDisplay() =>
    ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TraceableVersionConstraint, string>>(
      new PrintfFormat<FSharpFunc<TraceableVersionConstraint, string>, Unit, string, string, TraceableVersionConstraint>("%+0.8A")).Invoke(this);

  public override string ToString() =>
    ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TraceableVersionConstraint, string>>(
      new PrintfFormat<FSharpFunc<TraceableVersionConstraint, string>, Unit, string, string, TraceableVersionConstraint>("%+A")).Invoke(this);

  /// <summary>
  /// Hashing goes through StructuralEqualityHelper with the supplied comparer, which lets a
  /// caller-chosen comparer govern how the fields are hashed.
  /// </summary>
  public int GetHashCode(IEqualityComparer comp) => this switch {
    TraceableVersionConstraint __ => StructuralEqualityHelper.ComputeHashCode(comp, __, null),
    _ => 0
  };

  /// <summary>
  /// The parameterless hash runs through F#'s generic equality comparer.
  /// </summary>
  public override sealed int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

  /// <summary>
  /// Example: an Application and a Dependency sharing path, module and constraint have Tags 1 and
  /// 2, so this returns false without looking at fields; a null obj also yields false.
  /// </summary>
  public bool Equals(TraceableVersionConstraint? obj, IEqualityComparer comp) => this switch {
    TraceableVersionConstraint x => obj switch {
      TraceableVersionConstraint y when x.Tag == y.Tag => StructuralEqualityHelper.EqualsWithComparer(x, y, comp, null),
      _ => false
    },
    _ => obj is null
  };

  /// <summary>
  /// The `as` cast turns any object of another type into null, which then compares unequal.
  /// </summary>
  public bool Equals(object? obj, IEqualityComparer comp) => this.Equals(obj as TraceableVersionConstraint, comp);

  /// <summary>
  /// Writes a heading line, then an indented block with the case's details, ending with the
  /// constraint's own summary from SummarizeConstraints.
  /// </summary>
  public void Write(ILogWriter writer) {
    switch (this) {
      case Application application:
        // The fields are copied to locals so the lambda passed to Indent captures them.
        VersionConstraint versionConstraint = application.item3;
        ModuleSource source = application.item4;
        FilePath path = application.item1;
        Module module = application.item2;
        writer.AtInformation("Application dependency version constraint");
        // FuncConvert.FromAction wraps the C# lambda as the F# function Indent expects; everything
        // written inside it is indented under the heading.
        writer.Indent(FuncConvert.FromAction(() => {
          writer.AtInformation($"Source: {source}");
          writer.AtInformation($"Module path: {path}");
          // Module and dependency definitions are written with Atom, the other lines at
          // information level.
          writer.Atom($"Module definition: {module}");
          versionConstraint.SummarizeConstraints(writer);
        }));
        break;
      case Dependency dependency:
        versionConstraint = dependency.item4;
        source = dependency.item5;
        path = dependency.item1;
        module = dependency.item2;
        ModuleDependency item = dependency.item3;
        writer.AtInformation("Dependency version constraint");
        writer.Indent(FuncConvert.FromAction(() => {
          writer.AtInformation($"Source: {source}");
          writer.AtInformation($"Module path: {path}");
          writer.Atom($"Module definition: {module}");
          writer.Atom($"Dependency definition: {item}");
          versionConstraint.SummarizeConstraints(writer);
        }));
        break;
      // Intrinsic has no ModuleSource, so this branch writes no Source line.
      default:
        Intrinsic intrinsic = (Intrinsic)this;
        versionConstraint = intrinsic.item3;
        path = intrinsic.item1;
        module = intrinsic.item2;
        writer.AtInformation("Intrinsic version constraint");
        writer.Indent(FuncConvert.FromAction(() => {
          writer.AtInformation($"Module path: {path}");
          writer.Atom($"Module definition: {module}");
          versionConstraint.SummarizeConstraints(writer);
        }));
        break;
    }
  }

  /// <summary>
  /// Delegates to TraceableVersionConstraintEqualityComparer.Strict rather than to this type's
  /// structural Equals.
  /// </summary>
  public bool IsEquivalentTo(TraceableVersionConstraint that) {
    return TraceableVersionConstraintEqualityComparer.Strict.Equals(this, that);
  }

  /// <summary>
  /// Same Tag gate as the comparer overload, but fields are compared with
  /// StructuralEqualityHelper's default comparison.
  /// </summary>
  public bool Equals(TraceableVersionConstraint? obj) => this switch {
    TraceableVersionConstraint x => obj switch {
      TraceableVersionConstraint y when x.Tag == y.Tag => StructuralEqualityHelper.EqualsDefault(x, y, null),
      _ => false
    },
    _ => obj is null
  };

  /// <summary>
  /// Sealed, so no case can override equality away from the Tag-then-structure rule.
  /// </summary>
  public sealed override bool Equals(object? obj) => Equals(obj as TraceableVersionConstraint);

  [Serializable]
  [DebuggerTypeProxy(typeof(IntrinsicDebugView))]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  public class Intrinsic : TraceableVersionConstraint {
    internal readonly FilePath item1;
    internal readonly Module item2;
    internal readonly VersionConstraint item3;

    internal Intrinsic(FilePath item1, Module item2, VersionConstraint item3) {
      this.item1 = item1;
      this.item2 = item2;
      this.item3 = item3;
    }

    /// <summary>
    /// Each attribute gives the case index and field position that F# reflection uses to read the
    /// union's fields.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
    public FilePath Item1 => item1;

    [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
    public Module Item2 => item2;

    [CompilationMapping(SourceConstructFlags.Field, 0, 2)]
    public VersionConstraint Item3 => item3;
  }

  [Serializable]
  [DebuggerTypeProxy(typeof(ApplicationDebugView))]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  public class Application : TraceableVersionConstraint {
    internal readonly FilePath item1;
    internal readonly Module item2;
    internal readonly VersionConstraint item3;
    internal readonly ModuleSource item4;

    internal Application(FilePath item1, Module item2, VersionConstraint item3, ModuleSource item4) {
      this.item1 = item1;
      this.item2 = item2;
      this.item3 = item3;
      this.item4 = item4;
    }

    [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
    public FilePath Item1 => item1;

    [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
    public Module Item2 => item2;

    [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
    public VersionConstraint Item3 => item3;

    [CompilationMapping(SourceConstructFlags.Field, 1, 3)]
    public ModuleSource Item4 => item4;
  }

  [Serializable]
  [DebuggerTypeProxy(typeof(DependencyDebugView))]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  public class Dependency : TraceableVersionConstraint {
    internal readonly FilePath item1;
    internal readonly Module item2;
    internal readonly ModuleDependency item3;
    internal readonly VersionConstraint item4;
    internal readonly ModuleSource item5;

    internal Dependency(FilePath item1, Module item2, ModuleDependency item3, VersionConstraint item4, ModuleSource item5) {
      this.item1 = item1;
      this.item2 = item2;
      this.item3 = item3;
      this.item4 = item4;
      this.item5 = item5;
    }

    [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
    public FilePath Item1 => item1;

    [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
    public Module Item2 => item2;

    [CompilationMapping(SourceConstructFlags.Field, 2, 2)]
    public ModuleDependency Item3 => item3;

    [CompilationMapping(SourceConstructFlags.Field, 2, 3)]
    public VersionConstraint Item4 => item4;

    [CompilationMapping(SourceConstructFlags.Field, 2, 4)]
    public ModuleSource Item5 => item5;
  }

  /// <summary>
  /// Each debug view exposes a case's fields as Item properties; the wrapped object is hidden from
  /// the debugger so only those properties appear.
  /// </summary>
  internal class IntrinsicDebugView {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Intrinsic _obj;

    public IntrinsicDebugView(Intrinsic obj) {
      _obj = obj;
    }

    public FilePath Item1 => _obj.item1;

    public Module Item2 => _obj.item2;

    public VersionConstraint Item3 => _obj.item3;
  }

  /// <summary>
  /// Shows the four Application fields in the debugger.
  /// </summary>
  internal class ApplicationDebugView {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Application _obj;

    public ApplicationDebugView(Application obj) {
      _obj = obj;
    }

    public FilePath Item1 => _obj.item1;

    public Module Item2 => _obj.item2;

    public VersionConstraint Item3 => _obj.item3;

    public ModuleSource Item4 => _obj.item4;
  }

  /// <summary>
  /// Shows all five Dependency fields, including the ModuleDependency that the base properties do
  /// not expose.
  /// </summary>
  internal class DependencyDebugView {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Dependency _obj;

    public DependencyDebugView(Dependency obj) {
      _obj = obj;
    }

    public FilePath Item1 => _obj.item1;

    public Module Item2 => _obj.item2;

    public ModuleDependency Item3 => _obj.item3;

    public VersionConstraint Item4 => _obj.item4;

    public ModuleSource Item5 => _obj.item5;
  }
}
