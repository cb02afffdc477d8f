/*
 * Wraps a GameObject with optional PackedSprite and SpriteText components so that a pooled object
 * can be passed around as one value. The component fields are filled lazily from the GameObject on
 * first read. Implicit conversions let a wrapper be used wherever one of the three types is
 * expected. Equality depends on the wrapped object or component, not on all of the struct's
 * fields.
 */
using UnityEngine;

public struct Fly : System.IEquatable<Fly>
{
    GameObject _go;
    PackedSprite _sprite;
    SpriteText _text;

    public Fly(Fly other)
    {
        _go = other._go;
        _sprite = other._sprite;
        _text = other._text;
    }

    public Fly(GameObject go)
    {
        _go = go;
        _sprite = null;
        _text = null;
    }

    public Fly(PackedSprite sprite)
    {
        _go = sprite.gameObject;
        _sprite = sprite;
        _text = null;
    }

    public Fly(SpriteText text)
    {
        _go = text.gameObject;
        _text = text;
        _sprite = null;
    }

    public GameObject go 
    { 
        get
        {
            return _go;
        }
        set
        {
            _go = value;
        }
    }

    public PackedSprite sprite
    {
        get
        {
            // Each read looks the component up again until one is found, because a null result is
            // not cached; a GameObject without a PackedSprite repeats the search on every read.
            if(go != null && _sprite == null) _sprite = go.GetComponent<PackedSprite>();
            return _sprite;
        }
    }

    public SpriteText text
    {
        get
        {
            if(go != null && _text == null) _text = go.GetComponent<SpriteText>();
            return _text; 
        }
    }

    public bool Equals(Fly other)
    {
        // A wrapper with no GameObject never equals anything, not even another empty wrapper.
        if(_go == null) return false;
        return _go.Equals(other.go);
    }

    public bool Equals(GameObject go)
    {
        if(_go == null) return false;
        return go.Equals(this.go);
    }

    public bool Equals(PackedSprite sprite)
    {
        if(_sprite == null) return false;
        return sprite.Equals(this.sprite);
    }

    public bool Equals(SpriteText text)
    {
        if(_text == null) return false;
        return _text.Equals(text);
    }

    public static implicit operator GameObject(Fly fly)
    {
        return fly.go;
    }

    public static implicit operator PackedSprite(Fly fly)
    {
        return fly.sprite;
    }

    public static implicit operator SpriteText(Fly fly)
    {
        return fly.text;
    }
}
