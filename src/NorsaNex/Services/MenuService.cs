/*
 * Loads regions, restaurants and menus through IHttpRequestsService and deserializes JSON bodies
 * with Newtonsoft.Json. When the result is null, it throws an Exception carrying the body. The two
 * menu loaders share the same post-processing: they flag products found in the customer's favorite
 * id list, take each product's orderCategory from a walk up the category parents, and remove
 * products whose name contains a fixed text. GetMenu with _languageChosen and
 * GetRegionsListInChosenLanguage send their queries through SpecialGetDataForRegions, which keeps
 * the Language argument. The other queries go through GetData, which overwrites it with the HTTP
 * service's own language.
 */
using Models;
using Models.LoginModel;
using Models.MenuModels;
using System.Net.Http;
using Newtonsoft.Json;
using NorsaNex.Services.IService;
using Models.Regions;
using Models.Restoraunts;
using NorsaNex.enums;

namespace NorsaNex.Services;

public class MenuService : IMenuService
{
    private readonly string url;
    private string token;
    private readonly LoginModel _loginModel;
    private readonly IHttpRequestsService httpRequestsService;
    private int language;

    public MenuService(LoginModel loginModel, Config url, IHttpRequestsService httpRequestsService)
    {
        this.httpRequestsService = httpRequestsService;
        _loginModel = loginModel;
        if (!string.IsNullOrEmpty(url.url))
            this.url = url.url;
    }

    /// <summary>
    /// Goes through GetData, so the Language number built here is replaced by the HTTP service's
    /// current language before the request is sent.
    /// </summary>
    public async Task<List<RegionsList>> GetRegionsList(int language)
    {
        try
        {

            var regionsResp = await httpRequestsService.GetData($"regions/List?Language={language}");
            var content = await regionsResp.Content.ReadAsStringAsync();
            var regions = JsonConvert.DeserializeObject<List<RegionsList>>(content);
            if (regions != null)
                return regions;
            // A body that deserializes to null, such as the JSON literal null, is rethrown with
            // the body text as the message.
            throw new Exception(content);

        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    public async Task<List<ResponseRestaurantsList>> GetRestaurants()
    {
        try
        {
            // The query has no Language parameter, so GetData sends it unchanged.
            var getData = await httpRequestsService.GetData($"restaurants/List");
            string data = await getData.Content.ReadAsStringAsync();
            var restaurants = JsonConvert.DeserializeObject<List<ResponseRestaurantsList>>(data);
            if (restaurants != null)
                return restaurants;
            throw new Exception(data);
        }
        catch (Exception e)
        {
            throw new Exception(e.Message);
        }
    }
    /// <summary>
    /// The lowercase language= also matches GetData's check and its case-insensitive regex, so it
    /// is rewritten too. The request is made before the try, so failures there propagate without
    /// the rewrap.
    /// </summary>
    public async Task<BaseRegionMenuModel> GetRegionMenu(int? regionId, int language, string customerId)
    {
        var getDataActual = await httpRequestsService.GetData($"regionmenu?regionId={regionId}&language={language}");
        var message = await getDataActual.Content.ReadAsStringAsync();
        var model = new BaseRegionMenuModel();
        List<string> favList = new();
        try
        {
            // An empty body skips all processing and returns the new, empty model created above.
            if (!string.IsNullOrEmpty(message))
            {
                model = JsonConvert.DeserializeObject<BaseRegionMenuModel>(message);

                if (model != null)
                {
                    // Favorites are requested for any non-null customerId, including an empty one.
                    // A null favorites body leaves the list empty, so no product is flagged.
                    if (customerId != null)
                    {
                        var getFavorites = await httpRequestsService.GetData("product/FavoriteProducts?customerId=" + customerId);
                        var contentFav = await getFavorites.Content.ReadAsStringAsync();
                        favList = JsonConvert.DeserializeObject<List<string>>(contentFav) ?? new();
                    }

                    model?.products?.ForEach((product =>
                    {
                        product._isFavorite = favList?.Count > 0 && favList.Contains(product?.id);
                        // The walk starts at the category whose id equals the subcategory's
                        // parentId. If that category has a parent, the loop climbs until a
                        // category's parentId equals product.category.id or a lookup finds
                        // nothing. Example: category.id=1, subCategory.parentId=5, with categories
                        // 5→3 and 3→1. The walk starts at 5, moves to 3 and stops there, so
                        // orderCategory takes category 3's order.
                        Category? category = model.categories?.FirstOrDefault(x => x.id == product?.subCategory?.parentId);

                        if (category?.parentId != null)

                            while (category != null && category.parentId != product.category.id) category = model.categories?.FirstOrDefault(x => x.id == category?.parentId);
                        // If the climb ran out of categories, orderCategory keeps whatever value
                        // it already had.
                        if (category != null)
                            product.orderCategory = category.order;
                    }));
                    // The filter runs after the ordering pass, so removed products still went
                    // through the favorite and order steps.
                    model?.products?.RemoveAll(r => r.name.Contains("Доставка"));
                }

                else
                {
                    throw new Exception(message);
                }
            }
            return model;
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// The _languageChosen flag picks SpecialGetDataForRegions, which keeps the language argument
    /// in the query; otherwise GetData overwrites it. The request is made before the try, so
    /// failures there propagate unwrapped.
    /// </summary>
    public async Task<ResponseGetMenuModel> GetMenu(double? longitude, double? latitude, int language, int orderType, string customerId, int regionId,bool _languageChosen=false)
    {
        ResponseGetMenuModel? model;
        List<string> favList = new();

        HttpResponseMessage getData;
        if (_languageChosen)
        {
            getData = await httpRequestsService.SpecialGetDataForRegions($"menu?RegionId={regionId}&Longitude={longitude}&Latitude={latitude}&OrderTypeId={orderType}&Language={language}");

        }
        else
        {
            getData = await httpRequestsService.GetData($"menu?RegionId={regionId}&Longitude={longitude}&Latitude={latitude}&OrderTypeId={orderType}&Language={language}");
        }
        var message = await getData.Content.ReadAsStringAsync();
        try
        {
            // A body that Error.From reports as carrying an error is thrown before the favorites
            // request is made.
            if (!string.IsNullOrEmpty(message) && Error.From(message)?.error != null)
            {
                throw new Exception(message);
            }

            if (customerId != null)
            {
                var getFavorites = await httpRequestsService.GetData("product/FavoriteProducts?customerId=" + customerId);
                var contentFav = await getFavorites.Content.ReadAsStringAsync();
                favList = JsonConvert.DeserializeObject<List<string>>(contentFav) ?? new();
            }

            model = JsonConvert.DeserializeObject<ResponseGetMenuModel>(message);
            if (model != null)
            {
                // These are the same favorite, category-order and removal steps as in
                // GetRegionMenu, applied before the model is returned.
                model?.products?.ForEach((product =>
                {
                    product._isFavorite = favList?.Count > 0 && favList.Contains(product?.id);
                    Category? category = model.categories?.FirstOrDefault(x => x.id == product?.subCategory?.parentId);

                    if (category?.parentId != null)

                        while (category != null && category.parentId != product.category.id) category = model.categories?.FirstOrDefault(x => x.id == category?.parentId);
                    if (category != null)
                        product.orderCategory = category.order;
                }));
                model?.products?.RemoveAll(r => r.name.Contains("Доставка"));
                return model;
            }
            else
            {
                throw new Exception(message);
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }
    public Task<ResponseFavorite> GetUserFavorite(int? regionId, int language, string userID)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Stores the enum's integer value in this service only. It does not call the HTTP service's
    /// ChangeLanguage, so GetData's rewriting is unaffected.
    /// </summary>
    public void ChangeLanguage(Language languages)
    {
        language = (int)languages;
    }

    /// <summary>
    /// Uses SpecialGetDataForRegions so the language argument reaches the server as given, unlike
    /// GetRegionsList.
    /// </summary>
    public async Task<List<RegionsList>> GetRegionsListInChosenLanguage(int language)
    {
        try
        {

            var regionsResp = await httpRequestsService.SpecialGetDataForRegions($"regions/List?Language={language}");
            var content = await regionsResp.Content.ReadAsStringAsync();
            var regions = JsonConvert.DeserializeObject<List<RegionsList>>(content);
            if (regions != null)
                return regions;
            throw new Exception(content);

        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }
}
