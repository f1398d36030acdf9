using UnityEngine;

/// <summary>
/// A coloured rectangle drawn by a mesh renderer on its object.
/// </summary>
public class RectMesh : KGUI
{
    private void Awake()
    {
        gameObject.AddComponent<MeshRenderer>();
    }

    public Color Color
    {
        get { return GetComponent<Renderer>().material.color; }
        set { GetComponent<Renderer>().material.color = value; }
    }

    public void Build(Vector3 size, Color color)
    {
        Size = size;
        Color = color;
    }
}

/// <summary>
/// A sprite of a collection, as big as the sprite.
/// </summary>
public class KSprite : RectMesh
{
    public string CollectionPath;
    public string SpritePath;

    public override void Load()
    {
        Texture2D sprite = Resources.Load<Texture2D>(string.Format("{0}/{1}", CollectionPath, SpritePath));
        GetComponent<Renderer>().material.mainTexture = sprite;
        Size = new Vector3(sprite.width, sprite.height, 0);
        base.Load();
    }
}

/// <summary>
/// A coloured rectangle with a sprite in its middle.
/// </summary>
public class RectIcon : RectMesh
{
    public void Build(Vector3 size, Color color, string collectionPath, string spritePath)
    {
        Build(size, color);
        KSprite icon = new GameObject(spritePath).AddComponent<KSprite>();
        icon.transform.parent = transform;
        icon.transform.localPosition = new Vector3(0, 0, -0.1f);
        icon.CollectionPath = collectionPath;
        icon.SpritePath = spritePath;
        icon.Load();
    }
}
