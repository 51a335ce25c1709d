/*
 * Shows a modal dialog with a title, a message and two buttons, and returns which button was
 * chosen. Show hides any dialog still tracked, builds a new one through the private constructor
 * with init-only texts, and blocks in ShowDialog. The button handlers store the choice in the
 * static _result and hide the dialog, and Show then returns that value. Because _result and
 * _dialog are static, one dialog is tracked at a time, and each construction resets the result to
 * None.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Evritra.VantageService.Utilities;
using GarneVel.Resources;

namespace GarneVel.Views.Dialog;

public partial class ConsentDialog : Window, INotifyPropertyChanged
{
    private readonly string _primaryButtonText = string.Empty;
    private readonly string _secondaryButtonText = string.Empty;
    private readonly string _contentText = string.Empty;
    /// <summary>
    /// Shared by Show and the button handlers; it stays None when the dialog ends without a button
    /// click, for example through the title bar close.
    /// </summary>
    private static ContentDialogResult _result;
    private static ConsentDialog _dialog;

    public event PropertyChangedEventHandler? PropertyChanged;

    private ConsentDialog()
    {
        InitializeComponent();
        _result = ContentDialogResult.None;
        // Making the main window the owner keeps the dialog above that window.
        this.Owner = Application.Current.MainWindow;
    }

    public string PrimaryButtonText
    {
        get => this._primaryButtonText;
        // Init-only, so the text can be set only in the object initializer in Show; the change
        // notification lets any binding on the property pick up the value.
        init
        {
            if (this._primaryButtonText == value)
            {
                return;
            }

            this._primaryButtonText = value;
            this.OnPropertyChanged();
        }
    }

    public string SecondaryButtonText
    {
        get => this._secondaryButtonText;
        init
        {
            if (this._secondaryButtonText == value)
            {
                return;
            }

            this._secondaryButtonText = value;
            this.OnPropertyChanged();

        }
    }

    public string ContentText
    {
        get => this._contentText;
        init
        {
            if (this._contentText == value)
            {
                return;
            }

            this._contentText = value;
            this.OnPropertyChanged();
        }
    }

    public static ContentDialogResult Show(string title, string content, string primaryBtnText, string secondaryBtnText)
    {
        try
        {
            // Hides a dialog still held in the static field before the field is replaced by the
            // new one.
            CloseDialog();

            _dialog = new ConsentDialog()
            {
                Title = title,
                ContentText = content,
                PrimaryButtonText = primaryBtnText,
                SecondaryButtonText = secondaryBtnText,
            };
            _dialog.ShowDialog();
        }
        catch (Exception e)
        {
            LogUtil.Logger.Error(e.Message);
        }
        // If building or showing throws, the error is logged and whatever _result holds is
        // returned, which is None once the constructor has run.
        return _result;
    }

    public static void CloseDialog()
    {
        _dialog?.Hide();
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null!)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void ContentDialog_PrimaryButtonClick(object sender, object args)
    {
        _result = ContentDialogResult.Primary;
        CloseDialog();
    }

    private void ContentDialog_SecondaryButtonClick(object sender, object args)
    {
        _result = ContentDialogResult.Secondary;
        CloseDialog();
    }
}
