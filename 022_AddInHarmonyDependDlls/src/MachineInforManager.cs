/*
 * Collects hardware and OS identity strings once, when the object is built, and exposes them
 * through read-only properties. The constructor calls InitMachineInfo, which copies firmware-table
 * values and the Windows name and version from the Device helpers into private fields. Nothing
 * refreshes them later, so each property keeps the value read at construction.
 */
using Evritra.VantageService.Utilities.DeviceInformation;
using Evritra.VantageService.Utilities.DeviceInformation.OS;
using Evritra.VantageService.Utilities.DeviceInformation.Smbios;

namespace AddIn_Harmony_DependDlls
{
    public class MachineInforManager
    {
        /// <summary>
        /// Each field starts as an empty string and is overwritten during construction.
        /// </summary>
        private string m_Family = "";
        private string m_Mtm = "";
        private string m_BiosVersion = "";
        private string m_OsName = "";
        private string m_OsFullVersion = "";
        private string m_EvritraSerialNumber = "";

        public MachineInforManager()
        {
            InitMachineInfo();
        }

        public string Family
        {
            get { return m_Family; }
        }

        public string Mtm
        {
            get { return m_Mtm; }
        }

        public string BiosVersion
        {
            get { return m_BiosVersion; }
        }

        public string OsName
        {
            get { return m_OsName; }
        }

        public string OsFullVersion
        {
            get { return m_OsFullVersion; }
        }

        public string EvritraSerialNumber
        {
            get { return m_EvritraSerialNumber; }
        }

        /// <summary>
        /// Runs only from the constructor, so an exception from a Device source propagates and no
        /// instance is created.
        /// </summary>
        private void InitMachineInfo()
        {
            ISmbInfo smBios = Device.Smbios;
            m_Family = smBios.Family;
            m_Mtm = smBios.Mtm;
            m_BiosVersion = smBios.BiosVersion;
            m_EvritraSerialNumber = smBios.EvritraSerialNumber;

            // Read after the firmware values, so an exception there leaves no half-built object to
            // observe.
            IWindowsInfo winOs = Device.Os;
            m_OsName = winOs.OsName;
            m_OsFullVersion = winOs.OsFullVersion;

        }
    }
}
