namespace Core.Json
{
	/// <summary>
	/// The droid that helps the player in a chapter (AbstractChapter.droid holds its number).
	/// </summary>
	public enum DroidEnum
	{
		BB8 = 0,
		R2D2 = 1
	}
}
