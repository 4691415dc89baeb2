/*
 * Orders two FileLayoutSettings field by field, stopping at the first field that differs.
 */
using System.Collections;
using Microsoft.FSharp.Core;
using Vallavan.FileSystem;

namespace Closures
{
  /// The F# structural order of <see cref="FileLayoutSettings"/>: field by field, in declaration order.
  internal static class ComparisonHelpers
  {
    internal static int CompareFileLayoutSettings(FileLayoutSettings x, FileLayoutSettings y, Unit unitVar) =>
      CompareFileLayoutSettingsWith(LanguagePrimitives.GenericComparer, x, y, null);

    internal static int CompareFileLayoutSettingsWith(IComparer comp, FileLayoutSettings x, FileLayoutSettings y, Unit unitVar)
    {
      var c = x.path.CompareTo(y.path, comp);
      // The union case (Tag) of the recursion depth decides first, so two different cases order by
      // case alone; item counts only within one case.
      if (c == 0) c = x.recursionDepth.Tag.CompareTo(y.recursionDepth.Tag);
      if (c == 0) c = x.recursionDepth.item.CompareTo(y.recursionDepth.item);
      if (c == 0) c = x.includeMetadata.CompareTo(y.includeMetadata);
      if (c == 0) c = x.sorted.CompareTo(y.sorted);
      // Headers compare ordinally by character code, so "B" sorts before "a", and a null header
      // sorts first.
      if (c == 0) c = string.CompareOrdinal(x.header, y.header);
      return c;
    }
  }
}
