/*
 * Builds telemetry event objects for the battery sales toast by pairing a fixed event name with a
 * value tuple of five strings.
 */
namespace MultimediaAddin.MetricsHelper
{

    internal class EventFactory
    {
        public static class Constants
        {
            public static class EventNames
            {
                public const string BatterySalesToastEx = "BatterySalesToastEx";
            }

            /// <summary>
            /// These names follow the factory's five parameters in order. Tuple element names exist
            /// only at compile time, though, so EData holds values only.
            /// </summary>
            public static class SalesToastVariableNames
            {
                public const string IsShowToast = "IsShowToast";
                public const string Reason = "Reason";
                public const string Mtm = "Mtm";
                public const string Region = "Region";
                public const string SerialNumber = "SerialNumber";
            }
        }

        public  static UserEventObject CreateBatterySalesToastExEvent(
              string isShowToast
            , string reason
            , string mtm
            , string region
            , string serialNumber)
        {
            // The tuple is boxed into EData as Item1 through Item5, in the order isShowToast,
            // reason, mtm, region, serialNumber.
            return new UserEventObject(Constants.EventNames.BatterySalesToastEx, 
                (isShowToast, reason, mtm, region, serialNumber));
        }
    }
}
