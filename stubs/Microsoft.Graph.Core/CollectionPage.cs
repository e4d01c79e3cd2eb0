// Stand-in for Microsoft.Graph.Core 2.x (not served here; the README names it): the page of a
// collection answer that Microsoft.Graph 4's collection pages derive from.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Graph
{
    public interface ICollectionPage<T> : IList<T>
    {
        IList<T> CurrentPage { get; }

        IDictionary<string, object> AdditionalData { get; set; }
    }

    public class CollectionPage<T> : ICollectionPage<T>
    {
        public CollectionPage()
        {
            CurrentPage = new List<T>();
        }

        public IList<T> CurrentPage { get; }

        public IDictionary<string, object> AdditionalData { get; set; }

        public T this[int index]
        {
            get => CurrentPage[index];
            set => CurrentPage[index] = value;
        }

        public int Count => CurrentPage.Count;

        public bool IsReadOnly => CurrentPage.IsReadOnly;

        public int IndexOf(T item) => CurrentPage.IndexOf(item);

        public void Insert(int index, T item) => CurrentPage.Insert(index, item);

        public void RemoveAt(int index) => CurrentPage.RemoveAt(index);

        public void Add(T item) => CurrentPage.Add(item);

        public void Clear() => CurrentPage.Clear();

        public bool Contains(T item) => CurrentPage.Contains(item);

        public void CopyTo(T[] array, int arrayIndex) => CurrentPage.CopyTo(array, arrayIndex);

        public bool Remove(T item) => CurrentPage.Remove(item);

        public IEnumerator<T> GetEnumerator() => CurrentPage.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
