using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stacks the controls added to it top to bottom, Offset apart, with VerticalMargin above and
/// below them, centred on its own transform.
/// </summary>
public class StackPanel : KGUI
{
    public float Offset = 20;
    public float VerticalMargin;

    private readonly List<KGUI> _children = new List<KGUI>();

    public int ChildsCount
    {
        get { return _children.Count; }
    }

    public KGUI GetChild(int index)
    {
        return _children[index];
    }

    // The child keeps its local position, on the panel's plane.
    public void AddChild(KGUI child)
    {
        Vector3 position = child.transform.localPosition;
        child.transform.parent = transform;
        child.transform.localPosition = position;
        _children.Add(child);
    }

    public void Sort()
    {
        float top = Size.y * 0.5f - VerticalMargin;
        foreach (KGUI child in _children)
        {
            float height = child.Size.y;
            child.transform.localPosition = new Vector3(0, top - height * 0.5f, child.transform.localPosition.z);
            top -= height + Offset;
        }
    }

    public override Vector3 Size
    {
        get
        {
            float width = 0;
            float height = VerticalMargin * 2;
            foreach (KGUI child in _children)
            {
                width = Mathf.Max(width, child.Size.x);
                height += child.Size.y + Offset;
            }
            return new Vector3(width, _children.Count > 0 ? height - Offset : height, 0);
        }
    }
}
