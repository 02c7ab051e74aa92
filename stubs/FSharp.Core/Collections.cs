// Stand-in for the early FSharp.Core (Microsoft.FSharp.Collections, Microsoft.FSharp.Primitives.Basics):
// an immutable cons list and the list functions that the VSLab sources call.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Microsoft.FSharp.Collections
{
    /// <summary>An immutable singly linked list: uniq_Empty or a _Cons of a head and a tail.</summary>
    [Serializable]
    public class List<T> : IEnumerable<T>
    {
        /// <summary>
        /// Equals and GetHashCode are not overridden, so two lists with the same items are unequal
        /// here, unlike F# lists, which compare structurally.
        /// </summary>
        public static readonly List<T> uniq_Empty = new List<T>();

        internal List() { }

        [Serializable]
        public sealed class _Cons : List<T>
        {
            internal readonly T head;
            internal readonly List<T> tail;

            public _Cons(T head, List<T> tail)
            {
                this.head = head;
                this.tail = tail;
            }
        }

        public List<U> Map<U>(FastFunc<T, U> mapping)
        {
            return ListModule.map(mapping, this);
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (_Cons cell = this as _Cons; cell != null; cell = cell.tail as _Cons)
                yield return cell.head;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal static List<T> FromItems(System.Collections.Generic.List<T> items)
        {
            List<T> list = uniq_Empty;
            for (int i = items.Count - 1; i >= 0; i--)
                list = new _Cons(items[i], list);
            return list;
        }
    }

    public static class ListModule
    {
        public static List<U> map<T, U>(FastFunc<T, U> mapping, List<T> list)
        {
            System.Collections.Generic.List<U> items = new System.Collections.Generic.List<U>();
            foreach (T item in list)
                items.Add(mapping.Invoke(item));
            return List<U>.FromItems(items);
        }
    }
}

namespace Microsoft.FSharp.Primitives.Basics
{
    public static class List
    {
        /// <summary>Joins the lists, in order, into one list.</summary>
        public static Microsoft.FSharp.Collections.List<T> concat<TLists, T>(TLists lists) where TLists : IEnumerable<Microsoft.FSharp.Collections.List<T>>
        {
            System.Collections.Generic.List<T> items = new System.Collections.Generic.List<T>();
            foreach (Microsoft.FSharp.Collections.List<T> list in lists)
                items.AddRange(list);
            return Microsoft.FSharp.Collections.List<T>.FromItems(items);
        }
    }
}
