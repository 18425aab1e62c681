/*
 * Small shapes the pages keep between steps: the stored region, a searched or saved place,
 * customer data held across an SMS check, and combo modifier progress.
 */
namespace Models.Helper
{
    public class savedUserRegionData
    {
        /// <summary>
        /// Null when no region is stored; the order-type page turns that into 0 and a missing name
        /// into Tashkent.
        /// </summary>
        public int? RegionId { get; set; }
        public string RegionName { get; set; }
    }

    public class Place
    {
        public Guid id { get; set; }
        public string name { get; set; }
        public string address { get; set; }
        public string region { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
    }

    public class updateCustomerSendSMSMethod
    {
        public bool paramsPassed { get; set; }
        public string phoneNumber { get; set; }
        public string customerId { get; set; }
        public string customerName { get; set; }
        public DateTime? birthDate { get; set; }
    }

    public class callCenterPhoneNumber
    {
        public string number { get; set; }
    }

    public class ComboModifier
    {
        public ModifierStatus Status { get; set; }
        public string imgPath { get; set; }
        public string Name { get; set; }
        public int Step { get; set; }
        public string helperName { get; set; }
        public bool last { get; set; }
    }

    public enum ModifierStatus
    {
        /// <summary>
        /// NotSelected is 0, so a new ComboModifier starts in that status.
        /// </summary>
        NotSelected,
        InProcesss,
        Complated
    }
}
