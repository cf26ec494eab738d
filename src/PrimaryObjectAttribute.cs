using System;

/// <summary>
/// Marks a component as the main object of a level piece for the inspector. It has no behaviour.
/// </summary>
public class PrimaryObjectAttribute : Attribute
{
}
