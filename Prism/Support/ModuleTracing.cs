/*
 * Holds one shared trace source, created once in the static constructor under a fixed category
 * name, and a mutable integer Revision field.
 */
using System.Diagnostics;
using Vallavan.Basis;

namespace Support
{
    internal static class ModuleTracing
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly ATrace Tracer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int Revision;

        static ModuleTracing()
        {
            Tracer = Tracers.atrace("ArtificialModuleAugmentation");
        }
    }
}
