/*
 * Singleton that fixes the segment once per process. It uses the self-select config's segment if
 * one is set, otherwise the hypothesis group named "Segment", and otherwise "Consumer". Later
 * changes to the config file are not seen.
 */
using System;
using GenericMessagingAddin.Shared;
using Evritra.VantageService.Utilities.LogUtil;

namespace GenericMessagingAddin.Services.Evaluation.DataSource
{
    public class SegmentAgent
    {
        private static readonly Lazy<SegmentAgent> Instance = new Lazy<SegmentAgent>(() => new SegmentAgent());
        public string Segment { get; private set; }
        
        private SegmentAgent()
        {
            Segment = SelfSelectAgent.GetInstance().GetConfig().Segment;
            if (string.IsNullOrEmpty(Segment))
            {
                Segment = DeviceFilterHelper.GetHypothesisGroup("Segment") ?? "Consumer";
            }
        }

        public static SegmentAgent GetInstance()
        {
            return Instance.Value;
        }
    }
}
