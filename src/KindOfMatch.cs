/// <summary>
/// Three match kinds, Normal, Directional and Bomb, with Normal as the zero default.
/// </summary>
public enum KindOfMatch
{
    Normal,
    Directional,
    Bomb
}
