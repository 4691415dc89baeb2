/*
 * Holds the XmlModuleParser trace and the ParseCount counter that NavxManifestXmlParser resets;
 * the trace is created once, on first access.
 */
namespace Support;

internal static class XmlParserStatics {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Vallavan.Basis.ATrace Trace;

    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static int ParseCount;

    static XmlParserStatics() {
        Trace = Vallavan.Basis.Tracers.atrace("XmlModuleParser");
    }
}
