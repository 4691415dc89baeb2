/*
 * Registers a snapshot index node's page views and nested report data items in its name-keyed
 * lookups, walking F# lists head by head. It also holds case-insensitive name predicates over page
 * views and data items. The data-item walk recurses depth-first and links each child to its parent
 * as it goes. Calling it on a top-level item therefore fills the lookup for that item's whole
 * subtree and links every descendant.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.Index;
using Vallavan.Syntax;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace ReportIndexHelpers;

internal static class ObjectSnapshotIndexExtensions
{
  /// <summary>
  /// Adds each page view in node.controls under its identifier name. An empty list has a null tail,
  /// so nothing is added for it.
  /// </summary>
  internal static void AddPageViewsToIndex<c>(
    ObjectSnapshotIndexNode<c> @this,
    AddViewChangeIndexNode<c> node,
    Unit unitVar0)
  {
    FSharpList<PageViewIndexNode<c>> fsharpList1 = node.controls;
    // fsharpList1 stays one node behind fsharpList2: the head of fsharpList1 is handled, then
    // fsharpList1 steps to its tail, and the loop ends once the last node's tail is null.
    for (FSharpList<PageViewIndexNode<c>> fsharpList2 = fsharpList1.TailOrNull; fsharpList2 != null; fsharpList2 = fsharpList2.TailOrNull)
    {
      PageViewIndexNode<c> headOrDefault = fsharpList1.HeadOrDefault;
      @this.pageViews.Unsafe.Add(headOrDefault.identifier.Name, headOrDefault);
      fsharpList1 = fsharpList2;
    }
  }

  /// <summary>
  /// Registration is pre-order: for A containing B containing C, the names go in as A, B, C.
  /// </summary>
  internal static void IndexObjectDataItems<c>(ObjectSnapshotIndexNode<c> @this, ReportDataItemIndexNode<c> dataItem)
  {
    @this.reportDataItems.Unsafe.TryAdd(dataItem.identifier.Name, dataItem);
    FSharpList<ReportDataItemIndexNode<c>> fsharpList1 = SeqModule.ToList<ReportDataItemIndexNode<c>>((IEnumerable<ReportDataItemIndexNode<c>>) dataItem.dataItems);
    for (FSharpList<ReportDataItemIndexNode<c>> fsharpList2 = fsharpList1.TailOrNull; fsharpList2 != null; fsharpList2 = fsharpList2.TailOrNull)
    {
      ReportDataItemIndexNode<c> headOrDefault = fsharpList1.HeadOrDefault;
      ObjectSnapshotIndexExtensions.IndexObjectDataItems<c>(@this, headOrDefault);
      // The Parent link is set only after the child's own subtree is indexed, so for A > B > C, C
      // gets B as parent before B gets A.
      headOrDefault.Parent = ReportDataItemParentRef<c>.NewDataItem(dataItem);
      fsharpList1 = fsharpList2;
    }
  }

  /// <summary>
  /// Predicate that compares a page view's identifier name with the held identifier's name, ordinal
  /// and ignoring case.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Closure)]
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [SpecialName]
  internal sealed class PageViewNameMatcher<c>
  {
    public Identifier id;

    public PageViewNameMatcher(Identifier id) => this.id = id;

    internal bool Invoke(PageViewIndexNode<c> x)
    {
      return string.Equals(x.identifier.Name, this.id.Name, StringComparison.OrdinalIgnoreCase);
    }
  }

  /// <summary>
  /// Predicate that compares a data item's identifier name with the held anchor name, ordinal and
  /// ignoring case.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Closure)]
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [SpecialName]
  internal sealed class DataItemAnchorMatcher<c>
  {
    public string anchorName;

    public DataItemAnchorMatcher(string anchorName) => this.anchorName = anchorName;

    internal bool Invoke(ReportDataItemIndexNode<c> x)
    {
      return string.Equals(x.identifier.Name, this.anchorName, StringComparison.OrdinalIgnoreCase);
    }
  }

  /// <summary>
  /// Applies the same test as DataItemAnchorMatcher to the held anchor name.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Closure)]
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [SpecialName]
  internal sealed class DataItemAnchorFilter<c>
  {
    public string anchorName;

    public DataItemAnchorFilter(string anchorName) => this.anchorName = anchorName;

    internal bool Invoke(ReportDataItemIndexNode<c> x)
    {
      return string.Equals(x.identifier.Name, this.anchorName, StringComparison.OrdinalIgnoreCase);
    }
  }
}
