namespace Core.Json.Missions
{
	/// <summary>
	/// Kind of a mission; each AbstractMission subclass reports one through GetMissionType. NONE is
	/// the "any type" filter of the mission queries. The missions popup lists its groups in this
	/// order.
	/// </summary>
	public enum MissionType
	{
		NONE,
		PROGRESS,
		COLLECT_TILES,
		PROGRESS_EVENT,
		MASTER,
		VIDEO_REWARD,
		NEXT_PLANET
	}

	/// <summary>
	/// State of a mission (AbstractMission.GetState). NONE is the "any state" filter.
	/// </summary>
	public enum MissionState
	{
		NONE,
		NOT_ACTIVE,
		ACTIVE,
		FINISHED
	}

	/// <summary>
	/// How a character shows in the album. NONE is both "not forced" (CharacterMission.forcedStatus)
	/// and the "any state" filter of the character queries.
	/// </summary>
	public enum CharacterAlbumState
	{
		NONE,
		LOCKED,
		UNLOCKED,
		DISABLED
	}

	/// <summary>
	/// How a character gets started: NONE by reaching one of its missions, REWARD only when a
	/// reward gives the character.
	/// </summary>
	public enum CharacterActivationType
	{
		NONE,
		REWARD
	}
}
