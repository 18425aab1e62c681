/*
 * Wraps the customer-facing backend calls made through IHttpRequestsService: sending and
 * confirming an SMS, creating, updating and fetching a customer, favorites, order history, images
 * and order creation. Each call passes a relative path and the flag true. Most calls read the
 * response body as a string and deserialize it with Newtonsoft.Json. Failures are caught and
 * rethrown as a plain Exception that carries only the original message. Order history is assembled
 * with one extra detail request per order, and order details with one image request per item.
 */
using Models.Costumer;
using Models.LoginModel;
using Models.Media;
using Models.Order;
using Newtonsoft.Json;
using NorsaNex.Services.IService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NorsaNex.Services;

public class CostumerService : ICostumerService
{
    private readonly string? url;
    private string? token;
    private readonly LoginModel _loginModel;

    private readonly IHttpRequestsService httpRequestsService;
    private int language;

    /// <summary>
    /// ???constructor
    /// </summary>
    /// <param name="loginModel"></param>
    /// <param name="url"></param>
    /// <param name="httpRequestsService"></param>
    public CostumerService(LoginModel loginModel, Config url, IHttpRequestsService httpRequestsService)
    {
        this.httpRequestsService = httpRequestsService;
        _loginModel = loginModel;
        // A null or empty configured url is stored as an empty string instead.
        if (!string.IsNullOrEmpty(url.url))
        {
            this.url = url.url;
        }
        else
        {
            this.url = "";
        }
    }

    /// <summary>
    /// ???send sms to the customer
    /// </summary>
    /// <param name="sendSMSModal"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    public async Task<sendSMSModalResponse> SendSMS(sendSMSModal sendSMSModal)
    {
        try
        {
            // Only a non-null customerId marks the result as having an id; a body that
            // deserializes to null is returned as null with no flag set.
            var response = await httpRequestsService.PostData<sendSMSModal>("sms/Send", sendSMSModal, true);
            var result = JsonConvert.DeserializeObject<sendSMSModalResponse>((await response.Content?.ReadAsStringAsync())!);


            if(result?.customerId != null)
            {
                result.hasID = true;
                return result;
            }
            else
            {
                if (result != null) result.hasID = false;
                return result;
            }           
        }
        catch (Exception ex)
        {
            // Rewrapping keeps only the message, so callers see a plain Exception rather than the
            // original type.
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// ???Confirms the sms sent to user to avoid the wrong number
    /// </summary>
    /// <param name="confirmSMS"></param>
    /// <returns></returns>
    public async Task<string?> confirmSMS(ConfirmSMS confirmSMS)
    {
        // The response body is not read, and null is returned once the post completes.
        await httpRequestsService.PostData<ConfirmSMS>("sms/Confirm", confirmSMS, true);

        return null;
    }

    /// <summary>
    /// ???To create new Customer
    /// </summary>
    /// <param name="customerCreateModal"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    public async Task<customerID?> CreateCustomer(CustomerCreateModal customerCreateModal)
    {
        try
        {
            var response = await httpRequestsService.PostData<CustomerCreateModal>("customers/Create", customerCreateModal, true);
            var result = JsonConvert.DeserializeObject<customerID>((await response.Content?.ReadAsStringAsync())!);

            // A null deserialization result is replaced with a new, empty customerID, so this path
            // does not return null.
            if (result != null)
            {
                return result;
            }
            return new();
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }
    public async Task<string?> UpdateCustomer(CustomerUpdateModal customerUpdate)
    {
        // As with confirmSMS, the response body is ignored and null is returned after the post.
        await httpRequestsService.PostData<CustomerUpdateModal>("customers/Update", customerUpdate, true);

        return null;
    }

    /// <summary>
    /// ???to add or remove product from the favorite list
    /// </summary>
    /// <param name="favoriteModal"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    public async Task AddRemoveFavorite(AddRemoveFavoriteModal favoriteModal)
    {
        try
        {
            // The response is held in a local but never read; only failures surface, rethrown with
            // their message.
            var response = await httpRequestsService.PostData<AddRemoveFavoriteModal>("product/Favorite", favoriteModal, true);
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// To get the customer details
    /// </summary>
    /// <param name="customerId"></param>
    /// <param name="language"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    public async Task<CustomerDetails?> getCustomerDetails(string? customerId, int language)
    {
        try
        {
            // languageAsString receives the customer JSON body, and an empty body returns null
            // before deserializing.
            string languageAsString = await (await httpRequestsService.GetData($"customers/Get?Id={customerId}&Language={language}", true)).Content.ReadAsStringAsync();

            if (string.IsNullOrEmpty(languageAsString))
            {
                return null;
            }

            var customerDetails = JsonConvert.DeserializeObject<CustomerDetails>(languageAsString);

            // A nine-character phone1 gets the prefix "998", so "901234567" becomes
            // "998901234567"; other lengths are left unchanged.
            if (customerDetails?.phone1?.Length == 9)
            {
                if (customerDetails != null)
                {
                    customerDetails.phone1 = "998" + customerDetails.phone1;
                }
            }
            return customerDetails;
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// ???get the order histry
    /// </summary>
    /// <param name="customerId"></param>
    /// <param name="language"></param>
    /// <param name="skip"></param>
    /// <param name="take"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    public async Task<List<OrderHistory>?> GetOrderHistoryList(string? customerId, int language, int? skip, int take)
    {
        List<OrderHistory> orderHistoryTotalData = new();
        OrderHistoryDetails orderHistoryData = new();
        try
        {
            // A null skip is sent as 0, and take is passed through as given.
            skip = skip ?? 0;

            string orderHistoryResults = await (await httpRequestsService.GetData($"delivery/List?CustomerId={customerId}&Language={language}&Skip={skip}&Take={take}", true)).Content.ReadAsStringAsync();

            List<OrderHistory>? orderHistoryTotal = JsonConvert.DeserializeObject<List<OrderHistory>>(orderHistoryResults);
            if (orderHistoryTotal != null)
            {
                // One GetByNumber request is made per order, in sequence. When the detail response
                // carries items, they replace that order's items; otherwise the order keeps the
                // items from the list endpoint.
                foreach (var val in orderHistoryTotal)
                {
                    var response = await (await httpRequestsService.GetData($"delivery/GetByNumber?Number={val?.order?.number}&Language={language}", true)).Content.ReadAsStringAsync();
                    var resulted = JsonConvert.DeserializeObject<OrderHistoryDetails>(response);

                    if (resulted?.order?.orderItems != null)
                    {
                        val.order.orderItems = resulted.order.orderItems;
                    }
                }
                return orderHistoryTotal;
            }
            else
            {
                // A body that deserializes to null is thrown with the raw body as its message, and
                // the catch below then rewraps it.
                throw new Exception(orderHistoryResults);
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// ???get the details of the order
    /// </summary>
    /// <param name="orderNumber"></param>
    /// <param name="language"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    public async Task<OrderHistoryDetails?> GetOrderHistoryDetails(int? orderNumber, int language)
    {
        try
        {
            var orderHistoryResult = await (await httpRequestsService.GetData($"delivery/GetByNumber?Number={orderNumber}&Language={language}", true)).Content.ReadAsStringAsync();

            OrderHistoryDetails orderHistoryData = JsonConvert.DeserializeObject<OrderHistoryDetails>(orderHistoryResult);

            if (orderHistoryData != null)
            {
                if (orderHistoryData?.order?.orderItems != null)
                {
                    foreach (var val in orderHistoryData.order.orderItems)
                    {
                        // Each item's imageUrl is appended to the image query path, with one
                        // request per item made in sequence.
                        ResponseGetImg? orderHistoryImageResult = JsonConvert.DeserializeObject<ResponseGetImg>(await (await httpRequestsService.GetData("images/GetImage?Path=" + val.imageUrl, true)).Content.ReadAsStringAsync());

                        if (orderHistoryImageResult != null)
                        {
                            // The base64 bytes are turned into a data URI that can serve directly
                            // as an image source; items whose image response is null keep their
                            // existing value.
                            val.imageBytes = "data:image/jpg;base64," + orderHistoryImageResult.imageBytes;
                        }
                    }
                }
                return orderHistoryData;
            }
            else
            {
                throw new Exception(orderHistoryResult);
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// ???get the image from the data base based on path
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    public async Task<ResponseGetImg?> GetImg(string path)
    {
        try
        {
            // A body that deserializes to null raises an exception carrying the raw body as its
            // message.
            var imgsResult = await (await httpRequestsService.GetData("images/GetImage?Path=" + path, true)).Content.ReadAsStringAsync();
            ResponseGetImg? imgs = JsonConvert.DeserializeObject<ResponseGetImg>(imgsResult);
            if (imgs != null)
            {
                return imgs;
            }
            else
            {
                throw new Exception(imgsResult);
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    public async Task<CreateOrderResponse?> CreateOrder(CreateOrder createOrder)
    {
        try
        {
            // The response body is deserialized directly, so a null result is returned as null.
            var response = await httpRequestsService.PostData<CreateOrder>("delivery/Create", createOrder, true);
            return JsonConvert.DeserializeObject<CreateOrderResponse>(await response.Content.ReadAsStringAsync());

        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }
    /// <summary>
    /// Returns a fixed literal that does not depend on any state.
    /// </summary>
    public string GetName()
    {
        return "JaneRoe";
    }

}
