namespace VeldeVik.ContractHandlers
{
    /// <summary>
    /// Base of the command classes: each call works on a new AddinInterface.
    /// </summary>
    public class AddinInterfaceProvider
    {
        protected static IAddinInterface CreateNewAddinInterface()
        {
            return new AddinInterface();
        }
    }
}
