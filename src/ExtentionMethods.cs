/*
 * Opens and closes popup windows. Activate shows a window on top, starts its PopupAnimation and
 * pushes its name onto the StackManager. Deactivate either notifies the animation or hides the
 * window, and then pops the name.
 */
using UnityEngine;

public static class ExtentionMethods
{
    /// <summary>
    /// Returns whether a PopupAnimation was found and notified.
    /// </summary>
    public static bool OnWindowActivateLoad(this GameObject target)
    {
        var popup = target.GetComponent<PopupAnimation>();
        if (popup!=null)
        {
            popup.OnWindowAdded();
            return true;
        }

        return false;
    }
    public static bool OnWindowRemove(this GameObject target)
    {
        var popup = target.GetComponent<PopupAnimation>();
        if (popup!=null)
        {
            popup.OnWindowRemove();
            return true;
        }
        return false;
    }
    
    
    public static void Activate(this GameObject target)
    {
        target.gameObject.SetActive(true);
        // As the last sibling, the window draws over the other children of its parent.
        target.transform.SetAsLastSibling();
        var popup = target.GetComponent<PopupAnimation>();
        if (popup!=null)
        {
            popup.OnWindowAdded();
        }

        Singleton<StackManager>.Instance.Push(target.name);
    }
    
    public static  void Deactivate(this GameObject target)
    {
        var popup = target.GetComponent<PopupAnimation>();
        if (popup!=null)
        {
            popup.OnWindowRemove();
        }
        else
        {
            // Without a PopupAnimation the object is hidden here; with one, this method never
            // calls SetActive itself.
            target.SetActive(false);
        }

        Singleton<StackManager>.Instance.Pop(target.name);
    }
}
