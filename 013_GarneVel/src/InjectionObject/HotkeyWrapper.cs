using System.Runtime.InteropServices;
using Evritra.VantageService.Utilities.SerializeUtil;
using GarneVel.InjectionObject.Components.HotkeyWrapper;
using GarneVel.InjectionObject.Components.Shared;

namespace GarneVel.InjectionObject
{
    /// <summary>
    /// vantageAPI.Hotkey: Alt+key presses in the web view reach the web app's "HotKeyDown"
    /// listeners as {"altKey":true,"key":"a"}.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class HotkeyWrapper : EventListener
    {
        internal HotkeyWrapper()
        {
            if (AppConfiguration.Instance.WebAppContainer != null)
            {
                AppConfiguration.Instance.WebAppContainer.WebView2HotKeyDown += OnHotKeyDown;
            }
        }

        internal void OnHotKeyDown(object sender, VantageKeyEventArgs e)
        {
            DispatchEvent("HotKeyDown", SerializeUtil.ToJson(new { altKey = e.AltKey, key = e.Key }));
        }
    }
}

namespace GarneVel.InjectionObject.Components.HotkeyWrapper
{
    public class VantageKeyEventArgs : EventArgs
    {
        public bool AltKey { get; set; }

        public string Key { get; set; }
    }
}
