/*
 * Order shapes at two stages: view models for the chosen delivery or pickup point and for cart
 * lines, and the CreateOrder request with its nested items. OrderDetailsViewModal is built on
 * confirmation, stored as JSON, and carries orderType as the int value of OrderType.
 */
namespace Models.Order
{
    public class OrderDetailsViewModal
    {
        /// <summary>
        /// Set to true on every confirmed choice; a new instance starts as false.
        /// </summary>
        public bool _isConfirmed { get; set; }
        public string address { get; set; }
        public double? latitude { get; set; }
        public double? longitude { get; set; }
        public int? orderType { get; set; }
        public double? deliveryPrice { get; set; }
        public string deliveryPriceStr { get; set; }
        public int? deliveryDuration { get; set; }
        public int? regionId { get; set; }
        public string regionName { get; set; }
        public string restaurantId { get; set; }
        public string name { get; set; }
        public string addressComment { get; set; }
    }

    public class OrderItemViewModel
    {
        public string productId { get; set; }
        public string name { get; set; }
        public double? price { get; set; }
        /// <summary>
        /// Computed on each read: a new NumberFormatInfo with a space group separator and the N0
        /// format round to whole units, so 12500.6 gives 12 501, and a null price gives an empty
        /// string.
        /// </summary>
        public string priceStr => string.Format(new System.Globalization.NumberFormatInfo { NumberGroupSeparator = " " }, "{0:N0}", price);
        public int? quantity { get; set; }
        public string imageUrl { get; set; }
        public string imagePath { get; set; }
        public string imageByte { get; set; }
        public int? totalProducts { get; set; }
    }

    public class OrderItem
    {
    }

    public class CreateOrder
    {
        public string phone1 { get; set; }
        public string contactName { get; set; }
        /// <summary>
        /// Coordinates travel as strings here, unlike the doubles in OrderDetailsViewModal.
        /// </summary>
        public string latitude { get; set; }
        public string longitude { get; set; }
        public string address { get; set; }
        public string addressComment { get; set; }
        public int paymentTypeId { get; set; }
        public string plannedDateTime { get; set; }
        public string paymentPhone { get; set; }
        public int? language { get; set; }
        public OrderData order { get; set; }
    }

    public class OrderData
    {
        public string customerId { get; set; }
        public string restaurantId { get; set; }
        public int? regionId { get; set; }
        public int? orderTypeId { get; set; }
        public List<OrderDataItems> orderItems { get; set; }
    }

    public class OrderDataItems
    {
        public string productId { get; set; }
        public int? quantity { get; set; }
        public double? price { get; set; }
    }

    public class CreateOrderResponse
    {
        public int? number { get; set; }
    }

    public enum OrderType
    {
        /// <summary>
        /// Delivery is 0, the enum's default, so an unset OrderType means delivery.
        /// </summary>
        Delivery = 0,
        PickUp = 200
    }
}
