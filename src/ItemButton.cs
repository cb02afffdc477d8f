/*
 * A UI button that shows a Cpp.Item by playing, on its _label sprite, the animation named after
 * the item's string form. Setting item updates the label at once if the sprite has started;
 * otherwise a coroutine on another object's controller waits for it to start. Highlight scales the
 * label up when the button enters state 2 and back down when it leaves that state.
 */
using UnityEngine;
using System;
using System.Collections;

public class ItemButton : UIButton 
{
    public int _column;
	public long _sequence;
    public Cpp.Item _item;
    public PackedSprite _label;

    public Cpp.Item item
    { 
        get 
        { 
            return _item; 
        }
        set
        {
            _item = value;

            if(!_label.Started) 
            {
                Caramel.instance._controller.StartCoroutine(_WaitForStart(() =>
                {
                    _label.PlayAnim(_item.ToString());
                }));
            }
            else
            {   
                _label.PlayAnim(_item.ToString());
            }
        }
    }

    IEnumerator _WaitForStart(System.Action action)
    {
        while(!_label.Started)
        {
            yield return null;
        }
        action();
    }

    public override void Start()
    {
        base.Start();
        _label.PlayAnim(_item.ToString());
    }
    
    public void Use()
    {
    }
    
    public Renderer renderer 
    {
        get
        {
            // When the label is batched by a sprite manager, the manager's renderer draws it, so
            // that renderer is returned.
            if (_label.Managed && _label.manager != null)
            {
                return _label.manager.renderer;
            }
            return _label.renderer;
        }
    }

    public override void Highlight(int newState, int prevState)
    {
        EZAnimation.Interpolator easeInOutBack = EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.EaseInOutBack);
        if(newState == 2)
        {
            // Stops any scale animation still running before starting the new one, so that two
            // tweens never drive the scale at once; the completion callback clears the field.
            if(_transitScale != null) _transitScale.Stop();
            _transitScale = AnimateScale.Do(_label.gameObject, EZAnimation.ANIM_MODE.To, new Vector3(1.1f, 1.1f, 1f), easeInOutBack, 0.1f, 0.0f, (anim) => { },
                (anim) => _transitScale = null);
        }
        else if(prevState == 2)
        {
            if(_transitScale != null) _transitScale.Stop();
            _transitScale = AnimateScale.Do(_label.gameObject, EZAnimation.ANIM_MODE.To, new Vector3(1f, 1f, 1f), easeInOutBack, 0.1f, 0.0f, null, (anim) => _transitScale = null);
        }
    }
}
