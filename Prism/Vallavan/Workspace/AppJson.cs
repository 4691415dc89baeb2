/*
 * Connects app.json text with the Module model and supplies the partial members that work relies
 * on. AppJsonParser.parse takes the root JSON object and builds a property map in which a repeated
 * property keeps its last value. It then merges in the properties of an Ok directory props file,
 * resolves `${name}` values against that file's variables, and passes the results, positionally,
 * to the Module constructor. AppJsonSerializer writes a Module back as indented UTF-8 JSON.
 * Directory props files are parsed through FileParserCache, whose entries are keyed by path and
 * parsed again when the file's last-write time or length changes.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.Syntax;

namespace Vallavan.Workspace
{
    // The F# structural members callers call on an app expression.
    public sealed partial record class AppExpression
    {
        /// <summary>
        /// The comparer arguments are ignored: equality, hashing and ordering fall back to the
        /// record's own members, and an obj that is not an AppExpression reaches CompareTo as null.
        /// </summary>
        public bool Equals(AppExpression obj, IEqualityComparer comp) => Equals(obj);
        public int GetHashCode(IEqualityComparer comp) => GetHashCode();
        public int CompareTo(object obj, IComparer comp) => CompareTo(obj as AppExpression);
    }

    // The members AppExpression.cs and App.Validation.cs read on a variable: free (unbound) or bound to its text.
    public readonly partial struct AppVariable
    {
        public static class Tags { public const int Free = 0, Bound = 1; }
        public bool IsUnbound => IsFree;
        /// <summary>
        /// value is assigned from item2 before the tag test, so it is filled even for a free
        /// variable. Callers should read it only when the result is true.
        /// </summary>
        public bool IsKnown(out string value) { value = item2; return IsBound; }
    }

    // Tag constants of the directory props file's two sections.
    public readonly partial struct DirectoryAppPropsProperty
    {
        public static class Tags { public const int Variables = 0, Properties = 1; }
    }

    // A name → case index over every case of a property union, named by the selector.
    public sealed partial class JsonIndex<T>
    {
        /// <summary>
        /// Reflection picks each public static property whose type is T itself, which is how
        /// fieldless F# union cases are exposed, and reads its case value. Distinct drops repeated
        /// instances, and a case whose name comes back null is left out. When two cases map to the
        /// same name, DistinctBy keeps the first in the order reflection returns them. The frozen
        /// dictionary uses the default string comparer, so lookups are ordinal and case-sensitive:
        /// with a case named "id", looking up "ID" finds nothing.
        /// </summary>
        public JsonIndex(FSharpFunc<T, string> name) =>
            index = typeof(T).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(T)).Select(p => (T)p.GetValue(null)).Distinct()
                .Select(c => (Name: name.Invoke(c), Case: c)).Where(p => p.Name is not null).DistinctBy(p => p.Name)
                .ToFrozenDictionary(p => p.Name, p => p.Case);
    }

    // Parses `${name}` references out of an app.json string value.
    public static class AppExpressionParser
    {
        /// <summary>
        /// Splits the text from left to right into literal and variable segments and keeps the raw
        /// text beside them. Example: "a${ x }b" gives literal "a", free variable "x" (the name is
        /// trimmed) and literal "b". "abc${x" has no closing brace, so it stays one literal. An
        /// empty string gives no segments.
        /// </summary>
        public static AppExpression parse(string text)
        {
            var segments = ImmutableArray.CreateBuilder<AppExpressionSegment>();
            var at = 0;
            while (at < text.Length)
            {
                // Each search starts at at, the first character not yet placed in a segment. The
                // closing brace is looked for only after the "${".
                var start = text.IndexOf("${", at, StringComparison.Ordinal);
                // The first '}' closes the reference, so "${a${b}}" yields a variable named "a${b"
                // followed by the literal "}".
                var end = start < 0 ? -1 : text.IndexOf('}', start + 2);
                // With no further reference, the rest becomes one literal and parsing ends.
                if (end < 0) { segments.Add(AppExpressionSegment.NewLiteral(text[at..])); break; }
                // No empty literal is added when a reference begins right at at.
                if (start > at) segments.Add(AppExpressionSegment.NewLiteral(text[at..start]));
                segments.Add(AppExpressionSegment.NewVar(AppVariable.NewFree(text[(start + 2)..end].Trim())));
                // Resumes just past the closing brace.
                at = end + 1;
            }
            return new AppExpression(text, segments.ToImmutable());
        }
    }

    public static partial class AppExpressionEvaluator
    {
        /// The expression with its variables bound from the process environment and the directory variables.
        public static AppExpression evaluatePropertyExpression(AppExpression expr, ImmutableDictionary<string, AppExpression> env) =>
            evaluateExpression(expr, env ?? ImmutableDictionary<string, AppExpression>.Empty) is { } evaluated ? evaluated.Value : expr;

        /// The expression's text when all its variables are bound, else null.
        internal static string tryMergeSegments(AppExpression expr) => expr.IsBound ? mergeSegments(expr.Segments) : null;
    }

    public static partial class AppJsonPropertyValueModule
    {
        /// The items of an array value, mapped.
        public static IEnumerable<T> mapArray<T>(FSharpFunc<JsonElement, T> map, AppPropertyValue<JsonElement> value) =>
            value is AppPropertyValue<JsonElement>.Element { Item.ValueKind: JsonValueKind.Array } e ? e.Item.EnumerateArray().Select(map.Invoke).ToList() : [];
    }

    public static partial class AppJsonPartialParser
    {
        /// The feature names of an app.json features array.
        public static FSharpList<string> parseFeatures(ImmutableDictionary<string, AppExpression> env, JsonElement element) =>
            element.ValueKind == JsonValueKind.Array
                ? ListModule.OfSeq(element.EnumerateArray().Where(e => e.ValueKind == JsonValueKind.String).Select(e => AppPropertyHelpers.evaluateString(env, e.GetString())))
                : FSharpList<string>.Empty;
    }

    public static partial class AppPropertyHelpers
    {
        /// The text with its `${var}` references evaluated.
        public static string evaluateString(ImmutableDictionary<string, AppExpression> env, string text) =>
            AppExpressionEvaluator.evaluatePropertyExpression(AppExpressionParser.parse(text), env).ToEvaluatedString();
    }

    public static partial class DirectoryAppPropsJsonParser
    {
        // A directory props file whose content is not what it should be.
        [Serializable]
        public sealed class ParseException(string message) : Exception(message);

        /// The app.json properties of a JSON object, by property.
        public static AppPropertyMap<JsonElement> parseAppPropertyMap(JsonElement element) =>
            element.ValueKind != JsonValueKind.Object
                ? throw new ParseException("The properties of a directory props file must be an object.")
                : new(AppJsonProperties.AppPropertyIndex.Properties(element).Select(PropertyPairParser.Instance.Invoke)
                    .GroupBy(p => p.Item1).ToFrozenDictionary(g => g.Key, g => g.Last().Item2));
    }

    // Reads app.json into a module, its `${var}` values resolved from the directory props around it.
    public static partial class AppJsonParser
    {
        public static Module parse(JsonElement root, FSharpOption<DirectoryAppPropsFile> directoryAppProps)
        {
            // Directory props are used only when a file was found and its Props result is Ok. A
            // props file that failed to parse is set aside, and app.json is read on its own.
            var dir = directoryAppProps is { Value.Props.IsOk: true } f ? f.Value.Props.ResultValue : null;
            // Without directory variables, the empty map still gets variableNameComparer, so
            // variable lookups use that comparer either way.
            var env = dir?.Variables ?? ImmutableDictionary<string, AppExpression>.Empty.WithComparers(AppExpressionEvaluator.variableNameComparer);
            // Throws DirectoryAppPropsJsonParser.ParseException when the root is not an object; a
            // property given twice keeps its last value.
            var own = DirectoryAppPropsJsonParser.parseAppPropertyMap(root).Map.ToImmutableDictionary();
            // With a directory props file, the two maps are combined by mergeDirectoryAppProps
            // before freezing; otherwise the app.json map is used as it is.
            var props = new AppPropertyMap<JsonElement>((dir is null ? own : AppProperties.mergeDirectoryAppProps(own, dir.Properties.Map.ToImmutableDictionary())).ToFrozenDictionary());
            // Yields null when the property is absent or its value does not resolve to a string
            // with the variables in env.
            string str(AppProperty p) => props.TryFind(p) is { } v && AppJsonPropertyValueModule.tryString(env, v.Value) is { IsSome: true } s ? s.Item : null;
            FSharpOption<string> opt(string s) => s is null ? null : FSharpOption<string>.Some(s);
            FSharpSet<string> set(FSharpSet<string> s) => s ?? SetModule.Empty<string>();
            // A missing id, or one that does not resolve to a GUID, stops the parse with a
            // FormatException.
            var id = props.TryFind(AppProperty.Id) is { } i && AppJsonPropertyValueModule.tryGuid(env, i.Value) is { IsSome: true } g ? g.Item
                : throw new FormatException("app.json: missing or invalid 'id'");
            return new Module(null, id, str(AppProperty.Name) ?? throw new FormatException("app.json: missing 'name'"), str(AppProperty.Publisher) ?? "",
                AppJsonPropertyParsers.parseBrief(props, env) ?? "", AppJsonPropertyParsers.parseDescription(props, env), str(AppProperty.Version) ?? "1.0.0.0",
                AppJsonPropertyParsers.parseEula(props, env), AppJsonPropertyParsers.parsePrivacyStatement(props, env), AppJsonPropertyParsers.parseHelp(props, env),
                AppJsonPropertyParsers.parseUrl(props, env), AppJsonPropertyParsers.parseLogo(props, env), AppJsonPropertyParsers.parseDependencies(props, env),
                set(AppJsonPropertyParsers.parseScreenshots(props, env)), AppJsonPropertyParsers.parsePlatform(props, env), AppJsonPropertyParsers.parseIdRanges(props, env),
                AppJsonPropertyParsers.parseShowMyCode(props, env), AppJsonPropertyParsers.parseResourceExposurePolicy(props, env), AppJsonPropertyParsers.parseTarget(props, env),
                AppJsonPropertyParsers.parseContextSensitiveHelpUrl(props, env), AppJsonPropertyParsers.parseHelpBaseUrl(props, env),
                set(AppJsonPropertyParsers.parseSupportedLocales(props, env)), AppJsonPropertyParsers.parseRuntime(props, env), AppJsonPropertyParsers.parseFeatures(props, env),
                AppJsonPropertyParsers.parseInternalsVisibleTo(props, env), opt(str(AppProperty.CompatibilityId)), AppJsonPropertyParsers.parseApplication(props, env),
                AppJsonPropertyParsers.parsePropagateDependencies(props, env), AppJsonPropertyParsers.parsePreprocessorSymbols(props, env) ?? SetModule.Empty<PreprocessorSymbol>(),
                AppJsonPropertyParsers.parseApplicationInsightsKey(props, env), AppJsonPropertyParsers.parseApplicationInsightsConnectionString(props, env),
                set(AppJsonPropertyParsers.parseKeyVaultUrls(props, env)), set(AppJsonPropertyParsers.parseSuppressWarnings(props, env)), AppJsonPropertyParsers.parseTest(props, env),
                AppJsonPropertyParsers.parseSource(props, env), AppJsonPropertyParsers.parseBuild(props, env), null, null);
        }
    }

    // Writes a module back as app.json text.
    public static partial class AppJsonSerializer
    {
        /// Writes a string array property, when it has items.
        internal static void WriteStringArrayProperty(Module module, FSharpRef<Utf8JsonWriter> writer, string name, IEnumerable<string> items)
        {
            // An absent or empty sequence writes nothing, so the property is left out rather than
            // written as [].
            if (items is null || !items.Any()) return;
            writer.Value.WriteStartArray(name);
            foreach (var item in items) writer.Value.WriteStringValue(item);
            writer.Value.WriteEndArray();
        }

        /// <summary>
        /// Writes straight into a growable buffer and returns a copy of the bytes written.
        /// </summary>
        public static byte[] toByteArray(Module m)
        {
            var buffer = new System.Buffers.ArrayBufferWriter<byte>();
            // The writer must be disposed before the buffer is read: disposal flushes it, and
            // WrittenSpan shows only flushed bytes.
            using (var json = new Utf8JsonWriter(buffer, new JsonWriterOptions { Indented = true }))
            {
                // The string-array closures below write through this shared reference to the same
                // writer.
                var w = new FSharpRef<Utf8JsonWriter>(json);
                FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>> writeStringArrayProperty = new StringArrayWriteClosure(m, w);
                string name(AppProperty p) => AppJsonPropertyNames.GetPropertyName(p);
                // These helpers skip null or None values, so an optional property that is not set
                // is omitted from the output.
                void str(AppProperty p, string v) { if (v is not null) json.WriteString(name(p), v); }
                void uri(AppProperty p, FSharpOption<Uri> v) => str(p, v?.Value.ToString());
                void flag(string n, FSharpOption<bool> v) { if (v is not null) json.WriteBoolean(n, v.Value); }
                void optUri(string n, FSharpOption<Uri> v) { if (v is not null) json.WriteString(n, v.Value.ToString()); }
                void optStr(string n, FSharpOption<string> v) { if (v is not null) json.WriteString(n, v.Value); }
                json.WriteStartObject();
                // id is written under a literal name, while the other top-level names come from
                // AppJsonPropertyNames.
                json.WriteString("id", m.id);
                str(AppProperty.Name, m.name); str(AppProperty.Publisher, m.publisher); str(AppProperty.Version, m.version);
                str(AppProperty.Brief, m.property4); str(AppProperty.Description, m.property5?.Value);
                uri(AppProperty.Eula, m.property7); uri(AppProperty.PrivacyStatement, m.property8); uri(AppProperty.Help, m.property9); uri(AppProperty.Url, m.property10);
                str(AppProperty.Logo, m.property11?.Value);
                // Unlike the string arrays, dependencies and idRanges are always written, as []
                // when they are empty.
                json.WriteStartArray(name(AppProperty.Dependencies));
                foreach (var d in m.dependencies)
                {
                    json.WriteStartObject();
                    json.WriteString("id", d.moduleId); json.WriteString("name", d.moduleName); json.WriteString("publisher", d.publisherName);
                    json.WriteString("version", d.versionNumber ?? d.minimumVersion ?? "0.0.0.0");
                    if (d.compatibilityKey is not null) json.WriteString(name(AppProperty.CompatibilityId), d.compatibilityKey);
                    json.WriteEndObject();
                }
                json.WriteEndArray();
                // Screenshots and the other string collections go through
                // writeStringArrayProperty, which drops them when they are empty.
                new StringSetWriterFactory(writeStringArrayProperty).Invoke(name(AppProperty.Screenshots)).Invoke(m.property13);
                // Platform is written from applicationVersion, Application from minimumVersion and
                // Runtime from property22.
                str(AppProperty.Platform, m.applicationVersion?.Value); str(AppProperty.Application, m.minimumVersion?.Value); str(AppProperty.Runtime, m.property22?.Value);
                json.WriteStartArray(name(AppProperty.IdRanges));
                // Each id range becomes an object with numeric from and to values.
                foreach (var r in m.property15) { json.WriteStartObject(); json.WriteNumber("from", r.from); json.WriteNumber("to", r.to); json.WriteEndObject(); }
                json.WriteEndArray();
                flag(name(AppProperty.ShowMyCode), m.showMyCode);
                // The policy object appears only when a policy is set, and each flag inside it
                // only when that flag has a value.
                if (m.resourceExposurePolicy is { Value: var policy })
                {
                    json.WriteStartObject(name(AppProperty.ResourceExposurePolicy));
                    flag(AppJsonPropertyNames.GetResourceExposurePolicyName(ResourceExposurePolicyAppProperty.AllowDebugging), policy.allowDebugging);
                    flag(AppJsonPropertyNames.GetResourceExposurePolicyName(ResourceExposurePolicyAppProperty.AllowDownloadingSource), policy.allowDownloadingSource);
                    flag(AppJsonPropertyNames.GetResourceExposurePolicyName(ResourceExposurePolicyAppProperty.IncludeSourceInSymbolFile), policy.includeSourceInSymbolFile);
                    json.WriteEndObject();
                }
                // An _Other target is written with its own text, and any other case with the
                // case's ToString.
                if (m.target is { } t) json.WriteString(name(AppProperty.Target), t.Value is ModuleTarget._Other o ? o.item : t.Value.ToString());
                uri(AppProperty.ContextSensitiveHelpUrl, m.property19); uri(AppProperty.HelpBaseUrl, m.property20);
                new StringSetWriterBuilder(writeStringArrayProperty).Invoke(name(AppProperty.SupportedLocales)).Invoke(m.property21);
                new StringListWriterFactory(writeStringArrayProperty).Invoke(name(AppProperty.Features)).Invoke(m.property23);
                // InternalsVisibleTo is omitted when it is empty. Within each entry the id is
                // always written, and name and publisher only when they are not null.
                if (!m.property24.IsEmpty)
                {
                    json.WriteStartArray(name(AppProperty.InternalsVisibleTo));
                    foreach (var v in m.property24)
                    {
                        json.WriteStartObject();
                        json.WriteString(AppJsonPropertyNames.GetInternalsVisibleToName(InternalsVisibleToAppProperty.Id), v.id);
                        if (v.name is not null) json.WriteString(AppJsonPropertyNames.GetInternalsVisibleToName(InternalsVisibleToAppProperty.Name), v.name);
                        if (v.publisher is not null) json.WriteString(AppJsonPropertyNames.GetInternalsVisibleToName(InternalsVisibleToAppProperty.Publisher), v.publisher);
                        json.WriteEndObject();
                    }
                    json.WriteEndArray();
                }
                str(AppProperty.CompatibilityId, m.property25?.Value);
                flag(name(AppProperty.PropagateDependencies), m.propagateDependencies);
                // Preprocessor symbols are mapped to strings by PreprocessorSymbolItemSelector
                // before being written as an array.
                new StringSetWriterResolver(writeStringArrayProperty).Invoke(name(AppProperty.PreprocessorSymbols)).Invoke(SetModule.Map(PreprocessorSymbolItemSelector.Instance, m.property28));
                str(AppProperty.ApplicationInsightsKey, m.property29?.Value); str(AppProperty.ApplicationInsightsConnectionString, m.property30?.Value);
                new StringSetWriterProvider(writeStringArrayProperty).Invoke(name(AppProperty.KeyVaultUrls)).Invoke(m.property31);
                new StringSetWriterCreator(writeStringArrayProperty).Invoke(name(AppProperty.SuppressWarnings)).Invoke(m.property32);
                str(AppProperty.Test, m.property33?.Value);
                // The source and build objects appear only when they are set, and each field
                // inside them only when it has a value.
                if (m.property34 is { Value: var source })
                {
                    json.WriteStartObject(name(AppProperty.Source));
                    optUri(AppJsonPropertyNames.GetSourceName(SourceAppProperty.RepositoryUrl), source.repositoryUrl);
                    optStr(AppJsonPropertyNames.GetSourceName(SourceAppProperty.Commit), source.commit);
                    json.WriteEndObject();
                }
                if (m.property35 is { Value: var build })
                {
                    json.WriteStartObject(name(AppProperty.Build));
                    optStr(AppJsonPropertyNames.GetBuildName(BuildAppProperty.By), build.by);
                    optUri(AppJsonPropertyNames.GetBuildName(BuildAppProperty.Url), build.url);
                    json.WriteEndObject();
                }
                json.WriteEndObject();
            }
            // Reached after the using block, so the JSON is complete and flushed.
            return buffer.WrittenSpan.ToArray();
        }

        /// <summary>
        /// Decodes the UTF-8 bytes; Utf8JsonWriter writes no byte-order mark, so none ends up in
        /// the string.
        /// </summary>
        public static string toString(Module module) => System.Text.Encoding.UTF8.GetString(toByteArray(module));
    }

    public static partial class ModuleParser
    {
        /// The name of the file that holds a directory's app props (variables and shared properties).
        public const string DirectoryAppPropsFileName = "app.props.json";

        /// The directory props file in the directory or its nearest ancestor that has one.
        internal static FSharpOption<string> findDirectoryAppPropsJsonInScope(string directory) => findAncestorFile(directory, DirectoryAppPropsFileName);

        /// The module file that records the parse error.
        static FSharpAsync<ModuleFile> parseErrorAsync(SourceFileInfo sourceFileInfo, System.Diagnostics.Activity span, Exception ex)
        {
            // The exception is recorded on the span and returned inside the ModuleFile as an Error
            // result rather than rethrown, so callers get a ModuleFile either way.
            OpenTelemetryExtensions.recordExceptionEx(span, ex);
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Return(new ModuleFile(sourceFileInfo.Id, FSharpResult<Module, Exception>.NewError(ex)));
        }

        // Parses a directory props file by its path (the cache's parser).
        [Serializable]
        internal sealed class PropsFileFromNameFunc : FSharpFunc<string, FSharpAsync<DirectoryAppPropsFile>>
        {
            /// <summary>
            /// Stateless, so one instance serves as the parser for directory props files by path.
            /// </summary>
            internal static readonly PropsFileFromNameFunc Instance = new();
            public override FSharpAsync<DirectoryAppPropsFile> Invoke(string path) => DirectoryAppPropsJsonParser.parseFileAsync(FilePath.New(path));
        }
    }

    public sealed partial class FileParserCache<T>
    {
        /// <summary>
        /// Entries are keyed by the path string with the default ordinal, case-sensitive comparer,
        /// so two spellings of one path get separate entries.
        /// </summary>
        public FileParserCache(FSharpFunc<string, FSharpAsync<T>> parser) =>
            (this.parser, usage, cache) = (parser, new Vallavan.Basis.Cleanup.AtomicUsageState<FileParserCache<T>>(), new ConcurrentDictionary<string, FileParserCacheEntry<T>>());
    }
}

namespace Support
{
    using Vallavan.Workspace;

    internal static partial class DirectoryParserCache
    {
        // Whether a segment has no free variable.
        [Serializable]
        internal sealed class IsBoundSegmentPredicate : FSharpFunc<AppExpressionSegment, bool>
        {
            /// <summary>
            /// One stateless instance is shared.
            /// </summary>
            internal static readonly IsBoundSegmentPredicate Instance = new();
            public override bool Invoke(AppExpressionSegment segment) => segment.IsBound;
        }

        // Whether the map's value of a property is bound.
        [Serializable]
        internal sealed class PropertyBoundPredicate<T>(AppPropertyMap<T> map) : FSharpFunc<AppProperty, bool>
        {
            /// <summary>
            /// The indexer is used rather than a try-lookup, so the property must be in the map or
            /// the call throws.
            /// </summary>
            public override bool Invoke(AppProperty property) => map.Map[property].IsBound;
        }
    }

    internal static partial class AppJsonIndexes
    {
        // The (case, property) pairs of an object's properties that the index knows (F# seq state machine's shape).
        internal sealed class IndexedPropertySequence<T>(JsonIndex<T> index, JsonElement element, object enumerator, int pc, object current) : IEnumerable<Tuple<T, JsonProperty>>
        {
            /// <summary>
            /// Each GetEnumerator calls index.Properties afresh, so every enumeration walks the
            /// object's properties again from the start.
            /// </summary>
            public IEnumerator<Tuple<T, JsonProperty>> GetEnumerator() => index.Properties(element).GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }

    // The closures of the file parser cache: look up or parse a file, and clear the cache.
    internal static class AsyncCacheHelpers
    {
        /// <summary>
        /// Builds a candidate entry from the file's current last-write time and length (-1 when the
        /// file is missing); its Lazy parse has not started. GetOrAdd either stores the candidate,
        /// which is a miss, or returns the entry already there, which is a hit. Example: a 100-byte
        /// file is cached; after it is rewritten to 120 bytes, the next call sees the length
        /// change, moves Version from 0 to 1 and takes the candidate's task.
        /// </summary>
        static FileParserCacheEntry<T> Entry<T>(FileParserCache<T> cache, string path, out bool hit)
        {
            var info = new System.IO.FileInfo(path);
            var fresh = new FileParserCacheEntry<T>(new Lock(), 0, info.LastWriteTimeUtc, info.Exists ? info.Length : -1,
                new Lazy<Task<T>>(() => FSharpAsync.StartAsTask(cache.parser.Invoke(path), null, null)));
            var entry = cache.cache.GetOrAdd(path, fresh);
            hit = !ReferenceEquals(entry, fresh);
            // Under the lock, two callers that both see the same change do not both bump the
            // version. The second finds the stored time and length already updated and keeps its
            // hit.
            lock (entry.Lock)
                if (hit && (entry.FileLastWrite != fresh.FileLastWrite || entry.FileLength != fresh.FileLength))
                    (entry.Version, entry.FileLastWrite, entry.FileLength, entry.Task, hit) = (entry.Version + 1, fresh.FileLastWrite, fresh.FileLength, fresh.Task, false);
            return entry;
        }

        /// <summary>
        /// Looks up or parses the file and tags the value Hit or Miss, as Entry decided. A failed
        /// parse faults the continuation when it reads t.Result.
        /// </summary>
        [Serializable]
        internal sealed class PathAsyncSource<T>(FileParserCache<T> cache, string path) : FSharpFunc<Unit, FSharpAsync<CacheResult<T>>>
        {
            public override FSharpAsync<CacheResult<T>> Invoke(Unit _)
            {
                var entry = Entry(cache, path, out var hit);
                return FSharpAsync.AwaitTask(entry.Task.Value.ContinueWith(t => hit ? CacheResult<T>.NewHit(t.Result) : CacheResult<T>.NewMiss(t.Result)));
            }
        }

        [Serializable]
        internal sealed class GetOrAddAsyncStep<T>(FileParserCache<T> cache, string path) : FSharpFunc<Unit, FSharpAsync<T>>
        {
            /// <summary>
            /// The same lookup without the hit flag; it awaits the entry's parse task directly.
            /// </summary>
            public override FSharpAsync<T> Invoke(Unit _) => FSharpAsync.AwaitTask(Entry(cache, path, out var _).Task.Value);
        }

        [Serializable]
        internal sealed class ClearCacheStep<T>(FileParserCache<T> cache) : FSharpFunc<Unit, Unit>
        {
            /// <summary>
            /// Drops every entry, so the next lookup of any path parses afresh. null is how F# unit
            /// is represented at runtime.
            /// </summary>
            public override Unit Invoke(Unit _) { cache.cache.Clear(); return null; }
        }
    }
}
