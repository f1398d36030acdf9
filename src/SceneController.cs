using System;
using System.Collections;
using UnityEngine;

public enum ViewType
{
    World,
    Gui
}

/// <summary>
/// The scene's controller: whether touches reach the scene, its dialogs and screenshots of it.
/// </summary>
public class SceneController : MonoBehaviour
{
    private static SceneController _instance;
    private readonly DialogsPool _dialogsPool = new DialogsPool();
    private bool _touchEnabled = true;

    public static SceneController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<SceneController>();
                if (_instance == null)
                    _instance = new GameObject("SceneController").AddComponent<SceneController>();
            }
            return _instance;
        }
    }

    public DialogsPool DialogsPool
    {
        get { return _dialogsPool; }
    }

    public bool TouchEnabled
    {
        get { return _touchEnabled; }
        set { _touchEnabled = value; }
    }

    /// <summary>
    /// Reads the rect of the view once the frame is drawn and hands it to the callback.
    /// </summary>
    public void TakeScreenshot(ViewType view, Rect rect, Action<Texture2D> callback)
    {
        StartCoroutine(TakeScreenshotAsync(rect, callback));
    }

    private IEnumerator TakeScreenshotAsync(Rect rect, Action<Texture2D> callback)
    {
        yield return new WaitForEndOfFrame();
        Texture2D screenshot = new Texture2D((int)rect.width, (int)rect.height);
        screenshot.ReadPixels(rect, 0, 0);
        if (callback != null)
            callback(screenshot);
    }
}

/// <summary>
/// Shows the dialogs of the scene in its middle, over everything else.
/// </summary>
public class DialogsPool
{
    public void ShowDialog(Dialog dialog)
    {
        dialog.transform.position = new Vector3(Help.ScreenCenter.x, Help.ScreenCenter.y, -5);
        dialog.gameObject.SetActive(true);
    }
}
