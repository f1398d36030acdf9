using Alpha;
using UnityEngine;

/// <summary>
/// Base of the game's controls: loads itself and the controls below it, reports its size and runs
/// actions on its transform.
/// </summary>
public class KGUI : MonoBehaviour
{
    private bool _loaded;
    private Vector3 _size;

    public virtual Vector3 Size
    {
        get { return _size; }
        set { _size = value; }
    }

    /// <summary>
    /// Also loads the controls below this one that were not loaded yet.
    /// </summary>
    public virtual void Load()
    {
        _loaded = true;
        foreach (KGUI child in GetComponentsInChildren<KGUI>())
        {
            if (!child._loaded)
                child.Load();
        }
    }

    public void RunAction(ActionBase action)
    {
        new ActionTransformTarget(transform, true).RunAction(action);
    }

    public void StopAllActions()
    {
        ActionRunner.StopAll(transform);
    }
}
