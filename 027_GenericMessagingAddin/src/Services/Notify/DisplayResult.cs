/*
 * Display outcomes; Unknown is zero, so it is the default value.
 */
namespace GenericMessagingAddin.Services.Notify
{
    public enum DisplayResult
    {
        Unknown,
        Invalid,
        Displayed,
        DisplayedAndClicked,
        DisplayedAndDismissed,
        Error,
        Canceled
    }
}
