/*
 * Holds a process-wide trace and a snapshot counter as static fields, both hidden from debugger
 * variable windows.
 */
using System.Diagnostics;

namespace Support;

using static Vallavan.Basis.Tracers;

internal static class DocumentSnapshotLog
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal static readonly Vallavan.Basis.ATrace DocumentSnapshotTrace;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal static int SnapshotCount;

	/// <summary>
	/// Runs once before any member is first used, so the trace is assigned before anything reads
	/// it.
	/// </summary>
	static DocumentSnapshotLog()
	{
		DocumentSnapshotTrace = atrace("XliffDocumentSnapshot");
	}
}
