/*
 * WPF page base whose overridable OnNavigate does nothing by default; AppConfiguration stores one
 * as HomePage.
 */
using System.Windows.Controls;

namespace GarneVel.Views
{
    public  class VantageHomePage: Page
    {
        public virtual void OnNavigate(string url)
        {
        }
    }
}
