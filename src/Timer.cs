/*
 * Runs countdowns keyed by Key, at most one task per key, advanced by the owner calling Tick each
 * frame. A task expires once its accumulated deltaTime exceeds its duration; Tick then calls its
 * action with the key as an int. Expired keys are removed after the loop, because the sorted list
 * cannot change while it is being enumerated. Clear drops every task without running its action.
 */
using System.Collections.Generic;
using UnityEngine;

public class Timer {
    SortedList<Key, Task> _tasks = new SortedList<Key,Task>();
    List<Key> _idles = new List<Key>();

    public enum Key { Multiplier, Fever, EzCombo, AutoPlay, TimeHold }

    public void SetTimer(Key key, float duration, System.Action<int> action) {
        var task = new Task() {
            started = Time.time,
            duration = duration,
            action = action,
            elapsed = 0f,
        };

        // Setting an existing key replaces its task and restarts that countdown.
        _tasks[key] = task;
        // A key dropped by Clear and set again before the next Tick must not be removed there.
        _idles.Remove(key);
    }
    
    public void Clear() {
        foreach (var kv in _tasks) {
            _idles.Add(kv.Key);
        }
        _tasks.Clear();
    }

    public void Tick() {
        foreach (var kv in _tasks) {
            kv.Value.elapsed += Time.deltaTime;
            if (kv.Value.expired) {
                kv.Value.action((int)kv.Key);
                _idles.Add(kv.Key);
            }
        }

        foreach (var item in _idles) _tasks.Remove(item);
        _idles.Clear();
    }

    class Task {
        public float started;
        public float elapsed;
        public float duration;
        public System.Action<int> action;
        public bool expired { get { return duration < elapsed; } }
    }
}
