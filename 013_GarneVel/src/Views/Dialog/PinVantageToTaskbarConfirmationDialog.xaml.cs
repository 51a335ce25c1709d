/*
 * Shows a confirmation prompt with a title, body text and two buttons, and reports which button
 * was pressed. The static Show method hides any instance still held in _dialog, builds a new one
 * through init-only properties, passes it to WindowHelper.ShowDialog and then returns the static
 * _result. The button handlers write _result and hide the dialog. Because _result and _dialog are
 * static, only the most recently created dialog is tracked, and the constructor resets the result
 * to None so that a dismissal without a button click reports None.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using GarneVel.Utilities;
using Evritra.VantageService.Utilities;

namespace GarneVel.Views.Dialog;

/// <summary>
///   PinVantageToTaskbarConfirmationDialog.xaml 的交互逻辑
/// </summary>
public partial class PinVantageToTaskbarConfirmationDialog : INotifyPropertyChanged
{
    /// <summary>
    /// These backing fields start as empty strings, so assigning an empty string in an initializer
    /// counts as unchanged and raises no change notification.
    /// </summary>
    private readonly string _primaryButtonText = string.Empty;
    private readonly string _secondaryButtonText = string.Empty;
    private readonly string _contentText = string.Empty;

    /// <summary>
    /// Show never assigns these, so they keep their defaults unless a caller sets them: Visible for
    /// the two visibilities and a zero Thickness for the margin.
    /// </summary>
    private Visibility _primaryButtonVisibility;
    private Visibility _secondaryButtonVisibility;
    private Thickness _contentMargin;

    /// <summary>
    /// These are shared by every instance. _result carries the last button choice out to the static
    /// Show, and _dialog lets the static CloseDialog reach the current instance.
    /// </summary>
    private static ContentDialogResult _result;
    private static PinVantageToTaskbarConfirmationDialog? _dialog;

    public PinVantageToTaskbarConfirmationDialog()
    {
        InitializeComponent();
        // Clearing the shared result here stops a new dialog from reporting the previous dialog's
        // choice if it is dismissed without a button.
        _result = ContentDialogResult.None;
        // Application.Current must exist when the dialog is constructed, because its main window
        // becomes the owner.
        this.Owner = Application.Current.MainWindow;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Text of the primary button
    /// </summary>
    public string PrimaryButtonText
    {
        get => _primaryButtonText;
        init
        {
            // Equal text returns early without notifying. For example, ContentText = "" on a new
            // instance matches string.Empty.
            if (_primaryButtonText == value)
            {
                return;
            }
            _primaryButtonText = value;

            OnPropertyChanged(nameof(PrimaryButtonText));
        }
    }

    /// <summary>
    /// Text of the secondary button
    /// </summary>
    public string SecondaryButtonText
    {
        get => _secondaryButtonText;
        init
        {
            if (_secondaryButtonText == value)
            {
                return;
            }
            _secondaryButtonText = value;

            OnPropertyChanged(nameof(SecondaryButtonText));
        }
    }


    public string ContentText
    {
        get => _contentText;
        init
        {
            if (_contentText == value)
            {
                return;
            }
            _contentText = value;

            OnPropertyChanged(nameof(ContentText));
        }
    }

    /// <summary>
    /// Primary button visibility
    /// </summary>
    public Visibility PrimaryButtonVisibility
    {
        get => _primaryButtonVisibility;
        set
        {
            if (value == _primaryButtonVisibility)
            {
                return;
            }

            _primaryButtonVisibility = value;
            OnPropertyChanged(nameof(PrimaryButtonVisibility));
        }
    }

    /// <summary>
    /// Secondary button visibility
    /// </summary>
    public Visibility SecondaryButtonVisibility
    {
        get => _secondaryButtonVisibility;
        set
        {
            if (value == _secondaryButtonVisibility)
            {
                return;
            }

            _secondaryButtonVisibility = value;
            OnPropertyChanged(nameof(SecondaryButtonVisibility));
        }
    }

    /// <summary>
    /// Displayed content margin
    /// </summary>
    public Thickness ContentMargin
    {
        get => _contentMargin;
        set
        {
            if (_contentMargin == value)
            {
                return;
            }

            _contentMargin = value;
            OnPropertyChanged(nameof(ContentMargin));
        }
    }

    public static ContentDialogResult Show(string title, string content, string primaryBtnText, string secondaryBtnText)
    {
        try
        {
            // Hides the previously tracked dialog before _dialog is overwritten, so the old
            // instance is not left showing.
            CloseDialog();

            _dialog = new PinVantageToTaskbarConfirmationDialog()
            {
                Title = title,
                ContentText = content,
                PrimaryButtonText = primaryBtnText,
                SecondaryButtonText = secondaryBtnText
            };

            // The value returned afterwards is whatever a button handler wrote to _result during
            // this call, or None if no button was clicked.
            WindowHelper.ShowDialog(_dialog);
        }
        catch (Exception ex)
        {
            // Exceptions are only logged. Show still returns the current _result rather than
            // propagating the error.
            LogUtil.Logger.Error($"Exception while show PinVantageToTaskbarConfirmation Dialog. ErrMsg: {ex.Message}");
        }
        return _result;
    }

    public static void CloseDialog()
    {
        // Hides rather than closes the window. When no dialog has been created yet, the
        // null-conditional makes this call do nothing.
        _dialog?.Hide();
    }

    /// <summary>
    /// Called when [property changed].
    /// </summary>
    /// <param name="propertyName">Name of the property.</param>
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void ContentDialog_PrimaryButtonClick(object sender, object args)
    {
        // The choice goes into the shared field before the dialog is hidden, so Show can read it
        // once the dialog is dismissed.
        _result = ContentDialogResult.Primary;
        CloseDialog();
    }

    private void ContentDialog_SecondaryButtonClick(object sender, object args)
    {
        // The same pattern as the primary handler, but it reports Secondary.
        _result = ContentDialogResult.Secondary;
        CloseDialog();
    }
}
