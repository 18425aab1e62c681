/*
 * Contracts the pages depend on: raw HTTP calls that return HttpResponseMessage, and menu,
 * customer and restaurant services that return typed models. Most calls take language as an int,
 * but IMenuService.ChangeLanguage takes the Language enum. Many ICostumerService results are
 * nullable, and the addresses page treats null customer details as a stale stored id and removes
 * it.
 */
using Models.Costumer;
using Models.MenuModels;
using Models.Media;
using Models.Order;
using Models.Regions;
using Models.Restoraunts;

namespace NorsaNex.Services.IService;

public interface IHttpRequestsService
{
    Task<HttpResponseMessage> GetData(string query, bool firstTime = true);
    Task<HttpResponseMessage> SpecialGetDataForRegions(string query, bool firstTime = true);
    Task<HttpResponseMessage> PostData<T>(string query, T model, bool firstTime = true);
    Task<string> GetTokenAsync();
    void ChangeLanguage(int language);
}

public interface IMenuService
{
    Task<List<RegionsList>> GetRegionsList(int language);
    Task<List<RegionsList>> GetRegionsListInChosenLanguage(int language);
    Task<List<ResponseRestaurantsList>> GetRestaurants();
    Task<BaseRegionMenuModel> GetRegionMenu(int? regionId, int language, string customerId);
    /// <summary>
    /// Longitude comes before latitude, and callers pass them in that order; regionId is required
    /// while customerId may be null.
    /// </summary>
    Task<ResponseGetMenuModel> GetMenu(double? longitude, double? latitude, int language, int orderType, string customerId, int regionId, bool _languageChosen = false);
    Task<ResponseFavorite> GetUserFavorite(int? regionId, int language, string userID);
    void ChangeLanguage(NorsaNex.enums.Language languages);
}

public interface ICostumerService
{
    Task<sendSMSModalResponse> SendSMS(sendSMSModal sendSMSModal);
    /// <summary>
    /// confirmSMS returns a string rather than a customerID, unlike CreateCustomer.
    /// </summary>
    Task<string?> confirmSMS(ConfirmSMS confirmSMS);
    Task<customerID?> CreateCustomer(CustomerCreateModal customerCreateModal);
    Task<string?> UpdateCustomer(CustomerUpdateModal customerUpdate);
    Task AddRemoveFavorite(AddRemoveFavoriteModal favoriteModal);
    Task<CustomerDetails?> getCustomerDetails(string? customerId, int language);
    Task<List<OrderHistory>?> GetOrderHistoryList(string? customerId, int language, int? skip, int take);
    Task<OrderHistoryDetails?> GetOrderHistoryDetails(int? orderNumber, int language);
    Task<ResponseGetImg?> GetImg(string path);
    Task<CreateOrderResponse?> CreateOrder(CreateOrder createOrder);
    string GetName();
}

public interface IRestaurantsService
{
    Task<ResponseRestaurantsList> GetRestaurantsList();
}
