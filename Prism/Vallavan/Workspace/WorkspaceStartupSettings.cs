using System;
using System.Linq;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Serilog.Events;
using Vallavan.Basis;
using Vallavan.FileSystem;

namespace Vallavan.Workspace;

// The files a module is declared in that the workspace accepts: app.json (its pretty-printed JSON form).
[Flags]
public enum ModuleFormats { PrettyText = 1 }

// How far the dependencies of the workspace's modules are resolved: the discovery agent resolves all of them.
public enum PackageResolutionDepth { All }

// Resolves the package folders that an app.json's al.packageCachePath setting names.
public interface IPackageCachePathSettingResolver
{
    FSharpList<PackagePathSettingResolution> Resolve(FilePath appJson);
}

public static class WorkspaceSourceRefExtensions
{
    /// The files of the source, read-only: a folder; the folders a .code-workspace file lists, each under its name; the folder of a
    /// single .app or .al file showing only that file; or the given provider. Kept in memory once read when memoryCacheFiles is set.
    public static FSharpAsync<IFileProvider> GetFileProviderAsync(this WorkspaceSourceRef sourceRef, ILogger logger, FSharpOption<Synchronicity> loading,
        FSharpOption<bool> memoryCacheFiles, FSharpOption<IAccessControlToken> accessToken) =>
        AgentLoops.FromTask(() => System.Threading.Tasks.Task.Run(() =>
        {
            // With no token given, the files are opened with a read-only token named "workspace".
            var token = accessToken?.Value ?? new AccessControlToken("workspace", SetModule.Singleton(AccessControl.Read));
            // Names compare case-insensitively only on Windows, and case-sensitively elsewhere.
            IFileProvider Physical(string folder, Func<FileName, bool> accepts) => PhysicalFileProvider.New(new PhysicalFileProviderOptions(FilePath.New(folder),
                LogEventLevel.Verbose, logger, new FileNameFilter(FuncConvert.FromFunc(accepts)), token,
                OperatingSystem.IsWindows() ? PathComparison.CaseInsensitive : PathComparison.CaseSensitive, false, TimeSpan.Zero));
            // Serves the file's whole folder but lets through only folders and entries named like
            // the file, so its sibling files stay hidden.
            IFileProvider OnlyFile(FilePath file) => Physical(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(file.Name)),
                name => name.IsDirectory || name.Path.Name == file.LastNameAsPath.Name);
            var provider = sourceRef switch
            {
                WorkspaceSourceRef.Directory d => Physical(d.item.Name, _ => true),
                WorkspaceSourceRef.SinglePackage p => OnlyFile(p.item),
                WorkspaceSourceRef.SingleCompilationUnit u => OnlyFile(u._modulePath),
                WorkspaceSourceRef.WorkspaceFile w => CodeWorkspaceFolders(w.item1, folder => Physical(folder, _ => true)),
                WorkspaceSourceRef.FileProvider f => f.item1,
                _ => throw new NotSupportedException($"The files of {sourceRef} cannot be read: no client here downloads a service's symbols."),
            };
            // A missing memoryCacheFiles option counts as false.
            return memoryCacheFiles is { Value: true }
                ? MemoryCachedFileProvider.New(new MemoryCachedFileProviderOptions(provider, logger, null, FileNameFilter.Accept))
                : provider;
        }));

    static IFileProvider CodeWorkspaceFolders(FilePath codeWorkspace, Func<string, IFileProvider> physical)
    {
        var full = System.IO.Path.GetFullPath(codeWorkspace.Name);
        // Comments and trailing commas are accepted, as VS Code allows them in .code-workspace
        // files.
        using var json = JsonDocument.Parse(System.IO.File.ReadAllText(full), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
        var composite = new CompositeFileProvider(FileNameFilter.Accept, new Uri(full));
        // A file without a "folders" array throws here, and each entry needs a "path" property.
        foreach (var folder in json.RootElement.GetProperty("folders").EnumerateArray())
        {
            // Relative paths resolve against the workspace file's folder; a rooted path replaces
            // it. Example: /w/x.code-workspace with "../app" gives /app.
            var path = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(full), folder.GetProperty("path").GetString()));
            // Without a "name", a folder is listed under its last path segment, e.g. "app" for
            // /w/app.
            var name = folder.TryGetProperty("name", out var given) ? given.GetString() : System.IO.Path.GetFileName(path);
            composite.AddProvider(UpFileProvider.New(physical(path), FilePath.New(name)));
        }
        return composite;
    }
}
