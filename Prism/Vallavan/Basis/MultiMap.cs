namespace Vallavan.Basis
{
  using System.Collections.Frozen;
  using System.Collections.Generic;
  using System.Collections.Immutable;
  using Microsoft.FSharp.Core;

  ///<summary>
  /// Represents a map from keys to multiple values.
  /// </summary>
  public interface IReadOnlyMultiMap<TKey, TValue> where TKey: notnull {
    /// <summary>
    /// Comparer for keys.
    /// </summary>
    IEqualityComparer<TKey> Comparer { get; }

    /// <summary>
    /// Keys in the multimap. Each distinct key is only enumerated once.
    /// </summary>
    IEnumerable<TKey> Keys { get; }

    /// <summary>
    /// All values in the multimap.
    /// </summary>
    IEnumerable<TValue> Values { get; }

    /// <summary>
    /// Each pair holds a single TValue, so a key with several values shows up once per value. Three
    /// values under one key give three pairs sharing that key. Use Keys when each distinct key is
    /// wanted only once.
    /// </summary>
    IEnumerable<KeyValuePair<TKey,TValue>> Items { get; }

    /// Number of keys in the multimap; each distinct key is counted only once.
    int KeyCount { get; }

    /// <summary>
    /// Number of values in the multimap.
    /// </summary>
    int ValueCount { get; }

    /// <summary>
    /// Gets all values associated with a key.
    /// </summary>
    /// <param name="key">The key to retrieve values for. Must not be null.</param>
    /// <returns>All values associated with the key.</returns>
    /// <exception cref="System.ArgumentNullException">Thrown when key is null.</exception>
    IReadOnlyList<TValue> GetValues(TKey key);

    /// <summary>
    /// Counts the values under one key. Lookup goes through Comparer, so keys the comparer treats
    /// as equal share one count.
    /// </summary>
    int KeyValueCount(TKey key);

    /// <summary>
    /// Gets the first value associated with a key.
    /// </summary>
    /// <param name="key">The key to retrieve the first value for. Must not be null.</param>
    /// <returns>The first value associated with the key.</returns>
    /// <exception cref="System.ArgumentNullException">Thrown when key is null.</exception>
    /// <exception cref="System.ArgumentException">Thrown when key does not exist in the multimap.</exception>
    TValue FirstValue(TKey key);

    /// <summary>
    /// Gets the first value associated with the key or None if there are zero values.
    /// </summary>
    /// <param name="key">The key to retrieve the first value for. Must not be null.</param>
    /// <returns>The first value associated with the key or None if there are no values.</returns>
    /// <exception cref="System.ArgumentNullException">Thrown when key is null.</exception>
    FSharpOption<TValue> TryFirstValue(TKey key);

    /// <summary>
    /// Gets the only value associated and fail if there are no values or more than one value.
    /// </summary>
    /// <param name="key">The key to retrieve the value for. Must not be null.</param>
    /// <returns>The value associated with the key.</returns>
    /// <exception cref="System.ArgumentNullException">Thrown when key is null.</exception>
    /// <exception cref="System.ArgumentException">Thrown when key does not exist or has multiple values.</exception>
    TValue ExactlyOneValue(TKey key);

    /// <summary>
    /// Gets the value associated with the key if it exists and is the only value; otherwise returns None.
    /// </summary>
    /// <param name="key">The key to retrieve the value for. Must not be null.</param>
    /// <returns>The value associated with the key or None if it doesn't exist or has multiple values.</returns>
    /// <exception cref="System.ArgumentNullException">Thrown when key is null.</exception>
    FSharpOption<TValue> TryExactlyOneValue(TKey key);

    /// <summary>
    /// Finds all values associated with a key that satisfy the given predicate.
    /// </summary>
    /// <param name="key">The key to search for values. Must not be null.</param>
    /// <param name="predicate">A function to test each value for a condition.</param>
    /// <returns>All values associated with the key that satisfy the predicate.</returns>
    /// <exception cref="System.ArgumentNullException">Thrown when key is null.</exception>
    IEnumerable<TValue> FindValues(TKey key, FSharpFunc<TValue, bool> predicate);

    /// <summary>
    /// Tries to find the first value associated with a key that satisfies the given predicate.
    /// </summary>
    /// <param name="key">The key to search for values. Must not be null.</param>
    /// <param name="predicate">A function to test each value for a condition.</param>
    /// <returns>The first value associated with the key that satisfies the predicate, or None if none found.</returns>
    /// <exception cref="System.ArgumentNullException">Thrown when key is null.</exception>
    FSharpOption<TValue> TryFindValue(TKey key, FSharpFunc<TValue, bool> predicate);

    /// <summary>
    /// Determines whether a value exists for the given key that satisfies the predicate.
    /// </summary>
    /// <param name="key">The key to check. Must not be null.</param>
    /// <param name="predicate">A function to test each value for a condition.</param>
    /// <returns>True if a value associated with the key satisfies the predicate; otherwise, false.</returns>
    /// <exception cref="System.ArgumentNullException">Thrown when key is null.</exception>
    bool ValueExists(TKey key, FSharpFunc<TValue, bool> predicate);

    /// <summary>
    /// Determines whether the multimap contains the specified key.
    /// </summary>
    /// <param name="key">The key to check. Must not be null.</param>
    /// <returns>True if the key exists in the multimap; otherwise, false.</returns>
    /// <exception cref="System.ArgumentNullException">Thrown when key is null.</exception>
    bool ContainsKey(TKey key);

    /// <summary>
    /// Snapshot form, with one ImmutableArray block of values per key. FrozenDictionary and
    /// ImmutableArray cannot change after creation, so the result does not follow later Add,
    /// RemoveKey, RemoveValue or Clear calls on an IMultiMap. Freezing costs more up front than
    /// building an ordinary Dictionary and pays back in faster lookups. Build it once, after the
    /// map stops changing, rather than before each lookup.
    /// </summary>
    FrozenDictionary<TKey, ImmutableArray<TValue>> ToBlockFrozenDictionary();
  }

  /// <summary>
  /// Mutable extension of <see cref="IReadOnlyMultiMap{TKey,TValue}"/>.
  /// </summary>
  public interface IMultiMap<TKey, TValue> : IReadOnlyMultiMap<TKey, TValue>
    where TKey : notnull {
    /// <summary>
    /// Adds a new key-value pair.
    /// If the key does not exist, a new key-value list is created.
    /// If the key already exists, the value is added to the end of the
    /// value list.
    /// </summary>
    void Add(TKey key, TValue value);

    /// <summary>
    /// Removes all of the values associated with a key.
    /// Returns false if there were no values associated with the key.
    /// </summary>
    /// <param name="key">The key to remove all values for. Must not be null.</param>
    /// <returns>True if the key was found and removed; otherwise, false.</returns>
    /// <exception cref="System.ArgumentNullException">Thrown when key is null.</exception>
    bool RemoveKey(TKey key);

    /// <summary>
    /// Removes a key-value pair from the multimap.
    /// </summary>
    /// <param name="key">The key whose value should be removed. Must not be null.</param>
    /// <param name="value">The value to remove.</param>
    /// <returns>True if a matching value was found and removed; otherwise, false.</returns>
    /// <exception cref="System.ArgumentNullException">Thrown when key is null.</exception>
    bool RemoveValue(TKey key, TValue value);

    /// <summary>
    /// Clears the multimap data structure.
    /// </summary>
    void Clear();
  }
}
