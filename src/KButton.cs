using System;
using UnityEngine;

/// <summary>
/// A control that raises OnPressed when tapped, while it is Normal and the scene takes touches.
/// </summary>
public class KButton : KGUI
{
    public enum KButtonState
    {
        Normal,
        Disabled
    }

    public KButtonState State = KButtonState.Normal;
    public event EventHandler OnPressed;
    public int Layer;
    public int SortingOrder;

    private void OnMouseUpAsButton()
    {
        if (State == KButtonState.Normal && SceneController.Instance.TouchEnabled && OnPressed != null)
            OnPressed(this, EventArgs.Empty);
    }
}

/// <summary>
/// A button drawn as a coloured rectangle of its Size with a label.
/// </summary>
public class KSimpleButton : KButton
{
    public Color NormalColor = Color.black;
    public Color TextColor = Color.white;
    public string Text;
    public string FontPath;
    public int FontSize = 40;
    public KText Label;

    public override void Load()
    {
        RectMesh back = new GameObject("Face").AddComponent<RectMesh>();
        back.transform.parent = transform;
        back.transform.localPosition = new Vector3(0, 0, 0);
        back.Build(Size, NormalColor);
        Label = KText.Create(transform, "Label", Text, TextColor, FontPath, FontSize);
        base.Load();
    }
}

/// <summary>
/// Shown in place of a control's content while the control waits.
/// </summary>
public class UIWaitingIndicator : MonoBehaviour
{
    public int LayerId;
    public int SortingOrder;

    public static UIWaitingIndicator Create()
    {
        return new GameObject("WaitingIndicator").AddComponent<UIWaitingIndicator>();
    }
}
