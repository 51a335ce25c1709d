/*
 * A plain coupon record returned by GetCouponsAsync, with no serialization attributes. EndDate is
 * text, and IsExpired is stored as its own flag rather than computed from EndDate.
 */
namespace Evritra.PublishedContent.Model
{
    public class EvritraCoupon
    {
        public string Id { get; set; }
        public string CouponCode { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public bool IsExpired { get; set; }
        public string EndDate { get; set; }
        public string FeaturedImage { get; set; }
        public string ShopNowUrl { get; set; }
    }
}
