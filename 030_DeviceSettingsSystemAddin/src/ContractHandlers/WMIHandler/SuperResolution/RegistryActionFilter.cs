namespace DeviceSettingsSystemAddin.ContractHandlers.WMIHandler.SuperResolution
{
    using System;

    /// <summary>
    /// The RegistryActionFilter class.
    /// </summary>
    public class RegistryActionFilter : IActionFilter
    {
        /// <summary>
        /// Either action may be null; the Invoke calls then do nothing.
        /// </summary>
        private readonly Action _preAction;

        private readonly Action _postAction;

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistryActionFilter"/> class.
        /// </summary>
        /// <param name="preAction">The preAction.</param>
        /// <param name="postAction">The postAction.</param>
        public RegistryActionFilter(Action preAction, Action postAction)
        {
            _preAction = preAction;
            _postAction = postAction;
        }

        /// <summary>
        /// The PostAction method.
        /// </summary>
        public void PostAction()
        {
            _postAction?.Invoke();
        }

        /// <summary>
        /// The PreAction method.
        /// </summary>
        public void PreAction()
        {
            _preAction?.Invoke();
        }
    }
}
