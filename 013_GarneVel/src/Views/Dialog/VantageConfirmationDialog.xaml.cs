/*
 * Shows a modal confirmation prompt with an optional icon, up to two labelled buttons and a close
 * button, and returns the choice as a ContentDialogResult. The static Show method hides any
 * instance still held in _dialog, then builds a new one whose icon, margin and button visibilities
 * are derived from its arguments. It shows that instance modally and returns the static _result.
 * Each of the three click handlers writes a different result into that shared field and then hides
 * the dialog through CloseDialog. Because the result and the current instance are static, only the
 * latest dialog is tracked.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using GarneVel.Utilities;
using Evritra.VantageService.Utilities;

namespace GarneVel.Views.Dialog;

/// <summary>
///     VantageConfirmationDialog.xaml 的交互逻辑
/// </summary>
public partial class VantageConfirmationDialog : INotifyPropertyChanged
{
    /// <summary>
    /// These start empty, so an init that assigns an empty string is treated as unchanged and
    /// raises no notification.
    /// </summary>
    private readonly string _primaryButtonText = string.Empty;
    private readonly string _secondaryButtonText = string.Empty;
    private readonly string _contentText = string.Empty;

    private Visibility _iconVisibility;
    private Visibility _primaryButtonVisibility;
    private Visibility _secondaryButtonVisibility;
    private Thickness _contentMargin;

    /// <summary>
    /// These are shared by all instances. Show reads _result after the dialog ends, and CloseDialog
    /// hides whichever instance _dialog holds.
    /// </summary>
    private static ContentDialogResult _result;
    private static VantageConfirmationDialog? _dialog;

    /// <summary>
    ///     Initializes a new instance of the <see cref="VantageConfirmationDialog" /> class.
    /// </summary>
    public VantageConfirmationDialog()
    {
        InitializeComponent();
        // Resetting to None means a dialog dismissed without any of the three buttons reports None
        // rather than an earlier choice.
        _result = ContentDialogResult.None;
        // The constructor runs before the object initializer in Show, so the owner is already set
        // when CenterOwner is applied there. Application.Current must not be null at this point.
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
            // Unchanged text skips both the assignment and the notification.
            if(_primaryButtonText == value)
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
            if(_contentText == value)
            {
                return;
            }

            _contentText = value;

            OnPropertyChanged(nameof(ContentText));
        }
    }

    /// <summary>
    /// Icon visibility
    /// </summary>
    public Visibility IconVisibility
    {
        get => _iconVisibility;
        set
        {
            // Notifies only on a real change. Show sets this from showIcon, so a true flag changes
            // it from the default Visible to Visible and raises nothing.
            if (_iconVisibility == value)
            {
                return;
            }

            _iconVisibility = value;
            OnPropertyChanged(nameof(IconVisibility));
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
            // No name is passed here; CallerMemberName supplies "ContentMargin".
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Shows the vantage confirmation dialog.
    /// </summary>
    /// <param name="title">The title.</param>
    /// <param name="content">The content.</param>
    /// <param name="primaryBtnText">The primary button text.</param>
    /// <param name="secondaryBtnText">The secondary button text.</param>
    /// <param name="showIcon">if set to <c>true</c> [show icon].</param>
    public static ContentDialogResult Show(string title, string content, string primaryBtnText, string secondaryBtnText, bool showIcon = false)
    {
        try
        {
            // Any earlier dialog still referenced by _dialog is hidden before the field is
            // replaced.
            CloseDialog();

            // The icon flag decides two things at once. With showIcon true the icon is shown and
            // the margin is zero; otherwise the icon is collapsed and the text is indented 50
            // units on the left. A button whose text is null or empty is collapsed, so passing ""
            // as secondaryBtnText leaves only the primary button.
            _dialog = new VantageConfirmationDialog()
            {
                Title = title,
                ContentText = content,
                PrimaryButtonText = primaryBtnText,
                SecondaryButtonText = secondaryBtnText,
                IconVisibility = showIcon? Visibility.Visible : Visibility.Collapsed,
                ContentMargin =  showIcon? new Thickness(0,0,0,0) :new Thickness(50,0,0,0),
                PrimaryButtonVisibility = string.IsNullOrEmpty(primaryBtnText) ? Visibility.Collapsed : Visibility.Visible,
                SecondaryButtonVisibility = string.IsNullOrEmpty(secondaryBtnText) ? Visibility.Collapsed : Visibility.Visible,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };

            // After this returns, _result holds the value written by whichever handler ran, or
            // None.
            _dialog.ShowDialog();
        }
        catch (Exception ex)
        {
            // Failures are logged, not rethrown, and the caller still receives the current
            // _result.
            LogUtil.Logger.Error($"Exception while show VantageConfirmation Dialog. ErrMsg: {ex.Message}");
        }
        return _result;
    }

    /// <summary>
    /// Closes the dialog.
    /// </summary>
    public static void CloseDialog()
    {
        // Hides rather than closes. The call does nothing when no dialog has been created yet.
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
        // The result is stored before hiding so that Show can return it.
        _result = ContentDialogResult.Primary;
        CloseDialog();
    }

    private void ContentDialog_SecondaryButtonClick(object sender, object args)
    {
        _result = ContentDialogResult.Secondary;
        CloseDialog();
    }

    private void CloseBtn_OnClick(object sender, RoutedEventArgs e)
    {
        // The close button reports Close, which is distinct from the None left by a dismissal that
        // uses no button.
        _result = ContentDialogResult.Close;
        CloseDialog();
    }
}
