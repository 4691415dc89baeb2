/*
 * Helpers over System.Diagnostics activities that start internal spans linked to another span,
 * turn string-keyed tuples into tag collections, and attach events or exceptions to an activity.
 * Each extension that receives an Activity checks it for null first. Callers can therefore pass
 * straight through the null that StartActivity returns when nothing listens.
 */
namespace Vallavan.Basis
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;

  public static partial class OpenTelemetryExtensions {
    /// <summary>
    /// A default ActivityContext as parent leaves the parent to the ambient Activity.Current. The
    /// link only records a relation, and the result is null when no listener samples the span.
    /// </summary>
    public static Activity StartActivityWithLink(this ActivitySource source, string name, ActivityLink link) =>
      source.StartActivity(ActivityKind.Internal,
                           new ActivityContext(),
                           name: name,
                           links: new[] { link });

    public static Activity StartActivityWithLinkedActivity(this ActivitySource source, string name, Activity linkedActivity) {
      // With no activity to link, this falls back to a plain start by name; otherwise the linked
      // activity's context becomes the single link.
      if (linkedActivity == null) {
        return source.StartActivity(name);
      }
      return source.StartActivity(ActivityKind.Internal,
                                  new ActivityContext(),
                                  name: name,
                                  links: new[] { new ActivityLink(linkedActivity.Context) });
    }

    /// <summary>
    /// Each tuple becomes one tag, with Item1 as key and Item2 boxed to object; the sequence is
    /// read when the collection is built.
    /// </summary>
    public static ActivityTagsCollection ToActivityTags<T>(IEnumerable<Tuple<string, T>> tags) =>
      new ActivityTagsCollection(tags.Select(tag => new KeyValuePair<string, object>(tag.Item1, tag.Item2)));

    public static TagList ToTagList<T>(IEnumerable<Tuple<string, T>> tags) {
      // The tags are materialised to an array because TagList is built here from a span over
      // contiguous storage.
      var tagArray = tags.Select(tag => new KeyValuePair<string, object>(tag.Item1, tag.Item2)).ToArray();
      return new TagList(new ReadOnlySpan<KeyValuePair<string, object>>(tagArray));
    }

    /// <summary>
    /// A missing activity yields the default context instead of throwing, so callers can pass it on
    /// as a parent or link.
    /// </summary>
    public static ActivityContext GetActivityContext(this Activity activity) =>
      activity == null ? default(ActivityContext) : activity.Context;

    public static void AddEventWithTags<T>(this Activity activity, string eventName, IEnumerable<Tuple<string, T>> tags) {
      // Tags are only enumerated when the activity exists, so a null activity skips the conversion
      // entirely.
      if (activity != null) {
        var tagsCollection = new ActivityTagsCollection(tags.Select(tag => new KeyValuePair<string, object>(tag.Item1, tag.Item2)));
        activity.AddEvent(new ActivityEvent(eventName, tags: tagsCollection));
      }
    }

    /// <summary>
    /// Untyped params overload for ad-hoc mixes of tag value types, with the same null handling as
    /// the generic version.
    /// </summary>
    public static void AddEventWithTags(this Activity activity, string eventName, params Tuple<string, object>[] tags) {
      if (activity != null) {
        var tagsCollection = new ActivityTagsCollection(tags.Select(tag => new KeyValuePair<string, object>(tag.Item1, tag.Item2)));
        activity.AddEvent(new ActivityEvent(eventName, tags: tagsCollection));
      }
    }

    public static void RecordException(this Activity activity, Exception theException) {
      if (activity != null) {
        // The status is set to Error even when no exception object is given; the exception event
        // is added only when there is one, and it carries no extra tags.
        activity.SetStatus(ActivityStatusCode.Error);
        if (theException != null) {
          var exceptionTags = new TagList();
          activity.AddException(theException, in exceptionTags);
        }
      }
    }

    public static void RecordExceptionWithTags<T>(this Activity activity, Exception theException, IEnumerable<Tuple<string, T>> tags) {
      if (activity != null) {
        activity.SetStatus(ActivityStatusCode.Error);
        // The tags are converted before the exception check, so they are enumerated even when only
        // the status gets recorded.
        var exceptionTags = ToTagList(tags);
        if (theException != null) {
          activity.AddException(theException, in exceptionTags);
        }
      }
    }
  }
}
