/// <summary>
/// Two close events, with ANIMATION_ENDED as the zero value and EXIT after it.
/// </summary>
public enum CloseEvent
{
    ANIMATION_ENDED,
    EXIT
}
