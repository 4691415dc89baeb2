/*
 * Parses a module manifest XML string asynchronously into a Module. parseAsync only builds a
 * delayed F# async. When that async is started, ParseAsyncBody opens a tracing Activity named
 * parseAsync on the shared XmlModuleParser trace, runs ActivityBodyFunc under it with the captured
 * XML, and Using disposes the activity once that body finishes or fails. The other nested classes
 * are stateless F# function values, each with one shared Instance: text parsers that forward to
 * XmlHelpers.tryParse functions, readers that pull the Name, Path or Local value from an XElement,
 * and adapters to the NavxManifestXmlElementParsers functions. ModuleResultFunc completes an async
 * activation with a Module that is already built.
 */
namespace Vallavan.Workspace;

using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Xml.Linq;
using Vallavan.Basis;
using Vallavan.Syntax;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using static Microsoft.FSharp.Core.ByRefKinds;
using static Microsoft.FSharp.Core.LanguagePrimitives;
using static Microsoft.FSharp.Core.Operators;
using Operators = Microsoft.FSharp.Core.Operators;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Quotations;

[Microsoft.FSharp.Core.RequireQualifiedAccessAttribute]
[Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Module)]
public static partial class NavxManifestXmlParser {
    /// <summary>
    /// XML namespace of the manifest format, kept as a compile-time literal so it can appear in
    /// constant expressions.
    /// </summary>
    [Microsoft.FSharp.Core.LiteralAttribute]
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal  const string namespaceName = "http://schemas.microsoft.com/navx/2015/manifest";

    /// <summary>
    /// Returns the trace held in Support.XmlParserStatics, so every parse logs under the same
    /// XmlModuleParser source and the trace is created only once.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static Vallavan.Basis.ATrace trace {
        get {
            return Support.XmlParserStatics.Trace;
        }
    }

    /// <summary>
    /// Returns a cold async: nothing is parsed and no activity is opened until the caller runs it,
    /// and each run repeats the work from the captured moduleXml.
    /// </summary>
    public static Microsoft.FSharp.Control.FSharpAsync<Module> parseAsync(string moduleXml)
    {
        return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Module>(new NavxManifestXmlParser.ParseAsyncBody(moduleXml));
    }

    static NavxManifestXmlParser() {
        // Resets the shared ParseCount counter to 0 when this module's static state is first
        // initialised; the next line only reads the value back.
        Support.XmlParserStatics.ParseCount = 0;
        _ = Support.XmlParserStatics.ParseCount;
    }

    /// <summary>
    /// Text-to-option wrapper with no state that forwards to XmlHelpers.tryParseGuid;
    /// UriStringParserA to UriStringParserF and BoolStringParserA and BoolStringParserB follow the
    /// same shape with tryParseUri and tryParseBool.
    /// </summary>
    [System.Serializable]
    internal sealed class GuidStringParser : FSharpFunc<string, Microsoft.FSharp.Core.FSharpOption<System.Guid>> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal GuidStringParser() {
        }

        public override Microsoft.FSharp.Core.FSharpOption<System.Guid> Invoke(string s) {
            return XmlHelpers.tryParseGuid(s);
        }

        internal static readonly NavxManifestXmlParser.GuidStringParser Instance = new NavxManifestXmlParser.GuidStringParser();
    }

    [System.Serializable]
    internal sealed class UriStringParserA : FSharpFunc<string, Microsoft.FSharp.Core.FSharpOption<System.Uri>> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal UriStringParserA() {
        }

        public override Microsoft.FSharp.Core.FSharpOption<System.Uri> Invoke(string s) {
            return XmlHelpers.tryParseUri(s);
        }

        internal static readonly NavxManifestXmlParser.UriStringParserA Instance = new NavxManifestXmlParser.UriStringParserA();
    }

    [System.Serializable]
    internal sealed class UriStringParserB : FSharpFunc<string, Microsoft.FSharp.Core.FSharpOption<System.Uri>> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal UriStringParserB() {
        }

        public override Microsoft.FSharp.Core.FSharpOption<System.Uri> Invoke(string s) {
            return XmlHelpers.tryParseUri(s);
        }

        internal static readonly NavxManifestXmlParser.UriStringParserB Instance = new NavxManifestXmlParser.UriStringParserB();
    }

    [System.Serializable]
    internal sealed class UriStringParserC : FSharpFunc<string, Microsoft.FSharp.Core.FSharpOption<System.Uri>> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal UriStringParserC() {
        }

        public override Microsoft.FSharp.Core.FSharpOption<System.Uri> Invoke(string s) {
            return XmlHelpers.tryParseUri(s);
        }

        internal static readonly NavxManifestXmlParser.UriStringParserC Instance = new NavxManifestXmlParser.UriStringParserC();
    }

    [System.Serializable]
    internal sealed class UriStringParserD : FSharpFunc<string, Microsoft.FSharp.Core.FSharpOption<System.Uri>> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal UriStringParserD() {
        }

        public override Microsoft.FSharp.Core.FSharpOption<System.Uri> Invoke(string s) {
            return XmlHelpers.tryParseUri(s);
        }

        internal static readonly NavxManifestXmlParser.UriStringParserD Instance = new NavxManifestXmlParser.UriStringParserD();
    }

    [System.Serializable]
    internal sealed class UriStringParserE : FSharpFunc<string, Microsoft.FSharp.Core.FSharpOption<System.Uri>> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal UriStringParserE() {
        }

        public override Microsoft.FSharp.Core.FSharpOption<System.Uri> Invoke(string s) {
            return XmlHelpers.tryParseUri(s);
        }

        internal static readonly NavxManifestXmlParser.UriStringParserE Instance = new NavxManifestXmlParser.UriStringParserE();
    }

    [System.Serializable]
    internal sealed class UriStringParserF : FSharpFunc<string, Microsoft.FSharp.Core.FSharpOption<System.Uri>> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal UriStringParserF() {
        }

        public override Microsoft.FSharp.Core.FSharpOption<System.Uri> Invoke(string s) {
            return XmlHelpers.tryParseUri(s);
        }

        internal static readonly NavxManifestXmlParser.UriStringParserF Instance = new NavxManifestXmlParser.UriStringParserF();
    }

    /// <summary>
    /// IdRangeFromElement and the next two classes let parseIdRange, parseModuleDependency and
    /// parseModuleVisible be passed as F# function values over XElement; they add no logic of their
    /// own.
    /// </summary>
    [System.Serializable]
    internal sealed class IdRangeFromElement : FSharpFunc<System.Xml.Linq.XElement, IdRange> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal IdRangeFromElement() {
        }

        public override IdRange Invoke(System.Xml.Linq.XElement xo) {
            return NavxManifestXmlElementParsers.parseIdRange(xo);
        }

        internal static readonly NavxManifestXmlParser.IdRangeFromElement Instance = new NavxManifestXmlParser.IdRangeFromElement();
    }

    [System.Serializable]
    internal sealed class ModuleDependencyFromElement : FSharpFunc<System.Xml.Linq.XElement, ModuleDependency> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ModuleDependencyFromElement() {
        }

        public override ModuleDependency Invoke(System.Xml.Linq.XElement xo) {
            return NavxManifestXmlElementParsers.parseModuleDependency(xo);
        }

        internal static readonly NavxManifestXmlParser.ModuleDependencyFromElement Instance = new NavxManifestXmlParser.ModuleDependencyFromElement();
    }

    [System.Serializable]
    internal sealed class ModuleVisibilityFromElement : FSharpFunc<System.Xml.Linq.XElement, ModuleVisibility> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ModuleVisibilityFromElement() {
        }

        public override ModuleVisibility Invoke(System.Xml.Linq.XElement xo) {
            return NavxManifestXmlElementParsers.parseModuleVisible(xo);
        }

        internal static readonly NavxManifestXmlParser.ModuleVisibilityFromElement Instance = new NavxManifestXmlParser.ModuleVisibilityFromElement();
    }

    [System.Serializable]
    internal sealed class BoolStringParserA : FSharpFunc<string, Microsoft.FSharp.Core.FSharpOption<bool>> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal BoolStringParserA() {
        }

        public override Microsoft.FSharp.Core.FSharpOption<bool> Invoke(string s) {
            return XmlHelpers.tryParseBool(s);
        }

        internal static readonly NavxManifestXmlParser.BoolStringParserA Instance = new NavxManifestXmlParser.BoolStringParserA();
    }

    [System.Serializable]
    internal sealed class BoolStringParserB : FSharpFunc<string, Microsoft.FSharp.Core.FSharpOption<bool>> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal BoolStringParserB() {
        }

        public override Microsoft.FSharp.Core.FSharpOption<bool> Invoke(string s) {
            return XmlHelpers.tryParseBool(s);
        }

        internal static readonly NavxManifestXmlParser.BoolStringParserB Instance = new NavxManifestXmlParser.BoolStringParserB();
    }

    [System.Serializable]
    internal sealed class PreprocessorSymbolFromElement : FSharpFunc<System.Xml.Linq.XElement, Vallavan.Syntax.PreprocessorSymbol> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal PreprocessorSymbolFromElement() {
        }

        /// <summary>
        /// Reads the Name value through xstr, unwraps it with get, and wraps it as the Name case of
        /// PreprocessorSymbol.
        /// </summary>
        public override Vallavan.Syntax.PreprocessorSymbol Invoke(System.Xml.Linq.XElement xe) {
            return Vallavan.Syntax.PreprocessorSymbol.NewName(XmlHelpers.@get<string>(XmlHelpers.xstr(xe, "Name")));
        }

        internal static readonly NavxManifestXmlParser.PreprocessorSymbolFromElement Instance = new NavxManifestXmlParser.PreprocessorSymbolFromElement();
    }

    /// <summary>
    /// NameFromElementA and NameFromElementB are identical readers that return the Name value as a
    /// plain string; PathFromElement and LocalFromElement do the same for Path and Local.
    /// </summary>
    [System.Serializable]
    internal sealed class NameFromElementA : FSharpFunc<System.Xml.Linq.XElement, string> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal NameFromElementA() {
        }

        public override string Invoke(System.Xml.Linq.XElement xe) {
            return XmlHelpers.@get<string>(XmlHelpers.xstr(xe, "Name"));
        }

        internal static readonly NavxManifestXmlParser.NameFromElementA Instance = new NavxManifestXmlParser.NameFromElementA();
    }

    [System.Serializable]
    internal sealed class NameFromElementB : FSharpFunc<System.Xml.Linq.XElement, string> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal NameFromElementB() {
        }

        public override string Invoke(System.Xml.Linq.XElement xe) {
            return XmlHelpers.@get<string>(XmlHelpers.xstr(xe, "Name"));
        }

        internal static readonly NavxManifestXmlParser.NameFromElementB Instance = new NavxManifestXmlParser.NameFromElementB();
    }

    [System.Serializable]
    internal sealed class PathFromElement : FSharpFunc<System.Xml.Linq.XElement, string> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal PathFromElement() {
        }

        public override string Invoke(System.Xml.Linq.XElement xe) {
            return XmlHelpers.@get<string>(XmlHelpers.xstr(xe, "Path"));
        }

        internal static readonly NavxManifestXmlParser.PathFromElement Instance = new NavxManifestXmlParser.PathFromElement();
    }

    [System.Serializable]
    internal sealed class LocalFromElement : FSharpFunc<System.Xml.Linq.XElement, string> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal LocalFromElement() {
        }

        public override string Invoke(System.Xml.Linq.XElement xe) {
            return XmlHelpers.@get<string>(XmlHelpers.xstr(xe, "Local"));
        }

        internal static readonly NavxManifestXmlParser.LocalFromElement Instance = new NavxManifestXmlParser.LocalFromElement();
    }

    /// <summary>
    /// Wraps an already computed Module as an async step: Invoke hands Result straight to the
    /// continuation through AsyncActivation.Success, with no further work.
    /// </summary>
    [System.Serializable]
    internal sealed class ModuleResultFunc : FSharpFunc<Microsoft.FSharp.Control.AsyncActivation<Module>, Microsoft.FSharp.Control.AsyncReturn> {
        /// <summary>
        /// Set by the constructor and handed out by each call to Invoke.
        /// </summary>
        public Module Result;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ModuleResultFunc(Module result) {

            this.Result = result;
        }

        public override Microsoft.FSharp.Control.AsyncReturn Invoke(Microsoft.FSharp.Control.AsyncActivation<Module> ctxt) {
            return Microsoft.FSharp.Control.AsyncActivation<Module>.Success(ctxt, this.Result);
        }
    }

    [System.Serializable]
    internal sealed partial class ActivityBodyFunc : FSharpFunc<System.Diagnostics.Activity, Microsoft.FSharp.Control.FSharpAsync<Module>> {
        /// <summary>
        /// The XML text is captured so that the body run under the activity can parse it when the
        /// async is started, not when parseAsync is called.
        /// </summary>
        public System.String moduleXml;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ActivityBodyFunc(System.String moduleXml) {

            this.moduleXml = moduleXml;
        }
    }

    /// <summary>
    /// Delayed body of parseAsync; it holds the XML so that each start of the async reads the same
    /// input.
    /// </summary>
    [System.Serializable]
    internal sealed class ParseAsyncBody : FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Control.FSharpAsync<Module>> {
        public System.String moduleXml;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ParseAsyncBody(System.String moduleXml) {

            this.moduleXml = moduleXml;
        }

        public override Microsoft.FSharp.Control.FSharpAsync<Module> Invoke(Microsoft.FSharp.Core.Unit unitVar) {
            // trace.Info is called inside the delayed body, so the activity starts only when the
            // async runs; Using disposes it after ActivityBodyFunc's async completes, whether that
            // async returns a Module or throws.
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<System.Diagnostics.Activity, Module>(NavxManifestXmlParser.trace.Info("parseAsync"), new NavxManifestXmlParser.ActivityBodyFunc(moduleXml));
        }
    }
}
