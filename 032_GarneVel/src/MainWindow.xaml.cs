/*
 * Main window that creates the home page, hands navigation content to its frame and hides the
 * splash animation when asked.
 */
using GarneVel.Views;
using System.Windows;
using System.Windows.Controls;

namespace GarneVel
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : VantageMainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        public override VantageHomePage CreateHomePageInstance()
        {
            return new HomePage();
        }

        public override bool OnNavigate(object content)
        {
            // Passes on the frame's result, so false means the navigation was cancelled.
            return frameNavigation.Navigate(content);
        }

        public override void HideSplashAnimation()
        {
            // Collapsed rather than Hidden, so the animation also gives up its layout space.
            splashAnimation.Visibility = Visibility.Collapsed;
        }
    }
}
