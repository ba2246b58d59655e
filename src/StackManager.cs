/*
 * Knows the menu windows that other scripts open and keeps the names of the open popups in the
 * order they were opened, the newest on top.
 */
using System.Collections.Generic;
using UnityEngine;

public class StackManager : Singleton<StackManager>
{
    [Header("Окно выбора режима")]
    public GameObject selectModeScreen;

    [Header("Окно паузы")]
    public GameObject pauseSceen;

    private readonly List<string> windowStack = new List<string>();

    /// <summary>
    /// Puts a window name on top of the stack.
    /// </summary>
    public void Push(string windowName)
    {
        windowStack.Add(windowName);
    }

    /// <summary>
    /// Removes the topmost entry with this name, so closing a window that is not on top still
    /// takes only its own entry off. An unknown name changes nothing.
    /// </summary>
    public void Pop(string windowName)
    {
        int index = windowStack.LastIndexOf(windowName);
        if (index != -1)
        {
            windowStack.RemoveAt(index);
        }
    }
}
