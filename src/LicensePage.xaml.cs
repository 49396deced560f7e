using Licensing.Services;

namespace AutoMouseMove;

/// <summary>
/// License and login page for AutoMouseMove.
/// </summary>
public partial class LicensePage : ContentPage
{
    private readonly SubscriptionManager _subscriptionManager;
    
    /// <summary>
    /// Event raised when license is valid and user wants to continue.
    /// </summary>
    public event Action? ContinueRequested;
    
    /// <summary>
    /// Whether the current license is valid.
    /// </summary>
    public bool IsLicenseValid { get; private set; }
    
    public LicensePage(SubscriptionManager subscriptionManager)
    {
        InitializeComponent();
        _subscriptionManager = subscriptionManager;
        
        Loaded += OnPageLoaded;
    }
    
    /// <summary>
    /// Handles page loaded event.
    /// </summary>
    private async void OnPageLoaded(object? sender, EventArgs e)
    {
        // Update login section visibility
        UpdateLoginVisibility();
        
        if (_subscriptionManager == null)
        {
            lblLicenseStatus.Text = "Subscription manager not configured";
            return;
        }
        
        // Refresh license status
        lblLicenseStatus.Text = "Checking license...";
        
        try
        {
            await _subscriptionManager.RefreshAsync();
            var license = await _subscriptionManager.GetCurrentLicenseAsync();
            
            if (license != null && license.IsValid)
            {
                IsLicenseValid = true;
                
                lblLicenseStatus.Text = _subscriptionManager.GetStatusDescription();
                lblLicenseStatus.TextColor = Color.FromArgb("#4CAF50");
                
                if (_subscriptionManager.ExpirationDate.HasValue)
                {
                    var daysRemaining = (_subscriptionManager.ExpirationDate.Value - DateTime.UtcNow).TotalDays;
                    lblExpirationInfo.Text = $"Valid until: {_subscriptionManager.ExpirationDate.Value:yyyy-MM-dd} ({Math.Max(0, Math.Floor(daysRemaining))} days remaining)";
                }
                
                // Show continue button
                btnContinue.IsVisible = true;
                
                // Hide subscribe section if subscribed
                subscribeSection.IsVisible = !_subscriptionManager.IsSubscribed;
                
                if (_subscriptionManager.IsSubscribed)
                {
                    lblSubscriptionStatus.Text = "Active subscription" + (_subscriptionManager.GraceMessage != null ? $" ({_subscriptionManager.GraceMessage})" : "");
                }
                else
                {
                    lblSubscriptionStatus.Text = "Free trial";
                    
                    if (_subscriptionManager.GraceMessage != null)
                    {
                        lblExpirationInfo.Text = _subscriptionManager.GraceMessage;
                    }
                }
            }
            else
            {
                IsLicenseValid = false;
                lblLicenseStatus.Text = "No valid license";
                lblLicenseStatus.TextColor = Color.FromArgb("#F44336");
                lblSubscriptionStatus.Text = "No active subscription";
                lblExpirationInfo.Text = "";
                subscribeSection.IsVisible = true;
                btnContinue.IsVisible = false;
            }
        }
        catch (Exception ex)
        {
            lblLicenseStatus.Text = $"Error checking license: {ex.Message}";
            lblLicenseStatus.TextColor = Color.FromArgb("#F44336");
        }
    }
    
    /// <summary>
    /// Updates login section visibility based on login state.
    /// </summary>
    private void UpdateLoginVisibility()
    {
        var isLoggedIn = _subscriptionManager?.IsLoggedIn ?? false;
        
        if (isLoggedIn)
        {
            // Show logged in section
            loggedInSection.IsVisible = true;
            loginSection.IsVisible = false;
            
            var username = _subscriptionManager?.CurrentUsername ?? "User";
            lblConnectedUser.Text = $"Connected as: {username}";
        }
        else
        {
            // Show login section
            loggedInSection.IsVisible = false;
            loginSection.IsVisible = true;
            
            // Clear fields
            txtEmail.Text = "";
            txtPassword.Text = "";
            lblLoginMessage.IsVisible = false;
        }
    }
    
    /// <summary>
    /// Handles sign in button click.
    /// </summary>
    private async void OnSignInClicked(object? sender, EventArgs e)
    {
        var email = txtEmail.Text?.Trim();
        var password = txtPassword.Text;
        
        if (string.IsNullOrEmpty(email))
        {
            ShowLoginMessage("Please enter your email.", Color.FromArgb("#F44336"));
            return;
        }
        
        if (string.IsNullOrEmpty(password))
        {
            ShowLoginMessage("Please enter your password.", Color.FromArgb("#F44336"));
            return;
        }
        
        // Disable button and show loading
        SetLoading(true);
        
        try
        {
            var result = await _subscriptionManager!.LoginAsync(email, password);
            
            if (result.IsSuccess)
            {
                ShowLoginMessage("Login successful!", Color.FromArgb("#4CAF50"));
                
                // Refresh license status and update UI
                await Task.Delay(500);
                UpdateLoginVisibility();
                OnPageLoaded(this, EventArgs.Empty);
            }
            else
            {
                ShowLoginMessage(result.Message ?? "Login failed.", Color.FromArgb("#F44336"));
            }
        }
        catch (Exception ex)
        {
            ShowLoginMessage($"Login error: {ex.Message}", Color.FromArgb("#F44336"));
        }
        finally
        {
            SetLoading(false);
        }
    }
    
    /// <summary>
    /// Handles sign out button click.
    /// </summary>
    private async void OnSignOutClicked(object? sender, EventArgs e)
    {
        await _subscriptionManager!.LogoutAsync();
        UpdateLoginVisibility();
        
        // Refresh license status
        OnPageLoaded(this, EventArgs.Empty);
    }
    
    /// <summary>
    /// Handles continue button click.
    /// </summary>
    private void OnContinueClicked(object? sender, EventArgs e)
    {
        ContinueRequested?.Invoke();
    }
    
    /// <summary>
    /// Handles forgot password link tap.
    /// </summary>
    private async void OnForgotPasswordTapped(object? sender, EventArgs e)
    {
        await Launcher.OpenAsync("https://account.example/forgot-password");
    }
    
    /// <summary>
    /// Handles create account tap.
    /// </summary>
    private async void OnCreateAccountTapped(object? sender, EventArgs e)
    {
        await Launcher.OpenAsync("https://account.example/register");
    }
    
    /// <summary>
    /// Handles subscribe link tap.
    /// </summary>
    private async void OnSubscribeTapped(object? sender, EventArgs e)
    {
        await Launcher.OpenAsync($"https://account.example/subscribe?product=AutoMouseMove&userId={_subscriptionManager?.CurrentUserId}");
    }
    
    /// <summary>
    /// Handles close button click.
    /// </summary>
    private void OnCloseClicked(object? sender, EventArgs e)
    {
        if (Navigation.NavigationStack.Count > 1)
        {
            Navigation.PopModalAsync();
        }
        else
        {
            Application.Current?.Quit();
        }
    }
    
    /// <summary>
    /// Shows a login status message.
    /// </summary>
    private void ShowLoginMessage(string message, Color color)
    {
        lblLoginMessage.Text = message;
        lblLoginMessage.TextColor = color;
        lblLoginMessage.IsVisible = true;
    }
    
    /// <summary>
    /// Sets loading state for sign in button.
    /// </summary>
    private void SetLoading(bool isLoading)
    {
        btnSignIn.IsEnabled = !isLoading;
        btnSignIn.Text = isLoading ? "" : "Sign In";
        loadingIndicator.IsVisible = isLoading;
        loadingIndicator.IsRunning = isLoading;
    }
}
