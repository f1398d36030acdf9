/*
 * Changes Unity levels behind a sliding black curtain. SwitchScene disables touch input, and
 * LinearSceneTranslator then moves a screen-sized rectangle from off-screen over the screen.
 * Application.LoadLevel is called only once the screen is covered.
 */
using System;
using Alpha;
using UnityEngine;

/// <summary>
/// Switches levels: no touches during the transition, then the engine loads the level.
/// </summary>
public class SceneTranslatorManager
{
    private static readonly SceneTranslatorManager _instance = new SceneTranslatorManager();

    public static SceneTranslatorManager Instance
    {
        get { return _instance; }
    }

    public void SwitchScene(string levelName, LinearSceneTranslator translator)
    {
        // Touch input is disabled before the slide starts, so no input arrives while the curtain
        // moves.
        SceneController.Instance.TouchEnabled = false;
        translator.Translate(() => Application.LoadLevel(levelName));
    }
}

/// <summary>
/// Slides a curtain over the screen to the left or the right.
/// </summary>
public class LinearSceneTranslator
{
    public enum Type
    {
        Left,
        Right
    }

    private const float DURATION = 0.5f;
    private readonly Type _type;

    public LinearSceneTranslator(Type type)
    {
        _type = type;
    }

    public void Translate(Action onCovered)
    {
        // For example, with a width of 1024 and a centre x of 512, Left (-1) starts the curtain at
        // x 1536 and moves it by -1024, ending at 512. Right starts it at -512.
        float direction = _type == Type.Left ? -1 : 1;
        RectMesh curtain = new GameObject("Curtain").AddComponent<RectMesh>();
        curtain.Build(new Vector3(Help.ScreenSize.x, Help.ScreenSize.y, 0), Color.black);
        curtain.transform.position = new Vector3(Help.ScreenCenter.x - direction * Help.ScreenSize.x, Help.ScreenCenter.y, -10);
        curtain.RunAction(new ActionSequence(
            new ActionPositionBy(new Vector3(direction * Help.ScreenSize.x, 0, 0), DURATION),
            new ActionCallFunc(target =>
            {
                if (onCovered != null)
                    onCovered();
            })));
    }
}
