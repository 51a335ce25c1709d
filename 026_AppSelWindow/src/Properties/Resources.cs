using System.Globalization;
using System.Resources;

namespace AppSelWindow.Properties
{
    /// <summary>
    /// The strings of Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static readonly ResourceManager resourceManager =
            new ResourceManager("AppSelWindow.Properties.Resources", typeof(Resources).Assembly);

        internal static string strstoreapp => resourceManager.GetString("strstoreapp", CultureInfo.CurrentUICulture);
    }
}
