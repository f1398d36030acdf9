using UnityEngine;

/// <summary>
/// A number with its title above it, both starting at the counter's left edge.
/// </summary>
public class TitledCounter : KGUI
{
    private const string FONT = "Fonts/Rodchenko";

    public int Number;
    public string TitleText;
    public Color TextColor = Color.black;
    public Color TitleColor = Color.black;

    private KText _number;
    private KText _title;

    public override void Load()
    {
        _number = KText.Create(transform, "Number", Number.ToString(), TextColor, FONT, 58);
        _title = KText.Create(transform, "Title", TitleText, TitleColor, FONT, 22);
        _number.transform.localPosition = new Vector3(InnerSize.x * 0.5f, 0, 0);
        _title.transform.localPosition = new Vector3(_title.Size.x * 0.5f, (InnerSize.y + GetTitleHeight()) * 0.5f, 0);
        base.Load();
    }

    // The size of the number alone
    public Vector3 InnerSize
    {
        get { return _number.Size; }
    }

    public float GetTitleHeight()
    {
        return _title.Size.y;
    }

    public override Vector3 Size
    {
        get { return new Vector3(Mathf.Max(InnerSize.x, _title.Size.x), InnerSize.y + GetTitleHeight(), 0); }
    }
}

/// <summary>
/// A friend's photo with the friend's turns below it.
/// </summary>
public class FriendControl : KGUI
{
    private RectMesh _photo;

    public void Load(Texture2D photo, int turns)
    {
        _photo = new GameObject("Photo").AddComponent<RectMesh>();
        _photo.transform.parent = transform;
        _photo.transform.localPosition = new Vector3(0, 0, 0);
        _photo.Build(new Vector3(photo.width, photo.height, 0), Color.white);
        _photo.GetComponent<Renderer>().material.mainTexture = photo;

        KText label = KText.Create(transform, "Turns", turns.ToString(), Palette.Red, "Fonts/Rodchenko", 30);
        label.transform.localPosition = new Vector3(0, -(photo.height + label.Size.y) * 0.5f, 0);

        Size = new Vector3(Mathf.Max(photo.width, label.Size.x), photo.height + label.Size.y, 0);
        Load();
    }

    // Where the crown rests before it rises over the photo
    public Vector3 GetCrownPosition()
    {
        return _photo.transform.position;
    }
}
