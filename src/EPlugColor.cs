/// <summary>
/// The four plug colours; with EPlugShape they make sixteen plug types.
/// </summary>
public enum EPlugColor
{
    Blue,
    Red,
    Yellow,
    Green
}
