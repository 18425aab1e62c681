/*
 * Lets a mobile customer choose delivery or pickup, pick a saved or searched address or a branch,
 * and confirm it. Initialization loads the call-center number, the branches for the stored region
 * and the customer's saved addresses. After the first render, a JavaScript place search is set up
 * that calls SearchPlacesCallback back into this component. Confirming builds an
 * OrderDetailsViewModal, fetches the menu for that location, stores the order as JSON in local
 * storage, writes header texts through JavaScript and navigates away. Delivery failures are turned
 * into the error modal.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Models;
using Models.Costumer;
using Models.Helper;
using Models.MenuModels;
using Models.Order;
using Models.Regions;
using Models.Restoraunts;
using NorsaNex.Services;
using NorsaNex.Services.IService;
using ObneRix.Resources;
using ObneRix.Shared;
using ObneRix.Shared.Layouts;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Localization;

namespace ObneRix.Pages.MobileViewPages
{
    [Layout(typeof(MobileLayout))]
    [Route("/ordertype")]
    [Route("/ordertype/{redirectUrl}")]
    [Route("/ordertype/{redirectUrl}/{redirectUrl2}")]
    public partial class OrderTypeChoosePage : ComponentBase
    {
        /// <summary>
        /// Used by Search and CheckLocationPermission; the other members call the same service type
        /// through commonMethodService.
        /// </summary>
        [Inject]
        private CommonMethodService commonMethods { get; set; }

        [Inject]
        private IStringLocalizer<Resource> localizer { get; set; }


        [Inject]
        private IJSRuntime jSRuntime { get; set; }

        [Inject]
        private IMenuService menuService { get; set; }

        [Inject]
        private NavigationManager navigationManager { get; set; }

        [Inject]
        private ILocalStorageService localStorageService { get; set; }

        [Inject]
        private CommonMethodService commonMethodService { get; set; }

        [Inject]
        private ICostumerService costumerService { get; set; }

        /// <summary>
        /// Route segment; null when the page is opened as /ordertype, which sends back and confirm
        /// navigation to Home instead.
        /// </summary>
        [Parameter]
        public string redirectUrl { get; set; }

        /// <summary>
        /// Only pickup confirmation appends this segment to redirectUrl.
        /// </summary>
        [Parameter]
        public string? redirectUrl2 { get; set; }


        /// <summary>
        /// Replaced on each confirmation and serialized into local storage under the orderDetails
        /// key.
        /// </summary>
        private OrderDetailsViewModal orderDetailsViewModal { get; set; } = new OrderDetailsViewModal();

        

        /// <summary>
        /// Supplied by MobileLayout; changeUserRegion passes region changes to it.
        /// </summary>
        [CascadingParameter]
        public MobileLayout mobileLayout { get; set; }

        /// <summary>
        /// Holds the text shown in the information modals; confirmDeliveryPoint replaces it on each
        /// failure.
        /// </summary>
        private Error error { get; set; } = new Error();
        private customerID CustomerID { get; set; }

        /// <summary>
        /// Picks which search input, result list and confirm button render; the page starts in
        /// delivery mode.
        /// </summary>
        private bool _isDelivery = true;

        private bool _locationPermission = true;

        /// <summary>
        /// Loaded during initialization and loaded again after the first render, where a missing
        /// RegionId becomes 0 and a missing RegionName becomes Tashkent; confirmDeliveryPoint sends
        /// its RegionId to GetMenu.
        /// </summary>
        private savedUserRegionData regionData = new savedUserRegionData();

        private ResponseGetMenuModel menuModel = new ResponseGetMenuModel();

        /// <summary>
        /// Refocused after the matching input is cleared, so the customer can type again right
        /// away.
        /// </summary>
        private ElementReference inputSearchDelivery;
        private ElementReference inputSearchSelfCare;

        /// <summary>
        /// The modal fields hold CSS display values: "none" hides a modal and "grid" shows it.
        /// </summary>
        public string modalDisplay = "none";

        public string regionErrorModal = "none";

        public string infoModalGlobal = "none";


        private string _searchDelivery;

        /// <summary>
        /// The setter stores the text and then starts Search, which it does not wait for.
        /// </summary>
        public string searchDelivery
        {
            get => _searchDelivery;
            set
            {
                _searchDelivery = value;
                _ = Search(value);

            }
        }


        /// <summary>
        /// Holds the customer's saved addresses after initialization, or the results of the last
        /// search once SearchPlacesCallback runs; Search empties it before every query.
        /// </summary>
        private List<Place> places = new List<Place>();

        /// <summary>
        /// Filtered to the user's region during initialization; searchBranch only reorders it and
        /// never removes entries.
        /// </summary>
        private List<ResponseRestaurantsList> restaurantsList = new();

        /// <summary>
        /// The branch clicked last; its fields fill the pickup order.
        /// </summary>
        private ResponseRestaurantsList restaurants = new ResponseRestaurantsList();

        private string callCenterPhoneNumber;

        public string modalTitle, modalContent;

        private string infoModal = "none";

        /// <summary>
        /// Yangi shahar tanlashda Xatolik saqlash uchun
        /// </summary>
        int? _regionIdToBeChanged;

        /// <summary>
        /// Holds the msg returned by GetUserRegionAndSelectedRegion; changeUserRegion uses it as
        /// the region name.
        /// </summary>
        public string _regionName;

        string buttonContext;
        public string modalOkBtnContent;

        /// <summary>
        /// Set when a delivery failure has an empty message; the modal then also shows the
        /// call-center number.
        /// </summary>
        private bool _notOrderAble = false;

        /// <summary>
        /// Id of the selected Place, matched against places in confirmDeliveryPoint; null means
        /// nothing is selected.
        /// </summary>
        private Guid? deliveryPointAddress;

        /// <summary>
        /// Id of the selected branch; confirmPickUpPoint does nothing while this is null or empty.
        /// </summary>
        private string selectedAddressID;

        /// <summary>
        /// Runs once: call-center number, all restaurants, region filter, then saved addresses for
        /// a known customer. Any exception ends the method quietly, keeping whatever was loaded up
        /// to that point.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            if (menuService != null)
            {
                try
                {
                    callCenterPhoneNumber = await commonMethodService.GetCallCenterNumber();

                    restaurantsList = await menuService.GetRestaurants();
                    
                    
                    if (menuService != null)
                    {
                        regionData = await commonMethodService.GetUserRegion();
     
                        // Branches are kept only when their regionId equals the stored one; with
                        // no stored region, only branches with regionId 0 stay.
                        if(regionData.RegionId != null)
                        {
                            restaurantsList = restaurantsList?.Where(x => x.regionId == regionData.RegionId).ToList();
                        }
                        else
                        {
                            restaurantsList = restaurantsList?.Where(x => x.regionId == 0).ToList();
                        }

                        StateHasChanged();
                    }
                    // Item2 of the returned tuple is the customer id string; when it is empty, the
                    // saved-address step is skipped.
                    var customerID = await commonMethodService.getCustomerId();

                    if (!String.IsNullOrEmpty(customerID.Item2))
                    {
                        var customerDetails = await costumerService?.getCustomerDetails(customerID.Item2, 1);

                        if (customerDetails != null && customerDetails.addressList != null)
                        {
                            places = new List<Place>();
                            foreach (var item in customerDetails.addressList)
                            {
                                Place place = new Place();
                                // A null coordinate is passed as an empty string.
                                place.latitude = commonMethodService.convertByLocation(item.latitude ?? "", false);
                                place.longitude = commonMethodService.convertByLocation(item.longitude ?? "", false);
                                place.name = item.address;
                                place.address = item.address;
                                // Saved addresses have no id of their own, so each gets a new
                                // Guid; selection matches on these ids, and they change on every
                                // load.
                                place.id = Guid.NewGuid();
                                places.Add(place);
                            }
                            return;
                        }
                    }

                }
                catch (Exception e)
                {

                }

            }
        }

        /// <summary>
        /// JavaScript setup waits for the first render because it needs the rendered page. The
        /// DotNetObjectReference lets the script call SearchPlacesCallback on this instance.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender && jSRuntime != null)
            {
                var lDotNetReference = DotNetObjectReference.Create(this);

                savedUserRegionData realRegionData = await commonMethodService?.GetUserRegion();

                regionData = realRegionData;

                // The defaults are written into regionData, which replaces the copy loaded during
                // initialization.
                regionData.RegionId = regionData.RegionId ?? 0;

                regionData.RegionName = regionData?.RegionName ?? "Tashkent";

                await jSRuntime.InvokeVoidAsync("searchPlacesMobileInit", lDotNetReference, regionData?.RegionName);
                StateHasChanged();

                
            }

        }


        private void ChangeOrderTypeToDelivery()
        {
            _isDelivery = true;
        }
        /// <summary>
        /// ArrowBack tugmachasi orqali sahifani orqaga qaytarish
        /// </summary>
        public void backButton()
        {
            if (redirectUrl == null)
            {
                localStorageService?.SetItemAsync(localStorageKeys.ActiveComponent, "menu");
                navigationManager?.NavigateTo("Home");
                return;
            }
            navigationManager?.NavigateTo(navigationManager.BaseUri + redirectUrl);
        }
        private void ChangeOrderTypeToTakeOut()
        {
            _isDelivery = false;

        }

        /// <summary>
        /// Delivery and pickup each open their own map page.
        /// </summary>
        private void openMap()
        {
            if (_isDelivery)
            {
                navigationManager?.NavigateTo("mobileMap");
            }
            else
            {
                navigationManager?.NavigateTo("mobileMapRestaurants");
            }

        }

        /// <summary>
        /// Hato xabar paydo bolganda ochiladigan modal
        /// </summary>
        private void OnOkClick()
        {

            modalDisplay = "none";
        }


        /// <summary>
        /// Hides the general information modal; closeRegionInfoModal does the same.
        /// </summary>
        private void closeInfoModal()
        {
            infoModalGlobal = "none";
            StateHasChanged();
        }

        private void closeRegionInfoModal()
        {
            infoModalGlobal = "none";
            StateHasChanged();
        }

        /// <summary>
        /// Builds the region from the id and name that confirmDeliveryPoint saved and asks the
        /// layout to switch to it.
        /// </summary>
        private void changeUserRegion()
        {
            RegionsList regionData = new RegionsList();
            regionData.name = _regionName;
            regionData.id = _regionIdToBeChanged;


            mobileLayout?.RequestRegionChange(regionData);

        }

        /// <summary>
        /// Clears the address input and selection, hides the error modal and refocuses the input.
        /// The error modal's button calls this, so dismissing an error also resets the choice.
        /// </summary>
        public async void unSelectClearDeliveryPoint()
        {
            if (jSRuntime != null)
            {
                await jSRuntime.InvokeVoidAsync("clearInput", "placesSearchInputText");
                deliveryPointAddress = null;
                infoModal = "none";
                await inputSearchDelivery.FocusAsync(preventScroll: false);
                StateHasChanged();
            }

        }
        /// <summary>
        /// The pickup counterpart: clears the branch input and selection. It does not touch
        /// infoModal.
        /// </summary>
        private async void unSelectAndClear()
        {
            if (jSRuntime != null)
            {
                await jSRuntime.InvokeVoidAsync("clearInput", "searchBrand");
                selectedAddressID = null;
                await inputSearchSelfCare.FocusAsync(preventScroll: false);
                StateHasChanged();
            }

        }
        /// <summary>
        /// Records the chosen id and copies the place name into the search input through
        /// JavaScript; the list then re-renders with this item highlighted.
        /// </summary>
        private async void selectDeliveryPoint(Models.Helper.Place deliveryPoint)
        {
            var lDotNetReference = DotNetObjectReference.Create(this);
            deliveryPointAddress = deliveryPoint.id;
            var latitude = deliveryPoint.latitude;
            var longitude = deliveryPoint.longitude;
            if (jSRuntime != null)
            {
                await jSRuntime.InvokeVoidAsync("putTextInInput", "placesSearchInputText", deliveryPoint.name);
            }

            StateHasChanged();
        }


        /// <summary>
        /// Builds a pickup order from the selected branch with a delivery price of 0, fetches the
        /// menu for the branch's coordinates, saves the order and navigates. If any step throws,
        /// nothing is saved, the page stays and the error is shown.
        /// </summary>
        public async Task confirmPickUpPoint()
        {
            try
            {
                if (!string.IsNullOrEmpty(selectedAddressID))
                {
                    orderDetailsViewModal = new OrderDetailsViewModal
                    {
                        address = restaurants?.address,
                        latitude = restaurants?.latitude,
                        longitude = restaurants?.longitude,
                        orderType = (int)OrderType.PickUp,
                        _isConfirmed = true,
                        deliveryPrice = 0,
                        regionId = restaurants?.regionId,
                        deliveryPriceStr = "0",
                        restaurantId = restaurants?.id
                    };

                    if (localStorageService != null && menuService != null)
                    {
                        // customerId may be null; GetMenu then gets a null customer id.
                        customerID customerId = await localStorageService.GetItemAsync<customerID>(localStorageKeys.customerID);

                        savedUserRegionData regionData = new savedUserRegionData();

                        regionData = await commonMethodService?.GetUserRegion();

                        menuModel = await menuService.GetMenu(orderDetailsViewModal?.longitude, orderDetailsViewModal?.latitude,
                                                              1, orderDetailsViewModal?.orderType ?? 0, customerId?.customerId ?? null, regionData?.RegionId ?? 0);
                    }

                    var json = Newtonsoft.Json.JsonConvert.SerializeObject(orderDetailsViewModal);

                    await localStorageService.SetItemAsync(localStorageKeys.orderDetails, json);

                    var text = localizer["Pickup"];
                    if (jSRuntime is not null) await jSRuntime.InvokeVoidAsync("putText", "deliveryText", text);
                    if (jSRuntime is not null) await jSRuntime.InvokeVoidAsync("putText", "deliveryStreet", orderDetailsViewModal.address);


                    // Going Home forces a full reload so the menu is rebuilt from the stored
                    // order. A redirect navigates in place, to redirectUrl/redirectUrl2 when the
                    // second segment is present.
                    if (redirectUrl == null && localStorageService != null)
                    {
                        await localStorageService.SetItemAsync(localStorageKeys.ActiveComponent, "menu");
                        navigationManager?.NavigateTo("Home", true);
                    }
                    else if (localStorageService != null)
                    {
                        localStorageService.SetItemAsync(localStorageKeys.ActiveComponent, "menu");
                        navigationManager?.NavigateTo(navigationManager.BaseUri + (string.IsNullOrEmpty(redirectUrl2) ? redirectUrl : $"{redirectUrl}/{redirectUrl2}"));
                    }
                }
            }
            catch (Exception e)
            {
                error = Error.From(e.Message);
                infoModalGlobal = "grid";
                StateHasChanged();
            }
        }

        /// <summary>
        /// Looks up the selected place, resolves its region, fetches the menu and delivery price
        /// for its coordinates, then saves a delivery order and navigates. An error from any call
        /// lands in the catch, which fills the error modal.
        /// </summary>
        public async Task confirmDeliveryPoint()
        {
            try
            {
                var regions = await menuService.GetRegionsList(2);

                if (deliveryPointAddress != null)
                {
                    orderDetailsViewModal.orderType = (int)OrderType.Delivery;
                    Place place = new Place();
                    place = places?.FirstOrDefault(x => x?.id == deliveryPointAddress);
                    if (place is null) { deliveryPointAddress = null; return; }


                    (string region, string longitude, string latitude, int? regionId, string msg) = await commonMethodService.GetUserRegionAndSelectedRegion(place);

                    place.region = place.region ?? region;


                    _regionIdToBeChanged = regionId;

                    _regionName = msg;

                    // Uses the page's region and not the resolved one; with no region, 0 is sent.
                    int regId = regionData?.RegionId ?? 0;

                    if (localStorageService != null && menuService != null)
                    {
                        customerID customerId = await localStorageService.GetItemAsync<customerID>(localStorageKeys.customerID);

                        menuModel = await menuService.GetMenu(place?.longitude, place?.latitude, 1, orderDetailsViewModal.orderType.GetValueOrDefault(), customerId?.customerId, regId);
                    }

                    // Invariant format with a space as the group separator, so a priceOfDelivery
                    // of 15000 formats through "{0:N0}" as "15 000".
                    var nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
                    nfi.NumberGroupSeparator = " ";

                    orderDetailsViewModal = new OrderDetailsViewModal
                    {
                        address = place?.address,
                        latitude = place?.latitude,
                        longitude = place?.longitude,
                        orderType = (int)OrderType.Delivery,
                        _isConfirmed = true,
                        deliveryDuration = menuModel.deliveryDuration,
                        deliveryPrice = menuModel.priceOfDelivery,
                        regionId = regId,

                        deliveryPriceStr = string.Format(nfi, "{0:N0}", menuModel.priceOfDelivery)
                    };

                    var json = Newtonsoft.Json.JsonConvert.SerializeObject(orderDetailsViewModal);

                    await localStorageService.SetItemAsync(localStorageKeys.orderDetails, json);

                    var text = localizer["Delivery"];
                    if (jSRuntime is not null) await jSRuntime.InvokeVoidAsync("putText", "deliveryText", text);
                    if (jSRuntime is not null) await jSRuntime.InvokeVoidAsync("putText", "deliveryStreet", orderDetailsViewModal.address);

                    if (redirectUrl == null)
                    {
                        await localStorageService.SetItemAsync(localStorageKeys.ActiveComponent, "menu");
                        navigationManager?.NavigateTo("Home", true);
                    }
                    else
                    {
                        // Delivery redirects ignore redirectUrl2 and leave ActiveComponent
                        // unchanged.
                        navigationManager?.NavigateTo(navigationManager.BaseUri + redirectUrl);
                    }
                    place = null;


                }
            }


            catch (Exception e)
            {

                // An empty exception message means orders are not accepted right now. Otherwise
                // the message is read as a JSON Error, e.g. {"error":"..."}, or shown as it is,
                // and the button offers to change geolocation.
                error = new Error();


                if (String.IsNullOrEmpty(e.Message))
                {
                    _notOrderAble = true;
                    error.error = $"{localizer["AtThisTimeOrdersWillNotBeAccepted"]}";

                    buttonContext = localizer["Ok"];

                }
                else
                {
                    _notOrderAble = false;
                    error = Error.From(e.Message);
                    buttonContext = localizer["Change geolocation"];

                }

                // Shows the modal whose button runs unSelectClearDeliveryPoint.
                infoModal = "grid";

                StateHasChanged();
            }

        }

        /// <summary>
        /// Stores the whole branch for confirmPickUpPoint and copies its name into the branch
        /// input.
        /// </summary>
        private async void selectRestourant(ResponseRestaurantsList restaurant)
        {

            restaurants = restaurant;
            var lDotNetReference = DotNetObjectReference.Create(this);
            selectedAddressID = restaurant.id;
            if (jSRuntime != null)
            {
                await jSRuntime.InvokeVoidAsync("putTextInInput", "searchBrand", restaurant.name);
            }

            StateHasChanged();
        }



        /// <summary>
        /// Results do not come back from this call; the JavaScript search later calls
        /// SearchPlacesCallback with them.
        /// </summary>
        public async Task Search(string searchText)
        {

            places?.Clear();

           if (jSRuntime != null)
            {
                savedUserRegionData UserRegion = new savedUserRegionData();
                UserRegion = await commonMethods.GetUserRegion();

                // The query is a fixed country prefix, the region name and the typed text; with
                // region Samarkand and input "Amir", it becomes "Узбекистан, Samarkand, Amir".
                string text = "Узбекистан, " + (UserRegion.RegionName ?? "Tashkent") + ", " + searchText;
                var lDotNetReference = DotNetObjectReference.Create(this);
                await jSRuntime.InvokeVoidAsync("searchPlacesMobile", text, lDotNetReference);
            }
        }
        [JSInvokable("SearchPlacesCallback")]
        public void SearchPlacesCallback(string result)
        {
            // Replaces the list with the search results, which drops the saved addresses and their
            // ids.
            places = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.Helper.Place>>(result);
            StateHasChanged();
        }

        string Address;

        /// <summary>
        /// Moves branches whose displayName contains the text (ignoring case) ahead of the rest
        /// without filtering. Because the reordered list is reused, earlier orderings carry over;
        /// with "cen", the order [North, Center] becomes [Center, North]. Empty input leaves the
        /// order unchanged.
        /// </summary>
        private void searchBranch(ChangeEventArgs e)
        {
            Address = e?.Value?.ToString();


            if (!string.IsNullOrEmpty(Address))
                restaurantsList = restaurantsList?.OrderByDescending(x => x?.displayName?.Contains(Address, StringComparison.OrdinalIgnoreCase)).ToList();
        }


        private async Task CheckLocationPermission()
        {

            // A false result opens the modal with fixed English text.
            _locationPermission = await commonMethods.checkGeolocationPermission();

            if (!_locationPermission)
            {


                modalDisplay = "grid";
                modalTitle = "Geolocation is not enabled";
                modalContent = "Geolocation is not enabled please enable geolocation in order to get real-time menu";
                modalOkBtnContent = "Ok";
                StateHasChanged();
            }

        }

        /// <summary>
        /// The returned flag is discarded; _locationPermission changes only in
        /// CheckLocationPermission. Script errors are swallowed.
        /// </summary>
        private async Task RequestLocationPermission()
        {
            try
            {
                if (jSRuntime != null)
                    await jSRuntime.InvokeAsync<bool>("blazorRequestLocationPermission");
            }
            catch (Exception e)
            {
            }
        }


    }
}
