// Part of Vallavan.Syntax.Xliff: the streaming reader of XLIFF 1.2 files as Business Central writes them.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;
using System.Xml;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Stream = System.IO.Stream;

namespace Vallavan.Syntax.Xliff;

// Which XLIFF files, by their `original`, a reader takes (only All is asked for).
[Serializable]
public sealed class AcceptedOriginals
{
    /// <summary>
    /// One shared instance, passed to loadDocumentMetadataFromStreamAsync for both the original and
    /// the language choices.
    /// </summary>
    public static AcceptedOriginals All { get; } = new();
}

// Which source or target languages a reader takes (only All is asked for).
[Serializable]
public sealed class AcceptedLanguages
{
    public static AcceptedLanguages All { get; } = new();
}

// Options of a trans-unit read (the translation scanner passes them through; none is read yet).
[Serializable]
public sealed class TranslationSearchOptions { }

// The metadata of an XLIFF file: its `file` element's original and languages (source defaults to en-US).
[Serializable]
public sealed class XliffDocument
{
    internal readonly string original;
    internal readonly LanguageTag sourceLanguage, targetLanguage;
    public string Original => original;
    public LanguageTag SourceLanguage => sourceLanguage;
    public LanguageTag TargetLanguage => targetLanguage;
    public XliffDocument(string original, LanguageTag sourceLanguage, LanguageTag targetLanguage) { this.original = original; this.sourceLanguage = sourceLanguage; this.targetLanguage = targetLanguage; }
}

// One trans-unit read from a stream: parsed, or malformed with why and where.
[Serializable]
public abstract class XliffTranslationUnitParseResult
{
    /// <summary>
    /// The tag values set by the two nested subclasses' constructors; Tag and IsMalformed read the
    /// same number, so a caller can switch on Tag against these constants.
    /// </summary>
    public static class Tags { public const int Parsed = 0; public const int Malformed = 1; }
    internal readonly int _tag;
    public int Tag => _tag;
    internal XliffTranslationUnitParseResult(int tag) { _tag = tag; }
    public bool IsMalformed => _tag == Tags.Malformed;
    /// <summary>
    /// The factories return the base type, so callers branch on Tag or IsMalformed and then cast to
    /// Parsed or Malformed.
    /// </summary>
    public static XliffTranslationUnitParseResult NewParsed(string id, string source, FSharpValueOption<string> target, ImmutableArray<XliffNote> notes) => new Parsed(id, source, target, notes);
    public static XliffTranslationUnitParseResult NewMalformed(FSharpValueOption<string> id, string message, int line) => new Malformed(id, message, line);
    [Serializable] public sealed class Parsed : XliffTranslationUnitParseResult
    {
        internal readonly string id, source;
        internal readonly FSharpValueOption<string> target;
        internal readonly ImmutableArray<XliffNote> notes;
        public string Id => id;
        public string Source => source;
        public FSharpValueOption<string> Target => target;
        public ImmutableArray<XliffNote> Notes => notes;
        internal Parsed(string id, string source, FSharpValueOption<string> target, ImmutableArray<XliffNote> notes) : base(Tags.Parsed) { this.id = id; this.source = source; this.target = target; this.notes = notes; }
    }
    [Serializable] public sealed class Malformed : XliffTranslationUnitParseResult
    {
        internal readonly FSharpValueOption<string> id;
        internal readonly string message;
        internal readonly int line;
        public FSharpValueOption<string> Id => id;
        public string Message => message;
        public int Line => line;
        internal Malformed(FSharpValueOption<string> id, string message, int line) : base(Tags.Malformed) { this.id = id; this.message = message; this.line = line; }
    }
}

// Reads XLIFF streams forward only: the document metadata, or the trans-units one by one. The caller owns the stream.
public static class XliffStreamingParser
{
    /// <summary>
    /// Async = true is required for the ReadAsync, SkipAsync and ReadElementContentAsStringAsync
    /// calls below, which throw otherwise. CloseInput = false leaves the stream open when a reader
    /// is disposed, since the caller owns it. Ignoring whitespace and comments means the walk meets
    /// only elements, text and end tags, and prohibiting DTDs turns a DOCTYPE into an XmlException.
    /// </summary>
    static readonly XmlReaderSettings Settings = new() { Async = true, CloseInput = false, IgnoreWhitespace = true, IgnoreComments = true, DtdProcessing = DtdProcessing.Prohibit };

    /// <summary>
    /// Runs the task-based reader as an F# async. The stream is read from its current position;
    /// XmlReader buffers, so afterwards the stream may sit past the file start tag.
    /// </summary>
    public static FSharpAsync<XliffDocument> loadDocumentMetadataFromStreamAsync(Stream stream, AcceptedOriginals originals, AcceptedLanguages sources, AcceptedLanguages targets) =>
        FSharpAsync.AwaitTask(LoadDocumentAsync(stream));

    /// <summary>
    /// The async iterator does no reading until the sequence is enumerated, and each enumeration
    /// opens its own XmlReader over the stream wherever it currently sits.
    /// </summary>
    public static global::FSharp.Control.IAsyncEnumerable<XliffTranslationUnitParseResult> parseTranslationUnitsAsync(Stream stream, TranslationSearchOptions options) =>
        global::FSharp.Control.AsyncSeqInterop.ofAsyncEnum(ReadUnitsAsync(stream));

    static async Task<XliffDocument> LoadDocumentAsync(Stream stream)
    {
        using var reader = XmlReader.Create(stream, Settings);
        // Stops at the first element whose local name is file, whatever its namespace, and reads
        // its attributes while the reader is still on that start tag. An XML error here is not
        // caught and reaches the caller as an XmlException.
        while (await reader.ReadAsync())
            if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "file")
                return new XliffDocument(reader.GetAttribute("original"),
                    LanguageTagModule.withDefault(LanguageTagModule.DefaultXliffSourceLanguage, new LanguageTag(reader.GetAttribute("source-language"))),
                    new LanguageTag(reader.GetAttribute("target-language")));
        // Reached only when the stream ends before any file element.
        throw new FormatException("No <file> element in the XLIFF stream");
    }

    // An XML error ends the stream with one Malformed result.
    static async IAsyncEnumerable<XliffTranslationUnitParseResult> ReadUnitsAsync(Stream stream)
    {
        using var reader = XmlReader.Create(stream, Settings);
        while (true)
        {
            // Reset on each pass so that nodes other than a trans-unit start tag yield nothing.
            XliffTranslationUnitParseResult unit = null;
            bool end;
            // yield return may not appear inside a try block that has a catch clause, so the
            // result is only stored here and yielded after the try.
            try
            {
                end = !await reader.ReadAsync();
                // A trans-unit is picked up at any depth. ReadUnitAsync returns with the reader on
                // the unit's end tag, or still on the start tag of a self-closing one, so the next
                // ReadAsync moves past the unit.
                if (!end && reader.NodeType == XmlNodeType.Element && reader.LocalName == "trans-unit") unit = await ReadUnitAsync(reader);
            }
            catch (XmlException e) { (unit, end) = (XliffTranslationUnitParseResult.NewMalformed(FSharpValueOption<string>.ValueNone, e.Message, e.LineNumber), true); }
            // After an XML error, end is true: the Malformed result, with the exception's message
            // and line and no id, is yielded first and the sequence then stops. Results already
            // yielded stand.
            if (unit != null) yield return unit;
            if (end) yield break;
        }
    }

    // Reads a trans-unit from its start tag to its end tag.
    static async Task<XliffTranslationUnitParseResult> ReadUnitAsync(XmlReader reader)
    {
        // The start tag's line is kept for a Malformed result, and its depth marks where the
        // unit's children end.
        int line = ((IXmlLineInfo)reader).LineNumber, depth = reader.Depth;
        var id = reader.GetAttribute("id");
        // error is only filled while it is still null (??=), so the first problem found wins: a
        // missing id is reported ahead of a bad priority or a missing source.
        string source = null, error = id == null ? "trans-unit without id" : null;
        var target = FSharpValueOption<string>.ValueNone;
        var notes = ImmutableArray.CreateBuilder<XliffNote>();
        // A self-closing trans-unit has no children and no end tag, so reading on would leave the
        // unit. It falls straight through to the source check and becomes Malformed.
        if (!reader.IsEmptyElement)
        {
            // Moves from the start tag to the first child node.
            await reader.ReadAsync();
            // Child nodes are deeper than the trans-unit, so the loop ends when the reader comes
            // back to the unit's own depth, which is its end tag.
            while (reader.Depth > depth)
            {
                // Text nodes and the end tags of deeper elements are stepped over one node at a
                // time.
                if (reader.NodeType != XmlNodeType.Element) { await reader.ReadAsync(); continue; }
                switch (reader.LocalName)
                {
                    // ReadElementContentAsStringAsync reads the text and leaves the reader after
                    // the end tag, so no extra ReadAsync follows. If source appears twice, the
                    // later one is kept.
                    case "source": source = await reader.ReadElementContentAsStringAsync(); break;
                    // An empty <target/> becomes ValueSome of an empty string, because Opt is not
                    // applied here as it is to the note fields.
                    case "target": target = FSharpValueOption<string>.NewValueSome(await reader.ReadElementContentAsStringAsync()); break;
                    case "note":
                        // The priority attribute is read before the element content, because
                        // reading the content moves the reader off the start tag.
                        var priority = reader.GetAttribute("priority");
                        int p = 0;
                        // Example: priority="2" gives ValueSome(2). priority="high" sets the
                        // error, and because TryParse leaves p at 0 the note still gets
                        // ValueSome(0); the unit ends up Malformed anyway. No priority attribute
                        // gives ValueNone.
                        if (priority != null && !int.TryParse(priority, out p)) error ??= $"note priority '{priority}' is not a number";
                        // Arguments are evaluated left to right, so from and annotates are read on
                        // the start tag before the awaited content read moves the reader.
                        notes.Add(new XliffNote(Opt(reader.GetAttribute("from")), priority == null ? FSharpValueOption<int>.ValueNone : FSharpValueOption<int>.NewValueSome(p),
                            Opt(reader.GetAttribute("annotates")), Opt(await reader.ReadElementContentAsStringAsync())));
                        break;
                    // SkipAsync passes over the whole element, children included, and lands on the
                    // next node.
                    default: await reader.SkipAsync(); break;
                }
            }
        }
        // Checked after the loop; because of ??=, a missing id or a bad priority still takes
        // precedence.
        error ??= source == null ? "trans-unit without source" : null;
        // Opt turns both a missing and an empty id into ValueNone. This form is used only in the
        // Malformed result.
        var idOpt = Opt(id);
        return error != null
            ? XliffTranslationUnitParseResult.NewMalformed(idOpt, error, line)
            : XliffTranslationUnitParseResult.NewParsed(id, source, target, notes.ToImmutable());
    }

    /// <summary>
    /// Null and empty strings alike become ValueNone.
    /// </summary>
    static FSharpValueOption<string> Opt(string s) => string.IsNullOrEmpty(s) ? FSharpValueOption<string>.ValueNone : FSharpValueOption<string>.NewValueSome(s);
}
