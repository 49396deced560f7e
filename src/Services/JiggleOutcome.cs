namespace AutoMouseMove.Services;

/// <summary>Result of one <see cref="HumanMouseJiggler.JiggleAsync"/> cycle.</summary>
internal enum JiggleOutcome
{
    Moved,
    SkippedUserActive,
    Blocked,
    Busy,
}
