namespace LightweightControls {
  public partial class AnimeHeap {
    /// <summary>
    /// Moves the item at index to the end and restores the heap order of the items before the end.
    /// </summary>
    public void MoveToEnd(int index) {
      int last = items.Count - 1;
      Swap(index, last);
      int current = index;
      while (true) {
        int smallest = current;
        int left = LeftChild(current);
        int right = RightChild(current);
        // Children are compared only below last, so the item just moved to the end never re-enters
        // the sift-down.
        if (left < last && items[left].Due < items[smallest].Due) {
          smallest = left;
        }
        if (right < last && items[right].Due < items[smallest].Due) {
          smallest = right;
        }
        if (smallest == current) {
          break;
        }
        Swap(current, smallest);
        current = smallest;
      }
      // The item swapped in from the end may be smaller than its new parent, so it is sifted up
      // too.
      if (index < last) {
        SiftUp(index);
      }
    }
  }
}
