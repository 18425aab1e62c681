/*
 * Holds values handed from one page to the next. Each property has a private setter and changes
 * only through its Set method. Those methods raise no event, so readers see a change only when
 * they read the property again.
 */
using Models.Costumer;
using Models.Helper;
using Models.MenuModels;
using Models.Order;

namespace NorsaNex.StateContainers;

public class StateContainer
{
    public string tempProductIdToAddFavList { get; private set; }
    public customerID tempCustomerID { get; private set; }
    public Product product { get; private set; }
    public updateCustomerSendSMSMethod optionalUpdateCustomer { get; private set; }
    public CreateOrder createOrder { get; private set; }
    /// <summary>
    /// totalAmount and totalAmountdbl are set by separate methods and are not kept in step.
    /// </summary>
    public string totalAmount { get; private set; }
    public double? totalAmountdbl { get; private set; }
    public OrderItemViewModel tempCartItem { get; private set; }
    public string categoryID { get; private set; }

    public void SetTempCartItem(OrderItemViewModel item) => tempCartItem = item;
    public void SetProductDetails(Product product) => this.product = product;
    /// <summary>
    /// The string overload writes tempProductIdToAddFavList and the customerID overload writes
    /// tempCustomerID; a bare null argument matches both overloads and does not compile.
    /// </summary>
    public void SetTempCustomerID(string id) => tempProductIdToAddFavList = id;
    public void SetTempCustomerID(customerID customerID) => tempCustomerID = customerID;
    public void SetCategoryID(string categoryID) => this.categoryID = categoryID;
    public void SetUpdateCustomerSendSMSMethod(updateCustomerSendSMSMethod method) => optionalUpdateCustomer = method;
    public void SetOrderProducts(CreateOrder createOrder) => this.createOrder = createOrder;
    public void SetTotalAmountToPay(string totalAmount) => this.totalAmount = totalAmount;
    public void SetDeliverTotal(double? total) => totalAmountdbl = total;
}
