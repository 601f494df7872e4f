/// <summary>
/// Five init launcher kinds; LEVEL_LOADED is zero and AWAKE is declared last.
/// </summary>
public enum InitLauncherType
{
    LEVEL_LOADED,
    BOARD_SHOW,
    START_GAME,
    OBJECTIVE_PANEL,
    AWAKE
}
