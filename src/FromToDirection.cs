/// <summary>
/// Four from-to directions numbered zero to three, with opposite pairs two apart.
/// </summary>
public enum FromToDirection
{
    RightToLeft = 0,
    TopToBot = 1,
    LeftToRight = 2,
    BotToTop = 3
}
