/// <summary>
/// Two event moments, PRE and POST; PRE is the zero default.
/// </summary>
public enum EventMoment
{
    PRE,
    POST
}
