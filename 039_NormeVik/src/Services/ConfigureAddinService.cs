/*
 * Prepares the add-in for a new run. Configure resets the LDE server init mode once per run and,
 * when a theme is given, pushes it to the widget settings. It reports success or failure as an
 * enum result instead of throwing. The once-per-run flag is cleared by Reset, which the process
 * monitor's termination workflow calls when a caller exits. The first Configure after an exit
 * therefore resets the mode again.
 */
using NormeVik.Core.DataTypes.ConfigureAddin;
using NormeVik.Core.Enums;
using NormeVik.Core.Factories;
using NormeVik.Engine.Services;
using Evritra.VantageService.Utilities.Contract;
using System;
using System.Threading.Tasks;

namespace NormeVik.Services
{
    /// <summary>
    /// Configure Addin arguments before any command
    /// </summary>
    public sealed class ConfigureAddinService
    {
        // Singleton implementation
        private static readonly Lazy<ConfigureAddinService> _instance = new Lazy<ConfigureAddinService>(() => new ConfigureAddinService());

        // State
        private bool _isInitServerConfigured;

        /// <summary>
        /// The constructor is private, so the single instance comes from GetInstance. Lazy creates
        /// it on first access, with thread-safe initialization by default.
        /// </summary>
        private ConfigureAddinService() { }

        /// <summary>
        /// Configured the Addin Instance
        /// </summary>
        /// <returns>Singleton Instance</returns>
        public static ConfigureAddinService GetInstance()
        {
            return _instance.Value;
        }

        /// <summary>
        /// Configures the Addin for a new execution of the addin
        /// </summary>
        public async Task<ConfigureAddinResult> Configure(ConfigureAddinRequest request)
        {
            LoggerFactory.Info<ConfigureAddinService>("Start", nameof(Configure));

            try
            {
                StartConfiguration();

                // A null or empty theme skips the widget update. A failing update falls into the
                // catch and returns ConfigurationFailed, even though the init mode step already
                // ran.
                if (!string.IsNullOrEmpty(request.Theme))
                {
                    await UpdateLdeWidgetTheme(request.Theme);
                }

                LoggerFactory.Info<ConfigureAddinService>("Addin configured successfully", nameof(Configure));

                return ConfigureAddinResult.ConfiguredSuccessfully;
            }
            catch (Exception ex)
            {
                LoggerFactory.Error<ConfigureAddinService>("Error while trying to configure addin", ex, nameof(Configure));
                return ConfigureAddinResult.ConfigurationFailed;
            }
        }

        /// <summary>
        /// Resets the addin internal state
        /// </summary>
        public void Reset()
        {
            LoggerFactory.Info<ConfigureAddinService>("Addin configuration reset!", nameof(Reset));

            // Only the flag is cleared; LdeApiManager.ServerInitMode is left unchanged until the
            // next Configure sets it to None.
            _isInitServerConfigured = false;
        }

        /// <summary>
        /// Adjustment steps during configuration at startup
        /// </summary>
        private void StartConfiguration()
        {
            // Without this flag, every Configure call would set the mode back to None and
            // overwrite the mode InitServerMode chose for the current run.
            if (!_isInitServerConfigured)
            {
                LoggerFactory.Trace<ConfigureAddinService>("Init server mode configured", nameof(Configure));

                ServerInitModeService.GetInstance().ResetServerInitMode();
                _isInitServerConfigured = true;
            }
        }

        /// <summary>
        /// Updates theme for LdeWidget
        /// </summary>
        /// <param name="theme"></param>
        private async Task UpdateLdeWidgetTheme(string theme)
        {
            LoggerFactory.Trace<ConfigureAddinService>($"LDE Widget settings updated with theme {theme}", nameof(Configure));

            await new UpdateLdeWidgetSettings().UpdateWidgetSettings(theme);
        }
    }
}
