using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A part of the UI that can hold focus. Only one container is focused at a time; the ones focused
/// before it are kept on a stack so that going back gives focus to the last of them again.
/// Subclasses declare their own Awake/OnEnable/Update, so nothing here relies on those messages.
/// </summary>
public class UIContainer : MonoBehaviour
{
    public static UIContainer focused;
    static readonly List<UIContainer> previous = new List<UIContainer>();
    bool leaving;

    public void FocusOnThis()
    {
        if (focused == this)
            return;
        previous.Remove(this);
        UIContainer before = focused;
        focused = this;
        if (before != null)
        {
            previous.Add(before);
            before.OnLostFocus();
        }
        OnSelectStateChanged(true);
        OnGainedFocus();
    }

    /// <summary>Escape reaches the focused container here; by default it closes and goes back.</summary>
    public virtual void CancelInput()
    {
        GoBack();
    }

    /// <summary>Closes and goes back even where CancelInput is overridden to do nothing.</summary>
    public void ForceGoBack()
    {
        GoBack();
    }

    void GoBack()
    {
        // A hook that goes back again while this one runs (e.g. OnLostFocus) is ignored.
        if (leaving)
            return;
        leaving = true;
        previous.Remove(this);
        bool wasFocused = focused == this;
        try
        {
            if (wasFocused)
            {
                focused = null;
                OnLostFocus();
            }
            OnSelectStateChanged(false);
        }
        finally
        {
            leaving = false;
        }
        if (!wasFocused)
            return;
        // Destroyed containers compare equal to null and are skipped.
        while (previous.Count > 0)
        {
            UIContainer back = previous[previous.Count - 1];
            previous.RemoveAt(previous.Count - 1);
            if (back != null)
            {
                focused = back;
                back.OnGainedFocus();
                break;
            }
        }
    }

    /// <summary>Shown (true) or hidden (false); the plain container has nothing to show.</summary>
    public virtual void OnSelectStateChanged(bool state)
    {
    }

    protected virtual void OnGainedFocus()
    {
    }

    protected virtual void OnLostFocus()
    {
    }
}
