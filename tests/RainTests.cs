/*
 * Checks the Rain effect built by MakeRain. After setup it plays sound and tints the particles,
 * and it shows pooled droplets inside the screen margins. After Stop it fades and destroys itself
 * with its droplets. It also checks that droplets never overlap, are reused, and do not appear
 * with SimpleGraphic.
 */
using System;
using System.Collections.Generic;
using Alpha;
using UnityEngine;
using Xunit;

public class RainTests
{
    // Put together as a scene would: the rain with its sound, a child with the particles.
    private static Rain MakeRain()
    {
        GameObject rain = new GameObject("Rain");
        rain.AddComponent<AudioSource>();
        GameObject particles = new GameObject("Particles");
        particles.transform.parent = rain.transform;
        particles.AddComponent<ParticleSystem>();
        particles.AddComponent<ParticleAutodestroy>();
        return rain.AddComponent<Rain>();
    }

    /// <summary>
    /// Pooled droplets stay in the scene while inactive, so only IsActive ones count as visible.
    /// </summary>
    private static List<Droplet> Active()
    {
        return new List<Droplet>(UnityEngine.Object.FindObjectsOfType<Droplet>()).FindAll(droplet => droplet.IsActive);
    }

    [Fact]
    public void RainFallsThenStopsAndIsDestroyed()
    {
        Game.Start();
        Rain rain = MakeRain();
        AudioSource sound = rain.GetComponent<AudioSource>();
        rain.SetColor(Color.black);
        rain.SetSfx(new AudioClip());
        Assert.Equal(Color.black, rain.Particle.startColor);
        Assert.True(sound.isPlaying);
        // Droplets first appear within about three seconds.
        Assert.True(Host.Until(() => Active().Count > 0, 3.1f));
        // Five droplets exist in all, active or not.
        Assert.Equal(5, UnityEngine.Object.FindObjectsOfType<Droplet>().Length);
        foreach (Droplet droplet in Active())
        {
            // Positions keep a 64-unit margin inside the 1136×640 screen that Game.Start sets.
            Assert.InRange(droplet.transform.position.x, 64, 1136 - 64);
            Assert.InRange(droplet.transform.position.y, 64, 640 - 64);
        }

        // Four seconds after Stop, emission has stopped, looping is off, and the sound has faded
        // to silence and stopped. No droplet is left active.
        rain.Stop();
        Host.Run(4);
        Assert.Equal(0, rain.Particle.emissionRate);
        Assert.False(rain.Particle.loop);
        Assert.True(sound.volume <= 0);
        Assert.False(sound.isPlaying);
        Assert.Empty(Active());
        // Compared with == so that Unity-style equality treats the destroyed Rain as null; the
        // droplets must be gone with it.
        Assert.True(Host.Until(() => rain == null, 6));
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Droplet>());
    }

    [Fact]
    public void DropletsNeverOverlapAndDeadOnesReturnToThePool()
    {
        Game.Start();
        MakeRain();
        HashSet<Droplet> wasActive = new HashSet<Droplet>();
        int activations = 0;
        // 30 × 40 gives 1200 single frames.
        for (int frame = 0; frame < 30 * 40; frame++)
        {
            Host.Step(1);
            List<Droplet> active = Active();
            foreach (Droplet droplet in active)
            {
                // A droplet counts as activated each time it becomes active after a frame in which
                // it was not. IntersectWith drops the ones that died, so with only five droplets,
                // more than five activations proves reuse from the pool.
                if (wasActive.Add(droplet))
                    activations++;
                foreach (Droplet other in active)
                    Assert.True(droplet == other || !droplet.Sprite.bounds.Intersects(other.Sprite.bounds));
            }
            wasActive.IntersectWith(active);
        }
        Assert.True(activations > 5);
    }

    [Fact]
    public void NoDropletsWithSimpleGraphicAndNoSoundWhenMuted()
    {
        Game.Start();
        // SimpleGraphic must keep every droplet from being created, and MuteSfx must leave the
        // rain's AudioSource muted.
        Player.RealPlayer.SimpleGraphic = true;
        SoundManager.Instance.MuteSfx = true;
        Rain rain = MakeRain();
        Host.Run(5);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Droplet>());
        Assert.True(rain.GetComponent<AudioSource>().mute);
    }
}
