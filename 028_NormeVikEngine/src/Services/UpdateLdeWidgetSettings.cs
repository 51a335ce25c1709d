/*
 * Forwards a theme to the LDE API manager's widget settings update, logging any failure by its
 * message instead of rethrowing it. Callers that await it therefore never see an error.
 */
using System.Threading.Tasks;
using NormeVik.Core.Factories;
using NormeVik.LdeApi.LdeApiManager;
using NormeVik.LdeApi.Manager.Interfaces;

namespace NormeVik.Engine.Services
{
    public class UpdateLdeWidgetSettings
    {
        private readonly ILdeApiManager _ldeApiManager;

        public UpdateLdeWidgetSettings(ILdeApiManager ldeApiManager = null)
        {
            // Without an injected manager, the shared instance from LdeApiManager.GetInstance is
            // used.
            _ldeApiManager = ldeApiManager ?? LdeApiManager.GetInstance();
        }

        public async Task UpdateWidgetSettings(string theme)
        {
            LoggerFactory.Info<UpdateLdeWidgetSettings>("Start");

            try
            {
                await _ldeApiManager.UpdateWidgetSettings(theme);
            }
            catch (System.Exception e)
            {
                LoggerFactory.Error<UpdateLdeWidgetSettings>(e.Message);
            }
            finally
            {
                LoggerFactory.Info<UpdateLdeWidgetSettings>("End");
            }
        }
    }
}
