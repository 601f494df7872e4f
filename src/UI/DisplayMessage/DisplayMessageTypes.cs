namespace UI.DisplayMessage
{
    /// <summary>
    /// What flies to its target: a particle effect or a sprite.
    /// </summary>
    public enum ObjectType
    {
        PARTICLE = 0,
        SPRITE = 1,
    }

    /// <summary>
    /// Where it flies: to the missions button or to one mission of the open missions popup.
    /// </summary>
    public enum MovementMode
    {
        GOTOMISSIONSBUTTON = 0,
        GOTOMISSION = 1,
    }
}
