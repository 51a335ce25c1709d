/*
 * Gives the sixteen module instances in a fixed order, starting with the audio controller and
 * ending with the SIM card.
 */
using System.Collections.Generic;

namespace NormeVik.Core.Modules
{
    public static class AvailableModules
    {
        /// <summary>
        /// This is an expression-bodied property, so each read builds a new list of new module
        /// objects. A caller may change the list or a module's PreScanMessages without affecting
        /// later reads.
        /// </summary>
        public static List<BaseModule> GetAvailableModules => new List<BaseModule>()
        {
            new AudioControllerModule(),
            new BatteryModule(),
            new BluetoothModule(),
            new CPUModule(),
            new FanModule(),
            new WirelessModule(),
            new StorageModule(),
            new DisplayModule(),
            new DisplayInterfaceModule(),
            new VideoCardModule(),
            new WiredEthernetModule(),
            new SensorsModule(),
            new RaidModule(),
            new MotherboardModule(),
            new MemoryModule(),
            new SimCardModule()
        };
    }
}
