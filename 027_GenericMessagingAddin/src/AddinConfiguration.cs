using GenericMessagingAddin.Services.Cloud;
using GenericMessagingAddin.Services.Evaluation;
using GenericMessagingAddin.Services.Preferences;
using GenericMessagingAddin.Services.Repositories.Config;
using GenericMessagingAddin.Services.Repositories.Messages;
using GenericMessagingAddin.Services.Repositories.Resources;
using GenericMessagingAddin.Services.Repositories.Schedule;
using GenericMessagingAddin.Services.Repositories.Transaction;
using GenericMessagingAddin.Shared;
using GenericMessagingAddin.Shared.Utilities;
using GenericMessagingAddin.Shared.Utilities.Patterns.Ioc;
using Evritra.CertificateValidation;

namespace GenericMessagingAddin
{
    /// <summary>
    ///     Configuration for dependency injection and service registration.
    /// </summary>
    public class AddinIocConfiguration
    {
        /// <summary>
        /// Process-wide flag. It is not synchronized, so two threads entering at once could both
        /// pass the check and register twice.
        /// </summary>
        private static bool _isConfigured = false;

        /// <summary>
        ///     Ensures dependency injection services are registered exactly once.
        ///     This method can be called multiple times.
        /// </summary>
        public static void EnsureConfigured()
        {
            if (_isConfigured)
            {
                return;
            }

            // Set before the work runs, so a throw inside registration leaves the flag true and
            // later calls never retry.
            _isConfigured = true;
            // Registration must come first because the validator callbacks and the policy agent
            // rely on types this step puts in the container.
            RegisterImplementations();
            ConfigureSignatureValidator();
        }

        /// <summary>
        ///     Registers implementations of interface instances in the IOC container for dependency injection.
        /// </summary>
        private static void RegisterImplementations()
        {
            // Singleton-backed types reuse their own GetInstance; the rest get one fresh instance
            // here, shared for the process.
            InstanceContainer container = InstanceContainer.GetInstance();
            container.RegisterInstance<IMachineInformationAgent>(MachineInformationAgent.GetInstance());
            container.RegisterInstance<IConfigAgent>(ConfigAgent.GetInstance());
            container.RegisterInstance<IMessageRespository>(LocalMessageRespository.GetInstance());
            container.RegisterInstance<IMessageTransactionAgent>(new ActionHistoryRepository());
            container.RegisterInstance<IMessageScheduleAgent>(new MessageScheduleRepository());
            container.RegisterInstance<INoRequestedMessageScheduleAgent>(new NoRequestedMessageScheduleRepository());
            // Resolves the config agent registered two lines up, so this line must stay after that
            // registration.
            container.RegisterInstance<IPolicyAgent>(new PolicyAgent(container.Resolve<IConfigAgent>()));
            container.RegisterInstance<ICampaignDigestManager>(new CampaignDigestManager());
            container.RegisterInstance<IMessageEvaluationAgent>(new MergedEvaluationAgent());
            container.RegisterInstance<IMessageResourcesAgent>(new MessageResourceRepository());
        }

        /// <summary>
        ///     Configures the ExternalSignatureValidator with required callbacks.
        ///     This breaks the dependency from Shared to Services layer.
        /// </summary>
        private static void ConfigureSignatureValidator()
        {
            // Only configure if not already configured
            if (!ExternalSignatureValidator.IsConfigured())
            {
                // Each callback counts a file as valid only when its status is exactly Trusted;
                // every other status, including unknown, is rejected.
                ExternalSignatureValidator.Configure(
                    file => FileValidator.GetTrustStatus(file.FullName) == TrustStatus.Trusted,
                    file => new XMLFileValidator().GetTrustStatus(file.FullName) == TrustStatus.Trusted
                );
            }
        }
    }
}
