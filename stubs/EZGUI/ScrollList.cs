// Stand-in for the UI toolkit's scroll list and list rows, written from the game's calls, not from
// the maker's source. Nothing is drawn or clipped. A list makes its rows from a template: the clone
// is parented under the list, made active, given the next Index and stacked downwards (each row as
// high as its tallest sprite or text). Removing a row re-indexes the rest. Scrolling keeps a position
// (0 at the top, 1 at the bottom) and moves nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A row of a scroll list.</summary>
public interface IUIListObject { }

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
    [NonSerialized] readonly List<GameObject> _removed = new List<GameObject>();

    public int Index { get; set; }
    public object Data { get; set; }

    public virtual void Start() { }
    public virtual void OnEnable() { }
    public virtual void OnDisable() { }
    public virtual void OnDestroy() { }

    /// <summary>The child no longer belongs to the row (it no longer counts for the row's height).</summary>
    public void RemoveChild(GameObject go) { _removed.Add(go); }

    internal float Extent
    {
        get
        {
            float h = 0f;
            foreach (SpriteRoot s in GetComponentsInChildren<SpriteRoot>())
                if (!_removed.Contains(s.gameObject)) h = Mathf.Max(h, s.height);
            foreach (SpriteText t in GetComponentsInChildren<SpriteText>())
                if (!_removed.Contains(t.gameObject)) h = Mathf.Max(h, t.UnclippedTopLeft.y - t.UnclippedBottomRight.y);
            return h;
        }
    }
}

public class UIScrollList : MonoBehaviour, IUIObject
{
    public Vector2 viewableArea;

    [NonSerialized] readonly List<UIListItemContainer> _items = new List<UIListItemContainer>();

    public int Count { get { return _items.Count; } }

    public float ContentExtents
    {
        get
        {
            float h = 0f;
            foreach (UIListItemContainer item in _items) h += item.Extent;
            return h;
        }
    }

    public IUIListObject CreateItem(GameObject prefab)
    {
        GameObject go = Instantiate(prefab) as GameObject;
        go.transform.parent = transform;
        if (!go.active) go.active = true;
        UIListItemContainer item = go.GetComponent<UIListItemContainer>();
        if (item == null) return null;
        item.Index = _items.Count;
        _items.Add(item);
        RepositionItems();
        return item;
    }

    public IUIListObject GetItem(int index)
    {
        return (index >= 0 && index < _items.Count) ? _items[index] : null;
    }

    public void RemoveItem(int index, bool destroy)
    {
        if (index < 0 || index >= _items.Count) return;
        UIListItemContainer item = _items[index];
        _items.RemoveAt(index);
        Drop(item, destroy);
        for (int i = index; i < _items.Count; ++i) _items[i].Index = i;
        RepositionItems();
    }

    public void ClearList(bool destroy)
    {
        foreach (UIListItemContainer item in _items) Drop(item, destroy);
        _items.Clear();
    }

    void Drop(UIListItemContainer item, bool destroy)
    {
        if (!item) return;
        if (destroy) Destroy(item.gameObject);
        else item.transform.parent = null;
    }

    public void RepositionItems()
    {
        float y = 0f;
        foreach (UIListItemContainer item in _items)
        {
            if (!item) continue;
            item.transform.localPosition = new Vector3(0f, -y, item.transform.localPosition.z);
            y += item.Extent;
        }
    }

    public float ScrollPosition { get; private set; }

    public void ScrollListTo(float pos) { ScrollPosition = Mathf.Clamp01(pos); }

    /// <summary>Scrolls to the row's top at once: nothing is drawn, so there is no motion to show.</summary>
    public void ScrollToItem(int index, float scrollTime)
    {
        float top = 0f;
        for (int i = 0; i < index && i < _items.Count; ++i) top += _items[i].Extent;
        float range = ContentExtents - viewableArea.y;
        ScrollListTo(range > 0f ? top / range : 0f);
    }

    /// <summary>Nothing is drawn or clipped, so there is no camera to update.</summary>
    public void UpdateCamera() { }
}
