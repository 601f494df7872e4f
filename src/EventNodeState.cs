/// <summary>
/// State of an event level node; the value indexes the node's state objects and the name is its
/// animator trigger.
/// </summary>
public enum EventNodeState
{
	Locked = 0,
	Unlocked = 1,
	Done = 2,
	Failed = 3
}

/// <summary>
/// When a tutorial waiting for a window counts it as shown: as soon as it is entered or when its
/// opening animation ends.
/// </summary>
public enum OpenEvent
{
	WhenEnter = 0,
	WhenAnimationOpenEnds = 1
}

/// <summary>
/// A bool passed by reference among a window's object parameters.
/// </summary>
public class BoolInClass
{
	public bool boolInclass;
}
