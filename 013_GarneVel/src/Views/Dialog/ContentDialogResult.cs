/*
 * Outcomes a dialog can report: none, primary, secondary or close.
 */
namespace GarneVel.Views.Dialog
{
    public enum ContentDialogResult
    {
        None,
        Primary,
        Secondary,
        Close
    }
}
