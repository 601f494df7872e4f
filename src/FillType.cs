/// <summary>
/// Two fill kinds; PERCENTAGE is the zero default and COLLECT_TILE follows it.
/// </summary>
public enum FillType
{
    PERCENTAGE,
    COLLECT_TILE
}
