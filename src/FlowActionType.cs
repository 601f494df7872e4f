/// <summary>
/// Flow action kinds, with NONE as the zero default and ENDPOINT declared last.
/// </summary>
public enum FlowActionType
{
    NONE, 
    LASTPLAYEDLEVELBUTTON,
    SHOW_REWARDS,
    SHOW_RATE,
    UNLOCKNEXTLEVELBUTTON,
    ANIMATEPATHDRAWER,
    MOVEMAP,
    MAPANIMATION,
    SHOWMISSIONS,
    SHOWCOMINGSOON,
    SHOWNEXTPLANET,
    SHOWNEXTLEVEINFO,
    ENDPOINT
}
