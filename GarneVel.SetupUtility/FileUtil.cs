using System;
using System.IO;
using Evritra.VantageService.Utilities;

namespace GarneVel.SetupUtility.Utilities
{
    public static class FileUtil
    {
        /// <summary>Copies a file over any existing one, creating the target folder; false on failure.</summary>
        public static bool Copy(string source, string destination)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(destination)));
                File.Copy(source, destination, true);
                return true;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn($"Copy {source} to {destination} failed: {e.Message}");
                return false;
            }
        }
    }
}
