/*
 * Menu data returned for a region or for a location: products, the categories they belong to and,
 * per location, the delivery terms.
 */
namespace Models.MenuModels
{
    public class Product
    {
        public string id { get; set; }
        public string name { get; set; }
        public string nameUpper { get; set; }
        public string description { get; set; }
        public double? price { get; set; }
        public string priceStr { get; set; }
        public string imageUrl { get; set; }
        public string bigImageUrl { get; set; }
        public int? order { get; set; }
        public int? orderCategory { get; set; }
        public bool _isFavorite { get; set; }
        public bool notOrderable { get; set; }
        public Category category { get; set; }
        /// <summary>
        /// A product carries its category and subcategory as full Category objects, not as ids.
        /// </summary>
        public Category subCategory { get; set; }
    }

    public class Category
    {
        public string id { get; set; }
        public string parentId { get; set; }
        public string name { get; set; }
        public string nameUpper { get; set; }
        public string bigImageUrl { get; set; }
        public int? order { get; set; }
        public bool noElement { get; set; }
    }

    public class BaseRegionMenuModel
    {
        public List<Product> products { get; set; }
        public List<Category> categories { get; set; }
    }

    public class ResponseGetMenuModel
    {
        /// <summary>
        /// Repeats BaseRegionMenuModel's two lists instead of deriving from it, so the two types
        /// are not interchangeable.
        /// </summary>
        public List<Product> products { get; set; }
        public List<Category> categories { get; set; }
        /// <summary>
        /// The order-type page copies these two values into the stored delivery order and formats
        /// priceOfDelivery with a space separator, so 15000 shows as 15 000.
        /// </summary>
        public int? deliveryDuration { get; set; }
        public double? priceOfDelivery { get; set; }
        public string restaurantId { get; set; }
    }

    public class ResponseFavorite
    {
    }
}
