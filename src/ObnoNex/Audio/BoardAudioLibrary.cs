/// <summary>
/// Audio of a board (the match-3 board or a map).
/// </summary>
public class BoardAudioLibrary : AbstractAudioLibrary
{
}
