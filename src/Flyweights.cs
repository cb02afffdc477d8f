/*
 * Keeps a pool of inactive instances for each template, indexed by the template's position (its
 * "sort"), and Start fills the pools gradually across frames through _Prepare. Acquire moves an
 * instance from the idle list to the busy list, instantiating a new one if the idle list is empty,
 * and then activates it. The Release overloads work out the instance's sort and pass it to
 * _TransitIdleState. That method removes the instance from the busy list, then either deactivates
 * it and returns it to the idle list or destroys it when the idle list is over capacity. Instances
 * are parented under this object, which is how ReleaseAll finds them.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Flyweights : MonoBehaviour
{
    bool _started;
    const int INITIAL_SIZE = 3;
    const int DEFAULT_CAPA = 7;
    /// <summary>
    /// Called once when preparation finishes; it defaults to a no-op so that _Prepare can call it
    /// unconditionally.
    /// </summary>
    Action _completed = () => {};
    public SpriteManager[] _managers = new SpriteManager[]{};
    public GameObject[] _templates;
    public List<int> _capacities;
    public List<int> _initialSize;
    public int _ctorPerFrame = 1;
    /// <summary>
    /// Both lists are keyed by template index; idle lists are created in _Prepare, busy lists on
    /// first acquisition.
    /// </summary>
    SortedList<int, List<Fly>> _idleEffects = new SortedList<int, List<Fly>>();
    SortedList<int, List<Fly>> _busyEffects = new SortedList<int, List<Fly>>();

    public bool started { get { return _started; } }
    public Action completed { set { _completed = value; } }
    
    public Fly Acquire(int sort) 
    {
        List<Fly> goes;
        // A sort has an idle list only after _Prepare has reached its template, so acquiring
        // earlier, or for a null template, logs an error and returns an empty Fly whose go is
        // null.
        if (_idleEffects.TryGetValue(sort, out goes))
        {
            Fly fly;
            if (goes.Count == 0)
            {
                fly = new Fly();
                fly.go = Instantiate(_templates[sort]) as GameObject;
                // Strips the "(Clone)" suffix that Instantiate appends, so that
                // Release(GameObject) can match the instance to its template by name.
                fly.go.name = fly.go.name.Substring(0, fly.go.name.LastIndexOf("(Clone)"));
                fly.go.transform.parent = transform;
            } 
            else
            {
                fly = goes[0];
                goes.RemoveAt(0);
            }

            _AddToBusyList(sort, fly);
            fly.go.SetActiveRecursively(true);
            return fly;
        }

        Logger.LogError("sort does not exist. : " + sort + ", count : " + _idleEffects.Count);
        return new Fly();
    }

    public Fly Acquire(int sort, float lifetime) 
    {
        Fly fly = Acquire(sort);
        // The Fly converts implicitly to its GameObject for the coroutine.
        StartCoroutine(_TrackLifetime(fly, lifetime));
        return fly;
    }

    IEnumerator _TrackLifetime(GameObject go, float lifetime)
    {
        yield return new WaitForSeconds(lifetime);
        // Stops if the object was destroyed during the wait, for instance by a release that found
        // its idle list over capacity.
        if(!go) yield break;

        Animation anim = go.animation;
        // Delays the release until any playing animation has finished, checking once per frame.
        if(anim!=null)
        {
            while(anim.isPlaying) yield return null;
        }
        
        go.transform.rotation = Quaternion.identity;
        Release(go);
    }

    void _AddToBusyList(int sort, Fly fly)
    {
        List<Fly> list;
        if (_busyEffects.TryGetValue(sort, out list))
        {
            if (list == null)
            {
                list = new List<Fly>();
                _busyEffects[sort] = list;
            }

            list.Add(fly);
        }
        else if (_capacities[sort] > 0) 
        {
            list = new List<Fly>();
            list.Add(fly);
            _busyEffects.Add(sort, list);
        }
    }

    public void ReleaseAll()
    {
        foreach(Transform child in transform)
        {
            // Only active children are released; idle instances were deactivated when they were
            // pooled.
            if(!child.gameObject.active) continue;
            Release(child);
        }
    }

    public bool Release(SpriteText text, int sort)
    {
        // These overloads take the sort from the caller instead of matching it by name.
        if(text==null) { return false; }
        return _TransitIdleState(sort, new Fly(text));
    }
        
    public bool Release(PackedSprite sprite, int sort)
    {
        if(sprite==null) 
        {
            return false; 
        }

        return _TransitIdleState(sort, new Fly(sprite));
    }

    public bool Release(Component co)
    {
        if(co==null) { return false; }
        return Release(co.gameObject);
    }

    public bool Release(GameObject go)
    {
        string name = go.name;

        // The sort is the first template whose name equals the instance's name, which depends on
        // the "(Clone)" suffix having been stripped; with no match the object is left as it is.
        for(int i = 0; i < _templates.Length; ++i)
        {
            if(_templates[i] == null || _templates[i].name != name) continue;
            return _TransitIdleState(i, new Fly(go));
        }

        return false;
    }
    
    bool _TransitIdleState(int sort, Fly fly)
    {
        List<Fly> busyList;
        if (!_busyEffects.TryGetValue(sort, out busyList))
        {
            Logger.LogError("unable to find in busy effects : " + sort);
            // An object whose sort was never acquired has no busy list, so it is destroyed rather
            // than pooled.
            Destroy(fly.go);
            return false;
        }

        if (busyList == null)
        {
            Logger.LogError("busyobjects == null");
            busyList = new List<Fly>();
            _busyEffects[sort] = busyList;
        }

        bool found = false;
        for (int i = 0; i < busyList.Count; ++i)
        {
            Fly busy = busyList[i];
            // Matches on the GameObject alone, so a Fly built from a component still finds the
            // entry that Acquire created.
            if (busy.go && busy.go.Equals(fly.go))
            {
                busyList.RemoveAt(i);
                found = true;
                break;
            }
        }

        if (!found)
        {
            Logger.LogError("unable to find in busy objects : " + fly.go.name);
            return false;
        }

        List<Fly> idleList;
        if (!_idleEffects.TryGetValue(sort, out idleList))
        {
            Logger.LogError("unable to find in idle effects : " + sort);
            return false;
        }

        if(_capacities==null || _capacities.Count <= sort)
        {
            Logger.LogError("unable to find capacity info. : " + sort);
            return false;
        }

        // Keeps up to capacity + 1 idle instances: with capacity 7, a release onto an idle list of
        // 7 pools the object (making 8), while a release onto a list of 8 destroys it.
        if (idleList.Count > _capacities[sort])
        {
            Destroy(fly.go);
        }
        else
        {
            // Reparenting puts the object back under the pool, where ReleaseAll looks for it.
            fly.go.transform.parent = transform;
            fly.go.SetActiveRecursively(false);
            idleList.Add(fly);
        }

        return true;
    }
    
    public void Prepare()
    {
        StartCoroutine(_Prepare());
    }

    public virtual void Start()
    {
        // The defaults of 3 initial instances and capacity 7 per template apply only when a list
        // is null; an empty list is kept as it is.
        if (_initialSize == null)
        {
            _initialSize = new List<int>(_templates.Length);
            for (int i = 0; i < _templates.Length; ++i)
            {
                _initialSize.Add(INITIAL_SIZE);
            }
        }

        if (_capacities == null)
        {
            _capacities = new List<int>(_templates.Length);
            for (int i = 0; i < _templates.Length; ++i)
            {
                _capacities.Add(DEFAULT_CAPA);
            }
        }
        
        Prepare();
    }

    public int CountOf(int sort)
    {
        List<Fly> lst;
        if(_idleEffects.TryGetValue(sort, out lst))
        {
            return lst.Count;
        }
        return 0;
    }

    IEnumerator _Prepare()
    {
        for (int i = 0; i < _templates.Length; ++i)
        {
            GameObject template = _templates[i];
            if (template == null)
            {
                continue;
            }

            List<Fly> lst;
            if (!_idleEffects.TryGetValue(i, out lst))
            {
                lst = new List<Fly>();
                _idleEffects.Add(i, lst);
            }

            // Creates only the shortfall, so running Prepare again tops each idle list up to its
            // initial size; a list already at or above that size gets no new instances.
            int count = _initialSize[i] - lst.Count;

            // Instances come from Instantiate unless a SpriteManager is assigned at the same
            // index, in which case that manager creates the sprite.
            Func<GameObject,GameObject> ctor = t => Instantiate(template) as GameObject;
            if(_managers.Length > i && _managers[i])
            {
                ctor = t => { 
                    SpriteRoot sprite = _managers[i].CreateSprite(t);
                    if(!sprite) Logger.LogError(t.name);
                    return sprite ? sprite.gameObject : null;
                } ;
            }
            
            // New instances are moved 1000 units along x while they stay active, until the pass
            // below deactivates them.
            Vector3 offset = new Vector3(1000f, 0, 0);
            for (int j = 0; j < count; ++j)
            {
                GameObject go = ctor(template);
                if(go == null) {
                    Logger.LogError("go == null : " + template.name);
                    continue;
                }
                
                go.transform.position += offset;
                go.name = go.name.Substring(0, go.name.LastIndexOf("(Clone)"));
                go.transform.parent = transform;
                
                lst.Add(new Fly(go));

                // Yields after every _ctorPerFrame-th creation (with 3, after the 1st, 4th and 7th
                // instance) to spread the work over frames; _ctorPerFrame must be positive, since
                // a remainder by zero throws.
                if(j%_ctorPerFrame == 0) yield return null;
            }

            yield return null;

            // Deactivation waits one frame after creation and also covers instances pooled
            // earlier.
            foreach (Fly fly in lst)
            {
                fly.go.SetActiveRecursively(false);
            }

            yield return null;
        }

        // Runs after all templates are processed; started turns true only after the completion
        // callback returns.
        _completed();
        _started = true;
    }
}
