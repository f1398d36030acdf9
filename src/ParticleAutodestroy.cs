using System;
using UnityEngine;

/// <summary>
/// Destroys its object once its particle system has stopped, raising OnDestroy first.
/// </summary>
public class ParticleAutodestroy : MonoBehaviour
{
    public event Action OnDestroy;

    private void Update()
    {
        if (!GetComponent<ParticleSystem>().IsAlive())
        {
            if (OnDestroy != null)
                OnDestroy();
            Destroy(gameObject);
        }
    }
}
