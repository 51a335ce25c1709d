/*
 * Reports whether Office appears to be installed by checking whether any of four Office
 * applications has a registered COM ProgID.
 */
using System;
using Evritra.VantageService.Utilities.LogUtil;

namespace GenericMessagingAddin.Utilities
{
    public class OfficeCheckHelper
    {
        public static bool IfOfficeInstalled()
        {
            // Checks stop at the first component found, in the order Word, Excel, Outlook,
            // PowerPoint.
            return SafeCheckOfficeComponent(OfficeProgIds.Word) ||
                   SafeCheckOfficeComponent(OfficeProgIds.Excel) ||
                   SafeCheckOfficeComponent(OfficeProgIds.Outlook) ||
                   SafeCheckOfficeComponent(OfficeProgIds.PowerPoint);
        }

        /// <summary>
        /// GetTypeFromProgID returns null for a ProgID that is not registered, and any exception is
        /// logged and counted as not installed.
        /// </summary>
        private static bool SafeCheckOfficeComponent(string progId)
        {
            try
            {
                var type = Type.GetTypeFromProgID(progId);
                return type != null;
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"check {progId} error: {ex.Message}");
                return false;
            }
        }
    }
}
