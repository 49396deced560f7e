namespace AutoMouseMove.Services;

/// <summary>Keeps the display and the system awake while enabled.</summary>
internal interface IKeepAwakeService
{
    void Enable();

    void Disable();
}
