namespace AutoMouseMove.Services;

internal interface ICursorPosition
{
    /// <summary>Reads the pointer position in screen pixels; false when it cannot be read.</summary>
    bool TryGetPosition(out int x, out int y);
}
