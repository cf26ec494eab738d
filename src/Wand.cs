/// <summary>
/// Serializable, so it is saved and copied with its WandScript.
/// </summary>
[System.Serializable]
public class Wand
{
    public Rarity rarity;
}
