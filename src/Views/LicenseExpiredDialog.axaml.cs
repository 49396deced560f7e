using System;
using System.Globalization;
using Avalonia.Controls;
using Avalonia.Interactivity;
using AutoMouseMove.Services;

namespace AutoMouseMove.Views;

/// <summary>
/// Modal dialog shown when the trial or license has ended — or, with
/// <paramref name="trialDaysLeft"/>, as an early upsell while the trial is still
/// running. The three action buttons (close, sign in, buy) decide the result the
/// parent window acts on.
/// </summary>
public partial class LicenseExpiredDialog : Window
{
    public LicenseExpiredDialog()
        : this(null)
    {
    }

    public LicenseExpiredDialog(int? trialDaysLeft)
    {
        // Must run before the FindControl lookups, which return null until the XAML is loaded.
        InitializeComponent();
        TrialDaysLeft = trialDaysLeft;

        var titleBlock = this.FindControl<TextBlock>("TitleBlock")!;
        var messageBlock = this.FindControl<TextBlock>("MessageBlock")!;
        this.FindControl<TextBlock>("OfferBlock")!.Text =
            "AutoMouseMove: 3 € / month or 25 € / year — or the CalbeRo PRO subscription for all apps.";
        this.FindControl<TextBlock>("DevicesBlock")!.Text = "One license covers up to 3 devices.";

        // Any non-null value, zero included, selects the upsell layout. The plural is used only
        // above 1: 1 gives "1 day left", 5 gives "5 days left".
        if (trialDaysLeft is { } days)
        {
            // Early upsell shown while the trial still has days left.
            titleBlock.Text = "Your trial ends soon";
            // Invariant culture keeps the number's formatting independent of the user's locale.
            messageBlock.Text = string.Create(CultureInfo.InvariantCulture,
                $"{days} day{(days > 1 ? "s" : "")} left in your free trial. Buy a license to keep your status active after that.");
            this.FindControl<Button>("CloseButton")!.Content = "Not now";
            this.FindControl<Button>("SignInButton")!.IsVisible = false;

            var iconBadge = this.FindControl<Border>("IconBadge")!;
            // The XAML gives the badge the danger class by default; only the expired layout keeps
            // it.
            iconBadge.Classes.Remove("danger");
        }
        else
        {
            titleBlock.Text = "Buy a license";
            messageBlock.Text = "Your free trial or license has ended: AutoMouseMove no longer moves " +
                                "the mouse nor keeps the computer awake. Buy a license to start " +
                                "again — already a customer? Sign in.";
        }
    }

    /// <summary>Days left in the trial when this is an early upsell, otherwise null.</summary>
    public int? TrialDaysLeft { get; }

    /// <summary>True when the user asked to buy a license (the purchase page was opened already).</summary>
    public bool SubscribeRequested { get; private set; }

    /// <summary>True when the user asked to sign in with an existing license.</summary>
    public bool SignInRequested { get; private set; }

    private void OnSubscribeClick(object? sender, RoutedEventArgs e)
    {
        // Set before launching the page so the request is reported even when opening the URL
        // fails.
        SubscribeRequested = true;
        try
        {
            UrlLauncher.Open("https://shop.example/AutoMouseMoveAbo");
        }
        catch (Exception)
        {
            // Ignore — the dialog still closes and reports the request.
        }

        // Closing through the window frame skips these handlers and leaves both flags false, as
        // the Close button does.
        Close();
    }

    private void OnSignInClick(object? sender, RoutedEventArgs e)
    {
        SignInRequested = true;
        Close();
    }

    private void OnCloseClick(object? sender, RoutedEventArgs e)
    {
        Close();
    }
}
