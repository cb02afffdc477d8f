/*
 * Dictionary that also keeps the order in which keys were first added, so Keys, Values and the
 * index lookups follow insertion order. Add, Remove, Clear and the indexer hide the base members
 * to keep _keys in step. This holds only when they are called through a Table-typed reference.
 */
using System;
using System.Collections.Generic;

public class Table<TKey, TValue> : Dictionary<TKey, TValue> {
  private List<TKey> _keys = new List<TKey>();

  public Table() { }

  public Table(IDictionary<TKey, TValue> dictionary) : base(dictionary) {
    _keys = new List<TKey>();
    _keys.AddRange(dictionary.Keys);
  }

  /// <summary>
  /// Reading a missing key yields default(TValue) instead of throwing. Writing an existing key
  /// replaces its value and keeps its position.
  /// </summary>
  public new TValue this[TKey key] {
    get {
      TValue value;
      TryGetValue(key, out value);
      return value;
    }
    set {
      Add(key, value);
    }
  }

  public IList<TKey> Keys { get { return _keys; } }

  public IList<TValue> Values {
    get {
      List<TValue> values = new List<TValue>();
      for (int i = 0; i < _keys.Count; ++i) {
        TValue value;
        TryGetValue(_keys[i], out value);
        values.Add(value);
      }
      return values;
    }
  }

  public int IndexOfKey(TKey key) { return _keys.IndexOf(key); }
  public int IndexOfValue(TValue value) { return Values.IndexOf(value); }

  public new void Add(TKey key, TValue value) {
    base[key] = value;
    if (_keys.IndexOf(key) < 0) { _keys.Add(key); }
  }

  public new bool Remove(TKey key) { return base.Remove(key) | _keys.Remove(key); }

  public new void Clear() {
    base.Clear();
    _keys.Clear();
  }
}
