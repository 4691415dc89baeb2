using System.Collections.ObjectModel;

namespace Vallavan.Prism.Mvvm.Helpers;

/// <summary>
/// Runs an action when disposed, once.
/// </summary>
public sealed class DisposableAction(Action action) : IDisposable {
    private Action? action = action;

    /// <summary>
    /// Exchange takes the action out atomically, so repeated or concurrent Dispose calls run it at
    /// most once; later calls find null and do nothing.
    /// </summary>
    public void Dispose() => Interlocked.Exchange(ref this.action, null)?.Invoke();
}

public static class CollectionExtensions {
    /// <summary>
    /// Inserts an item before the first item that compares greater than it, so that a sorted collection stays sorted.
    /// </summary>
    public static void InsertSorted<T>(this Collection<T> collection, T item, Func<T, T, int> compare) {
        int index = 0;
        // Using <= 0 places the new item after all items that compare equal, so equal items keep
        // their insertion order.
        while (index < collection.Count && compare(collection[index], item) <= 0) {
            index++;
        }
        collection.Insert(index, item);
    }
}
