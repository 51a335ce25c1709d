using System;
using System.IO;
using System.Text.RegularExpressions;
using Evritra.VantageService.Utilities;

namespace GarneVel.Dependency
{
    internal sealed class AppxSvcVersionDetector : IAppVersionDetector
    {
        public string GetAppVersion()
        {
            try
            {
                string currentDirectory = AppDomain.CurrentDomain.BaseDirectory;
                if (!string.IsNullOrEmpty(currentDirectory))
                {
                    DirectoryInfo appWholeDir = new DirectoryInfo(currentDirectory);

                    if (appWholeDir.Parent != null)
                    {
                        // The folder is resolved against the parent of the base directory, so it
                        // sits next to the app folder rather than inside it.
                        string appdependencyPath = Path.Combine(appWholeDir.Parent.FullName, "DeployAssistant\\VantageService\\");
                        DirectoryInfo appAssistantDir = new DirectoryInfo(appdependencyPath);
                        FileInfo[] cabFiles = appAssistantDir.GetFiles("VantageService*.cab", SearchOption.TopDirectoryOnly);
                        foreach (FileInfo cabFile in cabFiles)
                        {
                            // The wildcard also matches names with no version, so this stricter
                            // check is needed. The first listed match wins:
                            // VantageService.1.2.3.4.cab yields 1.2.3.4.
                            if (Regex.IsMatch(cabFile.Name, @"VantageService(\.\d+){4}\.cab"))
                            {
                                Regex r = new Regex(@"(\d+\.){3}\d+");
                                return r.Match(cabFile.Name).Value;
                            }
                        }
                    }
                }
                else
                {
                    LogUtil.Logger.Error("BaseDirectory is null or empty.");
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"Exception while GetAppxSvcVersion. Msg: {e.Message}");
            }

            return "0.0.0.0";
        }
    }
}
