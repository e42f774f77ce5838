/// <summary>
/// WaitingForPlayersInput comes first, so a new ServerOutput waits for players.
/// </summary>
public enum EServerGameState
{
    WaitingForPlayersInput,
    StartGame,
    InGame,
    EndGame
}
