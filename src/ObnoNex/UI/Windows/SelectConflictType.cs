namespace ObnoNex.UI.Windows
{
    /// <summary>
    /// The save game the player keeps when the local and the cloud copies disagree.
    /// </summary>
    public enum SelectConflictType
    {
        LOCAL = 0,
        CLOUD = 1
    }
}
