/// <summary>
/// The side of the phone that an arrow, and the marker of a cable sent through it, stands on.
/// </summary>
public enum EDirection
{
    Left,
    Right,
    Down
}
