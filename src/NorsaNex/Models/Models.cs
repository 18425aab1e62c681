/*
 * Shared small types: the back end's error body with a parser, the local storage key names, and
 * shapes for regions, restaurants, images, login and culture, plus two identical Language enums.
 * Pages read and write local storage only through the localStorageKeys constants, so renaming a
 * value orphans whatever browsers already store under the old key.
 */
namespace Models
{
    public class Error
    {
        public string error { get; set; }

        /// <summary>The back end's {"error": …} body; any other message, such as a network failure's, becomes the error text as it is.</summary>
        public static Error From(string message)
        {
            // Any read or mapping failure, such as plain text or a bare number like 42, is a
            // JsonException and is caught; JSON without an error property gives an Error whose
            // error is null.
            try { return Newtonsoft.Json.JsonConvert.DeserializeObject<Error>(message); }
            catch (Newtonsoft.Json.JsonException) { return new Error { error = message }; }
        }
    }

    public class localStorageKeys
    {
        public const string token = "token";
        public const string culture = "culture";
        public const string userRegionData = "userRegionData";
        /// <summary>
        /// Holds OrderDetailsViewModal serialized to a JSON string, not the object itself.
        /// </summary>
        public const string orderDetails = "orderDetails";
        public const string CartItems = "CartItems";
        public const string customerID = "customerID";
        public const string tempCartItem = "tempCartItem";
        /// <summary>
        /// The order pages set this to menu before navigating to Home.
        /// </summary>
        public const string ActiveComponent = "activeComponent";
        public const string telegramPopUpShowed = "telegramPopUpShowed";
        public const string restaurantList = "restaurantList";
    }

    public class telegramPopUpModal
    {
    }
}

namespace Models.StaticModels
{
    public class CultureModel
    {
        public int id { get; set; }
        public string name { get; set; }
        public string displayName { get; set; }
        public string imgPath { get; set; }
    }
}

namespace Models.Regions
{
    public class RegionsList
    {
        public int? id { get; set; }
        public string name { get; set; }
    }
}

namespace Models.Restoraunts
{
    public class ResponseRestaurantsList
    {
        public string id { get; set; }
        public string name { get; set; }
        public string displayName { get; set; }
        public string address { get; set; }
        public double? latitude { get; set; }
        public double? longitude { get; set; }
        /// <summary>
        /// The order-type page keeps only branches whose regionId equals the stored region, or 0
        /// when no region is stored.
        /// </summary>
        public int? regionId { get; set; }
        public string startOfWorkingHour { get; set; }
        public string endOfWorkingHour { get; set; }
    }
}

namespace Models.Media
{
    public class ResponseGetImg
    {
        public string imageBytes { get; set; }
    }
}

namespace Models.Base
{
    public class MyAddressModel
    {
    }
}

namespace Models.LoginModel
{
    public class LoginModel
    {
    }

    public class LoginModelResponse
    {
        public string token { get; set; }
    }

    public class Config
    {
        public string url { get; set; }
    }
}

namespace NorsaNex.enums
{
    public enum Language
    {
        Uzbek = 1,
        Russian = 2,
        English = 3
    }
}

namespace NorsaNex.Assets.Localization.Models.Enum
{
    public enum Language
    {
        Uzbek = 1,
        Russian = 2,
        English = 3
    }
}
