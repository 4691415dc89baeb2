/*
 * Holds shared static state for package code: a tracer named "Package", the package zip header
 * search offset wrapped as an F# Some option, and an integer counter starting at zero.
 */
namespace Support
{
    static class PackageTracing
    {
        internal static readonly Vallavan.Basis.ATrace Tracer = Vallavan.Basis.Tracers.atrace("Package");
        internal static readonly Microsoft.FSharp.Core.FSharpOption<long> ZipHeaderSearchOffset = Microsoft.FSharp.Core.FSharpOption<long>.Some(Vallavan.Workspace.Package.PackageZipheaderSearchOffset);
        internal static int ActiveCount = default;
    }
}
