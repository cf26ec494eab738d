using System;

/// <summary>
/// Shows a field in the inspector without letting it be edited. It has no behaviour.
/// </summary>
public class ReadOnlyAttribute : Attribute
{
}
