namespace Tokyo
{
    /// <summary>
    /// The step a TokyoLerp is advanced in. Each member the game uses ticks once a frame, in the
    /// Update step, by that frame's delta time.
    /// </summary>
    public enum UpdateType
    {
        NONE,
        Update,
        DeltaTime,
    }
}
