using System;

namespace ObnoNex.UI.Album
{
	/// <summary>
	/// The view an album card shows in one of its animation states.
	/// </summary>
	[Serializable]
	public class CharacterAnimationStateConfig
	{
		public IconAnimationState state;
		public AlbumCharacterItemStateConfigurator characterItemState;
	}
}
