/*
 * Gathers client-side helpers for a Blazor app built on browser local storage, navigation and JS
 * interop. Reads of order details, cart items, region, culture and customer id deserialize JSON
 * from local storage and fall back to fresh default objects when a key is absent. Region and
 * culture changes write new values to storage and then force a full page reload, so the page reads
 * its state from storage again. Region names are resolved by matching ids across region lists
 * fetched from the menu service in different languages. Culture changes also push a numeric
 * language id to the HTTP request service.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using NorsaNex.Services.IService;
using Models;
using Models.StaticModels;
using Microsoft.Extensions.Options;
using Models.Helper;
using Newtonsoft.Json;
using Models.Order;
using Models.Regions;
using Microsoft.Extensions.Configuration;
using Models.Costumer;
using System.Linq;
using NorsaNex.Assets.Localization.Models;

namespace NorsaNex.Services
{
    public class CommonMethodService
    {
        private readonly IConfiguration? config;
        private readonly ILocalStorageService localStorageService;
        private readonly NavigationManager navigationManager;
        /// <summary>
        /// Call center number taken from the options at construction; it stays null when the
        /// options or their value are null, and GetCallCenterNumber turns that null into an empty
        /// string.
        /// </summary>
        private string phoneNumber;
        private readonly IHttpRequestsService httpRequestsService;
        private readonly IMenuService menuService;
        private readonly IJSRuntime _jsRuntime;
        /// <summary>
        /// List of available cultures, assigned from the constructor argument; RequestCultureChange
        /// searches it by name.
        /// </summary>
        [Inject]
        private List<CultureModel> cultureModel { get; set; }

        /// <summary>
        /// ???Constructor
        /// </summary>
        /// <param name="localStorageService"></param>
        /// <param name="navigationManager"></param>
        /// <param name="jSRuntime"></param>
        /// <param name="callCenterumber"></param>
        /// <param name="cultureModel"></param>

        public CommonMethodService(ILocalStorageService localStorageService, NavigationManager navigationManager, IJSRuntime jSRuntime, IOptions<callCenterPhoneNumber> callCenterumber, IMenuService menuService, List<CultureModel> cultureModel, IHttpRequestsService httpRequestsService)
        {
            // The null-conditional chain lets a missing options object or value leave the number
            // null instead of throwing.
            phoneNumber = callCenterumber?.Value?.number;
            this.localStorageService = localStorageService;
            this.navigationManager = navigationManager;
            this._jsRuntime = jSRuntime;
            this.menuService = menuService;
            this.cultureModel = cultureModel;
            this.httpRequestsService = httpRequestsService;
        }

        /// <summary>
        /// ??? Gets the order Details
        /// </summary>
        /// <returns></returns>
        public async Task<OrderDetailsViewModal> GetOrderDetailsUsingCommon()
        {
            // A new, empty view model is the result when local storage is unavailable or nothing
            // is stored under the literal "orderDetails" key.
            OrderDetailsViewModal orderDetailsView = new ();
            if (localStorageService != null)
            {
                var orderdetailsInfo = await localStorageService.GetItemAsync<string>("orderDetails");
                if (orderdetailsInfo != null)
                {
                    orderDetailsView = JsonConvert.DeserializeObject<OrderDetailsViewModal>(orderdetailsInfo);
                }
            }
            return orderDetailsView;
        }

        /// <summary>
        /// service to get Call Center Number in the application 
        /// </summary>
        /// <returns></returns>
        public async Task<string> GetCallCenterNumber()
        {
            try
            {
                // The stored number is returned as it is; a null number becomes an empty string.
                if (phoneNumber != null)
                {
                    return phoneNumber;
                }

                return "";
            }
            catch (Exception)
            {
                return "";
            }

        }

        /// <summary>
        /// ???split the pount from given string
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public double convertByLocation(string text, bool isrepeat = false)
        {
            double resultNumber;
            // The first parse is accepted only when it succeeds and gives a value below 1000;
            // otherwise one separator swap and a single retry follow. For example, "1500" parses
            // to 1500, is retried unchanged with isrepeat set, and yields 0.0.
            if (double.TryParse(text, out resultNumber) && resultNumber < 1000)
            {
                return resultNumber;
            }
            else
            {
                // Commas become dots, or, when there is no comma, dots become commas, so text
                // written with the other decimal separator gets a second parse attempt.
                if (text.Contains(","))
                {
                    text = text.Replace(",", ".");
                }
                else if (text.Contains("."))
                {
                    text = text.Replace(".", ",");
                }

                // The second pass returns 0.0 instead of recursing again, which limits the method
                // to two parse attempts.
                if (isrepeat)
                {
                    return 0.0;
                }

                return convertByLocation(text, true);
            }
        }

        /// <summary>
        /// ???get the user language
        /// </summary>
        /// <returns></returns>
        public async Task<CultureModel> GetUserLanguage()
        {
            // A fresh CultureModel is returned when nothing is stored, the stored string is empty,
            // or reading or deserializing throws.
            CultureModel model = new();
            try
            {
                string cultureInfo = await localStorageService.GetItemAsync<string>(localStorageKeys.culture);
                if (!string.IsNullOrEmpty(cultureInfo))
                {
                     model = JsonConvert.DeserializeObject<CultureModel>(cultureInfo);
                }
                return  model;
            }
            catch (Exception)
            {
                return model;
            }
        }

        /// <summary>
        /// ???get the region
        /// </summary>
        /// <returns></returns>
        public async Task<(string, string, string, int?, string)> GetUserRegionAndSelectedRegion(Place deliveryPoint)
        {
            //to get the user region in the storage
            savedUserRegionData regionData = new savedUserRegionData();
            string usersRegion = "";

            //to get the user delivery region
            string deliveryRegion = "";

            string userRegionInRussian = "";

            int? _regionIdToBeChanged = 0;

            string _regionNameToBeChanged = "";
            // Every tuple part starts empty or zero; an exception anywhere in this block is
            // swallowed, leaving the parts assigned so far together with these defaults.
            try
            {

                // Russian region names are used to find the region inside the delivery address
                // text, while the Uzbek list supplies the name returned for the delivery region.
                var regionListInRussian = await menuService?.GetRegionsListInChosenLanguage((int)NorsaNex.Assets.Localization.Models.Enum.Language.Russian);

                var RegionListInUserLanguage = await menuService?.GetRegionsList((int)NorsaNex.Assets.Localization.Models.Enum.Language.Uzbek);

                regionData = await GetUserRegion();

                /// get the user delivery region
                int? deliveryRegionId = 0;

                /// get the user delivery region
                foreach (RegionsList x in regionListInRussian)
                {
                    // The first region whose Russian name appears as a substring of the address
                    // wins. Each miss resets the id to null, so no match gives null, while an
                    // empty list leaves it at 0.
                    if (deliveryPoint.address.Contains(x.name))
                    {
                        deliveryRegionId = x.id;
                        break;
                    }
                    else
                    {
                        deliveryRegionId = null;
                    }
                }

                usersRegion = regionData?.RegionName;

                // Ids link the lists: the matched delivery id picks a name from the Uzbek list,
                // and the stored region id picks its Russian name.
                deliveryRegion = RegionListInUserLanguage?.Where(f => f?.id == deliveryRegionId)?.FirstOrDefault()?.name;

                userRegionInRussian = regionListInRussian?.Where(w => w?.id == regionData?.RegionId)?.FirstOrDefault()?.name;

                // The last two tuple items repeat the delivery region's id and Uzbek name.
                _regionIdToBeChanged = deliveryRegionId;
                _regionNameToBeChanged = deliveryRegion;

            }
            catch (Exception)
            {

            }

            // Task.FromResult is awaited at once, so the tuple is returned exactly as built.
            return await Task.FromResult((usersRegion, deliveryRegion, userRegionInRussian, _regionIdToBeChanged, _regionNameToBeChanged));
        }

        /// <summary>
        /// ??? To change the user region
        /// </summary>
        /// <param name="regions"></param>
        public async Task requestRegionChange(RegionsList regions)
        {
            // Only the chosen region's id and name are stored.
            savedUserRegionData regionData = new savedUserRegionData();
            regionData.RegionId = regions.id;
            regionData.RegionName = regions.name;
            // After the new region is saved, stored order details and cart items are removed, and
            // the forced reload of the current URI makes the page start again from this storage.
            await localStorageService.SetItemAsync(localStorageKeys.userRegionData, regionData);
            //delete  local storage
            await localStorageService.RemoveItemAsync(localStorageKeys.orderDetails);
            await localStorageService.RemoveItemAsync(localStorageKeys.CartItems);

            //reload
            navigationManager?.NavigateTo(navigationManager.Uri, true);
        }

        /// <summary>
        /// To get the user region
        /// </summary>
        /// <returns></returns>
        public async Task<savedUserRegionData> GetUserRegion()
        {
            // Defaults to an empty region object when storage is unavailable, the key is absent,
            // or reading or deserializing throws.
            savedUserRegionData regionData = new savedUserRegionData();

            try
            {
                if (localStorageService != null)
                {
                    var regionInfo = await localStorageService.GetItemAsync<string>(localStorageKeys.userRegionData);

                    if (regionInfo != null)
                    {
                        regionData = JsonConvert.DeserializeObject<savedUserRegionData>(regionInfo);
                    }
                }
                return regionData;
            }
            catch (Exception)
            {
                return regionData;

            }
        }

        /// <summary>
        /// Reads order details through localStorageKeys.orderDetails, whereas
        /// GetOrderDetailsUsingCommon uses a literal key; a missing or empty value yields a new,
        /// empty view model.
        /// </summary>
        public async Task<OrderDetailsViewModal> GetOrderDetails()
        {
            OrderDetailsViewModal orderDetailsViewModal = new OrderDetailsViewModal();
            string? orderDetails = null;
            if (localStorageService != null)
            {
                orderDetails = await localStorageService.GetItemAsync<string>(localStorageKeys.orderDetails);
            }

            if (!string.IsNullOrEmpty(orderDetails))
            {
                orderDetailsViewModal = JsonConvert.DeserializeObject<OrderDetailsViewModal>(orderDetails);
            };
            return orderDetailsViewModal;
        }

        /// <summary>
        /// ???If cart Items are in the cookie cart shows count greater than 0
        /// </summary>
        /// <returns></returns>
        public async Task<List<OrderItemViewModel>> GetCartItemsFromLocalStorage()
        {
            // The list starts empty, so an empty list is returned when the key is missing or
            // empty, or when reading fails.
            List<OrderItemViewModel> orderItemViewModels = new();
            if (localStorageService != null && orderItemViewModels != null)
            {
                try
                {
                    localStorageService.ContainKeyAsync("CartItems");
                    var cartItemsFromStorage = await localStorageService.GetItemAsync<string>("CartItems");
                    if (!string.IsNullOrEmpty(cartItemsFromStorage))
                    {
                        orderItemViewModels = JsonConvert.DeserializeObject<List<OrderItemViewModel>>(cartItemsFromStorage);
                    }
                }
                catch (Exception)
                {

                }
            }
            return orderItemViewModels;
        }

        /// <summary>
        /// Logs the customer out
        /// </summary>
        public void logOut()
        {
            // Only the customer id key is removed, so other stored data such as cart items stays.
            // The forced navigation to "account" then reloads the app.
            localStorageService?.RemoveItemAsync(localStorageKeys.customerID);
            navigationManager?.NavigateTo("account", true);
        }


        /// <summary>
        /// Request culture change
        /// </summary>
        /// <param name="culture"></param>
        public async void RequestCultureChange(string culture, bool isFromUrl = false)
        {
            // Declared async void, so callers cannot await it and no exception reaches them; every
            // failure in this block ends in the empty catch.
            try
            {
                // FirstOrDefault gives null when no culture has this name. That null is then
                // serialized and stored, and the region lookup below falls back to the Uzbek
                // language id.
                CultureModel modal = new CultureModel();
                modal = cultureModel
                            .Where(x => x?.name == culture)
                            .FirstOrDefault();

                string cultureSerialized = JsonConvert.SerializeObject(modal);
                await localStorageService.SetItemAsync(localStorageKeys.culture, cultureSerialized);
                // Culture prefixes map to language ids: a name starting with "uz" gives 1, one
                // starting with "en" gives 3, and anything else gives 2, so "ru-RU" gives 2.
                int lngID = culture.StartsWith("uz") ? 1 : culture.StartsWith("en") ? 3 : 2;
                httpRequestsService.ChangeLanguage(lngID);

                if (menuService != null)
                {
                    savedUserRegionData? regionData = new savedUserRegionData();

                    regionData = await GetUserRegion();

                    if (regionData != null)
                    {
                        if (regionData?.RegionId != null)
                        {
                            // The stored region id is looked up in the region list of the new
                            // language to refresh its name. If the id is missing from that list,
                            // both name and id become null before being saved.
                            var regionListInChosenLanguage = await menuService.GetRegionsListInChosenLanguage(modal?.id ?? (int)NorsaNex.Assets.Localization.Models.Enum.Language.Uzbek);
                            regionData.RegionName = regionListInChosenLanguage?.Where(x => x?.id == regionData?.RegionId)?.FirstOrDefault()?.name;
                            regionData.RegionId = regionListInChosenLanguage?.Where(x => x?.id == regionData?.RegionId)?.FirstOrDefault()?.id;
                            await localStorageService.SetItemAsync(localStorageKeys.userRegionData, regionData);
                        }
                    }
                }
                // Both branches force a full reload: to the root when the change came from the
                // URL, otherwise to the current address.
                if(isFromUrl)
                {
                    navigationManager?.NavigateTo("/", true);
                }
                else
                {
                    navigationManager?.NavigateTo(navigationManager.Uri, true);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Asks a JS function for the geolocation permission state; only the string "granted"
        /// yields true, and any other state or an interop failure yields false.
        /// </summary>
        public async Task<bool> checkGeolocationPermission()
        {
            var haveGeolocationPermission = false;
            try
            {
                var permissionState = await _jsRuntime.InvokeAsync<string>("blazorGetLocationPermission");
                if (permissionState == "granted")
                {
                    haveGeolocationPermission = true;
                }
                else if (permissionState == "denied" || permissionState == "prompt")
                {
                    haveGeolocationPermission = false;
                }
                else
                {
                    haveGeolocationPermission = false;
                }
            }
            catch (Exception)
            {
                haveGeolocationPermission = false;
            }
            return haveGeolocationPermission;
        }

        /// <summary>
        /// Calls a JS function that returns whether permission was granted; an interop failure
        /// leaves the result false.
        /// </summary>
        public async Task<bool> RequestLocationPermission()
        {
            bool permissionGranted = false;
            try
            {
                permissionGranted = await _jsRuntime.InvokeAsync<bool>("blazorRequestLocationPermission");
            }
            catch (Exception)
            {

            }
            return permissionGranted;
        }

        /// <summary>
        /// Reads the stored customerID object. The flag is true only when its customerId is
        /// non-empty, and the id stays null otherwise, including when storage is unavailable.
        /// Errors are rethrown unchanged.
        /// </summary>
        public async Task<(bool isCustomerIdExist, string customerId)> getCustomerId()
        {
            try
            {
                customerID customerDetails = new customerID();
                bool hasCustomerId = false;
                string? customerIdValue = null;
                if (localStorageService != null)
                {
                    customerDetails = await localStorageService.GetItemAsync<customerID>(localStorageKeys.customerID);

                    if (!string.IsNullOrEmpty(customerDetails?.customerId))
                    {
                        customerIdValue = customerDetails.customerId;
                        hasCustomerId = true;
                    }
                    else
                    {
                        hasCustomerId = false;
                    }
                }
                return (hasCustomerId, customerIdValue);
            }
            catch (Exception)
            {
                throw;
            }

        }
    }
}
