/*
 * Maps each key to a list of values, keeping them in the order they were added and allowing
 * duplicates. A key is present only while it has at least one value, because Add creates its list
 * and RemoveValue drops a list it empties. Lookups of an absent key give an empty list, zero or
 * None, except FirstValue and ExactlyOneValue, which throw ArgumentException.
 */
namespace Vallavan.Basis
{
  using System.Collections.Frozen;
  using System.Collections.Generic;
  using System.Collections.Immutable;
  using System.Linq;
  using Microsoft.FSharp.Core;

  // A multimap keeping each key's values in insertion order.
  public sealed class MultiMap<TKey, TValue> : IMultiMap<TKey, TValue> where TKey : notnull {
    readonly Dictionary<TKey, List<TValue>> map;
    public MultiMap(IEqualityComparer<TKey> comparer) { map = new Dictionary<TKey, List<TValue>>(comparer); }
    public IEqualityComparer<TKey> Comparer => map.Comparer;
    public IEnumerable<TKey> Keys => map.Keys;
    public IEnumerable<TValue> Values => map.Values.SelectMany(v => v);
    public IEnumerable<KeyValuePair<TKey, TValue>> Items => map.SelectMany(kv => kv.Value.Select(v => KeyValuePair.Create(kv.Key, v)));
    public int KeyCount => map.Count;
    /// <summary>
    /// Adds up every list's length on each call, so it costs a pass over all keys.
    /// </summary>
    public int ValueCount => map.Values.Sum(v => v.Count);
    /// <summary>
    /// A present key yields its live list, so later Adds show through the returned view.
    /// </summary>
    public IReadOnlyList<TValue> GetValues(TKey key) => map.TryGetValue(key, out var v) ? v : [];
    public int KeyValueCount(TKey key) => map.TryGetValue(key, out var v) ? v.Count : 0;
    public TValue FirstValue(TKey key) => map.TryGetValue(key, out var v) && v.Count > 0 ? v[0] : throw new System.ArgumentException($"No value for key {key}", nameof(key));
    public FSharpOption<TValue> TryFirstValue(TKey key) => map.TryGetValue(key, out var v) && v.Count > 0 ? FSharpOption<TValue>.Some(v[0]) : null;
    /// <summary>
    /// Two or more values throw just like none: values [a, b] throw, while [a] returns a.
    /// </summary>
    public TValue ExactlyOneValue(TKey key) => map.TryGetValue(key, out var v) && v.Count == 1 ? v[0] : throw new System.ArgumentException($"Not exactly one value for key {key}", nameof(key));
    public FSharpOption<TValue> TryExactlyOneValue(TKey key) => map.TryGetValue(key, out var v) && v.Count == 1 ? FSharpOption<TValue>.Some(v[0]) : null;
    public IEnumerable<TValue> FindValues(TKey key, FSharpFunc<TValue, bool> predicate) => GetValues(key).Where(predicate.Invoke);
    public FSharpOption<TValue> TryFindValue(TKey key, FSharpFunc<TValue, bool> predicate) { foreach (var v in GetValues(key)) if (predicate.Invoke(v)) return FSharpOption<TValue>.Some(v); return null; }
    public bool ValueExists(TKey key, FSharpFunc<TValue, bool> predicate) => GetValues(key).Any(predicate.Invoke);
    public bool ContainsKey(TKey key) => map.ContainsKey(key);
    /// <summary>
    /// Copies each list into an immutable array under the same key comparer, so later changes to
    /// the multimap don't reach the result.
    /// </summary>
    public FrozenDictionary<TKey, ImmutableArray<TValue>> ToBlockFrozenDictionary() => map.ToFrozenDictionary(kv => kv.Key, kv => kv.Value.ToImmutableArray(), map.Comparer);
    public void Add(TKey key, TValue value) { if (!map.TryGetValue(key, out var v)) map.Add(key, v = []); v.Add(value); }
    public bool RemoveKey(TKey key) => map.Remove(key);
    /// <summary>
    /// List.Remove drops only the first equal value, so removing x from [x, y, x] leaves [y, x].
    /// </summary>
    public bool RemoveValue(TKey key, TValue value) { if (!map.TryGetValue(key, out var v) || !v.Remove(value)) return false; if (v.Count == 0) map.Remove(key); return true; }
    public void Clear() => map.Clear();
  }
}
