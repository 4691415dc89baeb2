/*
 * Collects metric rows in a list and renders them as a text table with the Tababular
 * TableFormatter.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
#nullable disable
namespace Vallavan.Graph;
[Serializable]
[Sealed]
[CompilationMapping(SourceConstructFlags.ObjectType)]
public sealed partial class WorkspaceGraphMetricsStringBuilder
{
  /// <summary>
  /// Rows are appended in call order and formatted in that same order.
  /// </summary>
  internal List<WorkspaceGraphStringMetric> metrics;

  public void AddMetric(string index, string subindex, [OptionalArgument] FSharpOption<int> count)
  {
    // The optional count is turned into a value option, so a missing count is stored as ValueNone
    // and not as zero.
    this.metrics.Add(new WorkspaceGraphStringMetric(index, subindex, FSharpOption<int>.get_IsSome(count) ? FSharpValueOption<int>.NewValueSome(count.Value) : FSharpValueOption<int>.ValueNone));
  }

  public string ToTextTable([OptionalArgument] FSharpOption<int> maxWidth)
  {
    // Without a width the table is capped at 180 characters; the value becomes Tababular's
    // MaxTableWidth hint.
    int width = FSharpOption<int>.get_IsSome(maxWidth) ? maxWidth.Value : 180;
    Tababular.Hints Hints = new Tababular.Hints();
    Hints.MaxTableWidth = new int?(width);
    return new Tababular.TableFormatter(Hints).FormatObjects((object) this.metrics);
  }
}
