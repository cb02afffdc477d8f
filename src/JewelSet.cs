/*
 * Keeps a collection of distinct jewels in a list, so Add refuses a jewel already present and
 * enumeration yields jewels in the order they were added.
 */
using System.Collections.Generic;

public class JewelSet : IEnumerable<Jewel>
{
    List<Jewel> _container = new List<Jewel>(8);

    IEnumerator<Jewel> IEnumerable<Jewel>.GetEnumerator() { return _container.GetEnumerator(); }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return _container.GetEnumerator(); }

    /// <summary>
    /// Returns false and leaves the set unchanged for a duplicate; the check is a linear scan of
    /// the list.
    /// </summary>
    public bool Add(Jewel item) {
        if (_container.Contains(item)) {
            return false;
        }
        _container.Add(item);
        return true;
    }

    public bool Contains(Jewel item) {
        return _container.Contains(item);
    }

    public void Clear() {
        _container.Clear();
    }

    public int Count { get { return _container.Count; } }
}
