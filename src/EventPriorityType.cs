/// <summary>
/// Three priority levels ordered HIGH, NORMAL, LOW, so HIGH is zero.
/// </summary>
public enum EventPriorityType
{
    HIGH,
    NORMAL,
    LOW
}
