/*
 * Request and response shapes for customer sign-in by SMS, for creating, updating and reading a
 * profile, and for favorites and order history, plus the status and type enums. Property names are
 * lower camel case, which matches the JSON that the pages and services exchange. The SMS flow
 * starts with sendSMSModal, whose reply uses hasID to tell whether the phone already has a
 * customer. ConfirmSMS then carries the code back together with the phone and the customer id.
 * Several enums map one value to more than one name.
 */
namespace Models.Costumer
{
    /// <summary>
    /// Stored in local storage under the customerID key; pages treat a null or missing customerId
    /// as no signed-in customer.
    /// </summary>
    public class customerID
    {
        public string customerId { get; set; }
    }

    public class createUserModal
    {
        public string name { get; set; }
        public string phone { get; set; }
    }

    public class sendSMSModal
    {
        public string phone { get; set; }
        public int language { get; set; }
    }

    public class sendSMSModalResponse
    {
        public string customerId { get; set; }
        public bool hasID { get; set; }
    }

    public class ConfirmSMS
    {
        public string phone { get; set; }
        public string confirmCode { get; set; }
        public string customerId { get; set; }
        public int language { get; set; }
    }

    public class CustomerCreateModal
    {
        public string phone1 { get; set; }
        public string firstName { get; set; }
        public int? regionId { get; set; }
        public int language { get; set; }
    }

    public class CustomerUpdateModal
    {
        public string id { get; set; }
        public string phone1 { get; set; }
        public string firstName { get; set; }
        public DateTime? birthDate { get; set; }
        public int? regionId { get; set; }
        public int language { get; set; }
    }

    public class CustomerDetails
    {
        public string id { get; set; }
        public string firstName { get; set; }
        public string phone1 { get; set; }
        /// <summary>
        /// This is a string here, while CustomerUpdateModal sends birthDate as DateTime?, so
        /// reading a value back and then updating it needs a conversion.
        /// </summary>
        public string birthDate { get; set; }
        public int? regionId { get; set; }
        public List<AddressList> addressList { get; set; }
    }

    public class AddressList
    {
        public string address { get; set; }
        /// <summary>
        /// Coordinates arrive as strings; the order-type page converts them to double and passes an
        /// empty string when one is null.
        /// </summary>
        public string latitude { get; set; }
        public string longitude { get; set; }
    }

    public class ErrorBaseModal
    {
        public string error { get; set; }
    }

    public class AddRemoveFavoriteModal
    {
        public string customerId { get; set; }
        public string productId { get; set; }
        public bool isFavorite { get; set; }
    }

    public class OrderHistory
    {
        public HistoryOrder order { get; set; }
        public string statusName { get; set; }
        public string address { get; set; }
    }

    public class HistoryOrder
    {
        public string number { get; set; }
        public List<OrderItemHistory> orderItems { get; set; }
        public string sumOfItemsString { get; set; }
    }

    public class OrderHistoryDetails
    {
        public HistoryOrderDetails order { get; set; }
        public OrderStatus statusCode { get; set; }
        public string statusName { get; set; }
        public string orderDateStr { get; set; }
        public string orderTimeStr { get; set; }
        public string address { get; set; }
        public double? priceOfDelivery { get; set; }
        public string priceOfDeliveryStr { get; set; }
    }

    public class HistoryOrderDetails
    {
        public string orderId { get; set; }
        public int? number { get; set; }
        public List<OrderItemHistory> orderItems { get; set; }
        public double? sumOfItems { get; set; }
        public string sumOfItemsPriceStr { get; set; }
    }

    public class OrderItemHistory
    {
        public string productId { get; set; }
        public string productName { get; set; }
        public double? price { get; set; }
        public string priceStr { get; set; }
        public int? quantity { get; set; }
        public string quantityStr { get; set; }
        public string imageUrl { get; set; }
        public string imageBytes { get; set; }
    }

    public enum OrderStatus
    {
        /// <summary>
        /// Aliases share values: deliveredFinish is 300, cancelled is -1, and Any is 0 like
        /// NewOrder. ToString on 0 may therefore yield either name, so statuses are compared by
        /// number. Casting an unlisted number such as 100 gives an unnamed value.
        /// </summary>
        OrderCancelled = -1,
        NewOrder = 0,
        OrderAccepted = 2,
        OrderOnTheWay = 200,
        OrderCompleted = 300,
        deliveredFinish = OrderCompleted,
        cancelled = OrderCancelled,
        Any = 0
    }

    public enum ApplicationType
    {
        Web = 1
    }

    public enum DeliveryType
    {
        Web = 1
    }
}
