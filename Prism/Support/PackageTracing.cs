namespace Support
{
    static class PackageTracing
    {
        internal static readonly Vallavan.Basis.ATrace Tracer = Vallavan.Basis.Tracers.atrace("Package");
        internal static readonly Microsoft.FSharp.Core.FSharpOption<long> DefaultTimeout = Microsoft.FSharp.Core.FSharpOption<long>.Some(140L);
        internal static int ActiveCount = default;
    }
}
