/*
 * Exposes one flag, read once per process from the "QueueMemoryControl" hypothesis group, that
 * says whether queue memory should be optimized.
 */
using System;
using GenericMessagingAddin.Shared;

namespace GenericMessagingAddin.Utilities
{
    public class QueueMemoryControlAgent
    {
        /// <summary>
        /// Lazy construction delays the hypothesis lookup until the first GetInstance call.
        /// </summary>
        private static readonly Lazy<QueueMemoryControlAgent> Instance = new Lazy<QueueMemoryControlAgent>(() => { return new QueueMemoryControlAgent(); });

        private QueueMemoryControlAgent()
        {
            NeedOptimizeQueueMemory = false;

            // A null group becomes "false", and a value that bool.TryParse rejects keeps false;
            // "True" in any letter case gives true.
            if(bool.TryParse(DeviceFilterHelper.GetHypothesisGroup("QueueMemoryControl") ?? "false", out bool result))
            {
                NeedOptimizeQueueMemory = result;
            }
        }

        public bool NeedOptimizeQueueMemory { get; private set; }

        public static QueueMemoryControlAgent GetInstance()
        {
            return Instance.Value;
        }
    }
}
