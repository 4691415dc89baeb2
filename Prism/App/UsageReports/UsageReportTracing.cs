/*
 * Shared static state for usage reports: one named trace and a writable report count.
 */
using Vallavan.Basis;

namespace App.UsageReports
{
    internal static class UsageReportTracing
    {
        internal static readonly ATrace UsageReportTrace = Tracers.atrace("OnPremUsagesReport");
        internal static int ReportCount;
    }
}
