namespace AutoMouseMove.Services;

/// <summary>Moves the pointer with real input events, so the OS counts it as user activity.</summary>
internal interface IMouseMover
{
    /// <summary>Moves the pointer relative to where it is; false when the move failed.</summary>
    bool MoveBy(int dx, int dy);
}
