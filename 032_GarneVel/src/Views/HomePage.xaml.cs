/*
 * Home page that hosts a web app container and points it at each URL it is given.
 */
using GarneVel.Views;
using Evritra.VantageService.Utilities.LogUtil;
using System.Windows;

namespace GarneVel.Views
{
    /// <summary>
    /// Interaction logic for HomePage.xaml
    /// </summary>
    public partial class HomePage : VantageHomePage
    {
        public HomePage()
        {
            InitializeComponent();
        }

        public override void OnNavigate(string url)
        {
            // A null URL is turned into an empty string.
            this.WebAppContainer.NavigationUrl = url ?? string.Empty;
        }
    }
}
