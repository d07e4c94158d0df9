namespace Tokyo.Math
{
    /// <summary>
    /// The easing curves. The game's files spell some of them in several ways; each spelling is kept
    /// as an alias of one value.
    /// </summary>
    public enum EaseType
    {
        Linear = 0,
        LINEAR = Linear,
        none = Linear,

        SineIn = 1,
        SineOut = 2,
        EaseInOutSine = 3,
        easeInOutSine = EaseInOutSine,
        InOutSine = EaseInOutSine,

        OutQuad = 4,
        QuadOut = OutQuad,

        EaseOutCubic = 5,
        InOutCubic = 6,

        /// <summary>Quintic ease in and out.</summary>
        Quint = 7,

        EaseOutExpo = 8,
        EaseInOutExpo = 9,
        easeInOutExpo = EaseInOutExpo,

        EaseInCirc = 10,
        EaseOutCirc = 11,
        easeInOutCirc = 12,

        /// <summary>Overshoots the end a little, then settles back.</summary>
        EaseOutBack = 13,
        BackOut = EaseOutBack,
        OvershootEaseOut = EaseOutBack,
    }
}
