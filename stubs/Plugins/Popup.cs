// Stand-in for the native popup plug-in (MNPopup): showing a popup writes it and its buttons
// to the log and keeps it open until the host presses one of its buttons by title.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MNPopup
{
    public string title;
    public string message;
    readonly List<KeyValuePair<string, Action>> actions = new List<KeyValuePair<string, Action>>();

    public MNPopup(string title, string message) { this.title = title; this.message = message; }

    public void AddAction(string title, Action action) { actions.Add(new KeyValuePair<string, Action>(title, action)); }

    public void Show()
    {
        Current = this;
        Debug.Log("Popup: " + title + " | " + message + " | buttons: [" + string.Join("] [", Buttons) + "]");
    }

    /// <summary>The button titles, in the order they were added.</summary>
    public string[] Buttons { get { var b = new string[actions.Count]; for (int i = 0; i < b.Length; i++) b[i] = actions[i].Key; return b; } }

    /// <summary>Host-facing: the popup now on screen, or null.</summary>
    public static MNPopup Current { get; private set; }

    /// <summary>Host-facing: presses the open popup's button with that title: the popup closes,
    /// then the button's action runs. False when no open popup has such a button.</summary>
    public static bool Press(string buttonTitle)
    {
        var popup = Current;
        if (popup == null) return false;
        foreach (var a in popup.actions)
            if (a.Key == buttonTitle)
            {
                Current = null;
                Debug.Log("Popup: pressed " + buttonTitle);
                a.Value?.Invoke();
                return true;
            }
        return false;
    }

    /// <summary>Host-facing: closes any open popup (fresh start).</summary>
    public static void Reset() { Current = null; }
}
