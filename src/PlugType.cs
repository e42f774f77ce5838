/*
 * Identifies a plug by shape and color; two plugs match when both fields are equal.
 */
using System;

[Serializable]
public class PlugType
{
    public EPlugShape Shape;
    public EPlugColor Color;

    public PlugType(){}
    public PlugType(EPlugShape shape, EPlugColor color)
    {
        Shape = shape;
        Color = color;
    }

    public bool IsEqualTo(PlugType other)
    {
        return Shape == other.Shape && Color == other.Color;
    }
}
