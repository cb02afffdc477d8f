using System.Collections.Generic;

/// <summary>
/// Insertion-ordered jewel set; membership is a linear search.
/// </summary>
public class JewelSet : IEnumerable<Jewel>
{
    List<Jewel> _contianer = new List<Jewel>(8);

    IEnumerator<Jewel> IEnumerable<Jewel>.GetEnumerator() { return _contianer.GetEnumerator(); }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return _contianer.GetEnumerator(); }

    /// <summary>
    /// Returns false and adds nothing when the jewel is already present.
    /// </summary>
    public bool Add(Jewel item) {
        if (_contianer.Contains(item)) {
            return false;
        }
        _contianer.Add(item);
        return true;
    }

    public bool Contains(Jewel item) {
        return _contianer.Contains(item);
    }

    public void Clear() {
        _contianer.Clear();
    }

    public int Count { get { return _contianer.Count; } }
}
