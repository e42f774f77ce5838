using System;

/// <summary>
/// The game's global state at games/{gameTag}/game: the phones write its input, the host its output.
/// </summary>
[Serializable]
public class ServerState
{
    public ServerInput input = new ServerInput();
    public ServerOutput output = new ServerOutput();
}

/// <summary>
/// The plugs that the phones have plugged in, each under its own pushed key.
/// </summary>
[Serializable]
public class ServerInput
{
    public SerializableDictionary<string, PlugType> CorrectlyPlugged = new SerializableDictionary<string, PlugType>();
}

[Serializable]
public class ServerOutput
{
    public float TimeStamp;
    public EServerGameState GameState;
}
