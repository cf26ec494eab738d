using System;

/// <summary>
/// Draws a bool field as an inspector button with the given label. It has no behaviour.
/// </summary>
public class BoolToButtonAttribute : Attribute
{
    public BoolToButtonAttribute(string label)
    {
    }
}
