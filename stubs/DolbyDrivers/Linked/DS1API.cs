// Stand-in for the Dolby DS1 COM coclass and the DDPASL interop types 044's interfaces name but do not hold
// (DS1API, IDolbyDS1APICallback, DS1APITechnology, DS1PatchValueUnion, GraphicEQData); compiled into 044, which
// holds IDolbyDS1PCAPI. DS1API answers from DolbyDriverState when "Driver" is DS1, else its creation fails as an
// unregistered COM class does. Members 044 never calls fail as an unimplemented COM method does.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DolbyStandIn;

namespace DDPASL
{
    public enum DS1APITechnology
    {
        DS1_TECHNOLOGY_VOLUME_LEVELER,
        DS1_TECHNOLOGY_DIALOG_ENHANCER,
        DS1_TECHNOLOGY_SURROUND_VIRTUALIZER,
        DS1_TECHNOLOGY_GRAPHIC_EQ
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct DS1PatchValueUnion
    {
        public __MIDL___MIDL_itf_DS1PCAPI_0001_0072_0001 value;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct GraphicEQData
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public int[] levels;
    }

    public interface IDolbyDS1APICallback
    {
        void OnActiveProfileChange([In] int profileID);
        void OnProfileDirtyStateChange([In] int dirtyState);
        void OnProfileEQDirtyStateChange([In] int eqDirtyState);
        void OnEnableStateChange([In] int onElseOff);
        void OnCustomProfileTableChange();
        void OnTechnologyControlChange([In] DS1APITechnology technology, [In] uint control);
        void OnSimplePatchValueChange([In] ref DS1PatchValueUnion pPatchValue);
        void OnGraphicEQChange([In] ref GraphicEQData pGraphicData);
    }

    public class DS1API : IDolbyDS1PCAPI
    {
        private static readonly List<IDolbyDS1APICallback> Callbacks = new List<IDolbyDS1APICallback>();

        public DS1API()
        {
            if (!DolbyDriverState.IsInstalled("DS1"))
                throw DolbyDriverState.NotInstalled("DS1");
        }

        public void Initialize() { }

        public void RegisterChangeNotifications(IDolbyDS1APICallback pIAPICallback)
        {
            lock (Callbacks) Callbacks.Add(pIAPICallback);
        }

        public void UnregisterChangeNotifications()
        {
            lock (Callbacks) Callbacks.Clear();
        }

        public void GetActiveProfile(out int pProfileID) => pProfileID = DolbyDriverState.Profile;

        public void SetActiveProfile(int profileID)
        {
            DolbyDriverState.Profile = profileID;
            lock (Callbacks) Callbacks.ForEach(c => c.OnActiveProfileChange(profileID));
        }

        public void GetDolbyEnable(out int pDolbyEnable) => pDolbyEnable = DolbyDriverState.Enabled ? 1 : 0;

        public void SetDolbyEnable(int DolbyEnable)
        {
            DolbyDriverState.Enabled = DolbyEnable != 0;
            lock (Callbacks) Callbacks.ForEach(c => c.OnEnableStateChange(DolbyEnable));
        }

        public void GetDolbyDS1Version(out uint v3, out uint v2, out uint v1, out uint v0) => throw NotImpl();
        public void GetDolbyDS1ApplicationVersion(out uint v3, out uint v2, out uint v1, out uint v0) => throw NotImpl();
        public void GetProfileDirtyState(int profileID, out int pDirtyState) => throw NotImpl();
        public void GetProfileEQDirtyState(out int pEQDirtyState) => throw NotImpl();
        public void GetVisualizationSamplingPeriod(out uint pSamplingPeriod) => throw NotImpl();
        public void GetVisualizationData(float[] pGain, float[] pExcitation) => throw NotImpl();
        public void GetDolbyProfileEditorCommand(out string command) => throw NotImpl();
        public void GetDolbyProfileSelectorCommand(out string command) => throw NotImpl();
        public void GetDolbyDemoAppCommand(out string command) => throw NotImpl();
        public void GetTechnologyControl(DS1APITechnology technology, out uint pControl) => throw NotImpl();
        public void GetSimplePatchValue(ref DS1PatchValueUnion pGetPatchValue) => throw NotImpl();
        public void GetGraphicEQData(ref GraphicEQData pGraphicEQData) => throw NotImpl();
        public void GetGEQRangeMax(out uint dwGEQRangeMax) => throw NotImpl();
        public void GetTechnologyMasterEnables(out uint pdwMasterEnables) => throw NotImpl();
        public void GetProfileTable(string[] pwProfileNames) => throw NotImpl();
        public void RevertActiveProfile() => throw NotImpl();
        public void RevertGEQForActiveProfile() => throw NotImpl();
        public void SetDemoProfileAndEnable(int demoProfileID, int demoDolbyEnable) => throw NotImpl();
        public void RevertFromDemoMode() => throw NotImpl();
        public void ForceRevertFromDemoMode() => throw NotImpl();
        public void SetVisualizationSamplingPeriod(uint samplingPeriod) => throw NotImpl();
        public void ToggleDolbyEnable(out int pDolbyEnable) => throw NotImpl();
        public void SetTechnologyControl(DS1APITechnology technology, uint control) => throw NotImpl();
        public void SetSimplePatchValue(ref DS1PatchValueUnion pSetPatchValue) => throw NotImpl();
        public void SetGraphicEQData(ref GraphicEQData pGraphicEQData) => throw NotImpl();
        public void SetGEQRangeMax(uint dwGEQRangeMax) => throw NotImpl();
        public void SetCustomProfileName(int customProfileID, string pwCustomProfileName, int setAsDefaultName = 0) => throw NotImpl();

        private static Exception NotImpl() => new COMException("Not implemented", unchecked((int)0x80004001));
    }
}
