/*
 * Holds static state shared by the module parser: a trace named ModuleParser, a FileParserCache of
 * DirectoryAppPropsFile that parses through ModuleParser.PropsFileFromNameFunc, and an InitCount
 * counter. The static constructor builds the trace and the cache once, on first use.
 */
namespace Support;

internal static class ModuleParserStatics {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Vallavan.Basis.ATrace Trace;

    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Vallavan.Workspace.FileParserCache<Vallavan.Workspace.DirectoryAppPropsFile> AppPropsCache;

    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static int InitCount;

    static ModuleParserStatics() {
        Trace = Vallavan.Basis.Tracers.atrace("ModuleParser");

        AppPropsCache = new Vallavan.Workspace.FileParserCache<Vallavan.Workspace.DirectoryAppPropsFile>(Vallavan.Workspace.ModuleParser.PropsFileFromNameFunc.Instance);
    }
}
