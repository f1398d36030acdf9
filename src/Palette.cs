/*
 * Fixed UI colours; the three-argument Color constructor leaves alpha at 1.
 */
using UnityEngine;

// Colours of the game
public static class Palette
{
    public static readonly Color Red = new Color(0.75f, 0.1f, 0.1f);
    public static readonly Color MiddleGray = new Color(0.6f, 0.6f, 0.6f);
    public static readonly Color Facebook = new Color(0.23f, 0.35f, 0.6f);
}
