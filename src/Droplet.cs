using UnityEngine;

/// <summary>
/// A rain drop on the screen: shown while active, dead once its Lifetime has passed.
/// </summary>
public class Droplet : MonoBehaviour
{
    public float Lifetime = 2;

    private Renderer _sprite;
    private bool _isActive;
    private float _age;

    public Renderer Sprite
    {
        get { return _sprite; }
    }

    public bool IsActive
    {
        get { return _isActive; }
        set
        {
            _isActive = value;
            _age = 0;
            _sprite.enabled = value;
        }
    }

    public bool IsDead
    {
        get { return _isActive && _age >= Lifetime; }
    }

    private void Awake()
    {
        _sprite = GetComponent<Renderer>();
        _sprite.enabled = false;
    }

    private void Update()
    {
        if (_isActive)
            _age += Time.deltaTime;
    }
}
