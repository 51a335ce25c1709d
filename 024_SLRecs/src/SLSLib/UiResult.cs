/*
 * Outcomes of a shown offer UI, with fixed numbers, reported through SetUIResult.
 */
namespace SLSLib {
    public enum UiResult {
        UiDisplayError = 0,
        OfferAccepted = 1,
        UiDimissedBySystem = 2,
        UiDismissedByUser = 3,
        UiDismissedByTimeout = 4,
        OfferDeclined = 5,
    };
}
