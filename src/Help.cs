using Alpha;
using UnityEngine;

/// <summary>
/// Shared helpers: the random source, the screen's sizes and a new game.
/// </summary>
public static class Help
{
    public static readonly System.Random Random = new System.Random();

    public static Vector2 ScreenSize
    {
        get { return new Vector2(Screen.width, Screen.height); }
    }

    // The world is laid out in the screen's pixels, so the size it targets is the screen's own.
    public static Vector2 TargetScreenSize
    {
        get { return ScreenSize; }
    }

    public static Vector2 ScreenCenter
    {
        get { return ScreenSize * 0.5f; }
    }

    /// <summary>
    /// Starts a new session: the per-game counters go back to 0 and a one-session quest starts
    /// over.
    /// </summary>
    public static void ResetGame()
    {
        GameSession.Current = new GameSession();
        Player player = Player.RealPlayer;
        player.MoneySpend = 0;
        player.PlotsCount = 0;
        player.RedFactionsCount = 0;
        player.Audiences.Clear();
        QuestManager.Instance.RefreshQuest();
    }
}
