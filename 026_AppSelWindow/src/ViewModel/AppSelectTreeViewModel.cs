using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using AppSelWindow.Model.Item;
using AppSelWindow.Model.UAPApp;
using AppSelWindow.View;

namespace AppSelWindow.ViewModel
{
    /// <summary>
    /// The picker's data: the Start Menu tree, filled while the walk runs, and the store apps.
    /// The models load on worker threads; what the view binds to changes on its own thread.
    /// </summary>
    public class AppSelectTreeViewModel : BaseViewMode
    {
        private bool isEnabled;
        private List<Item> items = new List<Item>();
        private string storeAppsName;

        public List<Item> Items
        {
            get { return items; }
            private set
            {
                items = value;
                OnPropertyChanged("Items");
            }
        }

        public ObservableCollection<PackageView> Packages => UAPAppSelectorModel.Instance.Packages;

        public string StoreAppsName
        {
            get { return storeAppsName; }
            private set
            {
                storeAppsName = value;
                OnPropertyChanged("StoreAppsName");
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public void UpdateDirectoryItem(DirectoryItem directoryItem, bool completed)
        {
            var current = new List<Item>(directoryItem.Items);
            Application.Current.Dispatcher.Invoke(() => Items = current);
        }

        public void LoadApps()
        {
            Task.Run(() => DesktopAppSelectorModel.Instance.LoadApps(this));
            Task.Run(() =>
            {
                if (UAPAppSelectorModel.Instance.LoadApps())
                {
                    Application.Current.Dispatcher.Invoke(() => StoreAppsName = UAPAppSelectorModel.Instance.GetDirectoryItem().Name);
                }
            });
        }
    }
}
