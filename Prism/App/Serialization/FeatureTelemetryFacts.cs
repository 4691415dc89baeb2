/*
 * Declares the static lookup tables for feature telemetry as fields of a partial class. The tables
 * pair telemetry-event kinds with feature-event kinds and hold that data as an immutable array, an
 * F# list and frozen dictionaries keyed by kind or by string. They also hold a supported version
 * range and feature metadata records split into filtered arrays, with their counts and F#
 * predicates. Every field except one is static readonly, so the language allows assignment only in
 * a field initializer or the static constructor. After that, the arrays, F# lists and frozen
 * dictionaries cannot be changed.
 */
using System;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.Prism.Site.FeatureTelemetry;

namespace App.Serialization
{
	internal static partial class FeatureTelemetryTables
	{
		/// <summary>
		/// DebuggerBrowsable Never hides each field from debugger variable windows, but code can
		/// still read it normally.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly ImmutableArray<Tuple<TelemetryEventKind, FeatureEventKind>> EventKindPairs;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly FSharpList<Tuple<TelemetryEventKind, FeatureEventKind>> EventKindPairList;

		/// <summary>
		/// A dictionary holds one value per key, so each TelemetryEventKind resolves to a single
		/// FeatureEventKind here, even if the pair array lists it more than once.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly FrozenDictionary<TelemetryEventKind, FeatureEventKind> EventKindMap;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly FrozenDictionary<string, FeatureEventKind> EventKindByName;

		/// <summary>
		/// Version compares component by component, so 3.10.0 sorts above 3.9.0, which a plain
		/// string comparison would get wrong.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly Version MinSupportedVersion;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly Version MaxSupportedVersion;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly ImmutableArray<FeatureEventKindMetadata.FeatureInfo> FeatureInfos;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly FSharpList<FeatureEventKindMetadata.FeatureInfo> FeatureInfoList;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly FrozenDictionary<FeatureEventKind, FeatureEventKindMetadata.FeatureInfo> FeatureInfoByKind;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly FrozenDictionary<string, FeatureEventKindMetadata.FeatureInfo> FeatureInfoByName;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly Version CurrentVersion;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly int FeatureCount;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly ImmutableArray<FeatureEventKindMetadata.FeatureInfo> ActiveFeatures;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly ImmutableArray<FeatureEventKindMetadata.FeatureInfo> DeprecatedFeatures;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly int ActiveFeatureCount;

		/// <summary>
		/// Stored as FSharpFunc so F# list and sequence functions can take them directly; from C#,
		/// call them through Invoke.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly FSharpFunc<FeatureEventKindMetadata.FeatureInfo, bool> IsActivePredicate;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly ImmutableArray<FeatureEventKindMetadata.FeatureInfo> InboundFeatures;

		/// <summary>
		/// Typed only as IEnumerable, so nothing here guarantees the sequence is materialized; copy
		/// it first if it will be walked many times.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly IEnumerable<FeatureEventKindMetadata.FeatureInfo> FeatureSequence;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly int FeatureTotal;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly FSharpFunc<FeatureEventKindMetadata.FeatureInfo, bool> IsDeprecatedPredicate;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly ImmutableArray<FeatureEventKindMetadata.FeatureInfo> ReportFeatures;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly IEnumerable<FeatureEventKindMetadata.FeatureInfo> ReportFeatureSequence;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly int ReportFeatureCount;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly FSharpFunc<FeatureEventKindMetadata.FeatureInfo, bool> IsSearchPredicate;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly ImmutableArray<FeatureEventKindMetadata.FeatureInfo> SearchFeatures;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly IEnumerable<FeatureEventKindMetadata.FeatureInfo> SearchFeatureSequence;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly int SearchFeatureCount;

		/// <summary>
		/// LoadStage is the only field without readonly, so any code that can see this internal
		/// class may write it at any time, and nothing here synchronizes those writes.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static int LoadStage;
	}
}
