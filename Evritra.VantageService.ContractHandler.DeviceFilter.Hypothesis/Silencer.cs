namespace Evritra.VantageService.ContractHandler.DeviceFilter.Hypothesis
{
    /// <summary>
    /// Gate that background network work passes before each run. The service that would hold runs
    /// back during its quiet period is not in this code base, so permission is given at once.
    /// </summary>
    public sealed class Silencer
    {
        public static Silencer Instance { get; } = new Silencer();

        private Silencer()
        {
        }

        public void GainPermission()
        {
        }
    }
}
