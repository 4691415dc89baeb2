/*
 * Lazily pairs each member of a JSON object with the key that a JsonIndex maps its name to, and
 * skips members whose names the index lacks. The enumerator is disposed even when the caller stops
 * early.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Vallavan.Workspace
{
    public static partial class AppJsonProperties
    {
        internal static IEnumerable<Tuple<T, JsonProperty>> Properties<T>(
          this JsonIndex<T> index,
          JsonElement element)
        {
            // EnumerateObject throws InvalidOperationException for a non-object element, but only
            // once iteration starts, not at the call.
            IEnumerator<JsonProperty> enumerator = element.EnumerateObject().GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    JsonProperty current = enumerator.Current;
                    T obj;
                    if (index.index.TryGetValue(current.Name, out obj))
                    {
                        yield return new Tuple<T, JsonProperty>(obj, current);
                    }
                }
            }
            finally
            {
                enumerator?.Dispose();
            }
        }
    }
}
