/*
 * Once the window has loaded, its link text blocks are hooked to the LicenseViewModel's commands
 * and the license-loading command is awaited, with any exception from this setup swallowed.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using AutoMouseMove.Services;
using AutoMouseMove.ViewModels;

namespace AutoMouseMove.Views;

public partial class LicenseWindow : Window
{
    public LicenseWindow()
    {
        InitializeComponent();
        // The null-forgiving Title! relies on InitializeComponent having set a title, which is
        // then replaced by CalbeRoServer.MarkTitle's result.
        Title = CalbeRoServer.MarkTitle(Title!);
    }

    /// <summary>
    /// This is async void because it overrides a handler, so the try/catch below stops exceptions
    /// from escaping it.
    /// </summary>
    protected override async void OnLoaded(Avalonia.Interactivity.RoutedEventArgs e)
    {
        base.OnLoaded(e);

        try
        {
            // With any other DataContext, nothing is wired or loaded.
            if (DataContext is LicenseViewModel vm)
            {
                // Each link is looked up separately, so a missing text block only skips its own
                // handler.
                if (this.FindControl<TextBlock>("LinkForgotPassword") is { } forgotPassword)
                    forgotPassword.PointerPressed += (_, _) => vm.OpenForgotPasswordCommand.Execute(null);
                if (this.FindControl<TextBlock>("LinkCreateAccount") is { } createAccount)
                    createAccount.PointerPressed += (_, _) => vm.OpenCreateAccountCommand.Execute(null);
                if (this.FindControl<TextBlock>("LinkSubscribe") is { } subscribe)
                    subscribe.PointerPressed += (_, _) => vm.OpenSubscribeCommand.Execute(null);
                if (this.FindControl<TextBlock>("LinkAccount") is { } account)
                    account.PointerPressed += (_, _) => vm.OpenAccountCommand.Execute(null);

                // Handlers are attached before this await, so the links already respond while
                // license info loads.
                await vm.LoadLicenseInfoCommand.ExecuteAsync(null);
            }
        }
        catch (Exception)
        {
            // Best-effort initialisation.
        }
    }
}
