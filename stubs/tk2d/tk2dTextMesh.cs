// Stand-in for 2D Toolkit's tk2dTextMesh: a text on its object with the font, colour and scale
// its users set, and the renderer it requires. Nothing is drawn.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    public string text;
    public Font font;
    public Color color = Color.white;
    public Vector3 scale = new Vector3(1, 1, 1);

    private void Awake()
    {
        gameObject.AddComponent<MeshRenderer>();
    }
}
