/// <summary>
/// Seven generic colours; the trailing Count member equals seven and gives the total.
/// </summary>
public enum GenericColorType
{
    GenericColor1,
    GenericColor2,
    GenericColor3,
    GenericColor4,
    GenericColor5,
    GenericColor6,
    GenericColor7,
    Count
}
