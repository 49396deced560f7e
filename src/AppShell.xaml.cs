namespace AutoMouseMove;

/// <summary>
/// Main shell with flyout navigation for AutoMouseMove.
/// </summary>
public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();
    }
}
