/// <summary>
/// The four plug shapes; Game takes a shape from i / 4.
/// </summary>
public enum EPlugShape
{
    Circle,
    Square,
    Cross,
    Triangle
}
