using UnityEngine;

public interface IItemListener
{
    /// <summary>
    /// CalvirixItem is a flags enum, so the value may combine several bits.
    /// </summary>
    void OnNotified(CalvirixItem item);
}
