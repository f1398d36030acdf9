/*
 * Routes the Escape key, which Unity also reports for the Android back button, to a stack of
 * catchers. Screens register with Add and leave with Free, and only the most recently added
 * catcher is told about a press.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IBackCatcher
{
    Action OnBackButtonPressed { get; }
}

/// <summary>
/// Hands the back key (Escape) to the catcher added last.
/// </summary>
public class BackButtonHelper : MonoBehaviour
{
    private static BackButtonHelper _instance;
    private readonly List<IBackCatcher> _catchers = new List<IBackCatcher>();

    public static BackButtonHelper Instance
    {
        get
        {
            if (_instance == null)
                _instance = new GameObject("BackButtonHelper").AddComponent<BackButtonHelper>();
            return _instance;
        }
    }

    public void Add(IBackCatcher catcher)
    {
        _catchers.Add(catcher);
    }

    public void Free(IBackCatcher catcher)
    {
        _catchers.Remove(catcher);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && _catchers.Count > 0)
        {
            // A catcher with a null action still takes the key, so the catchers below it get
            // nothing.
            Action onBack = _catchers[_catchers.Count - 1].OnBackButtonPressed;
            if (onBack != null)
                onBack();
        }
    }
}
