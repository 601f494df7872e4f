/// <summary>
/// How a promotion's device entry joins the store configuration: REPLACE swaps it in, ADD stacks it
/// onto what earlier promotions merged.
/// </summary>
public enum DeviceConfigUsingMode
{
	REPLACE = 0,
	ADD = 1
}
