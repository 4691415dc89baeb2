/*
 * Models what kind of file a workspace entry is as a two-case sum type: a single shared Module
 * value, or a CompilationUnit that wraps a CompilationUnitType. ModuleFile pairs a file stamp with
 * the result of loading a module. Ordering, equality and hashing on WorkspaceFileType check Tag
 * first and look at the wrapped CompilationUnitType only when both sides are CompilationUnit, so
 * any two Module values compare and hash as equal. ModuleFile equality needs matching stamps
 * before it compares results, and its hash folds both fields together. Both types produce their
 * text through the F# "%+A" structured formatter.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Vallavan.Syntax;

namespace Vallavan.Workspace
{
  [Serializable]
  [DebuggerDisplay("{DebuggerDisplay}")]
  [CompilationMapping(SourceConstructFlags.SumType)]
  public abstract class WorkspaceFileType : IEquatable<WorkspaceFileType>, IStructuralEquatable, IComparable<WorkspaceFileType>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// Internal, so outside code gets instances through the Module property or NewCompilationUnit.
    /// </summary>
    internal WorkspaceFileType() { }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly WorkspaceFileType _unique_Module = new WorkspaceFileType._Module();
    public static WorkspaceFileType Module { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] get => _unique_Module; }
    public bool IsModule => this is WorkspaceFileType._Module;
    [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    public static WorkspaceFileType NewCompilationUnit(CompilationUnitType item) => new CompilationUnit(item);
    public bool IsCompilationUnit => this is WorkspaceFileType.CompilationUnit;
    /// <summary>
    /// Tag is 1 for CompilationUnit and 0 otherwise. CompareTo subtracts tags, so Module sorts
    /// before any CompilationUnit: Module against a unit gives 0 - 1 = -1.
    /// </summary>
    public int Tag => this is WorkspaceFileType.CompilationUnit ? 1 : 0;

    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<WorkspaceFileType, string>>(
        new PrintfFormat<FSharpFunc<WorkspaceFileType, string>, Unit, string, string, WorkspaceFileType>("%+A")).Invoke(this);
    }

    public int CompareTo(WorkspaceFileType obj)
    {
      // A null argument sorts below this instance.
      if (obj == null) return 1;
      int thisTag = Tag;
      int objTag = obj.Tag;
      if (thisTag != objTag) return thisTag - objTag;
      if (this is CompilationUnit unit)
      {
        // This cast cannot fail, because equal tags mean obj is also a CompilationUnit.
        var other = (CompilationUnit)obj;
        return unit.item.CompareTo(other.item, LanguagePrimitives.GenericComparer);
      }
      return 0;
    }

    public int CompareTo(object obj)
    {
      // An argument that is not a WorkspaceFileType makes this cast throw InvalidCastException. A
      // null argument stays null and returns 1.
      return CompareTo((WorkspaceFileType)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
      // Same tag-then-item ordering as the typed overload, but the item comparison uses the
      // supplied comparer instead of the F# generic one.
      var that = (WorkspaceFileType)obj;
      if (that == null) return 1;
      int thisTag = Tag;
      int thatTag = that.Tag;
      if (thisTag != thatTag) return thisTag - thatTag;
      if (this is CompilationUnit unit)
      {
        var other = (CompilationUnit)that;
        return unit.item.CompareTo(other.item, comp);
      }
      return 0;
    }

    public int GetHashCode(IEqualityComparer comp)
    {
      // Module hashes to 0. A CompilationUnit mixes its item's hash with a seed of 1, where (1 <<
      // 6) + (1 >> 2) = 64 + 0 = 64, plus a fixed offset, so its hash differs from the item's own
      // hash.
      if (this is CompilationUnit unit)
      {
        int hash = 1;
        return -1640531527 + (unit.item.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      }
      return 0;
    }

    public sealed override int GetHashCode()
    {
      // Uses the F# generic equality comparer, so the hash is built structurally from the item
      // rather than from the reference.
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(WorkspaceFileType obj, IEqualityComparer comp)
    {
      if (obj == null) return false;
      if (Tag != obj.Tag) return false;
      if (this is CompilationUnit unit)
      {
        var other = (CompilationUnit)obj;
        return unit.item.Equals(other.item, comp);
      }
      return true;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      if (obj is WorkspaceFileType that)
      {
        return Equals(that, comp);
      }
      return false;
    }

    public string DebuggerDisplay
    {
      get
      {
        // Item tags 1 and 2 have their own labels. Any other tag, including 0, is shown as an .al
        // source.
        if (this is CompilationUnit unit)
        {
          switch (unit.item.Tag)
          {
            case 1:
              return "CompilationUnit (SymbolReference.json)";
            case 2:
              return "CompilationUnit (.prism-symbol)";
            default:
              return "CompilationUnit (.al)";
          }
        }
        // Any value that is not a CompilationUnit is labelled as the module case.
        return "Module (app.json)";
      }
    }

    public bool Equals(WorkspaceFileType obj)
    {
      if (obj == null) return false;
      if (Tag != obj.Tag) return false;
      if (this is CompilationUnit unit)
      {
        var other = (CompilationUnit)obj;
        // Unlike the comparer-taking overload, this compares items with the item's own Equals.
        return unit.item.Equals(other.item);
      }
      return true;
    }

    public sealed override bool Equals(object obj)
    {
      if (obj is WorkspaceFileType that)
      {
        return Equals(that);
      }
      return false;
    }

    [Serializable]
    [DebuggerTypeProxy(typeof(WorkspaceFileType.ModuleDebugProxy))]
    [DebuggerDisplay("{DebuggerDisplay}")]
    internal class _Module : WorkspaceFileType
    {
      internal _Module() { }
    }

    [Serializable]
    [DebuggerTypeProxy(typeof(WorkspaceFileType.CompilationUnitDebugProxy))]
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class CompilationUnit: WorkspaceFileType
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly CompilationUnitType item;
      internal CompilationUnit(CompilationUnitType item)
      {
        this.item = item;
      }
      [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
      public CompilationUnitType Item => item;
    }

    /// <summary>
    /// Has no public members, so a Module shows nothing to expand in debugger views.
    /// </summary>
    internal class ModuleDebugProxy
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal WorkspaceFileType._Module _obj;
      public ModuleDebugProxy(WorkspaceFileType._Module obj)
      {
        _obj = obj;
      }
    }

    /// <summary>
    /// Shows the hidden item field as Item when a CompilationUnit is inspected in the debugger.
    /// </summary>
    internal class CompilationUnitDebugProxy
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal WorkspaceFileType.CompilationUnit _obj;
      public CompilationUnitDebugProxy(WorkspaceFileType.CompilationUnit obj)
      {
        _obj = obj;
      }
      public CompilationUnitType Item => _obj.item;
    }
  }

  /// <summary>
  /// Record that pairs a file stamp with either a loaded Module or the Exception raised while
  /// loading it, so a failure is stored next to its stamp rather than thrown.
  /// </summary>
  [Serializable]
  [DebuggerDisplay("{Filestamp}")]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class ModuleFile : IEquatable<ModuleFile>, IStructuralEquatable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Vallavan.Workspace.FileStamp fileStamp;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Microsoft.FSharp.Core.FSharpResult<Vallavan.Workspace.Module, System.Exception> moduleResult;

    public ModuleFile(Vallavan.Workspace.FileStamp filestamp, Microsoft.FSharp.Core.FSharpResult<Vallavan.Workspace.Module, System.Exception> module)
    {
      fileStamp = filestamp;
      moduleResult = module;
    }

    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ModuleFile, string>>(
        new PrintfFormat<FSharpFunc<ModuleFile, string>, Unit, string, string, ModuleFile>("%+A")).Invoke(this);
    }

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public FileStamp Filestamp => fileStamp;
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public Microsoft.FSharp.Core.FSharpResult<Vallavan.Workspace.Module, System.Exception> Module => moduleResult;

    public int GetHashCode(IEqualityComparer comp)
    {
      // Folds fields starting from 0, result first, then stamp. Each step adds the field hash, the
      // running hash mixed as (hash << 6) + (hash >> 2), and a fixed offset. The first step, with
      // hash 0, gives offset plus the result's hash.
      int hash = 0;
      hash = -1640531527 + (moduleResult.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (fileStamp.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      return hash;
    }

    public sealed override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(ModuleFile obj, IEqualityComparer comp)
    {
      if (obj == null) return false;
      // Stamps are compared first, so the results are compared only when the stamps match.
      if (fileStamp.Equals(obj.fileStamp, comp))
      {
        return moduleResult.Equals(obj.moduleResult, comp);
      }
      return false;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      if (obj is ModuleFile that)
      {
        return Equals(that, comp);
      }
      return false;
    }

    public bool Equals(ModuleFile obj)
    {
      if (obj == null) return false;
      if (fileStamp.Equals(obj.fileStamp))
      {
        // The result is compared with F# generic structural equality, while the stamp uses its own
        // Equals.
        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(moduleResult, obj.moduleResult);
      }
      return false;
    }

    public sealed override bool Equals(object obj)
    {
      // Any object that is not a ModuleFile, including null, is unequal.
      if (obj is ModuleFile that)
      {
        return Equals(that);
      }
      return false;
    }
  }
}
