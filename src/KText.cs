using UnityEngine;

/// <summary>
/// A text drawn with a tk2d text mesh, centred on its transform.
/// </summary>
public class KText : KGUI
{
    public string Text;
    public Color Color = Color.white;
    public string FontPath;
    public int FontSize = 30;

    private tk2dTextMesh _mesh;

    public static KText Create(Transform parent, string name, string text, Color color, string fontPath, int fontSize)
    {
        KText label = new GameObject(name).AddComponent<KText>();
        label.transform.parent = parent;
        label.transform.localPosition = new Vector3(0, 0, -0.1f);
        label.Text = text;
        label.Color = color;
        label.FontPath = fontPath;
        label.FontSize = fontSize;
        label.Load();
        return label;
    }

    public override void Load()
    {
        _mesh = gameObject.AddComponent<tk2dTextMesh>();
        _mesh.text = Text;
        _mesh.color = Color;
        _mesh.font = Resources.Load<Font>(FontPath);
        base.Load();
    }

    /// <summary>
    /// Measured from the drawn text: a character is half the font size wide, a line the font size
    /// high.
    /// </summary>
    public override Vector3 Size
    {
        get
        {
            string[] lines = _mesh.text.Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                if (line.Length > longest)
                    longest = line.Length;
            }
            return new Vector3(longest * FontSize * 0.5f, lines.Length * FontSize, 0);
        }
    }
}

/// <summary>
/// A text wrapped at word breaks to fit its Width.
/// </summary>
public class TextTile : KText
{
    public int Width;

    public override void Load()
    {
        int perLine = (int)(Width / (FontSize * 0.5f));
        string wrapped = string.Empty;
        string line = string.Empty;
        foreach (string word in Text.Split(' '))
        {
            if (line.Length > 0 && line.Length + 1 + word.Length > perLine)
            {
                wrapped += line + "\n";
                line = word;
            }
            else
            {
                line = line.Length > 0 ? line + " " + word : word;
            }
        }
        Text = wrapped + line;
        base.Load();
    }

    public override Vector3 Size
    {
        get { return new Vector3(Width, base.Size.y, 0); }
    }
}
