/// <summary>
/// Wand rarities, from the grey bucket of the chest roll up to the gold one.
/// </summary>
public enum Rarity
{
    Basic,
    Normal,
    Unique,
    Super,
    Extraordinary
}
