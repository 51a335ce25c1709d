/*
 * Saves and restores the main window's position, size and state through an attached property.
 * Setting Save to true on a Window creates a helper that subscribes to Initialized, Loaded and
 * Closing. Initialized restores the last saved bounds from the settings store, and Loaded moves
 * the window to a fallback placement when it lands on no screen. Closing writes the restore bounds
 * and state back. The helper is kept alive only by those event subscriptions.
 */
using Evritra.VantageService.Utilities;
using GarneVel.Features.Storage;
using System;
using System.Windows;

namespace GarneVel.Utilities
{
    public class MainWindowSettingsHelper
    {
        /// <summary>
        /// The change callback attaches a helper only for a Window and a true value. Save must be
        /// set before the window raises Initialized, for example in XAML, or no restore happens.
        /// </summary>
        public static readonly DependencyProperty SaveProperty = DependencyProperty.RegisterAttached("Save", typeof(bool), typeof(MainWindowSettingsHelper), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnSaveInvalidated)));

        private readonly Window _mainWnd;

        /// <summary>
        /// Stored as JSON under the "Settings" section with the "MainWindowSettings" key.
        /// </summary>
        private class MainWindowSettings : Evritra.VantageService.Utilities.SerializeUtil.Serialization<MainWindowSettings>
        {
            public double Left { get; init; }
            public double Top { get; init; }
            public double Width { get; init; }
            public double Height { get; init; }
            public WindowState State { get; init; }
        }

        public static void SetSave(DependencyObject dependencyObject, bool enabled)
        {
            dependencyObject.SetValue(SaveProperty, enabled);
        }

        /// <summary>
        /// Prefers the screen that contains the window's center, then any screen that contains one
        /// of its four corners, and returns null when none does. Coordinates are truncated to int.
        /// Example: a window at (-2000,-2000) sized 800x600 on a single 1920x1080 screen at the
        /// origin has its center at (-1600,-1700) and no corner inside, so the result is null.
        /// </summary>
        private static System.Windows.Forms.Screen PickScreen(Point ptLeftTop, Point ptRightBottom)
        {
            Point ptCenter = new Point((ptLeftTop.X + ptRightBottom.X) / 2, (ptLeftTop.Y + ptRightBottom.Y) / 2);

            // first check whether the center point is visible
            foreach (var screen in System.Windows.Forms.Screen.AllScreens)
            {
                if (screen.Bounds.Contains((int)ptCenter.X, (int)ptCenter.Y))
                {
                    return screen;
                }
            }

            // then judge whether the four vertex is visible
            foreach (var screen in System.Windows.Forms.Screen.AllScreens)
            {
                if (screen.Bounds.Contains((int)ptLeftTop.X, (int)ptLeftTop.Y) ||
                screen.Bounds.Contains((int)ptLeftTop.X, (int)ptRightBottom.Y) ||
                screen.Bounds.Contains((int)ptRightBottom.X, (int)ptLeftTop.Y) ||
                screen.Bounds.Contains((int)ptRightBottom.X, (int)ptRightBottom.Y))
                {
                    return screen;
                }
            }

            return null;
        }

        private static void OnSaveInvalidated(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if ((dependencyObject is Window mainWndl) && (bool)e.NewValue)
            {
                MainWindowSettingsHelper helper = new MainWindowSettingsHelper(mainWndl);
                helper.Attach();
            }
        }

        public MainWindowSettingsHelper(Window mainWnd)
        {
            _mainWnd = mainWnd;
        }

        private void Attach()
        {
            _mainWnd.Initialized += MainWnd_Initialized;
            _mainWnd.Closing += MainWnd_Closing;
            _mainWnd.Loaded += MainWnd_Loaded;
        }

        /// <summary>
        /// Runs before the window is shown. When no setting is stored, the window keeps its
        /// declared size and position. Malformed JSON is logged and ignored.
        /// </summary>
        private void MainWnd_Initialized(object sender, EventArgs e)
        {
            try
            {
                object jsonStr = SettingsAgent.GetValue("Settings", "MainWindowSettings");
                if (jsonStr != null)
                {
                    var settings = MainWindowSettings.FromJson(jsonStr.ToString());
                    _mainWnd.Left = settings.Left;
                    _mainWnd.Top = settings.Top;
                    _mainWnd.Width = settings.Width;
                    _mainWnd.Height = settings.Height;
                    _mainWnd.WindowState = settings.State;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while trying to restore main window settings. ErrMsg: {ex.Message}");
            }
        }

        private void MainWnd_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // RestoreBounds gives the normal-state size even while the window is maximized or
                // minimized, and the state is saved separately. A window closed while minimized is
                // therefore restored minimized.
                SettingsAgent.SetValue("Settings", "MainWindowSettings", new MainWindowSettings
                {
                    Left = _mainWnd.RestoreBounds.Left,
                    Top = _mainWnd.RestoreBounds.Top,
                    Width = _mainWnd.RestoreBounds.Width,
                    Height = _mainWnd.RestoreBounds.Height,
                    State = _mainWnd.WindowState,
                }.ToJson());
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while trying to save main window settings. ErrMsg: {ex.Message}");
            }
        }

        /// <summary>
        /// Maps the window origin and the origin plus the restore size to screen coordinates, so
        /// they can be compared with Screen.Bounds in the same units.
        /// </summary>
        private void MainWnd_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Point ptLeftTop = new Point(0, 0);
                Point ptRightBottom = new Point(_mainWnd.RestoreBounds.Width, _mainWnd.RestoreBounds.Height);
                ptLeftTop = _mainWnd.PointToScreen(ptLeftTop);
                ptRightBottom = _mainWnd.PointToScreen(ptRightBottom);

                // When the saved position is off every screen, the window is set to 600x600 at the
                // origin and then maximized, so 600x600 becomes its restore size.
                if (PickScreen(ptLeftTop, ptRightBottom) == null)  // no screen was picked, put it to left corner
                {
                    _mainWnd.Left = 0;
                    _mainWnd.Top = 0;
                    _mainWnd.Width = 600;
                    _mainWnd.Height = 600;
                    _mainWnd.WindowState = WindowState.Maximized;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while trying to adjust main window postion. ErrMsg: {ex.Message}");
            }
        }
    }
}
