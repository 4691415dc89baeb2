/*
 * Compares workspace source references and models a workspace file as one of two cases. The
 * comparer treats two references as equal only when they are the same case and their paths match
 * under a pluggable path comparer. Service references must also share an application URL. Its hash
 * mixes the reference type with the hashed workspace path. WorkspaceFile wraps either a module
 * file or a compilation unit file, and its shared properties read the file stamp and display name
 * from whichever record it holds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;
using Vallavan.FileSystem;

namespace Vallavan.Workspace {
  [Serializable]
  [Sealed]
  [CompilationMapping(SourceConstructFlags.ObjectType)]
  public sealed class WorkspaceSourceRefEqualityComparer : EqualityComparer<WorkspaceSourceRef>{
    /// <summary>
    /// Decides path equality and hashing for every case. It must be assigned before Equals or
    /// GetHashCode run, because both call it without a null check.
    /// </summary>
    internal IEqualityComparer<FilePath> pathComparer;
    public override bool Equals(WorkspaceSourceRef ws1, WorkspaceSourceRef ws2){
       // A null first argument matches no case and falls to the default, giving false. A pair of
       // different cases also gives false, for example a Directory and a SinglePackage that hold
       // the same path.
       switch(ws1){
          case WorkspaceSourceRef.Directory x:
             return ws2 is WorkspaceSourceRef.Directory y
              && pathComparer.Equals(x.item, y.item);
          case WorkspaceSourceRef.Service x:
             return ws2 is WorkspaceSourceRef.Service y2
              && pathComparer.Equals(x.item1, y2.item1)
              && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Uri>(x._serviceInfo.ApplicationUrl, y2._serviceInfo.ApplicationUrl);
          case WorkspaceSourceRef.WorkspaceFile x:
             return ws2 is WorkspaceSourceRef.WorkspaceFile y3
              && pathComparer.Equals(x.item1, y3.item1);
          case WorkspaceSourceRef.SinglePackage x:
             return ws2 is WorkspaceSourceRef.SinglePackage y4
              && pathComparer.Equals(x.item, y4.item);
          case WorkspaceSourceRef.SingleCompilationUnit x:
             return ws2 is WorkspaceSourceRef.SingleCompilationUnit y5
              && pathComparer.Equals(x._modulePath, y5._modulePath);
          case WorkspaceSourceRef.FileProvider x:
             return ws2 is WorkspaceSourceRef.FileProvider y6
              && pathComparer.Equals(FilePath.FromOption(x.item2), FilePath.FromOption(y6.item2));
          default:
             return false;
       }
    }
    /// <summary>
    /// A reference with no workspace path hashes as FilePath.Empty. The Service URL is left out of
    /// the hash, so two services at one path with different URLs collide. That is allowed, since
    /// Equals still tells them apart.
    /// </summary>
    public override int GetHashCode(WorkspaceSourceRef sourceRef){
       FSharpOption<FilePath> workspacePath = sourceRef.WorkspacePath;
       FilePath path = workspacePath != null ? workspacePath.Value : FilePath.Empty;
       // Mixing in the source type keeps different cases that share a path from usually landing on
       // the same hash.
       return HashCode.Combine<WorkspaceSourceType, int>(sourceRef.Type, pathComparer.GetHashCode(path));
    }
  }
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [RequireQualifiedAccess]
  [DebuggerDisplay("{DebuggerDisplay}")]
  [CompilationMapping(SourceConstructFlags.SumType)]
  public abstract class WorkspaceFile {
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields|DynamicallyAccessedMemberTypes.NonPublicFields|DynamicallyAccessedMemberTypes.PublicNestedTypes|DynamicallyAccessedMemberTypes.NonPublicNestedTypes|DynamicallyAccessedMemberTypes.PublicProperties|DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(WorkspaceFile))]
    [DebuggerNonUserCode]
    internal WorkspaceFile(){
    }
    /// <summary>
    /// Case 0 of the union: wraps a module file record.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    [DebuggerNonUserCode]
    public static WorkspaceFile NewModuleFile(Vallavan.Workspace.ModuleFile item){
        return new WorkspaceFile.ModuleFile(item);
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsModuleFile {
      [DebuggerNonUserCode]
      get{
         return this is WorkspaceFile.ModuleFile;
      }
    }
    /// <summary>
    /// Case 1 of the union: wraps a compilation unit file record.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    [DebuggerNonUserCode]
    public static WorkspaceFile NewCompilationUnitFile(Vallavan.Workspace.CompilationUnitFile item){
        return new WorkspaceFile.CompilationUnitFile(item);
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsCompilationUnitFile {
      [DebuggerNonUserCode]
      get{
         return this is WorkspaceFile.CompilationUnitFile;
      }
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag {
      [DebuggerNonUserCode]
      get{
         // Anything that is not a CompilationUnitFile reports tag 0, matching the ModuleFile case.
         if((this is WorkspaceFile.CompilationUnitFile)){
          return 1;
         }
         return 0;
      }
    }
    public override string ToString(){
        // The "%+A" format prints the value structurally, showing the case name and the wrapped
        // record's fields.
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<WorkspaceFile, string>>((PrintfFormat<FSharpFunc<WorkspaceFile, string>, Unit, string, string>)(new PrintfFormat<FSharpFunc<WorkspaceFile, string>, Unit, string, string, WorkspaceFile>("%+A"))).Invoke(this);
    }
    public string DebuggerDisplay {
      get{
        if(this is WorkspaceFile.CompilationUnitFile compilationUnitFile){
           return compilationUnitFile.item.fileStamp.filePath.Name;
        }
        // This cast assumes every case other than CompilationUnitFile is a ModuleFile; any other
        // subclass would throw InvalidCastException here.
        WorkspaceFile.ModuleFile moduleFile = (WorkspaceFile.ModuleFile)this;
        return moduleFile.item.fileStamp.filePath.Name;
      }
    }
    /// <summary>
    /// Reads the stamp from whichever record the case wraps, so callers need not match on the case
    /// first. It uses the same cast rule as DebuggerDisplay.
    /// </summary>
    public FileStamp FileStamp {
      get{
        if(this is WorkspaceFile.CompilationUnitFile compilationUnitFile){
           return compilationUnitFile.item.fileStamp;
        }
        WorkspaceFile.ModuleFile moduleFile = (WorkspaceFile.ModuleFile)this;
        return moduleFile.item.fileStamp;
      }
    }
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(ModuleFileDebugView))]
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class ModuleFile : WorkspaceFile {
      /// <summary>
      /// Hidden from the debugger so that the debug view's Item property shows the record in its
      /// place.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly Vallavan.Workspace.ModuleFile item;
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields|DynamicallyAccessedMemberTypes.NonPublicFields|DynamicallyAccessedMemberTypes.PublicProperties|DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(WorkspaceFile))]
      [DebuggerNonUserCode]
      internal ModuleFile(Vallavan.Workspace.ModuleFile item){
        this.item = item;
      }
      [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
      [DebuggerNonUserCode]
      public Vallavan.Workspace.ModuleFile Item {
        [DebuggerNonUserCode]
        get{
          return item;
        }
      }
    }
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(CompilationUnitFileDebugView))]
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class CompilationUnitFile : WorkspaceFile {
      /// <summary>
      /// Hidden from the debugger for the same reason as the ModuleFile field, leaving
      /// CompilationUnitFileDebugView to present it.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly Vallavan.Workspace.CompilationUnitFile item;
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields|DynamicallyAccessedMemberTypes.NonPublicFields|DynamicallyAccessedMemberTypes.PublicProperties|DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(WorkspaceFile))]
      [DebuggerNonUserCode]
      internal CompilationUnitFile(Vallavan.Workspace.CompilationUnitFile item){
        this.item = item;
      }
      [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
      [DebuggerNonUserCode]
      public Vallavan.Workspace.CompilationUnitFile Item {
        [DebuggerNonUserCode]
        get{
          return item;
        }
      }
    }
    [SpecialName]
    internal class ModuleFileDebugView {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal ModuleFile _obj;
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields|DynamicallyAccessedMemberTypes.NonPublicFields|DynamicallyAccessedMemberTypes.PublicProperties|DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(WorkspaceFile))]
      [DebuggerNonUserCode]
      public ModuleFileDebugView(ModuleFile obj){
        _obj = obj;
      }
      [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
      [DebuggerNonUserCode]
      public Vallavan.Workspace.ModuleFile Item {
        [DebuggerNonUserCode]
        get{
          return _obj.item;
        }
      }
    }
    [SpecialName]
    internal class CompilationUnitFileDebugView {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal CompilationUnitFile _obj;
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields|DynamicallyAccessedMemberTypes.NonPublicFields|DynamicallyAccessedMemberTypes.PublicProperties|DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(WorkspaceFile))]
      [DebuggerNonUserCode]
      public CompilationUnitFileDebugView(CompilationUnitFile obj){
        _obj = obj;
      }
      [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
      [DebuggerNonUserCode]
      public Vallavan.Workspace.CompilationUnitFile Item {
        [DebuggerNonUserCode]
        get{
          return _obj.item;
        }
      }
    }
  }
}
