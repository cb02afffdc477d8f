// Stand-in for the UI toolkit's sprite classes, written from the game's calls, not from the maker's
// source. Sprites keep their state (animation, frame, hidden, colour, size) and draw nothing, so
// where their pixels come from (anchor, texture pixels, UVs) is not kept.
// A sprite's animations are the scene's: `animations = new[] { new UVAnimation { name = "pop",
// frameCount = 4, framerate = 15, loopCycles = 0 } }` (each one's index is its place). A sprite
// advances its current animation in Update over game time, so an inactive sprite does not advance.
// When a non-looping animation passes its last frame the sprite stops on that frame, applies the
// animation's onAnimEnd (HIDE_SPRITE hides, DESTROY destroys the object) and then calls the
// anim-complete delegate. PlayAnim with an index or a name the sprite does not hold plays nothing
// (an index is still kept as CurAnimIndex). Start plays defaultAnim when playAnimOnStart is set.
// Instantiate does not copy the play state.
using System;
using UnityEngine;

public abstract class SpriteRoot : MonoBehaviour
{
    public enum ANCHOR_METHOD { UPPER_LEFT, TEXTURE_OFFSET }

    public Color color = Color.white;
    public bool autoResize;
    public float width;
    public float height;

    bool _hidden;
    [NonSerialized] bool _started;

    public SpriteManager manager { get; internal set; }
    public bool Managed { get { return manager != null; } }
    public bool Started { get { return _started; } }

    public virtual void Start() { _started = true; }
    protected virtual void OnEnable() { }
    protected virtual void OnDisable() { }
    public virtual void OnDestroy() { }

    public virtual void Hide(bool tf) { _hidden = tf; }
    public bool IsHidden() { return _hidden; }
    public virtual void SetColor(Color c) { color = c; }
    public virtual void SetSize(float width, float height) { this.width = width; this.height = height; }
    public void SetAnchor(ANCHOR_METHOD a) { }
    public void SetLowerLeftPixel(int x, int y) { }
    public void SetPixelDimensions(int x, int y) { }
    public void SetUVs(Rect uv) { }
}

public abstract class SpriteBase : SpriteRoot
{
    public delegate void AnimCompleteDelegate(SpriteBase sprite);

    public bool playAnimOnStart;
    public int defaultAnim;

    // Play state is not copied by Instantiate: a copy plays nothing until told (or until Start).
    [NonSerialized] UVAnimation _curAnim;
    [NonSerialized] int _curAnimIndex = -1;
    [NonSerialized] bool _animating;
    [NonSerialized] float _timer;
    [NonSerialized] AnimCompleteDelegate _animComplete;

    static readonly UVAnimation[] none = new UVAnimation[0];
    /// <summary>The sprite's animations, each one's index set to its place.</summary>
    protected virtual UVAnimation[] Anims { get { return none; } }

    public override void Start()
    {
        base.Start();
        if (playAnimOnStart) PlayAnim(defaultAnim);
    }

    public int CurAnimIndex
    {
        get { return _curAnimIndex; }
        set
        {
            UVAnimation[] anims = Anims;
            _curAnimIndex = value;
            _curAnim = (value >= 0 && value < anims.Length) ? anims[value] : null;
        }
    }

    public void PlayAnim(UVAnimation anim)
    {
        if (anim == null) return;
        int i = Array.IndexOf(Anims, anim);
        _curAnim = anim;
        _curAnimIndex = i >= 0 ? i : anim.index;
        anim.Reset();
        _timer = 0f;
        _animating = true;
    }

    public void PlayAnim(int index)
    {
        UVAnimation[] anims = Anims;
        if (index >= 0 && index < anims.Length) PlayAnim(anims[index]);
        else { _curAnimIndex = index; _curAnim = null; _animating = false; }
    }

    public void PlayAnim(string name) { PlayAnim(GetAnim(name)); }

    /// <summary>Plays the animation unless it is the one already playing.</summary>
    public void DoAnim(int index)
    {
        if (!_animating || _curAnimIndex != index) PlayAnim(index);
    }

    public UVAnimation GetAnim(string name)
    {
        foreach (UVAnimation a in Anims)
            if (a != null && a.name == name) return a;
        return null;
    }

    public UVAnimation GetCurAnim() { return _curAnim; }
    public bool IsAnimating() { return _animating; }
    public void PauseAnim() { _animating = false; }

    public void StopAnim()
    {
        _animating = false;
        if (_curAnim != null) _curAnim.Reset();
    }

    public void RevertToStatic()
    {
        _animating = false;
        _curAnim = null;
        _curAnimIndex = -1;
    }

    public void SetCurFrame(int index)
    {
        if (_curAnim == null) return;
        _curAnim.SetCurrentFrame(index);
        _timer = 0f;
    }

    public void SetAnimCompleteDelegate(AnimCompleteDelegate del) { _animComplete = del; }

    protected virtual void Update()
    {
        if (!_animating || _curAnim == null) return;
        _timer += Time.deltaTime;
        while (_animating && _curAnim != null)
        {
            float spf = 1f / Mathf.Max(_curAnim.framerate, 0.001f);
            if (_timer < spf) return;
            _timer -= spf;
            if (_curAnim.Step()) continue;
            // Ended: stop on the last frame, apply the end action, then call the delegate, which
            // may start another animation (it gets a fresh timer).
            _animating = false;
            _timer = 0f;
            UVAnimation ended = _curAnim;
            if (ended.onAnimEnd == UVAnimation.ANIM_END_ACTION.HIDE_SPRITE) Hide(true);
            else if (ended.onAnimEnd == UVAnimation.ANIM_END_ACTION.DESTROY) Destroy(gameObject);
            if (_animComplete != null) _animComplete(this);
            return;
        }
    }
}

public abstract class AutoSpriteBase : SpriteBase
{
    public UVAnimation[] animations = new UVAnimation[0];

    protected override UVAnimation[] Anims
    {
        get
        {
            if (animations == null) animations = new UVAnimation[0];
            for (int i = 0; i < animations.Length; ++i)
                if (animations[i] != null) animations[i].index = i;
            return animations;
        }
    }
}

public class SimpleSprite : SpriteBase { }

public class PackedSprite : AutoSpriteBase { }

/// <summary>
/// One animation of a sprite: `frameCount` frames at `framerate` per second. loopCycles 0 plays
/// once, n plays n + 1 times, -1 loops for ever.
/// </summary>
[Serializable]
public class UVAnimation
{
    public enum ANIM_END_ACTION { Do_Nothing, HIDE_SPRITE, DESTROY }

    public string name;
    public int index;
    public int frameCount = 1;
    public float framerate = 15f;
    public int loopCycles;
    public ANIM_END_ACTION onAnimEnd;

    [NonSerialized] int _frame;
    [NonSerialized] int _cycles;

    public int GetFrameCount() { return frameCount; }
    public int GetCurPosition() { return _frame; }

    internal void Reset() { _frame = 0; _cycles = 0; }
    internal void SetCurrentFrame(int f) { _frame = Mathf.Clamp(f, 0, Mathf.Max(frameCount - 1, 0)); }

    /// <summary>Moves to the next frame; false when the animation has ended.</summary>
    internal bool Step()
    {
        if (++_frame < frameCount) return true;
        if (loopCycles < 0 || _cycles < loopCycles) { ++_cycles; _frame = 0; return true; }
        _frame = Mathf.Max(frameCount - 1, 0);
        return false;
    }
}

/// <summary>Makes sprites from prefabs; a sprite it makes is Managed and names it as manager.</summary>
public class SpriteManager : MonoBehaviour
{
    public SpriteRoot CreateSprite(GameObject prefab)
    {
        GameObject go = Instantiate(prefab) as GameObject;
        if (go == null) return null;
        SpriteRoot sprite = go.GetComponent<SpriteRoot>();
        if (sprite != null) sprite.manager = this;
        return sprite;
    }
}
