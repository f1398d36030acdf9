/*
 * Drives a rain effect made of a child particle system, a sound and a pool of five droplet
 * objects. Update returns dead droplets to the pool and, after a random delay of 1 to 3 seconds,
 * places one at a random spot unless it overlaps an active droplet. Stop halts spawning and fades
 * the particles and sound, and the object is destroyed when the particle's autodestroy event
 * fires.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Rain : MonoBehaviour
{
    [HideInInspector] public ParticleSystem Particle;

    private List<Droplet> _activeDroplets;
    private List<Droplet> _inactiveDroplets;

    private float _timeToSpawn;
    private bool _spawnNewDroplets;

    private AudioSource _sfx;

    #region Properties

    private float SpawnDelay
    {
        get { return Random.Range(1f, 3f); }
    }

    #endregion

    #region MonoBehaviour

    void Awake()
    {
        _activeDroplets = new List<Droplet>();
        _inactiveDroplets = new List<Droplet>();

        _timeToSpawn = SpawnDelay;
        _spawnNewDroplets = true;

        Particle = gameObject.GetComponentInChildren<ParticleSystem>();
        Particle.transform.position = new Vector3(Help.ScreenCenter.x - 200, Help.TargetScreenSize.y + 200, -1);
        // Width is the larger of twice the screen width and the screen height, e.g. 800x600 gives
        // 1600.
        Particle.transform.localScale = new Vector3(Mathf.Max(Help.ScreenSize.x * 2, Help.ScreenSize.y), 1, 1);

        _sfx = GetComponent<AudioSource>();
    }

    void Start()
    {
        if (!Alpha.Player.RealPlayer.SimpleGraphic)
        {
            for (int i = 0; i < 5; i++)
            {
                _inactiveDroplets.Add(Instantiate(Resources.Load<GameObject>("Prefabs/Droplet")).GetComponent<Droplet>());
                _inactiveDroplets[i].gameObject.transform.parent = transform;
            }
        }

        // Rain's lifetime follows the particle: once the particle destroys itself, this object
        // goes too.
        Particle.GetComponent<ParticleAutodestroy>().OnDestroy += () => Destroy(gameObject);

        if (SoundManager.Instance.MuteSfx)
            _sfx.mute = true;
    }

    void Update()
    {
        if (Alpha.Player.RealPlayer.SimpleGraphic) return;

        // Index advances only past live droplets, since RemoveAt shifts the next droplet into slot
        // i.
        int i = 0;
        while (i < _activeDroplets.Count)
        {
            Droplet droplet = _activeDroplets[i];
            if (droplet.IsDead)
            {
                droplet.IsActive = false;
                _inactiveDroplets.Add(droplet);
                _activeDroplets.RemoveAt(i);
                if (_activeDroplets.Count < i)
                    break;
            }
            else
            {
                i++;
            }
        }

        if (!_spawnNewDroplets)
            return;

        _timeToSpawn = _timeToSpawn - Time.deltaTime;
        if (_inactiveDroplets.Count == 0 || _timeToSpawn > 0)
            return;

        // Timer resets even if the overlap check below rejects the spot, so a rejected spawn waits
        // a fresh delay.
        _timeToSpawn = SpawnDelay;

        Droplet newDroplet = _inactiveDroplets[0];
        newDroplet.transform.position = new Vector3(Help.Random.Next(64, (int)Help.TargetScreenSize.x - 64), Help.Random.Next(64, (int)Help.TargetScreenSize.y - 64), newDroplet.transform.position.z);

        // A spot overlapping any active droplet's sprite bounds aborts this spawn, and the droplet
        // stays first in the pool.
        foreach (Droplet droplet in _activeDroplets)
        {
            if (newDroplet.Sprite.bounds.Intersects(droplet.Sprite.bounds))
                return;
        }

        _inactiveDroplets.RemoveAt(0);
        _activeDroplets.Add(newDroplet);
        newDroplet.IsActive = true;
    }

    #endregion

    #region Common

    public void SetColor(Color color)
    {
        Particle.startColor = color;
    }

    public void SetSfx(AudioClip clip)
    {
        _sfx.clip = clip;
        _sfx.Play();
    }

    #endregion

    #region Stop

    public void Stop()
    {
        _spawnNewDroplets = false;

        StartCoroutine(StopParticleAsync());
        StartCoroutine(StopSfxAsync());
    }

    /// <summary>
    /// Lowers emission by one every 0.05 s, e.g. a rate of 20 takes about 1 s, then turns looping
    /// off.
    /// </summary>
    private IEnumerator StopParticleAsync()
    {
        while (Particle.emissionRate > 0)
        {
            Particle.emissionRate--;
            yield return new WaitForSeconds(0.05f);
        }

        Particle.loop = false;
    }

    private IEnumerator StopSfxAsync()
    {
        while (_sfx.volume > 0)
        {
            _sfx.volume -= 0.01f;
            yield return new WaitForSeconds(0.01f);
        }

        _sfx.Stop();
    }

    #endregion
}
