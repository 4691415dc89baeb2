/*
 * Builds the feature telemetry lookup tables once per process, in a static constructor. It reads
 * one FeatureInfo per FeatureEventKind from that kind's FeatureId attribute. From these it makes
 * arrays and F# lists, frozen dictionaries by kind and by id, subsets picked by three freshness
 * predicates, and pairs of each kind with its TelemetryEventKind. featureInfo sets each feature's
 * freshness by comparing against CurrentVersion, so that version must be set before any info is
 * built. MetricComparison gives TelemetryEventKindMetric an ordering, equality and hash, and
 * SnapshotMachines yields one metric per feature kind, all with the same starting values.
 */
using System;
using System.Collections;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.Prism.Site.FeatureTelemetry;
using Metadata = Vallavan.Prism.Site.FeatureTelemetry.FeatureEventKindMetadata;

namespace App.Serialization
{
  internal static partial class FeatureTelemetryTables
  {
    // The values of the FeatureEventKindMetadata and TelemetryEventKindMetadata modules, by what the modules name them.
    static FeatureTelemetryTables()
    {
      // kinds is read once and feeds both the infos and the event-kind pairs, so both tables cover
      // the same kinds in the same order.
      var kinds = Enum.GetValues<FeatureEventKind>();
      MinSupportedVersion = PrismEnv.FullProductVersion;
      // CurrentVersion must be assigned before the next line: ToImmutableArray runs featureInfo on
      // every kind at once, and featureInfo compares against CurrentVersion, so swapping the lines
      // would compare against the field's default value.
      CurrentVersion = PrismEnv.FeatureVersion(MinSupportedVersion);
      FeatureInfos = kinds.Select(featureInfo).ToImmutableArray();
      // The smallest IntroducedInVersion among all features, by that type's default ordering.
      MaxSupportedVersion = FeatureInfos.Min(feature => feature.IntroducedInVersion);
      FeatureInfoList = ListModule.OfSeq(FeatureInfos);
      // ToFrozenDictionary throws if two features yield the same key, so each selector's keys must
      // be unique across features; the F# function values are called through Invoke.
      FeatureInfoByKind = FeatureInfos.ToFrozenDictionary(Metadata.FeatureInfoKindSelector.Invoke, Metadata.FeatureInfoPassthrough.Invoke);
      FeatureInfoByName = FeatureInfos.ToFrozenDictionary(Metadata.FeatureInfoIdSelector.Invoke, Metadata.FeatureInfoIdentity.Invoke);
      FeatureCount = FeatureInfos.Length;

      IsActivePredicate = Metadata.UnchangedFreshnessPredicate.Instance;
      // IsActivePredicate splits FeatureInfos into two disjoint arrays: the features it accepts go
      // to DeprecatedFeatures, the rest to ActiveFeatures, and InboundFeatures and FeatureSequence
      // hold the same elements as DeprecatedFeatures. With five features of which two pass,
      // DeprecatedFeatures and ActiveFeatureCount give 2, while ActiveFeatures, and
      // SearchFeatureCount below, give 3.
      DeprecatedFeatures = FeatureInfos.Where(IsActivePredicate.Invoke).ToImmutableArray();
      ActiveFeatures = FeatureInfos.Where(feature => !IsActivePredicate.Invoke(feature)).ToImmutableArray();
      InboundFeatures = DeprecatedFeatures;
      FeatureSequence = InboundFeatures;
      ActiveFeatureCount = DeprecatedFeatures.Length;

      IsDeprecatedPredicate = Metadata.NewFreshnessPredicate.Instance;
      // The features IsDeprecatedPredicate accepts; FeatureTotal is their number, and
      // ReportFeatureSequence holds the same elements.
      ReportFeatures = FeatureInfos.Where(IsDeprecatedPredicate.Invoke).ToImmutableArray();
      ReportFeatureSequence = ReportFeatures;
      FeatureTotal = ReportFeatures.Length;

      IsSearchPredicate = Metadata.UpdatedFreshnessPredicate.Instance;
      // The features IsSearchPredicate accepts; ReportFeatureCount is their number, while
      // SearchFeatureCount is taken from ActiveFeatures, so it follows IsActivePredicate and not
      // this predicate.
      SearchFeatures = FeatureInfos.Where(IsSearchPredicate.Invoke).ToImmutableArray();
      SearchFeatureSequence = SearchFeatures;
      ReportFeatureCount = SearchFeatures.Length;
      SearchFeatureCount = ActiveFeatures.Length;

      // One pair per kind, in the order Enum.GetValues returns, each pairing the
      // TelemetryEventKind that wraps the kind with the kind itself; the array and the F# list
      // hold the same pairs.
      EventKindPairs = kinds.Select(kind => Tuple.Create(TelemetryEventKind.NewFeature(kind), kind)).ToImmutableArray();
      EventKindPairList = ListModule.OfSeq(EventKindPairs);
      // Both maps are keyed through TelemetryEventKindMetadata selectors; a repeated key makes
      // construction throw, which surfaces as a TypeInitializationException on first use of the
      // class.
      EventKindMap = EventKindPairs.ToFrozenDictionary(
        TelemetryEventKindMetadata.PairTelemetryKindSelector.Invoke, TelemetryEventKindMetadata.PairFeatureKindSelector.Invoke);
      EventKindByName = EventKindPairs.ToFrozenDictionary(
        TelemetryEventKindMetadata.TelemetryNameSelector.Invoke, TelemetryEventKindMetadata.PairFeatureSelector.Invoke);
    }

    /// A feature's id and versions from its FeatureId attribute; it is new or updated when that happened in this program's feature version.
    static FeatureEventKindMetadata.FeatureInfo featureInfo(FeatureEventKind kind)
    {
      // Every FeatureEventKind field must carry FeatureIdAttribute, otherwise GetCustomAttribute
      // returns null and the next line throws; the field is found by the kind's name, which works
      // for named values such as those from Enum.GetValues.
      var attribute = typeof(FeatureEventKind).GetField(kind.ToString()).GetCustomAttribute<FeatureIdAttribute>();
      // IntroducedInVersion must hold a value or reading Value fails; UpdatedInVersion may be
      // None.
      var introduced = attribute.IntroducedInVersion.Value;
      var updated = attribute.UpdatedInVersion;
      // Both versions pass through FeatureVersion, the same reduction CurrentVersion got, so both
      // sides are compared alike. An update in the current version wins over an introduction:
      // introduced and updated now gives Updated, introduced now and never updated gives New, and
      // both earlier gives Unchanged.
      var freshness = updated.IsSome && PrismEnv.FeatureVersion(updated.Value) == CurrentVersion ? FeatureFreshness.Updated
        : PrismEnv.FeatureVersion(introduced) == CurrentVersion ? FeatureFreshness.New
        : FeatureFreshness.Unchanged;
      return new FeatureEventKindMetadata.FeatureInfo(kind, attribute.Id, introduced, updated, freshness);
    }
  }

  /// The comparison, equality and hash of TelemetryEventKindMetric past the fields its own members compare.
  internal static class MetricComparison
  {
    /// <summary>
    /// Uses F#'s generic comparer for the nested comparisons; the unit argument is passed as null,
    /// which is how F# represents unit.
    /// </summary>
    internal static int CompareMetrics(TelemetryEventKindMetric a, TelemetryEventKindMetric b, int previous, Unit _) =>
      CompareMetricsWith(LanguagePrimitives.GenericComparer, a, b, previous, null);

    internal static int CompareMetricsWith(IComparer comp, TelemetryEventKindMetric a, TelemetryEventKindMetric b, int previous, Unit _)
    {
      // A nonzero previous result means an earlier field has already decided the order, so it is
      // returned unchanged and these fields are not consulted.
      if (previous != 0)
        return previous;
      // Compares firstVersionTag, then lastSeenAt, then lastVersionTag, then isDismissed, each
      // only when all before it are equal; for isDismissed, false orders before true.
      int result = a.firstVersionTag.CompareTo((object)b.firstVersionTag, comp);
      if (result == 0)
        result = a.lastSeenAt.CompareTo((object)b.lastSeenAt, comp);
      if (result == 0)
        result = a.lastVersionTag.CompareTo((object)b.lastVersionTag, comp);
      return result != 0 ? result : a.isDismissed.CompareTo(b.isDismissed);
    }

    internal static int HashMetric(IEqualityComparer comp, TelemetryEventKindMetric m, Unit _)
    {
      // Folds seven fields into one int in the listed order. Each step adds the constant, the
      // field, and the current hash shifted left 6 and right 2, wrapping on overflow in the
      // default unchecked context. Starting from 0 with isDismissed true, the first step gives
      // -1640531527 + 1 = -1640531526. Reordering the array changes every hash.
      int hash = 0;
      foreach (var field in new[] {
        m.isDismissed ? 1 : 0, m.lastVersionTag.GetHashCode(comp), m.lastSeenAt.GetHashCode(comp), m.firstVersionTag.GetHashCode(comp),
        m.firstSeenAt.GetHashCode(comp), m.usageCount, m.featureKind.GetHashCode(comp) })
        hash = -1640531527 + (field + ((hash << 6) + (hash >> 2)));
      return hash;
    }

    /// <summary>
    /// Checks the same seven fields that HashMetric folds, so metrics equal here hash alike
    /// whenever comp's equality and hashing agree; &amp;&amp; stops at the first field that
    /// differs.
    /// </summary>
    internal static bool MetricsEqual(TelemetryEventKindMetric a, TelemetryEventKindMetric b, IEqualityComparer comp, Unit _) =>
      a.featureKind.Equals(b.featureKind, comp) && a.usageCount == b.usageCount && a.firstSeenAt.Equals(b.firstSeenAt, comp)
      && a.firstVersionTag.Equals(b.firstVersionTag, comp) && a.lastSeenAt.Equals(b.lastSeenAt, comp)
      && a.lastVersionTag.Equals(b.lastVersionTag, comp) && a.isDismissed == b.isDismissed;
  }

  internal static class SnapshotMachines
  {
    /// One metric of the given values for each feature kind (the sequence of FeatureMetricsSnapshot.Initialize);
    /// the last three arguments are the F# sequence's start state (enumerator, position, current), which this enumeration needs not.
    internal sealed class EventKindMetricSequence(int usages, FSharpValueOption<DateTimeOffset> firstAt, FSharpValueOption<string> firstVersion,
      FSharpValueOption<DateTimeOffset> lastAt, FSharpValueOption<string> lastVersion, bool dismissed,
      IEnumerator<FeatureEventKind> enumerator, int pc, TelemetryEventKindMetric current) : IEnumerable<TelemetryEventKindMetric>
    {
      /// <summary>
      /// Each enumeration reads the enum values again and builds new metric objects, all sharing
      /// the constructor's usages, dates, versions and dismissed flag, with featureKind set to
      /// ValueSome of the kind.
      /// </summary>
      public IEnumerator<TelemetryEventKindMetric> GetEnumerator()
      {
        foreach (var kind in Enum.GetValues<FeatureEventKind>())
          yield return new TelemetryEventKindMetric(FSharpValueOption<FeatureEventKind>.NewValueSome(kind), usages, firstAt, firstVersion,
            lastAt, lastVersion, dismissed);
      }

      /// <summary>
      /// The non-generic enumerator is the generic one.
      /// </summary>
      IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
  }
}
