/*
 * Recognises workspace files by their names, resolves package-cache paths against an app.json
 * folder, and supplies shared F# function values that return do-nothing asyncs. scanFiles walks a
 * directory, classifies each file through detectFileKind and lazily yields only the kinds the
 * caller's filter accepts, opening a trace span per result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.FileSystem;

namespace Vallavan.Workspace.Recorder;

public static partial class WorkspaceRecorderUtils
{
    internal static ATrace trace { get; } = Tracers.atrace("");
    public static FSharpValueOption<string> resolvePathRelativeToAppJsonDirectory(string appJsonDirectory, string packageCachePath)
    {
        // Blank or whitespace-only settings mean there is no cache path, so callers get ValueNone
        // instead of a path.
        if (string.IsNullOrWhiteSpace(packageCachePath))
        {
            return FSharpValueOption<string>.ValueNone;
        }
        // Rooted paths ignore appJsonDirectory and are only normalised to DirectoryInfo's full
        // form; relative ones are handed to pathCombine with the app.json folder.
        if (Path.IsPathRooted(packageCachePath))
        {
            return FSharpValueOption<string>.NewValueSome(new System.IO.DirectoryInfo(packageCachePath).FullName);
        }
        return FSharpValueOption<string>.NewValueSome(pathCombine(appJsonDirectory, packageCachePath));
    }
    public static FSharpValueOption<WorkspaceRecorderFileKind> detectFileKind(string fileName)
    {
        // Every test ignores case, so "App.JSON" counts as AppJson. The checks run in order and
        // the first match wins.
        var comparison = PathComparison.CaseInsensitive;
        var filePath = FilePath.New(fileName);
        if (filePath.HasExtension(".app", comparison))
        {
            return FSharpValueOption<WorkspaceRecorderFileKind>.NewValueSome(WorkspaceRecorderFileKind.App);
        }
        if (filePath.HasLastName("app.json", comparison))
        {
            return FSharpValueOption<WorkspaceRecorderFileKind>.NewValueSome(WorkspaceRecorderFileKind.AppJson);
        }
        if (filePath.HasLastName("NavxManifest.xml", comparison))
        {
            return FSharpValueOption<WorkspaceRecorderFileKind>.NewValueSome(WorkspaceRecorderFileKind.NavxManifest);
        }
        if (filePath.HasLastName(".prism-commit", comparison))
        {
            return FSharpValueOption<WorkspaceRecorderFileKind>.NewValueSome(WorkspaceRecorderFileKind.PrismPackageCacheCommit);
        }
        if (filePath.HasExtension(".al", comparison))
        {
            return FSharpValueOption<WorkspaceRecorderFileKind>.NewValueSome(WorkspaceRecorderFileKind.Al);
        }
        if (filePath.HasExtension(".code-workspace", comparison))
        {
            return FSharpValueOption<WorkspaceRecorderFileKind>.NewValueSome(WorkspaceRecorderFileKind.VsCodeWorkspace);
        }
        var parent = filePath.Parent;
        // settings.json is recognised only when its direct parent is named .vscode; anywhere else
        // it gets ValueNone.
        if (parent.HasLastName(".vscode", comparison) && filePath.HasLastName("settings.json", comparison))
        {
            return FSharpValueOption<WorkspaceRecorderFileKind>.NewValueSome(WorkspaceRecorderFileKind.VsCodeSettings);
        }
        return FSharpValueOption<WorkspaceRecorderFileKind>.ValueNone;
    }
    /// <summary>
    /// Every call for a given T returns the same cached instance.
    /// </summary>
    internal static FSharpFunc<T, FSharpAsync<Unit>> GetDelayedAsyncFunc<T>()
    {
        return DelayedAsyncFunc<T>.Instance;
    }
    public static IEnumerable<Tuple<WorkspaceRecorderFileKind, FilePath>> scanFiles(FilePath directoryPath, EnumerationOptions options, FSharpFunc<WorkspaceRecorderFileKind, bool> filter)
    {
        // Because this is an iterator, this trace call and the directory check run only when
        // enumeration starts, not when scanFiles is called.
        trace.Info("ScanFiles");
        // A missing directory yields an empty sequence instead of letting EnumerateFiles throw.
        if (!Directory.Exists(directoryPath.Name))
        {
            yield break;
        }
        foreach (var currentFileName in Directory.EnumerateFiles(directoryPath.Name, "*.*", options))
        {
            var kindVO = detectFileKind(currentFileName);
            // Files of unknown kind never reach the filter.
            if (kindVO.IsSome && filter.Invoke(kindVO.Item))
            {
                var kind = kindVO.Item;
                // The span lives until the consumer asks for the next item, or stops enumerating,
                // because the using block ends only after the iterator resumes.
                using var resultSpan = trace.Info("ScanFiles.Result");
                resultSpan.setAttribute("file.name", currentFileName);
                resultSpan.setAttribute("file.kind", kind);
                yield return new Tuple<WorkspaceRecorderFileKind, FilePath>(kind, FilePath.New(currentFileName));
            }
        }
    }
    [Serializable]
    internal sealed class UnitAsyncFactory : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        internal static readonly UnitAsyncFactory Instance = new UnitAsyncFactory();
        internal UnitAsyncFactory()
        {
        }
        public override FSharpAsync<Unit> Invoke(Unit unitVar)
        {
            // F# represents the unit value as null, so this builds an async that completes at once
            // with unit.
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Return<Unit>(null);
        }
    }
    [Serializable]
    internal sealed class DelayedAsyncFunc<T> : FSharpFunc<T, FSharpAsync<Unit>>
    {
        internal static readonly DelayedAsyncFunc<T> Instance = new DelayedAsyncFunc<T>();
        internal DelayedAsyncFunc()
        {
        }
        public override FSharpAsync<Unit> Invoke(T _)
        {
            // Delay wraps the unit factory, so the completed async is only built when the returned
            // workflow is run; the argument is ignored.
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(UnitAsyncFactory.Instance);
        }
    }
}
