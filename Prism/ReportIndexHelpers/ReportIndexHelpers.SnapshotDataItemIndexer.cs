/*
 * Fills a snapshot index builder's reportDataItemsByName with a report data item and all its
 * nested data items, recursing depth-first in pre-order. After each child's subtree is done, the
 * child's Parent is pointed at the item containing it.
 */
using Microsoft.FSharp.Collections;
using Vallavan.Index;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;

namespace ReportIndexHelpers;

internal static class SnapshotDataItemIndexer
{
  internal static void IndexBuilderDataItems<c>(
    ObjectSnapshotIndexNodeBuilder<c> @this,
    ReportDataItemIndexNode<c> dataItem)
  {
    @this.reportDataItemsByName.TryAdd(dataItem.identifier.Name, dataItem);
    // The children are turned into an F# list so the same tail-driven loop can walk them.
    FSharpList<ReportDataItemIndexNode<c>> fsharpList1 = SeqModule.ToList<ReportDataItemIndexNode<c>>((IEnumerable<ReportDataItemIndexNode<c>>) dataItem.dataItems);
    for (FSharpList<ReportDataItemIndexNode<c>> fsharpList2 = fsharpList1.TailOrNull; fsharpList2 != null; fsharpList2 = fsharpList2.TailOrNull)
    {
      ReportDataItemIndexNode<c> headOrDefault = fsharpList1.HeadOrDefault;
      SnapshotDataItemIndexer.IndexBuilderDataItems<c>(@this, headOrDefault);
      headOrDefault.Parent = ReportDataItemParentRef<c>.NewDataItem(dataItem);
      fsharpList1 = fsharpList2;
    }
  }
}
