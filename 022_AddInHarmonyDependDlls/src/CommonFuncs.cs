/*
 * Static helpers that check whether a given package is installed for the current user, choose a
 * link target from that check, and read the user's top preferred language.
 */
using System;
using System.Linq;
using Windows.Management.Deployment;
using Windows.System.UserProfile;

namespace AddIn_Harmony_DependDlls
{
    public class CommonFuncs
    {
        public static bool isVantageInstall()
        { 
            // An empty user security ID makes this query search the packages of the current user
            // only.
            var packages = new PackageManager().FindPackagesForUser(string.Empty, "E046963F.EvritraCompanion_k1h2ywk1493x8");
            return packages.Any();
        }
        public static string getHyperlinkUrl()
        {
            // Each call runs the package query again; the result is not cached.
            if(CommonFuncs.isVantageInstall())
                return "evritra-vantage3:device";
            else
                return "ms-windows-store://pdp/?ProductId=9WZDNCRFJ4MV";
            
        }
        public static string getPreferredLanguage()
        {
            // Falls back to "en" when the preference list is empty.
            var preferredLanguage = GlobalizationPreferences.Languages.FirstOrDefault()?.ToLower() ?? "en";
            return preferredLanguage;
        }
        
    }
}
