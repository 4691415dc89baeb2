using System;
using System.Collections;
using Microsoft.FSharp.Core;
using Vallavan.FileSystem;
using Vallavan.Prism.BcService;

namespace Vallavan.Workspace;

// The kind of a workspace source.
public enum WorkspaceSourceType { Directory, WorkspaceFile, SinglePackage, SingleCompilationUnit, Service, FileProvider }

// Where a workspace is read from: a directory, a .code-workspace file, one .app package, one .al file, a Business Central service or a given file provider (F# union).
[Serializable]
public abstract class WorkspaceSourceRef
{
    public static class Tags { public const int Directory = 0, WorkspaceFile = 1, SinglePackage = 2, SingleCompilationUnit = 3, Service = 4, FileProvider = 5; }
    internal WorkspaceSourceRef() { }
    /// <summary>
    /// Tag is the Type value as an int, so WorkspaceSourceType must keep the same order as the Tags
    /// constants (Directory 0 to FileProvider 5).
    /// </summary>
    public int Tag => (int)Type;

    /// <summary>
    /// The last arm catches every other case, so FileProvider must stay the only case not named
    /// here.
    /// </summary>
    public WorkspaceSourceType Type => this switch
    {
        Directory => WorkspaceSourceType.Directory, WorkspaceFile => WorkspaceSourceType.WorkspaceFile, SinglePackage => WorkspaceSourceType.SinglePackage,
        SingleCompilationUnit => WorkspaceSourceType.SingleCompilationUnit, Service => WorkspaceSourceType.Service, _ => WorkspaceSourceType.FileProvider
    };

    /// The path the workspace is found at, if it has one.
    public FSharpOption<FilePath> WorkspacePath => this switch
    {
        Directory d => d.item, WorkspaceFile w => w.item1, SinglePackage p => p.item, SingleCompilationUnit u => u._modulePath, Service s => s.item1,
        FileProvider f => f.item2, _ => null
    };

    /// The name to show for the source: its path, or the service's address.
    public string Name => this is Service s ? s._serviceInfo.ApplicationUrl?.ToString() : FilePath.FromOption(WorkspacePath).item;

    public override string ToString() => $"{Type} {Name}";

    public static WorkspaceSourceRef NewDirectory(FilePath item) => new Directory(item);
    public static WorkspaceSourceRef NewWorkspaceFile(FilePath item1) => new WorkspaceFile(item1);
    public static WorkspaceSourceRef NewSinglePackage(FilePath item) => new SinglePackage(item);

    [Serializable] public sealed class Directory(FilePath item) : WorkspaceSourceRef { internal readonly FilePath item = item; }
    [Serializable] public sealed class WorkspaceFile(FilePath item1) : WorkspaceSourceRef { internal readonly FilePath item1 = item1; }
    [Serializable] public sealed class SinglePackage(FilePath item) : WorkspaceSourceRef { internal readonly FilePath item = item; }
    [Serializable] public sealed class SingleCompilationUnit(FilePath modulePath) : WorkspaceSourceRef { internal readonly FilePath _modulePath = modulePath; }
    [Serializable] public sealed class Service(FilePath item1, BcServiceInfo.ServiceInfo serviceInfo) : WorkspaceSourceRef { internal readonly FilePath item1 = item1; internal readonly BcServiceInfo.ServiceInfo _serviceInfo = serviceInfo; }
    [Serializable] public sealed class FileProvider(IFileProvider item1, FSharpOption<FilePath> item2) : WorkspaceSourceRef { internal readonly IFileProvider item1 = item1; internal readonly FSharpOption<FilePath> item2 = item2; }
}

// A package cache path that an al.packageCachePath setting resolved to (F# record).
[Serializable]
public sealed class PackagePathSettingResolution(FilePath path) : IEquatable<PackagePathSettingResolution>, IStructuralEquatable
{
    internal readonly FilePath path = path;
    /// <summary>
    /// Two resolutions are equal exactly when their paths are equal, which matches the hash code,
    /// taken from the path alone.
    /// </summary>
    public bool Equals(PackagePathSettingResolution obj) => obj is not null && path.Equals(obj.path);
    /// <summary>
    /// The comparer is ignored, so structural equality falls back to FilePath's own equality.
    /// </summary>
    public bool Equals(PackagePathSettingResolution obj, IEqualityComparer comp) => Equals(obj);
    public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as PackagePathSettingResolution);
    public override bool Equals(object obj) => Equals(obj as PackagePathSettingResolution);
    public int GetHashCode(IEqualityComparer comp) => GetHashCode();
    public override int GetHashCode() => path.GetHashCode();
}

// The NavxManifest.xml a package module was read from (F# union XmlString of string).
[Serializable]
public sealed record NavxManifestSource(string item)
{
    public static NavxManifestSource NewXmlString(string item) => new(item);
}

// The signature that identifies a package file's content (F# single-case union of string).
[Serializable]
public sealed record PackageSignature(string item) : IComparable
{
    /// <summary>
    /// Signatures order by ordinal string comparison; any other object, null included, sorts before
    /// this one (result 1).
    /// </summary>
    public int CompareTo(object obj) => obj is PackageSignature o ? string.CompareOrdinal(item, o.item) : 1;
    public int CompareTo(object obj, IComparer comp) => CompareTo(obj);
    public int GetHashCode(IEqualityComparer comp) => GetHashCode();
}

// The kinds of file the workspace recorder keeps.
public enum WorkspaceRecorderFileKind { App, AppJson, NavxManifest, PrismPackageCacheCommit, Al, VsCodeWorkspace, VsCodeSettings }
