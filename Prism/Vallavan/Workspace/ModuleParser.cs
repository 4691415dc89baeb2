/*
 * Turns one source file into a ModuleFile by running F# async computations built from C#. JSON
 * files are parsed with comments and trailing commas allowed, then paired with the app-props file
 * found for the file's parent directory, if any. XML files go to the manifest parser, and any
 * other extension throws. parseAsync is the entry point: it opens a trace span tagged with the
 * file name and passes any parse exception to parseErrorAsync.
 */
namespace Vallavan.Workspace
{
using System;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.FileSystem;
using static Vallavan.Basis.OpenTelemetryExtensions;

[RequireQualifiedAccess]
public static partial class ModuleParser
{
    /// <summary>
    /// Both members read the shared statics on every access rather than caching them in this class.
    /// </summary>
    internal static ATrace trace => Support.ModuleParserStatics.Trace;
    internal static FileParserCache<DirectoryAppPropsFile> fileParserCache => Support.ModuleParserStatics.AppPropsCache;

    /// <summary>
    /// Delay defers the body until the computation runs, so exceptions thrown inside it surface
    /// within the async flow, where parseAsync's TryWith can catch them.
    /// </summary>
    static FSharpAsync<T> delay<T>(Func<FSharpAsync<T>> body) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(
            FSharpFunc<Unit, FSharpAsync<T>>.FromConverter(_ => body()));

    static FSharpAsync<TResult> bind<T, TResult>(
        FSharpAsync<T> computation,
        Func<T, FSharpAsync<TResult>> binder) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Bind(
            computation,
            FSharpFunc<T, FSharpAsync<TResult>>.FromConverter(x => binder(x)));

    static FSharpAsync<T> ret<T>(T value) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Return(value);

    /// <summary>
    /// Checks the directory itself, then each parent up to the root. For example, "/a/b" and
    /// "x.json" tries /a/b/x.json, then /a/x.json, then /x.json.
    /// </summary>
    public static FSharpOption<string> findAncestorFile(
        string directory,
        string fileName)
    {
        while (true)
        {
            var path = Path.Combine(
                directory,
                fileName);
            if (File.Exists(path))
            {
                return FSharpOption<string>.Some(path);
            }

            var parentDir = Path.GetDirectoryName(directory);
            // GetDirectoryName yields null once the root is reached, which ends the walk.
            if (parentDir == null)
            {
                // Null is how F# represents None here.
                return null;
            }
            directory = parentDir;
        }
    }

    /// <summary>
    /// Unlike findAncestorPropsAsync, this goes through the shared cache, so repeated lookups of
    /// one path reuse the parsed file.
    /// </summary>
    public static FSharpAsync<FSharpOption<DirectoryAppPropsFile>> directoryAppPropsFileAsync(
        string directory)
    {
        return delay(() =>
        {
            var directoryAppPropsJsonPath = findDirectoryAppPropsJsonInScope(directory);
            if (directoryAppPropsJsonPath is null)
            {
                return ret<FSharpOption<DirectoryAppPropsFile>>(null);
            }
            return bind(
                fileParserCache.GetOrAddAsync(directoryAppPropsJsonPath.Value),
                file => ret(FSharpOption<DirectoryAppPropsFile>.Some(file)));
        });
    }

    static FSharpAsync<FSharpOption<DirectoryAppPropsFile>> findAncestorPropsAsync(
        SourceFileInfo sourceFileInfo)
    {
        return delay(() =>
        {
            var localPath = sourceFileInfo.Id.LocalPath;
            // A source file without a local path has no directory to search, so it gets no props.
            if (localPath is null)
            {
                return ret<FSharpOption<DirectoryAppPropsFile>>(null);
            }
            var directoryAppPropsJsonPath = findDirectoryAppPropsJsonInScope(localPath.Value.Parent.Name);
            if (directoryAppPropsJsonPath is null)
            {
                return ret<FSharpOption<DirectoryAppPropsFile>>(null);
            }
            return bind(
                DirectoryAppPropsJsonParser.parseFileAsync(FilePath.New(new string[] { directoryAppPropsJsonPath.Value })),
                file => ret(FSharpOption<DirectoryAppPropsFile>.Some(file)));
        });
    }

    static FSharpAsync<Module> parseModuleAsync(SourceFileInfo sourceFileInfo)
    {
        return delay(() =>
        {
            // The options struct starts at its defaults and is adjusted only in the JSON branch.
            var options = default(JsonDocumentOptions);
            if (sourceFileInfo.Id.FileName.Matches(FilePathPattern.HasExtension("json")))
            {
                options.CommentHandling = JsonCommentHandling.Skip;
                options.AllowTrailingCommas = true;
                // The text is read and parsed synchronously before the props lookup starts, so
                // malformed JSON throws before any props file is read.
                var document = JsonDocument.Parse(sourceFileInfo.Content.ReadText(), options);
                return bind(
                    findAncestorPropsAsync(sourceFileInfo),
                    directoryAppPropsFile => ret(AppJsonParser.parse(document.RootElement, directoryAppPropsFile)));
            }
            if (sourceFileInfo.Id.FileName.Matches(FilePathPattern.HasExtension("xml")))
            {
                return bind(
                    sourceFileInfo.Content.ReadTextAsync(),
                    navxmanifestString => NavxManifestXmlParser.parseAsync(navxmanifestString));
            }
            // This throw happens inside delay, so it reaches parseAsync's error handler instead of
            // escaping to the caller.
            throw new Exception("Could not recognize file format");
        });
    }

    static FSharpAsync<ModuleFile> parseModuleFileAsync(SourceFileInfo sourceFileInfo)
    {
        return delay(() =>
            bind(
                parseModuleAsync(sourceFileInfo),
                module =>
                {
                    // The System module is kept as parsed, and every other module gets
                    // WithApplicationDependency applied.
                    var withDependency = module.Id != Modules.System.Id
                        ? ModuleExtensions.WithApplicationDependency(module)
                        : module;
                    return ret(new ModuleFile(
                        sourceFileInfo.Id,
                        FSharpResult<Module, Exception>.NewOk(withDependency)));
                }));
    }

    public static FSharpAsync<ModuleFile> parseAsync(SourceFileInfo sourceFileInfo)
    {
        // Using disposes the span when the computation ends, on both the success and the error
        // path.
        return delay(() =>
            ExtraTopLevelOperators.DefaultAsyncBuilder.Using(
                trace.Info("parseAsync"),
                FSharpFunc<Activity, FSharpAsync<ModuleFile>>.FromConverter(span =>
                {
                    OpenTelemetryExtensions.SetTag(
                        span,
                        "file.name",
                        (object)sourceFileInfo.Id.FileName.Name);
                    // TryWith converts any failure in parsing, whether a format, JSON or parser
                    // exception, into a ModuleFile built by parseErrorAsync with the same span.
                    return ExtraTopLevelOperators.DefaultAsyncBuilder.TryWith(
                        parseModuleFileAsync(sourceFileInfo),
                        FSharpFunc<Exception, FSharpAsync<ModuleFile>>.FromConverter(x =>
                            parseErrorAsync(sourceFileInfo, span, x)));
                })));
    }
}

}
