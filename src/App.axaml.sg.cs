using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Platform;
using Avalonia.Styling;
using Avalonia.Themes.Fluent;
using Path = Avalonia.Controls.Shapes.Path;

namespace AutoMouseMove {
    public partial class App : Avalonia.Application {
        /// <summary>
        /// Builds the whole dark theme and the tray icon in code. Resources are added before any
        /// style because StaticResource looks each key up at the moment the style is built and
        /// throws KeyNotFoundException if it is absent, so a style may only name a key registered
        /// above it.
        /// </summary>
        private void PopulateLayout(IServiceProvider serviceProvider) {
            RequestedThemeVariant = ThemeVariant.Dark;

            // The cast assumes Application.Resources is a ResourceDictionary; AddDeferred is only
            // available on that type.
            var resources = (ResourceDictionary)Resources;
            // Each value is a packed ARGB word with alpha in the top byte, so every colour here is
            // fully opaque.
            resources.Add("BgColor", Color.FromUInt32(4279177751u));
            resources.Add("SurfaceColor", Color.FromUInt32(4279704354u));
            resources.Add("RaisedColor", Color.FromUInt32(4280230957u));
            resources.Add("SunkenColor", Color.FromUInt32(4279375131u));
            resources.Add("BorderColor", Color.FromUInt32(4280954939u));
            // Shares its value with RaisedColor, so retinting one of the two leaves the other
            // unchanged.
            resources.Add("BorderSubtleColor", Color.FromUInt32(4280230957u));
            resources.Add("BorderTagColor", Color.FromUInt32(4282008144u));
            resources.Add("TextColor", Color.FromUInt32(4294111466u));
            resources.Add("TextSecondaryColor", Color.FromUInt32(4291416026u));
            resources.Add("TextMutedColor", Color.FromUInt32(4289113530u));
            resources.Add("AccentColor", Color.FromUInt32(4294293565u));
            resources.Add("AccentHoverColor", Color.FromUInt32(4294494306u));
            resources.Add("AccentPressedColor", Color.FromUInt32(4292912431u));
            resources.Add("OnAccentColor", Color.FromUInt32(4279702282u));
            resources.Add("AccentBadgeColor", Color.FromUInt32(4281017362u));
            resources.Add("DangerColor", Color.FromUInt32(4294941562u));
            resources.Add("DangerBadgeColor", Color.FromUInt32(4281211927u));
            resources.Add("SuccessColor", Color.FromUInt32(4286568114u));
            // Deferred entries run their factory on first lookup rather than at registration. A
            // StaticResource call below that names one of these keys is what triggers the factory,
            // so each Build_n has to be able to run at that point.
            resources.AddDeferred("BgBrush", Build_1);
            resources.AddDeferred("SurfaceBrush", Build_2);
            resources.AddDeferred("RaisedBrush", Build_3);
            resources.AddDeferred("SunkenBrush", Build_4);
            // The brush key is OutlineBrush even though the colour key is BorderColor; styles
            // below refer to OutlineBrush.
            resources.AddDeferred("OutlineBrush", Build_5);
            resources.AddDeferred("BorderSubtleBrush", Build_6);
            resources.AddDeferred("BorderTagBrush", Build_7);
            resources.AddDeferred("TextBrush", Build_8);
            resources.AddDeferred("TextSecondaryBrush", Build_9);
            resources.AddDeferred("TextMutedBrush", Build_10);
            resources.AddDeferred("AccentBrush", Build_11);
            resources.AddDeferred("AccentHoverBrush", Build_12);
            resources.AddDeferred("AccentPressedBrush", Build_13);
            resources.AddDeferred("OnAccentBrush", Build_14);
            resources.AddDeferred("AccentBadgeBrush", Build_15);
            resources.AddDeferred("DangerBrush", Build_16);
            resources.AddDeferred("DangerBadgeBrush", Build_17);
            resources.AddDeferred("SuccessBrush", Build_18);
            resources.AddDeferred("BodyFont", Build_19);
            resources.AddDeferred("DisplayFont", Build_20);
            // These keys carry the same values as AccentColor, AccentHoverColor and
            // AccentPressedColor so Fluent controls that read the system accent ramp match the app
            // accent. Changing the accent means editing both places.
            resources.Add("SystemAccentColor", Color.FromUInt32(4294293565u));
            resources.Add("SystemAccentColorLight1", Color.FromUInt32(4294494306u));
            resources.Add("SystemAccentColorLight2", Color.FromUInt32(4294629000u));
            resources.Add("SystemAccentColorLight3", Color.FromUInt32(4294763694u));
            resources.Add("SystemAccentColorDark1", Color.FromUInt32(4292912431u));
            resources.Add("SystemAccentColorDark2", Color.FromUInt32(4291071525u));
            resources.Add("SystemAccentColorDark3", Color.FromUInt32(4289033756u));
            // These keys replace the brushes that Fluent control templates look up by name, so
            // toggle switches, check boxes and text inputs pick up the palette without per-control
            // styles. They only take effect if the names match what the templates request.
            resources.AddDeferred("ToggleSwitchFillOn", Build_21);
            resources.AddDeferred("ToggleSwitchFillOnPointerOver", Build_22);
            resources.AddDeferred("ToggleSwitchFillOnPressed", Build_23);
            resources.AddDeferred("ToggleSwitchKnobFillOn", Build_24);
            resources.AddDeferred("ToggleSwitchKnobFillOnPointerOver", Build_25);
            resources.AddDeferred("ToggleSwitchKnobFillOnPressed", Build_26);
            resources.AddDeferred("ToggleSwitchFillOff", Build_27);
            resources.AddDeferred("ToggleSwitchFillOffPointerOver", Build_28);
            resources.AddDeferred("ToggleSwitchStrokeOff", Build_29);
            resources.AddDeferred("ToggleSwitchStrokeOffPointerOver", Build_30);
            resources.AddDeferred("ToggleSwitchKnobFillOff", Build_31);
            resources.AddDeferred("ToggleSwitchKnobFillOffPointerOver", Build_32);
            resources.AddDeferred("CheckBoxCheckBackgroundFillChecked", Build_33);
            resources.AddDeferred("CheckBoxCheckBackgroundFillCheckedPointerOver", Build_34);
            resources.AddDeferred("CheckBoxCheckBackgroundFillCheckedPressed", Build_35);
            resources.AddDeferred("CheckBoxCheckBackgroundStrokeChecked", Build_36);
            resources.AddDeferred("CheckBoxCheckGlyphForegroundChecked", Build_37);
            resources.AddDeferred("CheckBoxCheckGlyphForegroundCheckedPointerOver", Build_38);
            resources.AddDeferred("CheckBoxCheckGlyphForegroundCheckedPressed", Build_39);
            resources.AddDeferred("CheckBoxCheckBackgroundFillUnchecked", Build_40);
            resources.AddDeferred("CheckBoxCheckBackgroundStrokeUnchecked", Build_41);
            resources.AddDeferred("TextControlBackground", Build_42);
            resources.AddDeferred("TextControlBackgroundPointerOver", Build_43);
            resources.AddDeferred("TextControlBackgroundFocused", Build_44);
            resources.AddDeferred("TextControlBorderBrush", Build_45);
            resources.AddDeferred("TextControlBorderBrushPointerOver", Build_46);
            resources.AddDeferred("TextControlBorderBrushFocused", Build_47);
            resources.AddDeferred("TextControlForeground", Build_48);
            resources.AddDeferred("TextControlForegroundPointerOver", Build_49);
            resources.AddDeferred("TextControlForegroundFocused", Build_50);
            resources.AddDeferred("TextControlPlaceholderForeground", Build_51);
            resources.AddDeferred("TextControlPlaceholderForegroundPointerOver", Build_52);
            resources.AddDeferred("TextControlPlaceholderForegroundFocused", Build_53);
            resources.AddDeferred("TextControlSelectionHighlightColor", Build_54);

            // FluentTheme is added before the custom styles. When styles of equal specificity set
            // the same property, the one added later wins, which lets the styles below override
            // Fluent defaults.
            Styles.Add(new FluentTheme(serviceProvider));

            // Alpha 0x00 makes this fully transparent whatever the RGB part is. A single instance
            // is shared by every setter that uses it.
            var transparent = new ImmutableSolidColorBrush(0x00FFFFFFu);

            // Values placed on Window are inherited by its content, so this sets the default text
            // colour, font family and 14 pt size for the whole app.
            AddStyle(Selectors.Is<Window>(null),
                Set(TemplatedControl.BackgroundProperty, StaticResource("BgBrush")),
                Set(TemplatedControl.ForegroundProperty, StaticResource("TextBrush")),
                Set(TemplatedControl.FontFamilyProperty, StaticResource("BodyFont")),
                Set(TemplatedControl.FontSizeProperty, 14d));

            AddStyle(Classes<Border>("card"),
                Set(Border.BackgroundProperty, StaticResource("SurfaceBrush")),
                Set(Border.BorderBrushProperty, StaticResource("OutlineBrush")),
                Set(Border.BorderThicknessProperty, new Thickness(1, 1, 1, 1)),
                Set(Border.CornerRadiusProperty, new CornerRadius(16, 16, 16, 16)),
                Set(Decorator.PaddingProperty, new Thickness(18, 18, 18, 18)));

            AddStyle(Classes<Border>("inset"),
                Set(Border.BackgroundProperty, StaticResource("SunkenBrush")),
                Set(Border.BorderBrushProperty, StaticResource("OutlineBrush")),
                Set(Border.BorderThicknessProperty, new Thickness(1, 1, 1, 1)),
                Set(Border.CornerRadiusProperty, new CornerRadius(10, 10, 10, 10)),
                Set(Decorator.PaddingProperty, new Thickness(12, 12, 12, 12)));

            // Matches only a Border that has both classes. It sits after the plain "inset" style
            // so its border brush replaces the one set there.
            AddStyle(Classes<Border>("inset", "danger"),
                Set(Border.BorderBrushProperty, StaticResource("DangerBrush")));

            AddStyle(Classes<Border>("separator"),
                Set(Layoutable.HeightProperty, 1d),
                Set(Border.BackgroundProperty, StaticResource("BorderSubtleBrush")));

            // The corner radius is half the 12 px size, which turns the square into a circle.
            AddStyle(Classes<Border>("brandDot"),
                Set(Layoutable.WidthProperty, 12d),
                Set(Layoutable.HeightProperty, 12d),
                Set(Border.CornerRadiusProperty, new CornerRadius(6, 6, 6, 6)),
                Set(Border.BackgroundProperty, StaticResource("AccentBrush")),
                Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));

            // A radius of 22 on a 44 px square draws a circle.
            AddStyle(Classes<Border>("iconBadge"),
                Set(Layoutable.WidthProperty, 44d),
                Set(Layoutable.HeightProperty, 44d),
                Set(Border.CornerRadiusProperty, new CornerRadius(22, 22, 22, 22)),
                Set(Border.BackgroundProperty, StaticResource("AccentBadgeBrush")),
                Set(Border.BorderBrushProperty, StaticResource("BorderTagBrush")),
                Set(Border.BorderThicknessProperty, new Thickness(1, 1, 1, 1)));

            AddStyle(Classes<Border>("iconBadge", "danger"),
                Set(Border.BackgroundProperty, StaticResource("DangerBadgeBrush")));

            // Child() reaches only direct children, so a Path nested deeper inside the badge keeps
            // its own stroke.
            AddStyle(Classes<Border>("iconBadge").Child().OfType<Path>(),
                Set(Shape.StrokeProperty, StaticResource("AccentBrush")),
                Set(Shape.StrokeThicknessProperty, 2d),
                Set(Shape.StrokeLineCapProperty, PenLineCap.Round),
                Set(Shape.StrokeJoinProperty, PenLineJoin.Round),
                Set(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center),
                Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));

            AddStyle(Classes<Border>("iconBadge", "danger").Child().OfType<Path>(),
                Set(Shape.StrokeProperty, StaticResource("DangerBrush")));

            AddStyle(Classes<Border>("pill"),
                Set(Border.BackgroundProperty, StaticResource("RaisedBrush")),
                Set(Border.BorderBrushProperty, StaticResource("BorderTagBrush")),
                Set(Border.BorderThicknessProperty, new Thickness(1, 1, 1, 1)),
                Set(Border.CornerRadiusProperty, new CornerRadius(7, 7, 7, 7)),
                Set(Decorator.PaddingProperty, new Thickness(8, 3, 8, 3)),
                Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));

            // Descendant() reaches text at any depth inside the pill, which is why the running and
            // blocked variants below use it as well.
            AddStyle(Classes<Border>("pill").Descendant().OfType<TextBlock>(),
                Set(TextBlock.FontSizeProperty, 12d),
                Set(TextBlock.FontWeightProperty, FontWeight.SemiBold),
                Set(TextBlock.ForegroundProperty, StaticResource("TextMutedBrush")));

            AddStyle(Classes<Border>("pill").Descendant().OfType<Ellipse>(),
                Set(Shape.FillProperty, StaticResource("TextMutedBrush")));

            // Both brushes are the same, so the border blends into the fill in the running state.
            AddStyle(Classes<Border>("pill", "running"),
                Set(Border.BackgroundProperty, StaticResource("AccentBadgeBrush")),
                Set(Border.BorderBrushProperty, StaticResource("AccentBadgeBrush")));

            AddStyle(Classes<Border>("pill", "running").Descendant().OfType<TextBlock>(),
                Set(TextBlock.ForegroundProperty, StaticResource("AccentBrush")));

            AddStyle(Classes<Border>("pill", "running").Descendant().OfType<Ellipse>(),
                Set(Shape.FillProperty, StaticResource("AccentBrush")));

            // The blocked state changes only the border, so the pill keeps the RaisedBrush
            // background from the base pill style.
            AddStyle(Classes<Border>("pill", "blocked"),
                Set(Border.BorderBrushProperty, StaticResource("DangerBrush")));

            AddStyle(Classes<Border>("pill", "blocked").Descendant().OfType<TextBlock>(),
                Set(TextBlock.ForegroundProperty, StaticResource("DangerBrush")));

            AddStyle(Classes<Border>("pill", "blocked").Descendant().OfType<Ellipse>(),
                Set(Shape.FillProperty, StaticResource("DangerBrush")));

            AddStyle(Classes<TextBlock>("title"),
                Set(TextBlock.FontFamilyProperty, StaticResource("DisplayFont")),
                Set(TextBlock.FontWeightProperty, FontWeight.Bold),
                Set(TextBlock.FontSizeProperty, 22d),
                Set(TextBlock.LetterSpacingProperty, -0.4));

            AddStyle(Classes<TextBlock>("eyebrow"),
                Set(TextBlock.ForegroundProperty, StaticResource("AccentBrush")),
                Set(TextBlock.FontSizeProperty, 12d),
                Set(TextBlock.FontWeightProperty, FontWeight.SemiBold),
                Set(TextBlock.LetterSpacingProperty, 1d));

            AddStyle(Classes<TextBlock>("cardTitle"),
                Set(TextBlock.FontFamilyProperty, StaticResource("DisplayFont")),
                Set(TextBlock.FontWeightProperty, FontWeight.Bold),
                Set(TextBlock.FontSizeProperty, 16d),
                Set(TextBlock.LetterSpacingProperty, -0.2));

            AddStyle(Classes<TextBlock>("label"),
                Set(TextBlock.FontSizeProperty, 12d),
                Set(TextBlock.FontWeightProperty, FontWeight.SemiBold),
                Set(TextBlock.LetterSpacingProperty, 0.8),
                Set(TextBlock.ForegroundProperty, StaticResource("TextMutedBrush")));

            AddStyle(Classes<TextBlock>("counter"),
                Set(TextBlock.FontFamilyProperty, StaticResource("DisplayFont")),
                Set(TextBlock.FontWeightProperty, FontWeight.Bold),
                Set(TextBlock.FontSizeProperty, 38d),
                Set(TextBlock.LetterSpacingProperty, -0.6),
                Set(TextBlock.ForegroundProperty, StaticResource("AccentBrush")));

            AddStyle(Classes<TextBlock>("counter", "idle"),
                Set(TextBlock.ForegroundProperty, StaticResource("TextMutedBrush")));

            AddStyle(Classes<TextBlock>("secondary"),
                Set(TextBlock.ForegroundProperty, StaticResource("TextSecondaryBrush")));

            AddStyle(Classes<TextBlock>("muted"),
                Set(TextBlock.ForegroundProperty, StaticResource("TextMutedBrush")),
                Set(TextBlock.FontSizeProperty, 13d));

            AddStyle(Classes<TextBlock>("warning"),
                Set(TextBlock.ForegroundProperty, StaticResource("DangerBrush")),
                Set(TextBlock.FontSizeProperty, 13d),
                Set(TextBlock.FontWeightProperty, FontWeight.Medium));

            AddStyle(Classes<TextBlock>("link"),
                Set(TextBlock.ForegroundProperty, StaticResource("AccentBrush")),
                Set(TextBlock.FontWeightProperty, FontWeight.SemiBold),
                Set(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand)));

            // The pseudo-class is passed through Class(), which is how ":pointerover" becomes a
            // state match instead of a class name.
            AddStyle(Classes<TextBlock>("link", ":pointerover"),
                Set(TextBlock.ForegroundProperty, StaticResource("AccentHoverBrush")),
                Set(TextBlock.TextDecorationsProperty, TextDecorations.Underline));

            AddStyle(Selectors.OfType<TextBox>(null),
                Set(Layoutable.MinHeightProperty, 44d),
                Set(TemplatedControl.CornerRadiusProperty, new CornerRadius(10, 10, 10, 10)),
                Set(TextBox.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                Set(TemplatedControl.PaddingProperty, new Thickness(12, 0, 12, 0)));

            AddStyle(Selectors.OfType<NumericUpDown>(null),
                Set(Layoutable.MinHeightProperty, 44d),
                Set(TemplatedControl.CornerRadiusProperty, new CornerRadius(10, 10, 10, 10)),
                Set(NumericUpDown.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                Set(TemplatedControl.FontWeightProperty, FontWeight.SemiBold));

            // Template() reaches parts created by the control template, which a plain descendant
            // selector does not match.
            AddStyle(Selectors.OfType<ButtonSpinner>(null).Template().OfType<RepeatButton>(),
                Set(TemplatedControl.BackgroundProperty, transparent));

            // Rounds only the right-hand corners of the decrease button.
            AddStyle(Selectors.OfType<ButtonSpinner>(null).Template().OfType<RepeatButton>().Name("PART_DecreaseButton")
                    .Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"),
                Set(ContentPresenter.CornerRadiusProperty, new CornerRadius(0, 9, 9, 0)));

            // Mirrors the spinner rounding: the text box part keeps its left corners round and its
            // right corners square, so together the two read as one rounded field.
            AddStyle(Selectors.OfType<NumericUpDown>(null).Template().OfType<TextBox>().Name("PART_TextBox"),
                Set(TemplatedControl.CornerRadiusProperty, new CornerRadius(10, 0, 0, 10)));

            AddStyle(Selectors.OfType<CheckBox>(null),
                Set(TemplatedControl.ForegroundProperty, StaticResource("TextSecondaryBrush")));

            // Shared sizing for the three button variants. Buttons without one of these classes
            // keep Fluent styling.
            AddStyle(Selectors.Or(Classes<Button>("primary"), Classes<Button>("secondary"), Classes<Button>("danger")),
                Set(Layoutable.MinHeightProperty, 44d),
                Set(TemplatedControl.CornerRadiusProperty, new CornerRadius(10, 10, 10, 10)),
                Set(TemplatedControl.PaddingProperty, new Thickness(18, 0, 18, 0)),
                Set(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                Set(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center),
                Set(TemplatedControl.BorderThicknessProperty, new Thickness(1, 1, 1, 1)),
                Set(Control.FocusAdornerProperty, new FuncTemplate<Control>(() => (Control)Build_55(serviceProvider))));

            AddStyle(Classes<Button>("primary"),
                Set(TemplatedControl.BackgroundProperty, StaticResource("AccentBrush")),
                Set(TemplatedControl.BorderBrushProperty, StaticResource("AccentBrush")),
                Set(TemplatedControl.ForegroundProperty, StaticResource("OnAccentBrush")),
                Set(TemplatedControl.FontWeightProperty, FontWeight.Bold));

            // Fluent templates paint hover and pressed states on the inner ContentPresenter, which
            // overrides the Button's own Background. Styling the presenter is what makes these
            // colours show.
            AddStyle(ButtonPresenter("primary", ":pointerover"),
                Set(ContentPresenter.BackgroundProperty, StaticResource("AccentHoverBrush")),
                Set(ContentPresenter.BorderBrushProperty, StaticResource("AccentHoverBrush")),
                Set(ContentPresenter.ForegroundProperty, StaticResource("OnAccentBrush")));

            AddStyle(ButtonPresenter("primary", ":pressed"),
                Set(ContentPresenter.BackgroundProperty, StaticResource("AccentPressedBrush")),
                Set(ContentPresenter.BorderBrushProperty, StaticResource("AccentPressedBrush")),
                Set(ContentPresenter.ForegroundProperty, StaticResource("OnAccentBrush")));

            // With no disabled rule, a disabled primary button would keep the Fluent disabled
            // look. The secondary and danger buttons define none.
            AddStyle(ButtonPresenter("primary", ":disabled"),
                Set(ContentPresenter.BackgroundProperty, StaticResource("RaisedBrush")),
                Set(ContentPresenter.BorderBrushProperty, StaticResource("OutlineBrush")),
                Set(ContentPresenter.ForegroundProperty, StaticResource("TextMutedBrush")));

            AddStyle(Classes<Button>("secondary"),
                Set(TemplatedControl.BackgroundProperty, transparent),
                Set(TemplatedControl.BorderBrushProperty, StaticResource("OutlineBrush")),
                Set(TemplatedControl.ForegroundProperty, StaticResource("TextBrush")),
                Set(TemplatedControl.FontWeightProperty, FontWeight.SemiBold));

            AddStyle(ButtonPresenter("secondary", ":pointerover"),
                Set(ContentPresenter.BackgroundProperty, StaticResource("RaisedBrush")),
                Set(ContentPresenter.BorderBrushProperty, StaticResource("BorderTagBrush")),
                Set(ContentPresenter.ForegroundProperty, StaticResource("TextBrush")));

            AddStyle(ButtonPresenter("secondary", ":pressed"),
                Set(ContentPresenter.BackgroundProperty, StaticResource("SunkenBrush")),
                Set(ContentPresenter.BorderBrushProperty, StaticResource("BorderTagBrush")),
                Set(ContentPresenter.ForegroundProperty, StaticResource("TextBrush")));

            AddStyle(Classes<Button>("danger"),
                Set(TemplatedControl.BackgroundProperty, transparent),
                Set(TemplatedControl.BorderBrushProperty, StaticResource("DangerBrush")),
                Set(TemplatedControl.ForegroundProperty, StaticResource("DangerBrush")),
                Set(TemplatedControl.FontWeightProperty, FontWeight.SemiBold));

            AddStyle(ButtonPresenter("danger", ":pointerover"),
                Set(ContentPresenter.BackgroundProperty, StaticResource("DangerBadgeBrush")),
                Set(ContentPresenter.BorderBrushProperty, StaticResource("DangerBrush")),
                Set(ContentPresenter.ForegroundProperty, StaticResource("DangerBrush")));

            AddStyle(ButtonPresenter("danger", ":pressed"),
                Set(ContentPresenter.BackgroundProperty, StaticResource("SunkenBrush")),
                Set(ContentPresenter.BorderBrushProperty, StaticResource("DangerBrush")),
                Set(ContentPresenter.ForegroundProperty, StaticResource("DangerBrush")));

            // AssetLoader reads the icon from the app's embedded resources and throws if the
            // avares path does not exist, so renaming the asset breaks startup.
            var trayIcon = new TrayIcon {
                Icon = new WindowIcon(AssetLoader.Open(new Uri("avares://AutoMouseMove/Assets/app-icon.ico"))),
                ToolTipText = "Auto Mouse Mover"
            };
            // A click on the icon itself and the Open menu item have separate handlers.
            trayIcon.Clicked += TrayIcon_OnClicked;

            var openMenuItem = new NativeMenuItem { Header = "Open" };
            openMenuItem.Click += OpenMenuItem_OnClick;
            var quitMenuItem = new NativeMenuItem { Header = "Quit" };
            quitMenuItem.Click += QuitMenuItem_OnClick;

            var trayMenu = new NativeMenu();
            trayMenu.Items.Add(openMenuItem);
            // Puts a separator between Open and Quit.
            trayMenu.Items.Add(new NativeMenuItemSeparator());
            trayMenu.Items.Add(quitMenuItem);
            trayIcon.Menu = trayMenu;

            // The icon only appears after it is registered on the application. Calling this again
            // would replace the set rather than add to it.
            TrayIcon.SetIcons(this, new TrayIcons { trayIcon });
        }

        /// <summary>
        /// Setters are added in argument order. Within one style, a later setter for the same
        /// property replaces an earlier one.
        /// </summary>
        private void AddStyle(Selector selector, params SetterBase[] setters) {
            var style = new Style { Selector = selector };
            foreach (var setter in setters) {
                style.Setters.Add(setter);
            }
            Styles.Add(style);
        }

        private static Setter Set(AvaloniaProperty property, object? value) {
            return new Setter(property, value);
        }

        /// <summary>
        /// Resolves the key once, right now. Later changes to the resource do not reach setters
        /// that already hold the value, unlike a dynamic resource. A missing key throws instead of
        /// returning null.
        /// </summary>
        private object? StaticResource(string key) {
            if (TryGetResource(key, null, out var value)) {
                return value;
            }
            throw new KeyNotFoundException($"Static resource '{key}' not found.");
        }

        /// <summary>
        /// Each name is added as a further required class, so the selector matches only elements
        /// that have all of them. With no names it matches every element of type T.
        /// </summary>
        private static Selector Classes<T>(params string[] classes) where T : StyledElement {
            Selector selector = Selectors.OfType<T>(null);
            foreach (var name in classes) {
                selector = selector.Class(name);
            }
            return selector;
        }

        /// <summary>
        /// Targets the PART_ContentPresenter that Fluent's Button template supplies, limited to
        /// buttons that have the class and are in the given state.
        /// </summary>
        private static Selector ButtonPresenter(string buttonClass, string pseudoClass) {
            return Classes<Button>(buttonClass, pseudoClass).Template().OfType<ContentPresenter>().Name("PART_ContentPresenter");
        }
    }
}
