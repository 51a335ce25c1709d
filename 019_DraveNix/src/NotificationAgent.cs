namespace DraveNix
{
    /// <summary>
    /// Toasts of the smart-lock addin, queued through the messaging addin.
    /// </summary>
    public static class NotificationAgent
    {
        public static void ToastOnEnrolled()
        {
            ToastMessageAgent.ShowToast("DraveNix", "SmartLockEnrolled");
        }
    }
}
