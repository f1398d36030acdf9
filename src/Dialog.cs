/*
 * Builds message dialogs in code. Create makes a hidden GameObject with localized text at y 80,
 * and subclasses then add buttons at y -60 with AddButton. Each button runs its own action,
 * destroys the dialog and then calls the onClose given to Create. RateItDialog and
 * FullVersionDialog each put an action button at x -130 and a dismissing button at x 130.
 */
using System;
using Alpha;
using UnityEngine;

/// <summary>
/// A message with buttons, made hidden for DialogsPool to show. A button closes it, then calls
/// onClose.
/// </summary>
public class Dialog : MonoBehaviour
{
    private Action _onClose;

    protected static T Create<T>(string textKey, Action onClose) where T : Dialog
    {
        T dialog = new GameObject(typeof(T).Name).AddComponent<T>();
        // The dialog is inactive from the start and stays invisible until it is activated.
        dialog.gameObject.SetActive(false);
        dialog._onClose = onClose;
        KText text = KText.Create(dialog.transform, "Text", LangLibrary.GetText(textKey), Color.black, "Fonts/MyriadPro", 30);
        text.transform.localPosition = new Vector3(0, 80, 0);
        return dialog;
    }

    protected void AddButton(string name, string textKey, float x, Action onPressed)
    {
        KSimpleButton button = new GameObject(name).AddComponent<KSimpleButton>();
        button.transform.parent = transform;
        button.transform.localPosition = new Vector3(x, -60, 0);
        button.NormalColor = Palette.Red;
        button.Text = LangLibrary.GetText(textKey);
        button.FontPath = "Fonts/Rodchenko";
        button.FontSize = 30;
        button.Size = new Vector3(240, 90, 0);
        button.Load();
        // The order is: the button's action, then Destroy, then onClose. Unity's Destroy takes
        // effect only at the end of the frame, so the dialog still exists while onClose runs.
        button.OnPressed += (sender, e) =>
        {
            if (onPressed != null)
                onPressed();
            Destroy(gameObject);
            if (_onClose != null)
                _onClose();
        };
    }
}

public class RateItDialog : Dialog
{
    // Rating opens the store's review page, and the player counts as rated from then on.
    public static RateItDialog Show(Action onClose)
    {
        RateItDialog dialog = Create<RateItDialog>("RateIt.Text", onClose);
        dialog.AddButton("RateButton", "RateIt.Rate", -130, () =>
        {
            Application.OpenURL(AssemblySettings.Instance.GetRateAndReviewUrl(AssemblySettings.Instance.ITunes_AppID));
            // The flag changes only in memory. It persists when the player is next saved.
            Player.RealPlayer.IsApplicationRated = true;
        });
        // A null action means the button only closes the dialog.
        dialog.AddButton("LaterButton", "RateIt.Later", 130, null);
        return dialog;
    }
}

public class FullVersionDialog : Dialog
{
    public static FullVersionDialog Show(Action onClose)
    {
        FullVersionDialog dialog = Create<FullVersionDialog>("FullVersion.Text", onClose);
        dialog.AddButton("BuyButton", "FullVersion.Buy", -130, () =>
            Application.OpenURL(AssemblySettings.Instance.GetApplicationUrl(AssemblySettings.Instance.ITunes_AppID_Full)));
        dialog.AddButton("CloseButton", "FullVersion.Close", 130, null);
        return dialog;
    }
}
