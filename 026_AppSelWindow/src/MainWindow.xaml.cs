using System.Windows;
using AppSelWindow.AppSelectInterface;
using AppSelWindow.Model.Item;
using AppSelWindow.Model.UAPApp;
using AppSelWindow.View;
using AppSelWindow.ViewModel;

namespace AppSelWindow
{
    /// <summary>
    /// The picker: desktop apps from the Start Menu on one tab, store apps on the other. OK takes
    /// the selected program of the shown tab; closing any other way is a cancel.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow(AppSelectTreeViewModel viewModel)
        {
            InitializeComponent();
            Output = Program.FormatSelection(string.Empty, string.Empty, AppType.Desktop, string.Empty, string.Empty, System.Windows.Forms.DialogResult.Cancel);
            OkButton.Content = UAPAppSelectorModel.Instance.StrOK ?? OkButton.Content;
            CancelButton.Content = UAPAppSelectorModel.Instance.StrCancel ?? CancelButton.Content;
            DataContext = viewModel;
            viewModel.LoadApps();
        }

        /// <summary>
        /// What the program prints when the window has closed.
        /// </summary>
        public string Output { get; private set; }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            if (Tabs.SelectedIndex == 0 && DesktopTree.SelectedItem is FileItem file)
            {
                Output = Program.FormatSelection(file.Name, file.Path, file.Type, string.Empty, string.Empty, System.Windows.Forms.DialogResult.OK);
            }
            else if (Tabs.SelectedIndex == 1 && StoreList.SelectedItem is PackageView package)
            {
                Output = Program.FormatSelection(package.DisplayName, package.AppUserModelId, AppType.UAP, package.FullName, string.Empty, System.Windows.Forms.DialogResult.OK);
            }
            else
            {
                return;
            }
            Close();
        }

        /// <summary>
        /// Cancel, or Esc through IsCancel: the window closes with the cancel result set at start.
        /// </summary>
        private void OnCancel(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
