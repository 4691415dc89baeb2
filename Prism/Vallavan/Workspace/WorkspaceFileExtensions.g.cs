using Vallavan.FileSystem;
using Vallavan.Syntax;
using Vallavan.Basis;
using System;
using System.Linq;
using System.IO;
using System.Collections.Immutable;
using System.Runtime.ExceptionServices;
using System.Diagnostics;


namespace Vallavan.Workspace;

using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

/// <summary>
/// Methods of WorkspaceFile
/// </summary>
[Microsoft.FSharp.Core.AutoOpen]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
public static partial class WorkspaceFileExtensions
{
  /// <summary>
  /// File stamp of the workspace file.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 0 })]
  public static FileStamp GetFileStamp(WorkspaceFile obj)
  {
    if (obj is WorkspaceFile.CompilationUnitFile)
    {
      WorkspaceFile.CompilationUnitFile compilationUnitFile = (WorkspaceFile.CompilationUnitFile) obj;
      CompilationUnitFile item = compilationUnitFile.item;
      return item.fileStamp;
    }
    WorkspaceFile.ModuleFile moduleFile = (WorkspaceFile.ModuleFile) obj;
    ModuleFile item1 = moduleFile.item;
    return item1.fileStamp;
  }

  /// <summary>
  /// Get the type of the workspace file.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 0 })]
  public static WorkspaceFileType GetFileType(WorkspaceFile obj)
  {
    if (obj is WorkspaceFile.CompilationUnitFile)
    {
      WorkspaceFile.CompilationUnitFile compilationUnitFile = (WorkspaceFile.CompilationUnitFile) obj;
      CompilationUnitFile item = compilationUnitFile.item;
      return WorkspaceFileType.NewCompilationUnit(item.compilationUnitType);
    }
    else
      return WorkspaceFileType.Module;
  }

  /// <summary>
  /// The inner contents of a module, if found within the file, and parsed successfully.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 0 })]
  public static FSharpOption<Module> TryGetModule(WorkspaceFile this1)
  {
    if (this1 is WorkspaceFile.ModuleFile)
    {
      WorkspaceFile.ModuleFile moduleFile = (WorkspaceFile.ModuleFile) this1;
      ModuleFile item = moduleFile.item;
      FSharpResult<Module, Exception> moduleResult = item.moduleResult;
      if (moduleResult.Tag == 0)
        return FSharpOption<Module>.Some(moduleResult.ResultValue);
      else
        return (FSharpOption<Module>) null;
    }
    else
      return (FSharpOption<Module>) null;
  }

  /// <summary>
  /// The top level AL objects contained within the file, if these have been found and parsed successfully.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 0 })]
  public static FSharpOption<CompilationUnitInfo> TryGetCompilationUnitInfo(WorkspaceFile this1)
  {
    if (this1 is WorkspaceFile.CompilationUnitFile)
    {
      WorkspaceFile.CompilationUnitFile compilationUnitFile = (WorkspaceFile.CompilationUnitFile) this1;
      CompilationUnitFile item = compilationUnitFile.item;
      FSharpResult<CompilationUnitInfo, Exception> compilationUnitResult = item.compilationUnitResult;
      if (compilationUnitResult.Tag == 0)
        return FSharpOption<CompilationUnitInfo>.Some(compilationUnitResult.ResultValue);
      else
        return (FSharpOption<CompilationUnitInfo>) null;
    }
    else
      return (FSharpOption<CompilationUnitInfo>) null;
  }

  /// <summary>
  /// Returns a copy of the file, with the compilation unit info of its contents mapped.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 0 })]
  public static WorkspaceFile MapCompilationUnitFile(WorkspaceFile this1)
  {
    if (this1 is WorkspaceFile.CompilationUnitFile)
    {
      WorkspaceFile.CompilationUnitFile compilationUnitFile = (WorkspaceFile.CompilationUnitFile) this1;
      CompilationUnitFile item = compilationUnitFile.item;
      return WorkspaceFile.NewCompilationUnitFile(WorkspaceFileExtensions.MapCompilationUnit(item));
    }
    else
      return this1;
  }

  /// <summary>
  /// True if the file is a module file whose contents could not be loaded or parsed.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 0 })]
  public static bool HasLoadedModule(WorkspaceFile this1)
  {
    if (this1 is WorkspaceFile.ModuleFile)
    {
      WorkspaceFile.ModuleFile moduleFile = (WorkspaceFile.ModuleFile) this1;
      ModuleFile item = moduleFile.item;
      FSharpResult<Module, Exception> moduleResult = item.moduleResult;
      if (moduleResult.Tag == 1)
        return true;
      else
        return false;
    }
    else
      return false;
  }

  /// <summary>
  /// True if the file is a compilation unit file whose contents could not be loaded or parsed.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 0 })]
  public static bool HasLoadedCompilationUnit(WorkspaceFile this1)
  {

    if (!(this1 is WorkspaceFile.CompilationUnitFile))
      return false;
    else
    {
      WorkspaceFile.CompilationUnitFile compilationUnitFile = (WorkspaceFile.CompilationUnitFile) this1;
      CompilationUnitFile item = compilationUnitFile.item;
      FSharpResult<CompilationUnitInfo, Exception> compilationUnitResult = item.compilationUnitResult;
      if (compilationUnitResult.Tag == 1)
        return true;
      else
        return false;
    }
  }

  /// <summary>
  /// Returns all of the top-level AL objects found in the given file.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 0 })]
  public static FSharpList<AlObject> GetAlObjects(WorkspaceFile this1)
  {
    FSharpFunc<FSharpOption<AlObject>, FSharpOption<AlObject>> local = WorkspaceFileExtensions.AlObjectOptionIdentity.Instance;
    FSharpFunc<AlObjectInfo, FSharpOption<AlObject>> local1 = WorkspaceFileExtensions.AlObjectOptionSelector.Instance;
    FSharpList<AlObjectInfo> list = WorkspaceFileExtensions.GetAlObjectInfos(this1);
    FSharpList<AlObject> chosenList = ListModule.Choose<FSharpOption<AlObject>, AlObject>(local, ListModule.Map<AlObjectInfo, FSharpOption<AlObject>>(local1, list));
    return chosenList;
  }

  /// <summary>
  /// Unwraps the given module file, or throws the exception used to create it if the contents are invalid.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 0 })]
  public static Module GetModuleOrThrow(ModuleFile obj)
  {
    FSharpResult<Module, Exception> moduleResult = obj.moduleResult;
    if (!(moduleResult.Tag == 1))
     return moduleResult.ResultValue;
    else
    {
      Exception errorValue = moduleResult.ErrorValue;
      global::System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(errorValue).Throw();
      throw new Exception("Unreachable code detected.");
    }
  }

  /// <summary>
  /// Returns a copy of the file, with the compilation unit info of its contents mapped.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 0 })]
  public static CompilationUnitFile MapCompilationUnit(CompilationUnitFile obj)
  {
    FileStamp fileStamp = obj.fileStamp;
    Guid id = obj.id;
    CompilationUnitType compilationUnitType = obj.compilationUnitType;
    FSharpResult<CompilationUnitInfo, Exception> compilationUnitResult = obj.compilationUnitResult;
    FSharpResult<CompilationUnitInfo, Exception> mappedResult;
 
    if (compilationUnitResult.Tag == 0)
    {
      CompilationUnitInfo info = compilationUnitResult.ResultValue;
      mappedResult = FSharpResult<CompilationUnitInfo, Exception>.NewOk(WorkspaceFileExtensions.MapCompilationUnitInfo(info));
    }
    else
      mappedResult = FSharpResult<CompilationUnitInfo, Exception>.NewError(compilationUnitResult.ErrorValue);
    return new CompilationUnitFile(fileStamp, id, compilationUnitType, mappedResult);
  }

  /// <summary>
  /// Returns a copy of the info, with every AL object info mapped.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 0 })]
  public static CompilationUnitInfo MapCompilationUnitInfo(CompilationUnitInfo obj)
  {
    FSharpFunc<AlObjectInfo, AlObjectInfo> local = WorkspaceFileExtensions.AlObjectInfoMapper.Instance;
    FSharpList<AlObjectInfo> list = obj.objects;
    FSharpList<AlObjectInfo> mappedObjects = ListModule.Map<AlObjectInfo, AlObjectInfo>(local, list);
    return new CompilationUnitInfo(obj.source, mappedObjects, obj.usings, obj.namespaces, obj.pragmas, obj.errors, obj.warnings);
  }

  /// <summary>
  /// Determine the type of a file from its path alone.
  /// </summary>
  public static FSharpValueOption<CompilationUnitType> TryGetCompilationUnitType(FilePath path, PathComparison comparison)
  {
    if (path.IsEmpty)
      return FSharpValueOption<CompilationUnitType>.ValueNone;
    else if (path.HasExtension(".al".AsSpan(),  comparison))
      return FSharpValueOption<CompilationUnitType>.NewValueSome(CompilationUnitType.Al);
    else if (path.HasLastName("SymbolReference.json".AsSpan(), comparison))
      return FSharpValueOption<CompilationUnitType>.NewValueSome(CompilationUnitType.SymbolReference);
    else if (path.HasExtension(".prism-symbol".AsSpan(), comparison))
      return FSharpValueOption<CompilationUnitType>.NewValueSome(CompilationUnitType.SymbolReferenceObject);
    else
      return FSharpValueOption<CompilationUnitType>.ValueNone;
  }

  /// <summary>
  /// Determine the type of a file from its path alone.
  /// </summary>
  public static FSharpValueOption<WorkspaceFileType> TryGetWorkspaceFileType(FilePath path, PathComparison comparison)
  {
    if (path.IsEmpty)
      return FSharpValueOption<WorkspaceFileType>.ValueNone;
    else
    {
      FSharpValueOption<CompilationUnitType> cuType = WorkspaceFileExtensions.TryGetCompilationUnitType(path, comparison);
      if (cuType.Tag != 0)
      {
        CompilationUnitType type = cuType.Item;
        return FSharpValueOption<WorkspaceFileType>.NewValueSome(WorkspaceFileType.NewCompilationUnit(type));
      }
      else if (path.HasLastName("app.json".AsSpan(), comparison))
        return FSharpValueOption<WorkspaceFileType>.NewValueSome(WorkspaceFileType.Module);
      else
        return FSharpValueOption<WorkspaceFileType>.ValueNone;
    }
  }
 
  /// <summary>
  /// Given an AL syntax object and its file stamp, create an info object.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
  public static AlObjectInfo ToAlObjectInfo(AlObject this1, FileStamp fileStamp)
  {
    ImmutableArray<Vallavan.Syntax.Position> positions = Vallavan.Syntax.Extensions.GetPositions(this1);

    FSharpOption<Vallavan.Syntax.Position> first = Block.tryHead<Vallavan.Syntax.Position>(positions);
    Vallavan.Syntax.Position position1;
    if (first == null)
      position1 = new Vallavan.Syntax.Position(0, 0, 0, 0);
    else
      position1 = first.Value;

    FSharpOption<Vallavan.Syntax.Position> last = Block.tryLast<Vallavan.Syntax.Position>(positions);
    Vallavan.Syntax.Position position2;
    if (last == null)
      position2 = position1;
    else
      position2 = last.Value;

    return new AlObjectInfo(this1.IdReference, this1.NameReference, fileStamp, position1, position2, FSharpOption<AlObject>.Some(this1));
  }

  [Serializable()]
  internal sealed class AlObjectOptionIdentity : global::Microsoft.FSharp.Core.FSharpFunc<FSharpOption<AlObject>, FSharpOption<AlObject>>
  {
    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal AlObjectOptionIdentity() : base()
    {
    }

    public override FSharpOption<AlObject> Invoke(FSharpOption<AlObject> x)
    {
      return x;
    }

    internal static readonly WorkspaceFileExtensions.AlObjectOptionIdentity Instance = new WorkspaceFileExtensions.AlObjectOptionIdentity();
  }

  [Serializable()]
  internal sealed class AlObjectOptionSelector : global::Microsoft.FSharp.Core.FSharpFunc<AlObjectInfo, FSharpOption<AlObject>>
  {
    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal AlObjectOptionSelector() : base()
    {
    }

    public override FSharpOption<AlObject> Invoke(AlObjectInfo x)
    {
      return x.contextObject;
    }

    internal static readonly WorkspaceFileExtensions.AlObjectOptionSelector Instance = new WorkspaceFileExtensions.AlObjectOptionSelector();
  }

  [Serializable()]
  internal sealed class AlObjectInfoMapper : global::Microsoft.FSharp.Core.FSharpFunc<AlObjectInfo, AlObjectInfo>
  {
    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal AlObjectInfoMapper() : base()
    {
    }

    public override AlObjectInfo Invoke(AlObjectInfo x)
    {
      return WorkspaceFileExtensions.MapAlObjectInfo(x);
    }

    internal static readonly WorkspaceFileExtensions.AlObjectInfoMapper Instance = new WorkspaceFileExtensions.AlObjectInfoMapper();
  }
}
