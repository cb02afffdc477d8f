// Stand-in for the UI toolkit's controls, written from the game's calls, not from the maker's
// source. Nothing is drawn and no touch is read; the host taps a control in code.
//
// Host API (for the Player and tests):
//   bool AutoSpriteControlBase.Tap()
//     Does what a tap on the device does, then tells the control's listeners. It returns false and
//     does nothing when the control is destroyed, its object is not active in the hierarchy, the
//     component is disabled, the control is hidden, controlIsEnabled is false, or the UI manager's
//     input is locked (UIManager.LockInput). Otherwise, in order:
//       1. the control's own change: a UIStateToggleBtn moves to its next state (wrapping), a
//          UIRadioBtn becomes true (and the other radio buttons under the same parent false), a
//          UIButton goes to state 2 (pressed) and calls Highlight(2, previous state);
//       2. the value-changed delegate (SetValueChangedDelegate), with the control as argument;
//       3. the method named by methodToInvoke on scriptWithMethodToInvoke (public or not, found
//          on the script's class or its bases), with no argument or with the control when the
//          method takes one IUIObject; an exception it throws reaches the caller;
//       4. a UIButton goes back to state 0 and calls Highlight(0, 2).
//   Wiring fields: MonoBehaviour scriptWithMethodToInvoke; string methodToInvoke.
//   string Text (get/set): the control's label.
//   Controls are sprites: IsHidden(), controlIsEnabled, and object activity decide tappability.
//   UIStateToggleBtn.states: the state names, {"UnChecked", "Checked"} unless the scene sets others;
//     StateNum/StateName read the current one.
//   UISlider.Value = v: clamps to 0..1 and calls the value-changed delegate (also when the game sets
//     it). UIRadioBtn.Value, UIProgressBar.Value: plain values.
//   UIManager.instance.inputLocked: true between LockInput and UnlockInput.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

/// <summary>Any control; handed to value-changed delegates.</summary>
public interface IUIObject { }

public delegate void EZValueChangedDelegate(IUIObject obj);

public abstract class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
    public MonoBehaviour scriptWithMethodToInvoke;
    public string methodToInvoke = "";

    protected EZValueChangedDelegate changeDelegate;

    public bool controlIsEnabled { get; set; } = true;

    /// <summary>The control's label.</summary>
    public string Text { get; set; } = "";

    public void SetValueChangedDelegate(EZValueChangedDelegate del) { changeDelegate = del; }

    public bool Tap()
    {
        if (!this || !gameObject.active || !enabled || IsHidden() || !controlIsEnabled) return false;
        if (UIManager.Exists() && UIManager.instance.inputLocked) return false;
        Press(true);
        if (changeDelegate != null) changeDelegate(this);
        InvokeWiring();
        Press(false);
        return true;
    }

    /// <summary>The control's own part of a tap: down before the listeners, up after them.</summary>
    protected virtual void Press(bool down) { }

    void InvokeWiring()
    {
        if (!scriptWithMethodToInvoke || string.IsNullOrEmpty(methodToInvoke)) return;
        if (!Wiring.Call(scriptWithMethodToInvoke, methodToInvoke, this))
            Debug.LogWarning("no method " + methodToInvoke + " on " + scriptWithMethodToInvoke.GetType().Name);
    }
}

/// <summary>Calls a method by name, as Unity's messages do: any access level, inherited too.</summary>
internal static class Wiring
{
    /// <summary>Calls the method with no argument, or with arg when it takes one of arg's type; false if none.</summary>
    internal static bool Call(object target, string name, object arg)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(flags))
            {
                if (m.Name != name) continue;
                ParameterInfo[] ps = m.GetParameters();
                object[] args;
                if (ps.Length == 0) args = null;
                else if (ps.Length == 1 && arg != null && ps[0].ParameterType.IsInstanceOfType(arg)) args = new object[] { arg };
                else continue;
                try { m.Invoke(target, args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                return true;
            }
        }
        return false;
    }
}

public class UIButton : AutoSpriteControlBase
{
    /// <summary>The running scale tween of a state change, kept so the next change can stop it.</summary>
    protected AnimateScale _transitScale;
    [NonSerialized] int _state;

    /// <summary>Called when the button's state changes (0 normal, 2 pressed).</summary>
    public virtual void Highlight(int newState, int prevState) { }

    protected override void Press(bool down)
    {
        int prev = _state;
        _state = down ? 2 : 0;
        if (prev != _state) Highlight(_state, prev);
    }
}

public class UIStateToggleBtn : AutoSpriteControlBase
{
    public string[] states = { "UnChecked", "Checked" };
    int _state;

    public int StateNum { get { return _state; } }
    public string StateName { get { return states[_state]; } }

    public void SetToggleState(string stateName)
    {
        int i = Array.IndexOf(states, stateName);
        if (i >= 0) _state = i;
    }

    protected override void Press(bool down)
    {
        if (down) _state = (_state + 1) % states.Length;
    }
}

public class UIRadioBtn : AutoSpriteControlBase
{
    bool _value;

    /// <summary>Setting true sets every other radio button under the same parent false.</summary>
    public bool Value
    {
        get { return _value; }
        set
        {
            _value = value;
            if (!value || transform.parent == null) return;
            foreach (Transform t in transform.parent)
            {
                UIRadioBtn other = t.GetComponent<UIRadioBtn>();
                if (other && other != this) other._value = false;
            }
        }
    }

    protected override void Press(bool down)
    {
        if (down) Value = true;
    }
}

public class UISlider : AutoSpriteControlBase
{
    public float defaultValue;
    float _value;

    public float Value
    {
        get { return _value; }
        set
        {
            _value = Mathf.Clamp01(value);
            if (changeDelegate != null) changeDelegate(this);
        }
    }
}

public class UIProgressBar : AutoSpriteControlBase
{
    float _value;

    public float Value
    {
        get { return _value; }
        set { _value = Mathf.Clamp01(value); }
    }
}
