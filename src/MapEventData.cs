/*
 * Holds one serializable rule for a map event: a level range, the flow action to run, what
 * triggers it, how often it occurs and whether it blocks the map flow. Copy gives a new instance
 * carrying the same seven values.
 */
using System;
using ObnoNex.AppManager;
using ElmeNex.Core.Utils;


[Serializable]
public class MapEventData
{
	public enum FlowAction
	{
		None = 0,
		Planet = 1,
		Event = 2,
		EventComplete = 3,
		EventStart = 4,
		EventStartSlow = 5,
        EventCheckpointCompleted = 6
	};

	public enum TriggerType
	{
		None = 0,
		AfterWin = 1,
		AfterUnlock = 2,
		IsUnlocked = 3,
        AfterLose = 4
    };

    public enum RangeType
    {
        NONE = 0,
        OnlyOne = 1,
        Ranged = 2
    }

    public enum OccurrenceType
    {
        NONE = 0,
        Once = 1
        , AnyTime = 2
        , AfterWinLastLevel = 3
        , CompletedWorld = 4
    }

    public RangeType range;
    public int startLevelNumber;
	public int endLevelNumber;

	/// <summary>
	/// New instances start as Planet and AfterWin until assigned, including the one Copy builds
	/// before it overwrites them.
	/// </summary>
	public FlowAction flowAction = FlowAction.Planet;
	public TriggerType trigger = TriggerType.AfterWin;
    public OccurrenceType ocurrence;
    public bool blockMapFlow;


    /// <summary>
    /// Copies field by field, so a field added to the class must be added here too or copies keep
    /// its default.
    /// </summary>
    public MapEventData Copy()
	{
		MapEventData result = new MapEventData();

		result.flowAction = this.flowAction;
		result.range =  this.range;
		result.startLevelNumber  = this.startLevelNumber;
		result.endLevelNumber = this.endLevelNumber;
        result.ocurrence = this.ocurrence;
        result.trigger = this.trigger;
        result.blockMapFlow = this.blockMapFlow;

        return result;
	}
}
