using System.Collections.Generic;

/// <summary>
/// The game being played: its turns, the remarks it earned and its saved state.
/// </summary>
public class GameSession
{
    private static GameSession _current;

    public static GameSession Current
    {
        get
        {
            if (_current == null)
                _current = new GameSession();
            return _current;
        }
        set { _current = value; }
    }

    public int Turns;
    // Text keys of the remarks shown on the results screen
    public List<string> Marks = new List<string>();
    public GameState State;
}

public class GameState
{
    public enum State
    {
        Gameplay,
        Result
    }

    public State Type;
    public Dictionary<string, SerializableValue> Values;
}

public class SerializableValue
{
    public readonly object Value;

    public SerializableValue(object value)
    {
        Value = value;
    }

    public static implicit operator SerializableValue(int value)
    {
        return new SerializableValue(value);
    }
}
