/*
 * Keeps AnimeTask items in a list-backed binary min-heap ordered by Due, so Top and the
 * parameterless Remove give the task with the smallest Due. Insert appends the new task and sifts
 * it up. Both Remove overloads call MoveToEnd on the chosen index and then drop the last list
 * slot. AnimeTask pairs a due value with a sequence of integers.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace LightweightControls {
  [System.Serializable()]
  public partial class AnimeHeap {
    internal Microsoft.FSharp.Core.FSharpRef<AnimeHeap> selfReference;
    internal System.Collections.Generic.List<AnimeTask> items;

    public AnimeHeap() {
      selfReference = new Microsoft.FSharp.Core.FSharpRef<AnimeHeap>(null);
      items = new System.Collections.Generic.List<AnimeTask>();
      // The ref cell starts empty and is filled with this once the list exists.
      selfReference.contents = this;
    }

    public int Count {
      get {
        return items.Count;
      }
    }

    public void Insert(AnimeTask el) {
      int index = items.Count;
      items.Add(el);
      SiftUp(index);
    }

    public Microsoft.FSharp.Core.FSharpOption<AnimeTask> Top {
      get {
        if (items.Count > 0) {
          return new Microsoft.FSharp.Core.FSharpOption<AnimeTask>(items[0]);
        }
        // A null return is the F# None value and means the heap is empty.
        return null;
      }
    }

    public Microsoft.FSharp.Core.FSharpOption<AnimeTask> Remove() {
      if (items.Count != 0) {
        AnimeTask top = items[0];
        MoveToEnd(0);
        items.RemoveAt(items.Count - 1);
        return new Microsoft.FSharp.Core.FSharpOption<AnimeTask>(top);
      }
      return null;
    }

    public bool Remove(AnimeTask el) {
      // IndexOf finds only the first equal entry; a task not in the list returns false and changes
      // nothing.
      int index = items.IndexOf(el);
      if (index != -1) {
        MoveToEnd(index);
        items.RemoveAt(items.Count - 1);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Indices are zero-based, so LeftChild(0)=1, RightChild(0)=2 and Parent(1)=Parent(2)=0.
    /// </summary>
    public int LeftChild(int idx) {
      return 2 * (idx + 1) - 1;
    }

    public int RightChild(int idx) {
      return 2 * (idx + 1);
    }

    /// <summary>
    /// Parent(0) is 1/2-1 = -1 under integer division, which is why SiftUp checks current &gt; 0.
    /// </summary>
    public int Parent(int idx) {
      return (idx + 1) / 2 - 1;
    }

    public void Swap(int first, int second) {
      AnimeTask temp = items[first];
      items[first] = items[second];
      items[second] = temp;
    }

    /// <summary>
    /// The item moves up only while its Due is strictly smaller than its parent's, so it stops
    /// below a parent with an equal Due.
    /// </summary>
    public void SiftUp(int p) {
      int parent = Parent(p);
      int current = p;
      while (true) {
        if (current > 0 && items[current].Due < items[parent].Due) {
          Swap(current, parent);
          current = parent;
          parent = Parent(current);
        } else {
          break;
        }
      }
    }
  }

  [System.Serializable()]
  public class AnimeTask {
    internal int due;
    internal System.Collections.Generic.IEnumerable<int> action;

    public AnimeTask(int d, System.Collections.Generic.IEnumerable<int> a) {
      this.due = d;
      this.action = a;
    }

    public int Due {
      get {
        return due;
      }
    }

    public System.Collections.Generic.IEnumerable<int> Action {
      get {
        return action;
      }
    }
  }
}
