/*
 * Opens .app packages by reading their NAVX header and the zip behind it, and keeps a package
 * cache on disk. SaveCommitOperation writes each cached package's `.prism-commit` JSON,
 * LoadCommitOperation reads it back, and scanning walks the manifest paths and loads each package
 * directory in turn. SplitSymbolObjectsOperation parses a symbol file with
 * JsonSymbolStructureParser, which yields SymbolStructure items, then writes each object's cloned
 * JSON to its own file while advancing one shared progress index. SymbolObjectTree turns one such
 * object into an AlObject syntax tree whose procedures, fields or enum values are positioned by
 * index, since symbol data has no source text. The ArtificialModuleAugmentation loops run once per
 * package id over a multimap of modules: they raise shared flags and grow a shared artificial
 * module by one dependency per id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.SymbolReference;
using Vallavan.SymbolReference.Parser;
using Vallavan.Syntax;

namespace Vallavan.Workspace
{
    // An opened .app package: its zip and, for a ReadyToRun package, the wrapper it was found in.
    public sealed class PackageArchive(ZipArchive archive, FSharpOption<ReadyToRunArchiveContext> readyToRun) : IDisposable
    {
        internal readonly ZipArchive archive = archive;
        internal readonly FSharpOption<ReadyToRunArchiveContext> readyToRun = readyToRun;
        /// <summary>
        /// Disposes the zip first, then the outer archive of a ReadyToRun package; when readyToRun
        /// is None (null), the conditional access skips that step.
        /// </summary>
        public void Dispose() { archive.Dispose(); readyToRun?.Value.ParentArchive.Dispose(); }
    }

    // A package stored in the package cache: the Prism version and package file it was extracted by and from, when, and the module it holds (F# record; `.prism-commit`).
    [Serializable]
    public sealed class PackageCommit(global::System.Version prismVersion, long packageLength, DateTimeOffset commitTime, DateTimeOffset packageLastWrite, PackageSignature signature, string commitFileName, int entryCount, Guid moduleId, string moduleVersion)
        : IEquatable<PackageCommit>, IStructuralEquatable, IComparable<PackageCommit>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Equality, comparison and hashing below all delegate to Support.GenericOperators; none of
        /// them compares these fields directly here.
        /// </summary>
        internal readonly global::System.Version prismVersion = prismVersion;
        internal readonly long packageLength = packageLength;
        internal readonly DateTimeOffset commitTime = commitTime, packageLastWrite = packageLastWrite;
        internal readonly PackageSignature signature = signature;
        internal readonly string commitFileName = commitFileName;
        internal readonly int entryCount = entryCount;
        internal readonly Guid moduleId = moduleId;
        internal readonly string moduleVersion = moduleVersion;
        /// <summary>
        /// A null commit compares as smaller, so any commit sorts after null.
        /// </summary>
        public int CompareTo(PackageCommit obj) => obj is null ? 1 : Support.GenericOperators.CompareCommits(this, obj, null);
        /// <summary>
        /// A non-commit object becomes null through `as`, so it compares as 1, just as null does.
        /// </summary>
        public int CompareTo(object obj) => CompareTo(obj as PackageCommit);
        public int CompareTo(object obj, IComparer comp) => obj is PackageCommit c ? Support.GenericOperators.CompareCommitsUsing(comp, this, c, null) : 1;
        public bool Equals(PackageCommit obj) => obj is not null && Support.GenericOperators.CommitsEqual(this, obj, null);
        public bool Equals(object obj, IEqualityComparer comp) => obj is PackageCommit c && Support.GenericOperators.CommitsEqualUsing(this, c, comp, null);
        /// <summary>
        /// A non-commit object becomes null through `as`, and the typed Equals turns that into
        /// false.
        /// </summary>
        public override bool Equals(object obj) => Equals(obj as PackageCommit);
        public int GetHashCode(IEqualityComparer comp) => Support.GenericOperators.GetCommitHashCode(comp, this, null);
        /// <summary>
        /// The parameterless hash passes F#'s generic equality comparer to the overload above, so
        /// both routes compute through GetCommitHashCode.
        /// </summary>
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    // A package found in the package cache: its module, version, directory and commit (or why the commit could not be read).
    [Serializable]
    public sealed class PackageCacheScanResult(Module module, FSharpOption<global::System.Version> version, FilePath packageDirectory, FSharpResult<PackageCommit, Exception> commit)
    {
        /// <summary>
        /// Commit is a result rather than a value, so a directory whose commit fails to load still
        /// yields a scan result that carries the exception.
        /// </summary>
        public Module Module => module;
        public FSharpOption<global::System.Version> Version => version;
        public FilePath PackageDirectory => packageDirectory;
        public FSharpResult<PackageCommit, Exception> Commit => commit;
    }

    // A runtime package (NAVX.NEA), which holds no symbols.
    [Serializable] public sealed class RuntimePackageFormatNotSupportedException(string message) : Exception(message);

    // A package file in which no zip follows the NAVX header.
    [Serializable] public sealed class PackageFileZipHeaderNotFoundException(string message) : Exception(message);

    public static partial class Package
    {
        /// Opens a .app package: the zip after its NAVX header, unwrapped from a ReadyToRun package.
        public static FSharpAsync<FSharpResult<PackageArchive, Exception>> openPackageAsync(Stream packageStream, FSharpFunc<PackageProcessingStatus, FSharpAsync<Unit>> progress) =>
            openPackageRecAsync(packageStream, progress, 0);

        /// The NAVX header's bytes (read from the start when rewind), or the stream's first bytes when shorter.
        static byte[] readHeader(Stream stream, bool rewind)
        {
            // Without rewind the header is read from wherever the stream stands, so a caller that
            // has already read from the stream must pass true to see its start.
            if (rewind) stream.Position = 0;
            var header = new byte[PackageZipheaderSearchOffset];
            // ReadAtLeast with throwOnEndOfStream false returns how many bytes arrived and stops
            // early only at the end of the stream; slicing to that count gives a short array for a
            // short stream instead of one padded with zeros.
            return header[..stream.ReadAtLeast(header, header.Length, false)];
        }

        /// Whether the ASCII marker occurs in the package header.
        public static bool findMarker(Stream stream, bool rewind, string marker) =>
            readHeader(stream, rewind).AsSpan().IndexOf(Encoding.ASCII.GetBytes(marker)) >= 0;

        /// The package's signature: its NAVX header's package id and zip length, when it has a header.
        public static FSharpOption<PackageSignature> findSignature(Stream stream, bool rewind)
        {
            // The header must be at least PackageZipHeaderOffset bytes long and begin with the
            // ASCII "NAVX"; otherwise the result is None (null).
            var header = readHeader(stream, rewind);
            // On a match, the 16 bytes at offset 12 form the package id GUID and the 8 bytes at
            // offset 28 form a UInt64 in the machine's byte order, joined as "<guid>:<number>";
            // the Guid span constructor reads its first three fields little-endian.
            return header.Length >= PackageZipHeaderOffset && Encoding.ASCII.GetString(header, 0, 4) == "NAVX"
                ? FSharpOption<PackageSignature>.Some(new PackageSignature($"{new Guid(header.AsSpan(12, 16))}:{BitConverter.ToUInt64(header, 28)}"))
                : null;
        }
    }

    public static partial class PackageCache
    {
        /// The name of the commit file in a package's cache directory.
        public const string CommitFileName = ".prism-commit";

        internal sealed partial class ExtractPackageStreamFunc
        {
            /// <summary>
            /// Using keeps the trace span open while the OpenPackageWorkflow runs and disposes it
            /// once that workflow finishes or fails.
            /// </summary>
            public override FSharpAsync<Unit> Invoke(Unit _) => ExtraTopLevelOperators.DefaultAsyncBuilder.Using(trace.Info("extractPackageStreamAsync"),
                new OpenPackageWorkflow(packageStream, targetFileProvider, targetDirectory, progress, logger));
        }

        internal sealed partial class CompletedResult
        {
            /// <summary>
            /// Completes the async at once with the stored result and runs no further step.
            /// </summary>
            public override AsyncReturn Invoke(AsyncActivation<FSharpResult<PackageCommit, Exception>> ctxt) => AsyncActivation<FSharpResult<PackageCommit, Exception>>.Success(ctxt, value);
        }

        internal sealed partial class CharPredicate
        {
            /// <summary>
            /// Accepts letters, digits and the listed punctuation only: every character of "Sales
            /// &amp; Setup (2)" passes, while "A/B" fails at '/'.
            /// </summary>
            public override bool Invoke(char c) => char.IsLetterOrDigit(c) || c is ' ' or '.' or '-' or '_' or '(' or ')' or '&' or '+' or ',';
        }

        internal sealed partial class SymbolObjectWriter
        {
            public override FSharpAsync<Unit> Invoke(Utf8JsonWriter writer)
            {
                // The object's JSON goes into the writer's buffer synchronously; the flush that
                // follows pushes it to the stream before the progress step runs, so a reported
                // step means that file's bytes have reached the stream.
                writeSymbolReferenceObject(writer, symObj);
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Bind(FSharpAsync.AwaitTask(writer.FlushAsync()),
                    FuncConvert.FromFunc<Unit, FSharpAsync<Unit>>(_ => new ProgressReportStep(progress, progressIndex, objectPath).Invoke(null)));
            }
        }

        /// Writes a symbol object as its own JSON document.
        internal static void writeSymbolReferenceObject(Utf8JsonWriter writer, SymbolReferenceObject symObj) => symObj.Element.WriteTo(writer);

        // Splits SymbolReference.json into one `.prism-symbol` file per object under `<symbol file>.partition/<object type>/`.
        [Serializable]
        internal sealed class SplitSymbolObjectsOperation(IFileProvider localFileProvider, FilePath globalScope, string symbolFileName, bool calculateProgress,
            FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress, ILogger logger) : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            /// <summary>
            /// RunAsync is called, and its task started, when Invoke is called, not when the
            /// returned async is later run.
            /// </summary>
            public override FSharpAsync<Unit> Invoke(Unit _) => FSharpAsync.AwaitTask(RunAsync());

            async Task<Unit> RunAsync()
            {
                using var span = trace.Info("splitSymbolObjectsIntoSeparateFilesAsync");
                JsonDocument document;
                // The read stream closes right after parsing; the JsonDocument keeps its own copy
                // of the data, so it stays usable below.
                using (var stream = localFileProvider.OpenRead(FileName.NewFile(FilePath.New(symbolFileName))))
                    document = await JsonDocument.ParseAsync(stream, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
                using (document)
                {
                    // Namespaces are parsed too, and OfType keeps only the objects, dropping the
                    // namespace markers; ToList fixes the count that serves as the progress total.
                    var objects = JsonSymbolStructureParser.Parse(document, new JsonSymbolStructureParserOptions(true)).OfType<SymbolStructure.Object>().ToList();
                    // The progress index starts at 0 and carries the object count as its total
                    // only when calculateProgress is set; one reference cell is shared by every
                    // object's write.
                    var progressIndex = new FSharpRef<ProgressIndex>(new ProgressIndex(0u, calculateProgress ? FSharpValueOption<uint>.NewValueSome((uint)objects.Count) : FSharpValueOption<uint>.ValueNone));
                    // One dictionary holds the used names for all objects and compares them
                    // ignoring case, so names that differ only by case count as the same name when
                    // MakeUniqueSymbolFileName receives it.
                    var usedNames = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                    foreach (var structure in objects)
                    {
                        var symObj = structure.Item;
                        var typeName = symObj.Type.Name();
                        // An object whose name fails IsValidSymbolName gets a file name formatted
                        // from the progress index instead of its own name.
                        var fileName = IsValidSymbolName(symObj.Name) ? MakeUniqueSymbolFileName(usedNames, typeName, symObj.Name) : FormatProgressSymbolFileName(progressIndex, null);
                        // With symbolFileName "SymbolReference.json", each object lands under
                        // "SymbolReference.json.partition", then its type-name folder, then the
                        // chosen file name.
                        var objectPath = FilePath.New(symbolFileName + ".partition", typeName, fileName);
                        // Both streams are disposed at the end of each loop pass; the writer,
                        // declared later, is disposed first, so its remaining buffer reaches the
                        // output before the output closes.
                        await using var output = localFileProvider.OpenWrite(FileName.NewFile(CreateParents(objectPath)));
                        await using var writer = new Utf8JsonWriter(output, new JsonWriterOptions { Indented = true });
                        // Each object is awaited before the next file opens, so files are written
                        // one at a time and progress steps arrive in order.
                        await FSharpAsync.StartAsTask(new SymbolObjectWriter(progress, progressIndex, symObj, objectPath).Invoke(writer), null, null);
                    }
                    logger.Verbose("Split {count} symbol objects out of {file} in {scope}", objects.Count, symbolFileName, globalScope.Name);
                }
                // Unit is returned as null.
                return null;
            }

            /// <summary>
            /// Creates the parent directory when it is missing and hands the path back unchanged,
            /// so the call can wrap the path inline inside OpenWrite.
            /// </summary>
            FilePath CreateParents(FilePath path)
            {
                if (!localFileProvider.Exists(FileName.NewDirectory(path.Parent))) localFileProvider.Create(FileName.NewDirectory(path.Parent));
                return path;
            }
        }

        // Writes a commit as `.prism-commit` JSON.
        [Serializable]
        internal sealed class SaveCommitOperation(PackageCommit commit, Stream stream) : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            /// <summary>
            /// The whole file is written during Invoke; the returned async is an empty step, so
            /// running it writes nothing more.
            /// </summary>
            public override FSharpAsync<Unit> Invoke(Unit _)
            {
                // Disposing the writer flushes the JSON into the stream; the stream itself stays
                // open for its owner.
                using (var json = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                {
                    json.WriteStartObject();
                    // formatVersion comes first, and it is the field that LoadCommitOperation
                    // checks before reading the others.
                    json.WriteString("formatVersion", Support.GenericOperators.FormatVersion.ToString());
                    json.WriteString("prismVersion", commit.prismVersion.ToString());
                    json.WriteNumber("packageLength", commit.packageLength);
                    // DateTimeOffset values are written in the ISO 8601 round-trip form that
                    // GetDateTimeOffset parses on load.
                    json.WriteString("commitTime", commit.commitTime);
                    json.WriteString("packageLastWrite", commit.packageLastWrite);
                    // A commit without a signature writes a JSON null, which LoadCommitOperation
                    // reads back as no signature.
                    json.WriteString("signature", commit.signature?.item);
                    json.WriteString("commitFileName", commit.commitFileName);
                    json.WriteNumber("entryCount", commit.entryCount);
                    json.WriteString("moduleId", commit.moduleId);
                    json.WriteString("moduleVersion", commit.moduleVersion);
                    json.WriteEndObject();
                }
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        // Reads a `.prism-commit` JSON; a commit of another format version is an error.
        [Serializable]
        internal sealed class LoadCommitOperation(Stream stream) : FSharpFunc<Unit, FSharpAsync<PackageCommit>>
        {
            public override FSharpAsync<PackageCommit> Invoke(Unit _)
            {
                // Parsing happens during Invoke, and the document is disposed when Invoke returns,
                // after the commit has been built from it.
                using var document = JsonDocument.Parse(stream);
                var root = document.RootElement;
                // GetProperty throws KeyNotFoundException for a missing name, so a commit file
                // that lacks any field fails to load rather than taking a default.
                string str(string name) => root.GetProperty(name).GetString();
                if (global::System.Version.Parse(str("formatVersion")) != Support.GenericOperators.FormatVersion)
                    throw new InvalidDataException($"Package commit format {str("formatVersion")} is not {Support.GenericOperators.FormatVersion}.");
                // Reads the same property names that SaveCommitOperation writes; a JSON null
                // signature gives a null (None) signature.
                var commit = new PackageCommit(global::System.Version.Parse(str("prismVersion")), root.GetProperty("packageLength").GetInt64(), root.GetProperty("commitTime").GetDateTimeOffset(),
                    root.GetProperty("packageLastWrite").GetDateTimeOffset(), str("signature") is { } s ? new PackageSignature(s) : null, str("commitFileName"),
                    root.GetProperty("entryCount").GetInt32(), root.GetProperty("moduleId").GetGuid(), str("moduleVersion"));
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Return(commit);
            }
        }

        // The NavxManifest.xml paths of the packages in the cache (F# seq state machine's shape).
        internal sealed class ManifestPathSequence(IFileProvider cacheProvider, object enumerator1, object enumerator2, object current1, object current2, int pc, FilePath current)
            : IEnumerable<FilePath>
        {
            /// <summary>
            /// Each enumeration calls findPackageManifestPaths again, so every pass rescans the
            /// cache.
            /// </summary>
            public IEnumerator<FilePath> GetEnumerator() => findPackageManifestPaths(cacheProvider).GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        // Loads one package directory of the cache: its manifest and commit.
        [Serializable]
        internal sealed class TryCreateResultFunc(IFileProvider cacheProvider, FilePath manifestPath, ILogger logger) : FSharpFunc<Unit, FSharpAsync<FSharpResult<PackageCacheScanResult, Exception>>>
        {
            /// <summary>
            /// The load starts only when this function is invoked, so the scan controls when and in
            /// what order directories are read.
            /// </summary>
            public override FSharpAsync<FSharpResult<PackageCacheScanResult, Exception>> Invoke(Unit _) => tryLoadFromManifestPathAsync(cacheProvider, manifestPath, logger);
        }

        // Returns a scan result.
        [Serializable]
        internal sealed class ScanResultReturn(FSharpResult<PackageCacheScanResult, Exception> result) : FSharpFunc<AsyncActivation<FSharpResult<PackageCacheScanResult, Exception>>, AsyncReturn>
        {
            public override AsyncReturn Invoke(AsyncActivation<FSharpResult<PackageCacheScanResult, Exception>> ctxt) => AsyncActivation<FSharpResult<PackageCacheScanResult, Exception>>.Success(ctxt, result);
        }

        // The packages of the cache that load, one by one.
        [Serializable]
        internal sealed class ScanPackageCacheSeq(IFileProvider cacheProvider, ILogger logger) : FSharpFunc<Unit, global::FSharp.Control.IAsyncEnumerable<PackageCacheScanResult>>
        {
            /// <summary>
            /// Wraps the async stream in the F# async sequence type.
            /// </summary>
            public override global::FSharp.Control.IAsyncEnumerable<PackageCacheScanResult> Invoke(Unit _) => global::FSharp.Control.AsyncSeqInterop.ofAsyncEnum(ScanAsync());

            async IAsyncEnumerable<PackageCacheScanResult> ScanAsync()
            {
                // Manifests are loaded one after another, each awaited before the next; a load
                // that ends in Error is left out of the sequence without stopping the scan.
                foreach (var manifestPath in findPackageManifestPaths(cacheProvider, logger))
                    if (await FSharpAsync.StartAsTask(tryCreatePackageCacheResultAsync(cacheProvider, manifestPath, logger), null, null) is { IsOk: true } result)
                        yield return result.ResultValue;
            }
        }
    }
}

namespace Vallavan.SymbolReference
{
    using Microsoft.FSharp.Collections;
    using Vallavan.Syntax;

    // One object of a symbol file (SymbolReference.json): its kind, number, name and JSON, with the syntax tree's references to it.
    [Serializable]
    public sealed class SymbolReferenceObject(ObjectType type, int id, string name, JsonElement element)
    {
        public ObjectType Type => type;
        public int Id => id;
        public string Name => name;
        public JsonElement Element => element;
        /// <summary>
        /// Each access builds a new reference; the two properties point to the same object, one by
        /// its number and one by its name.
        /// </summary>
        public ObjectReference IdReference => new(type, Reference.NewId(id));
        public ObjectReference NameReference => new(type, Reference.NewName(name));
    }

    // An item of a symbol file: an object, or a namespace of objects (F# union).
    [Serializable]
    public abstract class SymbolStructure
    {
        /// <summary>
        /// The Tag values match the case classes below, so code can switch on Tag instead of
        /// testing types.
        /// </summary>
        public static class Tags { public const int Object = 0, Namespace = 1; }
        public abstract int Tag { get; }
        public static SymbolStructure NewObject(SymbolReferenceObject item) => new Object(item);
        public static SymbolStructure NewNamespace(string item) => new Namespace(item);
        [Serializable] public sealed class Object(SymbolReferenceObject item) : SymbolStructure { public SymbolReferenceObject Item => item; public override int Tag => Tags.Object; }
        [Serializable] public sealed class Namespace(string item) : SymbolStructure { public string Item => item; public override int Tag => Tags.Namespace; }
    }

    // The syntax tree that a symbol file gives of an object: for a codeunit, table, table extension or page its procedures (the
    // "Methods"), each with its attributes ([Scope('OnPrem')]: their text arguments as string literals) and access; for a table or
    // table extension its fields (number, name and type); for an enum or enum extension its values; none for the other kinds.
    // A symbol file holds no code and no positions: a procedure's name stands at its index among the object's procedures, a field's
    // after them, and an enum value's at its index among the values.
    public static class SymbolObjectTree
    {
        public static FSharpOption<AlObject> Of(SymbolReferenceObject symbolObject)
        {
            // Symbol data has no source positions, so every position list in the tree is this
            // empty array.
            var none = System.Collections.Immutable.ImmutableArray<Position>.Empty;
            // Materialized to a list so its count can offset the field positions below; a missing
            // or non-array Methods gives no procedures.
            var methods = symbolObject.Element.TryGetProperty("Methods", out var array) && array.ValueKind == JsonValueKind.Array ? array.EnumerateArray().ToList() : [];
            // Each method becomes a procedure with no parameters, return value or statements. Its
            // attributes become annotations named at the method's index, whose arguments form a
            // list of string literals taken from each argument's Value, or "" where that is
            // absent. Scope flags are checked in order: a method marked both IsLocal and
            // IsInternal is Local, and one with none of the flags is Global.
            var code = Tuple.Create(FSharpList<VariableDeclarations>.Empty, ProcedureDeclaration.NewDeclarations(ListModule.OfSeq(methods.Select((method, index) =>
                ProcedureDeclaration.NewProcedure(ListModule.OfSeq(Items(method, "Attributes").Select(attribute => new Annotation(Name(attribute, index),
                        Expression.NewListLiteral(ListModule.OfSeq(Items(attribute, "Arguments").Select(a => Expression.NewStringLiteral(a.TryGetProperty("Value", out var v) ? v.ToString() : "", none))), none), none))),
                    Flag(method, "IsLocal") ? ProcedureScope.Local : Flag(method, "IsInternal") ? ProcedureScope.Internal : Flag(method, "IsProtected") ? ProcedureScope.Protected : ProcedureScope.Global,
                    Name(method, index), FSharpList<Parameter>.Empty, FSharpOption<ReturnValue>.None, FSharpList<VariableDeclarations>.Empty,
                    Statement.NewBlock(FSharpList<Statement>.Empty, none), none)))), EventDeclaration.NewDeclarations(FSharpList<EventDeclaration>.Empty), none);
            // This one empty property list is shared by every part built below.
            var properties = Property.NewProperties(FSharpList<Property>.Empty);
            // Field positions continue after the procedures: with 3 methods, the first field sits
            // at index 3 and the second at 4. A missing or non-integer Id gives field number 0.
            var fields = new Fields(ListModule.OfSeq(Items(symbolObject.Element, "Fields").Select((field, index) => Field.NewDefinition(Tuple.Create(
                field.TryGetProperty("Id", out var id) && id.TryGetInt32(out var no) ? no : 0, true, Name(field, methods.Count + index), Type(field)),
                properties, ProcedureDeclaration.NewDeclarations(FSharpList<ProcedureDeclaration>.Empty), none))), none);
            // Tables and table extensions share these parts, including the same procedure list
            // that a codeunit or page gets.
            var tableParts = Tuple.Create(properties, fields, new Keys(FSharpList<Key>.Empty, none), FSharpOption<FieldGroups>.None, code);
            // A missing or non-integer Ordinal becomes 0; values sit at their own index, counted
            // from 0, independent of the method count.
            var values = Tuple.Create(properties, ListModule.OfSeq(Items(symbolObject.Element, "Values").Select((value, index) =>
                new EnumValue(value.TryGetProperty("Ordinal", out var ordinal) && ordinal.TryGetInt32(out var n) ? n : 0, Name(value, index), properties, none))));
            // The TargetObject name is used only by the two extension kinds; a missing property
            // gives the name "".
            var target = Reference.NewName(symbolObject.Element.TryGetProperty("TargetObject", out var extended) ? extended.GetString() : "");
            // Object kinds not listed here, such as reports or interfaces, yield null, which
            // becomes None below.
            var tree = symbolObject.Type switch
            {
                ObjectType.Codeunit => AlObject.NewCodeunit(symbolObject.Id, symbolObject.Name, FSharpList<ObjectReference>.Empty, Tuple.Create(properties, code), none),
                ObjectType.Table => AlObject.NewTable(symbolObject.Id, symbolObject.Name, tableParts, none),
                ObjectType.TableExtension => AlObject.NewTableExtension(symbolObject.Id, symbolObject.Name, new ObjectReference(ObjectType.Record, target), tableParts, none),
                ObjectType.Page => AlObject.NewPage(symbolObject.Id, symbolObject.Name, Tuple.Create(properties, FSharpOption<PageLayout>.None, FSharpOption<PageActions>.None,
                    FSharpOption<PageViews>.None, code), none),
                ObjectType.Enum => AlObject.NewEnum(symbolObject.Id, symbolObject.Name, FSharpList<ObjectReference>.Empty, values, none),
                ObjectType.EnumExtension => AlObject.NewEnumExtension(symbolObject.Id, symbolObject.Name, new ObjectReference(ObjectType.Enum, target), values, none),
                _ => null,
            };
            return tree is null ? null : FSharpOption<AlObject>.Some(tree);
        }

        // A field's type from its TypeDefinition: "Code[20]", "Text[100]", a simple type's name, or Record or Enum with the
        // Subtype it names; an option's values are not in it, and a type the tree cannot say is a Variant.
        static TypeDefinition Type(JsonElement field)
        {
            var none = System.Collections.Immutable.ImmutableArray<Position>.Empty;
            // A missing or non-object TypeDefinition, or one without Name, gives empty text, which
            // ends as a Variant.
            var text = field.TryGetProperty("TypeDefinition", out var definition) && definition.ValueKind == JsonValueKind.Object
                && definition.TryGetProperty("Name", out var name) ? name.GetString() ?? "" : "";
            var bracket = text.IndexOf('[');
            // For "Code[20]" the bracket sits at 4; "20]" trims to "20" and parses to 20. Text
            // without a bracket, or with a non-numeric length, gives no length.
            var length = bracket >= 0 && int.TryParse(text[(bracket + 1)..].TrimEnd(']'), out var n) ? FSharpOption<int>.Some(n) : null;
            // Reads the Subtype's Name; it is called only for record and enum, whose text came
            // from definition, so definition is a real object there.
            ObjectReference Subtype(ObjectType type) => new(type, Reference.NewName(definition.TryGetProperty("Subtype", out var subtype) ? Name(subtype, 0).Name : ""));
            // Only the part before the bracket, lowercased, picks the case, so "CODE[10]" and
            // "code[10]" both give a code type of length 10; a code type without a length gets 0,
            // while a text type keeps None.
            return (bracket < 0 ? text : text[..bracket]).ToLowerInvariant() switch
            {
                "code" => TypeDefinition.NewTypeCode(length?.Value ?? 0, none),
                "text" => TypeDefinition.NewTypeText(length, none),
                "record" => TypeDefinition.NewTypeRecord(Subtype(ObjectType.Record), none),
                "enum" => TypeDefinition.NewTypeEnum(Subtype(ObjectType.Enum), none),
                "option" => TypeDefinition.NewTypeOption(FSharpList<FSharpOption<Identifier>>.Empty, none),
                var word => Enum.TryParse<TypeId>(word, true, out var id) && Vallavan.Syntax.Extensions.ToTypeDefinition(id) is { IsSome: true } simple
                    ? simple.Value : TypeDefinition.NewTypeVariant(none),
            };
        }

        /// <summary>
        /// Missing or non-array properties give an empty sequence, so callers need no checks of
        /// their own.
        /// </summary>
        static IEnumerable<JsonElement> Items(JsonElement element, string name) =>
            element.TryGetProperty(name, out var items) && items.ValueKind == JsonValueKind.Array ? items.EnumerateArray() : [];

        /// <summary>
        /// Only a JSON true counts; false, the string "true" or a missing property all give false.
        /// </summary>
        static bool Flag(JsonElement element, string name) => element.TryGetProperty(name, out var flag) && flag.ValueKind == JsonValueKind.True;

        /// <summary>
        /// The identifier's position is built from the index, as the class comment describes; a
        /// missing Name gives "".
        /// </summary>
        static Identifier Name(JsonElement element, int index) =>
            new(element.TryGetProperty("Name", out var name) ? name.GetString() : "", new Position(index, index, 0, 0));
    }
}

namespace Vallavan.SymbolReference.Parser
{
    using Vallavan.Syntax;

    // How a symbol file is read: whether the objects of nested namespaces are read too.
    public sealed record JsonSymbolStructureParserOptions(bool IncludeNamespaces);

    // Reads the objects of a symbol file (SymbolReference.json) by their array names, at the root and in nested namespaces.
    public static class JsonSymbolStructureParser
    {
        /// <summary>
        /// The order of this array is the output order: within each scope all tables come first,
        /// then table extensions, and so on down the list.
        /// </summary>
        static readonly (string Array, ObjectType Type)[] ObjectArrays =
        [
            ("Tables", ObjectType.Table), ("TableExtensions", ObjectType.TableExtension), ("Pages", ObjectType.Page), ("PageExtensions", ObjectType.PageExtension),
            ("PageCustomizations", ObjectType.PageCustomization), ("Reports", ObjectType.Report), ("ReportExtensions", ObjectType.ReportExtension),
            ("Codeunits", ObjectType.Codeunit), ("XmlPorts", ObjectType.XmlPort), ("Queries", ObjectType.Query), ("ControlAddIns", ObjectType.ControlAddIn),
            ("EnumTypes", ObjectType.Enum), ("EnumExtensionTypes", ObjectType.EnumExtension), ("Interfaces", ObjectType.Interface), ("Profiles", ObjectType.Profile),
            ("ProfileExtensions", ObjectType.ProfileExtension), ("PermissionSets", ObjectType.PermissionSet), ("PermissionSetExtensions", ObjectType.PermissionSetExtension),
            ("Entitlements", ObjectType.Entitlement), ("ReportLayouts", ObjectType.ReportLayout),
        ];

        public static IEnumerable<SymbolStructure> Parse(JsonDocument document, JsonSymbolStructureParserOptions options) => Parse(document.RootElement, options);

        static IEnumerable<SymbolStructure> Parse(JsonElement scope, JsonSymbolStructureParserOptions options)
        {
            // Objects are yielded lazily; each element is cloned so it stays usable after the
            // JsonDocument is disposed. A missing or non-integer Id gives 0, and a missing Name
            // gives "".
            foreach (var (array, type) in ObjectArrays)
                if (scope.TryGetProperty(array, out var objects) && objects.ValueKind == JsonValueKind.Array)
                    foreach (var o in objects.EnumerateArray())
                        yield return SymbolStructure.NewObject(new SymbolReferenceObject(type,
                            o.TryGetProperty("Id", out var id) && id.TryGetInt32(out var n) ? n : 0, o.TryGetProperty("Name", out var name) ? name.GetString() : "", o.Clone()));
            // Without IncludeNamespaces only the root's arrays are read, and nested namespaces are
            // skipped entirely.
            if (options.IncludeNamespaces && scope.TryGetProperty("Namespaces", out var namespaces) && namespaces.ValueKind == JsonValueKind.Array)
                foreach (var ns in namespaces.EnumerateArray())
                {
                    // A namespace's marker comes before its own objects, and its nested namespaces
                    // follow those objects depth-first.
                    yield return SymbolStructure.NewNamespace(ns.TryGetProperty("Name", out var nsName) ? nsName.GetString() : "");
                    foreach (var inner in Parse(ns, options)) yield return inner;
                }
        }
    }
}

namespace Vallavan.Workspace
{
    // The Prism versions that package commit formats are named by.
    public static class PrismCommitVersions
    {
        /// The last format version that a commit without a version can be.
        public static global::System.Version AtOrBefore_2_1 { get; } = new(2, 1, 0, 0);
    }

    public static partial class ModuleExtensions
    {
        /// The module's identity for messages: publisher, name, version and id.
        public static string Describe(Module module) => module.ToString();
    }

    public static partial class PackageCache
    {
        /// Logs a commit that could not be loaded and returns it as the error.
        internal static FSharpAsync<FSharpResult<PackageCommit, Exception>> LogCommitLoadError(ILogger logger, Activity span, Exception ex)
        {
            // The exception is recorded on the trace span before it is logged, then returned as an
            // Error, so the caller gets a result rather than an exception.
            OpenTelemetryExtensions.recordExceptionEx(span, ex);
            logger.Warning(ex, "Could not load package commit.");
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Return(FSharpResult<PackageCommit, Exception>.NewError(ex));
        }

        /// Logs a failed rollback of a commit (removing its commit file) that followed a failed commit.
        internal static FSharpAsync<Unit> LogRollbackError(CommitOptions options, FileName commitFileName, Exception commitError, Exception rollbackError)
        {
            // Only logs, with the original commit error's message in the text; it returns an empty
            // step and does not rethrow.
            options.Logger.Error(rollbackError, "Could not roll back package commit {file} after {error}", commitFileName.Name, commitError.Message);
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        }

        // Logs a loaded commit and returns it.
        [Serializable]
        internal sealed class LogManifestLoaded(ILogger logger) : FSharpFunc<PackageCommit, FSharpAsync<FSharpResult<PackageCommit, Exception>>>
        {
            public override FSharpAsync<FSharpResult<PackageCommit, Exception>> Invoke(PackageCommit commit)
            {
                logger.Verbose("Loaded package commit of module {id} {version}", commit.moduleId, commit.moduleVersion);
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Return(FSharpResult<PackageCommit, Exception>.NewOk(commit));
            }
        }
    }

    public static partial class ArtificialModuleAugmentation
    {
        /// Per package id: notes whether the packages hold the Application module or a module with application magic.
        internal static FSharpFunc<Guid, FSharpAsync<Unit>> PackageFlagsLoop(IMultiMap<Guid, Tuple<FilePath, Module>> packagesMap, FSharpRef<bool> containsApplicationPackage, FSharpRef<bool> containsApplicationMagic) =>
            FuncConvert.FromFunc<Guid, FSharpAsync<Unit>>(id =>
            {
                // The flags only ever turn true here, so once any module has matched they stay set
                // across the remaining ids.
                foreach (var (_, md) in packagesMap.GetValues(id))
                {
                    // The match is by module id, so any version of the Application module counts.
                    if (md.Id == Modules.Application.Id) containsApplicationPackage.contents = true;
                    ApplicationMagicCheck(containsApplicationMagic, md);
                }
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            });

        /// Per package id: makes the artificial module depend on the package's highest version.
        internal static FSharpFunc<Guid, FSharpAsync<Unit>> PackageKeyLoop(WorkspaceSourceType sourceType, FSharpRef<Module> artificialModule, IMultiMap<Guid, Tuple<FilePath, Module>> packagesMap) =>
            FuncConvert.FromFunc<Guid, FSharpAsync<Unit>>(id =>
            {
                var md = packagesMap.GetValues(id).Select(p => p.Item2).OrderByDescending(m => Modules.TryParseVersion(m.Version)?.Value).First();
                // Each call replaces the shared module with one that has one more dependency,
                // built from the chosen module's id, name, publisher and version string.
                artificialModule.contents = ModuleExtensions.WithDependency(artificialModule.contents,
                    new ModuleDependency(md.Id, md.Name, md.Publisher, md.Version, null, null, null));
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            });
    }
}
