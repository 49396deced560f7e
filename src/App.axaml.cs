/*
 * Starts the Avalonia desktop app. Initialize loads the XAML and turns palette colours into
 * brushes, fonts and button styles. OnFrameworkInitializationCompleted then sets up shared
 * licensing and telemetry, loads the config, builds the service provider and installs the main
 * window. Licensing is initialized before telemetry because telemetry takes its data folder from
 * CalbeRoLicense.LocalAppData. The tray icon and its menu go through ShowMainWindow, which
 * restores and activates the main window and starts a licence check, while Quit stops running work
 * before shutdown. SendLicenseRequest is handed to the licensing library so it can build its HTTP
 * POSTs.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Data.Core;
using Avalonia.Data.Core.Plugins;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Styling;
using AutoMouseMove.Services;
using AutoMouseMove.Services.Licensing;
using AutoMouseMove.Services.Updates;
using AutoMouseMove.ViewModels;
using AutoMouseMove.Views;
using CalbeRo.Licensing;
using CalbeRo.Telemetry;
using Licensing.Models;
using Licensing.Services.V2;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;

namespace AutoMouseMove;

public partial class App : Application
{
    private static readonly Uri XamlBaseUri = new("avares://AutoMouseMove/App.axaml");

    /// <summary>
    /// Pairs each brush resource key with the colour resource it is built from. AddThemeResources
    /// walks this list, so a new palette brush needs an entry here and a matching colour resource.
    /// </summary>
    private static readonly (string BrushKey, string ColorKey)[] ThemeBrushes =
    [
        ("BgBrush", "BgColor"),
        ("SurfaceBrush", "SurfaceColor"),
        ("RaisedBrush", "RaisedColor"),
        ("SunkenBrush", "SunkenColor"),
        ("BorderBrush", "BorderColor"),
        ("BorderSubtleBrush", "BorderSubtleColor"),
        ("BorderTagBrush", "BorderTagColor"),
        ("TextBrush", "TextColor"),
        ("TextSecondaryBrush", "TextSecondaryColor"),
        ("TextMutedBrush", "TextMutedColor"),
        ("AccentBrush", "AccentColor"),
        ("AccentHoverBrush", "AccentHoverColor"),
        ("AccentPressedBrush", "AccentPressedColor"),
        ("OnAccentBrush", "OnAccentColor"),
        ("AccentBadgeBrush", "AccentBadgeColor"),
        ("DangerBrush", "DangerColor"),
        ("DangerBadgeBrush", "DangerBadgeColor"),
        ("SuccessBrush", "SuccessColor"),
    ];

    /// <summary>The app's services; null until OnFrameworkInitializationCompleted builds them.</summary>
    public static IServiceProvider? Services { get; private set; }

    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
        // Registers the palette colours that AddThemeResources reads. Nothing here resolves a
        // service, so no provider exists yet.
        PopulateLayout(null!);
        AddThemeResources();
    }

    public override void OnFrameworkInitializationCompleted()
    {
        // Initialize CalbeRo shared licensing
        CalbeRoLicense.Initialize(
            productId: "AutoMouseMove",
            currentVersion: UpdateChecker.CurrentVersion,
            appDataFolderName: "AutoMouseMove",
            makeRequest: SendLicenseRequest);

        // Initialize CalbeRo shared telemetry (anonymous usage data)
        CalbeRoTelemetry.Initialize(
            productId: "AutoMouseMove",
            productVersion: UpdateChecker.CurrentVersion.ToString(),
            appDataFolder: CalbeRoLicense.LocalAppData);

        ConfigService.Load();

        // Services is assigned only here, so anything that reads App.Services earlier sees null.
        // The subscription manager and licence port are singletons shared across the app, while
        // each request for a LicenseViewModel gets a new instance.
        Services = new ServiceCollection()
            .AddSingleton(CalbeRoTelemetry.Client)
            .AddSingleton(new LicenseConfiguration())
            .AddSingleton<SubscriptionManagerV2>()
            .AddSingleton<ILicensePort, SubscriptionLicensePort>()
            .AddTransient<LicenseViewModel>()
            .BuildServiceProvider();

        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            DisableAvaloniaDataAnnotationValidation();

            var window = new MainWindow();
            window.BringToFront = () => ShowMainWindow(window);
            // The lifetime shows the window at start; that first show checks the licence as a
            // tray open does.
            EventHandler? firstShow = null;
            // The handler removes itself before starting the check, so later Opened events do not
            // run it again. The check is fire-and-forget, and its task is discarded.
            firstShow = (_, _) =>
            {
                window.Opened -= firstShow;
                _ = window.OnWindowOpenedAsync();
            };
            window.Opened += firstShow;
            desktop.MainWindow = window;
        }

        base.OnFrameworkInitializationCompleted();
    }

    /// <summary>
    /// Show runs first, then a minimized window is set back to Normal, and Activate runs last on
    /// the visible, restored window.
    /// </summary>
    private static void ShowMainWindow(MainWindow window)
    {
        window.Show();
        if (window.WindowState == WindowState.Minimized)
            window.WindowState = WindowState.Normal;
        window.Activate();
    }

    private void TrayIcon_OnClicked(object? sender, EventArgs e) => ShowMainWindow();

    private void OpenMenuItem_OnClick(object? sender, EventArgs e) => ShowMainWindow();

    private void ShowMainWindow()
    {
        // Does nothing unless the lifetime is a classic desktop one whose MainWindow is a
        // MainWindow.
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime { MainWindow: MainWindow window })
        {
            ShowMainWindow(window);
            // A tray open checks the licence; BringToFront (before the License window) only shows.
            _ = window.OnWindowOpenedAsync();
        }
    }

    private void QuitMenuItem_OnClick(object? sender, EventArgs e)
    {
        if (ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop)
            return;
        // Closing the window only hides it, so Quit ends the measured automation and the
        // keep-awake itself before shutting down.
        if (desktop.MainWindow is MainWindow window)
        {
            window.EmitFeatureCompletedIfRunning();
            window.ReleaseKeepAwake();
        }
        desktop.Shutdown();
    }

    private void AddThemeResources()
    {
        foreach (var (brushKey, colorKey) in ThemeBrushes)
        {
            // Each brush gets the colour resolved at this moment for the current theme variant. If
            // a colour key is missing, the brush keeps its default colour.
            Resources[brushKey] = CreateBrush(colorKey);
        }

        Resources["BodyFont"] = new FontFamily(XamlBaseUri, "avares://AutoMouseMove/Assets/Fonts#Hanken Grotesk");
        Resources["HeadingFont"] = new FontFamily(XamlBaseUri, "avares://AutoMouseMove/Assets/Fonts#Bricolage Grotesque");

        // These styles get their own fresh brushes rather than the resource brushes set above. The
        // pointer-over and pressed styles are added after the plain accent style, so for the same
        // button their background wins while the state applies.
        Styles.Add(new Style(x => x.OfType<Button>().Class("accent"))
        {
            Setters =
            {
                new Setter(Button.BackgroundProperty, CreateBrush("AccentColor")),
                new Setter(Button.ForegroundProperty, CreateBrush("OnAccentColor")),
            }
        });
        Styles.Add(new Style(x => x.OfType<Button>().Class("accent").Class(":pointerover"))
        {
            Setters =
            {
                new Setter(Button.BackgroundProperty, CreateBrush("AccentHoverColor")),
                new Setter(Button.ForegroundProperty, CreateBrush("OnAccentColor")),
            }
        });
        Styles.Add(new Style(x => x.OfType<Button>().Class("accent").Class(":pressed"))
        {
            Setters =
            {
                new Setter(Button.BackgroundProperty, CreateBrush("AccentPressedColor")),
                new Setter(Button.ForegroundProperty, CreateBrush("OnAccentColor")),
            }
        });

        Styles.Add(new Style(x => x.OfType<Button>().Class("subtle"))
        {
            Setters =
            {
                new Setter(Button.BackgroundProperty, CreateBrush("SunkenColor")),
                new Setter(Button.BorderBrushProperty, CreateBrush("BorderTagColor")),
                new Setter(Button.ForegroundProperty, CreateBrush("TextMutedColor")),
            }
        });
        Styles.Add(new Style(x => x.OfType<Button>().Class("subtle").Class(":pointerover"))
        {
            Setters =
            {
                new Setter(Button.BackgroundProperty, CreateBrush("RaisedColor")),
                new Setter(Button.ForegroundProperty, CreateBrush("TextColor")),
            }
        });
        Styles.Add(new Style(x => x.OfType<Button>().Class("subtle").Class(":disabled"))
        {
            Setters =
            {
                new Setter(Button.ForegroundProperty, CreateBrush("TextMutedColor")),
            }
        });
    }

    private SolidColorBrush CreateBrush(string colorKey)
    {
        var brush = new SolidColorBrush();
        // The lookup uses the theme variant active at call time and copies the colour once, so the
        // brush does not follow a later variant change. A missing value, or one that is not a
        // Color, leaves the brush at its default colour.
        if (TryGetResource(colorKey, ActualThemeVariant, out var value) && value is Color color)
        {
            brush.Color = color;
        }
        return brush;
    }

    private static System.Net.Http.HttpRequestMessage SendLicenseRequest(string productId, string? email, string? key)
    {
        string url;
        object payload;

        if (!string.IsNullOrWhiteSpace(email) && !string.IsNullOrWhiteSpace(key))
        {
            url = $"{CalbeRoLicense.ApiBase}/confirm";
            payload = new { product_id = productId, email, product_key = key };
        }
        else if (!string.IsNullOrWhiteSpace(email))
        {
            url = $"{CalbeRoLicense.ApiBase}/request";
            payload = new { product_id = productId, email };
        }
        else
        {
            url = CalbeRoLicense.ApiBase;
            payload = new { email, key };
        }

        // Only builds the message, and the licensing library sends it. JsonContent serializes the
        // anonymous object, so its member names become the JSON property names.
        return new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, url)
        {
            Content = System.Net.Http.Json.JsonContent.Create(payload)
        };
    }

    private static void DisableAvaloniaDataAnnotationValidation()
    {
        // Plugins are matched by their full type name string. ToList takes a snapshot of the
        // matches, so removing them does not change the collection while it is being enumerated.
        // If nothing matches, nothing is removed.
        var pluginsToRemove = BindingPlugins.DataValidators
            .Where(p => p.GetType().FullName == "Avalonia.Data.Core.Plugins.DataAnnotationsValidationPlugin")
            .ToList();

        foreach (var plugin in pluginsToRemove)
        {
            BindingPlugins.DataValidators.Remove(plugin);
        }
    }
}
