/*
 * Checks what the Flurry binding writes to the host log: the session start on Init, events with
 * their key/value pairs, timed events and errors. It also checks that nothing is written before
 * Init or while Enabled is false.
 */
using System;
using Alpha.Bindings;
using UnityEngine;
using Xunit;

public class FlurryTests
{
    [Fact]
    public void AnEventReachesFlurryWithItsParameters()
    {
        Game.Start();
        Game.StartFlurry();
        // Parameters come as alternating keys and values, so "Count", "37" logs as {Count = 37}.
        Flurry.LogEvent("Gameplay_OnceTurnsCount", "Count", "37");
        Assert.Contains("Flurry: session started for app-1", Host.Log);
        Assert.Contains("Flurry: event Gameplay_OnceTurnsCount {Count = 37}", Host.Log);
    }

    [Fact]
    public void NothingIsSentBeforeInitOrWhileDisabled()
    {
        Game.Start();
        Game.StopFlurry();
        Flurry.LogEvent("Before");
        Flurry.Init("app-1");
        Flurry.Enabled = false;
        Flurry.LogEvent("Disabled");
        Flurry.LogError("Disabled");
        // Neither the call made before Init nor the two made while disabled may leave a line.
        Assert.Equal(0, Game.Logged("Flurry: event"));
        Assert.Equal(0, Game.Logged("Flurry: error"));
    }

    [Fact]
    public void PairsTimedEventsErrorsAndASecondInit()
    {
        Game.Start();
        Game.StartFlurry();
        Flurry.Init("app-2");
        // The trailing "odd" has no value, and the expected line drops it.
        Flurry.LogEvent("Pairs", "a", "1", "b", "2", "odd");
        Flurry.LogEvent("None");
        Flurry.BeginTimedEvent("Turn", "n", "1");
        Flurry.EndTimedEvent("Turn");
        Flurry.LogError(new InvalidOperationException("broken"));
        // A second Init must not start a session for app-2.
        Assert.Equal(0, Game.Logged("app-2"));
        Assert.Contains("Flurry: event Pairs {a = 1, b = 2}", Host.Log);
        Assert.Contains("Flurry: event None {}", Host.Log);
        Assert.Contains("Flurry: timed event begins Turn {n = 1}", Host.Log);
        Assert.Contains("Flurry: timed event ends Turn {}", Host.Log);
        Assert.Contains("Flurry: error InvalidOperationException: broken", Host.Log);
    }
}
