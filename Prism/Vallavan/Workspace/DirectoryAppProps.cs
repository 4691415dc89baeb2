/*
 * Reads a directory properties JSON file asynchronously into a DirectoryAppPropsFile and turns
 * parse, JSON and I/O failures into error results instead of letting them escape. parseFileAsync
 * delays a chain of F# async function objects. The chain fetches the running cancellation token,
 * builds relaxed JSON options, opens the file under a using scope, parses it into a JsonDocument
 * and splits its root into variables and properties. The whole open-and-parse step runs inside a
 * try-with. Its handler sends every exception to ErrorToFileAsync, which converts three known
 * kinds and rethrows the rest.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Runtime.ExceptionServices;
using System.Collections.Immutable;
using System.Collections.Frozen;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Collections;

namespace Vallavan.Workspace;

public static partial class DirectoryAppPropsJsonParser {
    internal static Vallavan.Basis.ATrace trace => Support.DirectoryParserCache.Tracer;

    /// <summary>
    /// String values are parsed as expressions and become Expression. Every other kind keeps the
    /// raw JsonElement as Element. For example, "a": 3 gives an Element holding 3, while "a": "x"
    /// gives an Expression holding whatever AppExpressionParser.parse returns for "x". Exceptions
    /// from that call are not caught here.
    /// </summary>
    public static AppPropertyValue<JsonElement> parseAppExpressionProperty(JsonProperty property) {
        switch (property.Value.ValueKind) {
            case JsonValueKind.Undefined:
            case JsonValueKind.Object:
            case JsonValueKind.Array:
            case JsonValueKind.Number:
            case JsonValueKind.True:
            case JsonValueKind.False:
            case JsonValueKind.Null:
                return AppPropertyValue<JsonElement>.NewElement(property.Value);
            case JsonValueKind.String:
                var value = property.Value.ToString();
                return AppPropertyValue<JsonElement>.NewExpression(Vallavan.Workspace.AppExpressionParser.parse(value));
        }
        // Reached only if ValueKind holds a value outside the eight JsonValueKind cases listed
        // above.
        throw new MatchFailureException("C:\\workspace\\repos\\vallavan-prism\\PrismForAL\\src\\Workspace\\DirectoryAppProps.fs", 168, 14);
    }
    /// <summary>
    /// Builds a name-to-expression map from a JSON object and keeps only string-valued members.
    /// Numbers, booleans, objects, arrays and nulls are skipped. element must be a JSON object,
    /// because EnumerateObject throws InvalidOperationException otherwise.
    /// </summary>
    public static ImmutableDictionary<string, AppExpression> parseVariables(JsonElement element) {
        var kvs = new Dictionary<string, AppExpression>(AppExpressionEvaluator.variableNameComparer);
        foreach (JsonProperty property in element.EnumerateObject()) {
            AppPropertyValue<JsonElement> val = parseAppExpressionProperty(property);
            if (val is AppPropertyValue<JsonElement>.Element) {
                continue;
            } else {
                var e = (AppPropertyValue<JsonElement>.Expression)val;
                var item = e.item;
                // The indexer overwrites, so when two members have names that are equal under
                // variableNameComparer, the later one wins.
                kvs[property.Name] = item;
            }
        }
        // The same comparer is passed again so that lookups on the immutable result match names
        // the way the builder did.
        return ImmutableDictionary.ToImmutableDictionary<string, AppExpression>(kvs, AppExpressionEvaluator.variableNameComparer);
    }
    /// <summary>
    /// Reads the optional variables and properties sections of the root. A missing section yields
    /// an empty collection rather than null, so a root of {} produces empty variables and an empty
    /// property map.
    /// </summary>
    public static DirectoryAppProps parseRootElement(JsonElement root) {
        ImmutableDictionary<string, AppExpression> vars;
        var value = AppJsonProperties.TryFindJsonProperty(root, DirectoryAppPropsProperty.Variables);
        if (value != null) {
            vars = parseVariables(value.Value);
        } else {
            // WithComparers keeps this empty map consistent with parsed ones, so later lookups or
            // additions compare names the same way.
            vars = ImmutableDictionary<string, AppExpression>.Empty.WithComparers(AppExpressionEvaluator.variableNameComparer);
        }
        AppPropertyMap<JsonElement> props;
        var value2 = AppJsonProperties.TryFindJsonProperty(root, DirectoryAppPropsProperty.Properties);
        if (value2 != null) {
            props = parseAppPropertyMap(value2.Value);
        } else {
            props = new AppPropertyMap<JsonElement>(FrozenDictionary<AppProperty, AppPropertyValue<JsonElement>>.Empty);
        }
        return new DirectoryAppProps(vars, props);
    }
    /// <summary>
    /// Maps an exception from the open-and-parse step to a completed async that carries an
    /// error-valued DirectoryAppPropsFile for the same path. The checks run in order on the
    /// unwrapped exception, and the first match decides. ParseException becomes InvalidPropsFile.
    /// JsonException becomes InvalidJson, wrapping its message. IOException, including
    /// FileNotFoundException and DirectoryNotFoundException, becomes IOError.
    /// </summary>
    internal static FSharpAsync<DirectoryAppPropsFile> ErrorToFileAsync(Vallavan.FileSystem.FilePath filePath, Exception exception) {
        exception = Vallavan.Basis.ExceptionChecks.unwrap(exception);
        switch (true)
        {
            case var _ when exception is DirectoryAppPropsJsonParser.ParseException:
                {
                    var ex = (DirectoryAppPropsJsonParser.ParseException)exception;
                    var e = new DirectoryAppPropsFile(FSharpResult<DirectoryAppProps, DirectoryAppPropsError>.NewError(DirectoryAppPropsError.NewInvalidPropsFile(ex)), filePath);
                    return AsyncPrimitives.MakeAsync<DirectoryAppPropsFile>(new InvalidPropsFileResult(e));
                }
            case var _ when exception is JsonException:
                {
                    var ex = (JsonException)exception;
                    var e = new DirectoryAppPropsFile(FSharpResult<DirectoryAppProps, DirectoryAppPropsError>.NewError(DirectoryAppPropsError.NewInvalidJson(new Vallavan.Basis.JsonParseException(ex.Message, ex))), filePath);
                    return AsyncPrimitives.MakeAsync<DirectoryAppPropsFile>(new InvalidJsonFileResult(e));
                }
            case var _ when exception is System.IO.IOException:
                {
                    var ioEx = (System.IO.IOException)exception;
                    var e = new DirectoryAppPropsFile(FSharpResult<DirectoryAppProps, DirectoryAppPropsError>.NewError(DirectoryAppPropsError.NewIOError(ioEx)), filePath);
                    return AsyncPrimitives.MakeAsync<DirectoryAppPropsFile>(new IoErrorFileResult(e));
                }
            default:
                {
                    // Any other exception, such as UnauthorizedAccessException, which is not an
                    // IOException, is rethrown with its original stack trace kept. The return
                    // after it is never reached.
                    ExceptionDispatchInfo.Capture(exception).Throw();
                    return default;
                }
        }
    }

    /// <summary>
    /// Returns a cold async: nothing runs until it is started, and each start runs
    /// ParseFileFunction and reads the file from disk again.
    /// </summary>
    public static FSharpAsync<DirectoryAppPropsFile> parseFileAsync(Vallavan.FileSystem.FilePath filePath) {
        return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<DirectoryAppPropsFile>(new ParseFileFunction(filePath));
    }
/// <summary>
/// Turns an (AppProperty, JsonProperty) pair into the same property paired with its parsed value.
/// It holds no state, so the single shared Instance is enough.
/// </summary>
[Serializable]
internal sealed class PropertyPairParser : FSharpFunc<Tuple<AppProperty, JsonProperty>, Tuple<AppProperty, AppPropertyValue<JsonElement>>> {
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal PropertyPairParser() {
    }
    public override Tuple<AppProperty, AppPropertyValue<JsonElement>> Invoke(Tuple<AppProperty, JsonProperty> kv) {
        return new Tuple<AppProperty, AppPropertyValue<JsonElement>>(kv.Item1, parseAppExpressionProperty(kv.Item2));
    }
    internal static readonly PropertyPairParser Instance = new PropertyPairParser();
}
/// <summary>
/// Async body that completes at once with the stored successful file result.
/// </summary>
[Serializable]
internal sealed class SuccessFileResult : FSharpFunc<AsyncActivation<DirectoryAppPropsFile>, AsyncReturn> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public DirectoryAppPropsFile value;
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal SuccessFileResult(DirectoryAppPropsFile value) {
        this.value = value;
    }
    public override AsyncReturn Invoke(AsyncActivation<DirectoryAppPropsFile> ctxt) {
        return AsyncActivation<DirectoryAppPropsFile>.Success(ctxt, value);
    }
}
/// <summary>
/// Continuation that runs after the JSON document is parsed. It splits the root into variables and
/// properties and completes with an Ok result tagged with the file path. Exceptions thrown here
/// still fall inside the surrounding try-with and reach ErrorToFileAsync.
/// </summary>
[Serializable]
internal sealed class ParseRootFunction : FSharpFunc<JsonDocument, FSharpAsync<DirectoryAppPropsFile>> {
    public Vallavan.FileSystem.FilePath filePath;
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal ParseRootFunction(Vallavan.FileSystem.FilePath filePath) {
        this.filePath = filePath;
    }
    public override FSharpAsync<DirectoryAppPropsFile> Invoke(JsonDocument json) {
        var appProps = DirectoryAppPropsJsonParser.parseRootElement(json.RootElement);
        var e = new DirectoryAppPropsFile(FSharpResult<DirectoryAppProps, DirectoryAppPropsError>.NewOk(appProps), filePath);
        return AsyncPrimitives.MakeAsync<DirectoryAppPropsFile>(new SuccessFileResult(e));
    }
}
/// <summary>
/// Runs the document-parsing async and feeds the resulting JsonDocument to the binder, which chains
/// the parse to ParseRootFunction.
/// </summary>
[Serializable]
internal sealed class BindDocumentFunction : FSharpFunc<AsyncActivation<DirectoryAppPropsFile>, AsyncReturn> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpAsync<JsonDocument> computation;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<JsonDocument, FSharpAsync<DirectoryAppPropsFile>> binder;
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal BindDocumentFunction(FSharpAsync<JsonDocument> computation, FSharpFunc<JsonDocument, FSharpAsync<DirectoryAppPropsFile>> binder) {
        this.computation = computation;
        this.binder = binder;
    }
    public override AsyncReturn Invoke(AsyncActivation<DirectoryAppPropsFile> ctxt) {
        return AsyncPrimitives.Bind<DirectoryAppPropsFile, JsonDocument>(ctxt, computation, binder);
    }
}
/// <summary>
/// Parses the open stream with the captured options and cancellation token, then binds the document
/// to ParseRootFunction. The stream stays open until that whole chain finishes, because the using
/// scope in OpenFileFunction wraps it.
/// </summary>
[Serializable]
internal sealed class ParseStreamFunction : FSharpFunc<FileStream, FSharpAsync<DirectoryAppPropsFile>> {
    public Vallavan.FileSystem.FilePath filePath;
    public CancellationToken cancellationToken;
    public JsonDocumentOptions options;
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal ParseStreamFunction(Vallavan.FileSystem.FilePath filePath, CancellationToken cancellationToken, JsonDocumentOptions options) {
        this.filePath = filePath;
        this.cancellationToken = cancellationToken;
        this.options = options;
    }
    public override FSharpAsync<DirectoryAppPropsFile> Invoke(FileStream stream) {
        // ParseAsync reads the whole stream before it returns the document. Malformed JSON throws
        // JsonException, which ErrorToFileAsync turns into InvalidJson.
        var computation = FSharpAsync.AwaitTask<JsonDocument>(JsonDocument.ParseAsync(stream, options, cancellationToken));
        FSharpFunc<JsonDocument, FSharpAsync<DirectoryAppPropsFile>> binder = new ParseRootFunction(filePath);
        return AsyncPrimitives.MakeAsync<DirectoryAppPropsFile>(new BindDocumentFunction(computation, binder));
    }
}
/// <summary>
/// Opens the file only when the delayed computation starts. That places an open failure inside the
/// try-with, so a missing file ends as an IOError result rather than an escaping exception.
/// </summary>
[Serializable]
internal sealed class OpenFileFunction : FSharpFunc<Unit, FSharpAsync<DirectoryAppPropsFile>> {
    public Vallavan.FileSystem.FilePath filePath;
    public CancellationToken cancellationToken;
    public JsonDocumentOptions options;
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal OpenFileFunction(Vallavan.FileSystem.FilePath filePath, CancellationToken cancellationToken, JsonDocumentOptions options) {
        this.filePath = filePath;
        this.cancellationToken = cancellationToken;
        this.options = options;
    }
    public override FSharpAsync<DirectoryAppPropsFile> Invoke(Unit unitVar) {
        // Using disposes the FileStream when the parse chain completes or fails.
        return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<FileStream, DirectoryAppPropsFile>(File.OpenRead(filePath.Name), new ParseStreamFunction(filePath, cancellationToken, options));
    }
}
/// <summary>
/// Completes at once with a file result whose error is InvalidPropsFile.
/// </summary>
[Serializable]
internal sealed class InvalidPropsFileResult : FSharpFunc<AsyncActivation<DirectoryAppPropsFile>, AsyncReturn> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public DirectoryAppPropsFile value;
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal InvalidPropsFileResult(DirectoryAppPropsFile value) {
        this.value = value;
    }
    public override AsyncReturn Invoke(AsyncActivation<DirectoryAppPropsFile> ctxt) {
        return AsyncActivation<DirectoryAppPropsFile>.Success(ctxt, value);
    }
}
/// <summary>
/// Completes at once with a file result whose error is InvalidJson.
/// </summary>
[Serializable]
internal sealed class InvalidJsonFileResult : FSharpFunc<AsyncActivation<DirectoryAppPropsFile>, AsyncReturn> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public DirectoryAppPropsFile value;
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal InvalidJsonFileResult(DirectoryAppPropsFile value) {
        this.value = value;
    }
    public override AsyncReturn Invoke(AsyncActivation<DirectoryAppPropsFile> ctxt) {
        return AsyncActivation<DirectoryAppPropsFile>.Success(ctxt, value);
    }
}
/// <summary>
/// Completes at once with a file result whose error is IOError.
/// </summary>
[Serializable]
internal sealed class IoErrorFileResult : FSharpFunc<AsyncActivation<DirectoryAppPropsFile>, AsyncReturn> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public DirectoryAppPropsFile value;
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal IoErrorFileResult(DirectoryAppPropsFile value) {
        this.value = value;
    }
    public override AsyncReturn Invoke(AsyncActivation<DirectoryAppPropsFile> ctxt) {
        return AsyncActivation<DirectoryAppPropsFile>.Success(ctxt, value);
    }
}
/// <summary>
/// Exception handler for the try-with. It returns Some for every exception, so every error goes to
/// ErrorToFileAsync, which decides whether to convert it or rethrow it.
/// </summary>
[Serializable]
internal sealed class ExceptionToErrorFunction : FSharpFunc<Exception, FSharpOption<FSharpAsync<DirectoryAppPropsFile>>> {
    public Vallavan.FileSystem.FilePath filePath;
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal ExceptionToErrorFunction(Vallavan.FileSystem.FilePath filePath) {
        this.filePath = filePath;
    }
    public override FSharpOption<FSharpAsync<DirectoryAppPropsFile>> Invoke(Exception x) {
        return FSharpOption<FSharpAsync<DirectoryAppPropsFile>>.Some(DirectoryAppPropsJsonParser.ErrorToFileAsync(filePath, x));
    }
}
/// <summary>
/// Wraps the open-and-parse computation in an F# try-with, so exceptions raised anywhere inside it,
/// including while the file is opened, go to ExceptionToErrorFunction.
/// </summary>
[Serializable]
internal sealed class CatchParseErrors : FSharpFunc<AsyncActivation<DirectoryAppPropsFile>, AsyncReturn> {
    public Vallavan.FileSystem.FilePath filePath;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpAsync<DirectoryAppPropsFile> computation;
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal CatchParseErrors(Vallavan.FileSystem.FilePath filePath, FSharpAsync<DirectoryAppPropsFile> computation) {
        this.filePath = filePath;
        this.computation = computation;
    }
    public override AsyncReturn Invoke(AsyncActivation<DirectoryAppPropsFile> ctxt) {
        return AsyncPrimitives.TryWith<DirectoryAppPropsFile>(ctxt, computation, new ExceptionToErrorFunction(filePath));
    }
}
/// <summary>
/// Receives the running cancellation token and builds the guarded computation.
/// </summary>
[Serializable]
internal sealed class ParseWithOptionsFunction : FSharpFunc<CancellationToken, FSharpAsync<DirectoryAppPropsFile>> {
    public Vallavan.FileSystem.FilePath filePath;
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal ParseWithOptionsFunction(Vallavan.FileSystem.FilePath filePath) {
        this.filePath = filePath;
    }
    public override FSharpAsync<DirectoryAppPropsFile> Invoke(CancellationToken cancellationToken) {
        // These options skip JSON comments and allow trailing commas, so a file with // comments
        // or a comma before a closing brace still parses instead of failing as InvalidJson.
        var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
        var computation = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<DirectoryAppPropsFile>(new OpenFileFunction(filePath, cancellationToken, options));
        return AsyncPrimitives.MakeAsync<DirectoryAppPropsFile>(new CatchParseErrors(filePath, computation));
    }
}
/// <summary>
/// Fetches the token of the running async and passes it to ParseWithOptionsFunction, so
/// JsonDocument.ParseAsync observes the caller's cancellation.
/// </summary>
[Serializable]
internal sealed class BindCancellationToken : FSharpFunc<AsyncActivation<DirectoryAppPropsFile>, AsyncReturn> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpAsync<CancellationToken> computation;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<CancellationToken, FSharpAsync<DirectoryAppPropsFile>> binder;
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal BindCancellationToken(FSharpAsync<CancellationToken> computation, FSharpFunc<CancellationToken, FSharpAsync<DirectoryAppPropsFile>> binder) {
        this.computation = computation;
        this.binder = binder;
    }
    public override AsyncReturn Invoke(AsyncActivation<DirectoryAppPropsFile> ctxt) {
        return AsyncPrimitives.Bind<DirectoryAppPropsFile, CancellationToken>(ctxt, computation, binder);
    }
}
/// <summary>
/// Body delayed by parseFileAsync. It starts the chain by binding FSharpAsync.CancellationToken to
/// ParseWithOptionsFunction.
/// </summary>
[Serializable]
internal sealed class ParseFileFunction : FSharpFunc<Unit, FSharpAsync<DirectoryAppPropsFile>> {
    public Vallavan.FileSystem.FilePath filePath;
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal ParseFileFunction(Vallavan.FileSystem.FilePath filePath) {
        this.filePath = filePath;
    }
    public override FSharpAsync<DirectoryAppPropsFile> Invoke(Unit unitVar) {
        var computation = FSharpAsync.CancellationToken;
        FSharpFunc<CancellationToken, FSharpAsync<DirectoryAppPropsFile>> binder = new ParseWithOptionsFunction(filePath);
        return AsyncPrimitives.MakeAsync<DirectoryAppPropsFile>(new BindCancellationToken(computation, binder));
    }
}
}
