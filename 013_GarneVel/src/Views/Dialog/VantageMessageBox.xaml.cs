/*
 * Shows a modal message box with a caption, message text, an optional system icon and a button set
 * chosen from MessageBoxButton, and returns the pressed button as a MessageBoxResult. Show
 * constructs an instance, shows it modally and reads its Result property after it closes. The
 * constructor fills in the text and title, then lays out the icon and the buttons. Once the native
 * window exists, a window-procedure hook reapplies the theme whenever Windows reports a change to
 * its colour settings. Each button handler stores its result and closes the window.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using GarneVel.Utilities;
using GarneVel.Resources;
using Evritra.VantageService.Utilities;

namespace GarneVel.Views.Dialog;

public partial class VantageMessageBox
{
    private const string DefaultOkButtonText = "_Cancel";
    private const string DefaultYesButtonText = "_Yes";
    private const string DefaultNoButtonText = "_No";
    private const string DefaultCancelButtonText = "_Cancel";

    /// <summary>
    ///     Initializes a new instance of the <see cref="VantageMessageBox" /> class.
    /// </summary>
    internal VantageMessageBox(string message, string caption, MessageBoxButton button, MessageBoxImage image)
    {
        InitializeComponent();
        BodyTxtBlock.Text = message;
        Title = caption;
        // The image starts collapsed so that MessageBoxImage.None leaves no empty slot.
        // DisplayImage makes it visible for every other value.
        MsgBoxImage.Visibility = Visibility.Collapsed;

        DisplayImage(image);
        DisplayButtons(button);
    }

    /// <summary>
    ///     Gets or sets the result.
    /// </summary>
    /// <value>The result.</value>
    public MessageBoxResult Result { get; set; }

    /// <summary>
    ///     Shows specified message.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="caption">The caption.</param>
    /// <param name="button">The button.</param>
    /// <param name="image">The image.</param>
    public static MessageBoxResult Show(string message, string caption, MessageBoxButton button, MessageBoxImage image)
    {
        VantageMessageBox msgBox = new VantageMessageBox(message, caption, button, image);
        // ShowDialog blocks until the window closes, so Result is read only after a handler has
        // had the chance to set it.
        msgBox.ShowDialog();
        // If the window is closed without a button, for example from the title bar, Result still
        // holds its default, MessageBoxResult.None.
        return msgBox.Result;
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        // The HwndSource exists only once the native window has been created. That is why the hook
        // and the first theme pass run here rather than in the constructor.
        if (PresentationSource.FromVisual(this) is HwndSource source)
        {
            source.AddHook(WndProc);
            ThemeManager.Instance.ApplyTheme(this);
        }
    }

    private IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        // 0x1A is the Win32 WM_SETTINGCHANGE message. When lParam is non-zero, it points to a
        // string that names the area of settings that changed.
        const int WM_SETTINGCHANGE = 0x0001A;
        if (msg == WM_SETTINGCHANGE)
        {
            // The zero check keeps PtrToStringAuto from reading a null pointer. The
            // case-insensitive match on ImmersiveColorSet picks out colour-scheme changes, such as
            // a switch between light and dark modes.
            if (lParam != IntPtr.Zero && "ImmersiveColorSet".Equals(System.Runtime.InteropServices.Marshal.PtrToStringAuto(lParam), StringComparison.InvariantCultureIgnoreCase))
            {
                // Check if the theme has changed
                 ThemeManager.Instance.ApplyTheme(this);
            }
        }
        // handled is left false, so the message continues through normal processing after this
        // hook.
        return IntPtr.Zero;
    }

    /// <summary>
    ///     Displays the buttons.
    /// </summary>
    /// <param name="button">The button.</param>
    private void DisplayButtons(MessageBoxButton button)
    {
        // Each case takes its labels from resources, shows the buttons it needs, collapses the
        // others and focuses the first one. For example, YesNoCancel shows Yes, No and Cancel with
        // Yes focused. A value outside these four cases changes nothing and leaves the buttons as
        // the markup defines them.
        switch (button)
        {
            case MessageBoxButton.OK:
                OKBtn.Content = GarneVel.Resources.Resources.MsgBoxOkBtnTxt;
                OKBtn.Visibility = Visibility.Visible;
                OKBtn.Focus();
                YesBtn.Visibility = Visibility.Collapsed;
                NoBtn.Visibility = Visibility.Collapsed;
                CancelBtn.Visibility = Visibility.Collapsed;
                break;
            case MessageBoxButton.OKCancel:
                OKBtn.Content = GarneVel.Resources.Resources.MsgBoxOkBtnTxt;
                OKBtn.Visibility = Visibility.Visible;
                OKBtn.Focus();
                CancelBtn.Content = GarneVel.Resources.Resources.MsgBoxCancelBtnTxt;
                CancelBtn.Visibility = Visibility.Visible;
                YesBtn.Visibility = Visibility.Collapsed;
                NoBtn.Visibility = Visibility.Collapsed;
                break;
            case MessageBoxButton.YesNo:
                YesBtn.Content = GarneVel.Resources.Resources.MsgBoxYesBtnTxt;
                YesBtn.Visibility = Visibility.Visible;
                YesBtn.Focus();
                NoBtn.Content = GarneVel.Resources.Resources.MsgBoxNoBtnTxt;
                NoBtn.Visibility = Visibility.Visible;
                OKBtn.Visibility = Visibility.Collapsed;
                CancelBtn.Visibility = Visibility.Collapsed;
                break;
            case MessageBoxButton.YesNoCancel:
                YesBtn.Content = GarneVel.Resources.Resources.MsgBoxYesBtnTxt;
                YesBtn.Visibility = Visibility.Visible;
                YesBtn.Focus();
                NoBtn.Content = GarneVel.Resources.Resources.MsgBoxNoBtnTxt;
                NoBtn.Visibility = Visibility.Visible;
                CancelBtn.Content = GarneVel.Resources.Resources.MsgBoxCancelBtnTxt;
                CancelBtn.Visibility = Visibility.Visible;
                OKBtn.Visibility = Visibility.Collapsed;
                break;
        }
    }

    /// <summary>
    ///     Displays the image.
    /// </summary>
    /// <param name="image">The image.</param>
    private void DisplayImage(MessageBoxImage image)
    {
        // With None the image stays collapsed, as the constructor left it.
        if (image == MessageBoxImage.None)
            return;

        Icon msgIcon;

        // MessageBoxImage has aliases that share values, so Warning takes the Exclamation branch,
        // Stop and Hand take the Error branch, and Asterisk takes the Information branch. Any
        // other value falls back to the information icon.
        if (image == MessageBoxImage.Exclamation)
            msgIcon = SystemIcons.Exclamation;
        else if (image == MessageBoxImage.Error)
            msgIcon = SystemIcons.Hand;
        else if (image == MessageBoxImage.Information)
            msgIcon = SystemIcons.Information;
        else if (image == MessageBoxImage.Question)
            msgIcon = SystemIcons.Question;
        else
            msgIcon = SystemIcons.Information;

        // The System.Drawing icon passes through ToImageSource to become the source of the WPF
        // image control, which is then shown.
        MsgBoxImage.Source = msgIcon.ToImageSource();
        MsgBoxImage.Visibility = Visibility.Visible;
    }

    private void OKBtn_Click(object sender, RoutedEventArgs e)
    {
        // Result is set before Close so that Show can read it after ShowDialog returns. The other
        // three handlers follow the same pattern.
        Result = MessageBoxResult.OK;
        Close();
    }

    private void CancelBtn_Click(object sender, RoutedEventArgs e)
    {
        Result = MessageBoxResult.Cancel;
        Close();
    }

    private void YesBtn_Click(object sender, RoutedEventArgs e)
    {
        Result = MessageBoxResult.Yes;
        Close();
    }

    private void NoBtn_Click(object sender, RoutedEventArgs e)
    {
        Result = MessageBoxResult.No;
        Close();
    }
}
