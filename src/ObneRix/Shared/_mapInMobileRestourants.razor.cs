/*
 * A mobile page at /mobileMapRestaurants where the user picks a restaurant on a map for pickup and
 * confirms it. After the first render it loads restaurants from the menu service, filters them to
 * the user's saved region when there is one, and hands them to the JavaScript function
 * initMobileMapRestourant along with localized labels, the region name and a .NET object
 * reference. Script code calls back through getSelectedBranch to store the chosen branch and
 * through backToOrderChoosePage to leave. Confirming writes a pickup OrderDetailsViewModal as JSON
 * to local storage and navigates either to redirectUrl or to Home with the menu marked active. The
 * five check handlers maintain a confirmAble flag that sets the confirm button's colour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Models;
using Models.Costumer;
using Models.Helper;
using Models.Order;
using Models.Restoraunts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ObneRix.Resources;
using ObneRix.Shared.ComonPages;
using NorsaNex.Services;
using NorsaNex.Services.IService;

namespace ObneRix.Shared;

[Layout(typeof(ObneRix.Shared.Layouts.MobileLayoutNoAppBar))]
[Route("/mobileMapRestaurants")]
public class _mapInMobileRestourants : ComponentBase
{
    [Inject] private IJSRuntime jSRuntime { get; set; }
    [Inject] private IMenuService menuService { get; set; }
    [Inject] private ILocalStorageService localStorageService { get; set; }
    [Inject] private callCenterPhoneNumber phoneModel { get; set; }
    [Inject] private NavigationManager navigationManager { get; set; }
    [Parameter] public string redirectUrl { get; set; }
    [Inject] ICostumerService customer { get; set; }
    [Inject] CommonMethodService commonMethodService {get;set;}
    [Inject] IStringLocalizer<Resource> localizer {get;set;}

    /// <summary>
    /// Restaurants sent to the map script, already narrowed to the saved region when one exists.
    /// </summary>
    List<ResponseRestaurantsList> restaurantsList { get; set; }  = new();
    /// <summary>
    /// Branch most recently reported by the script; it starts empty, so confirming does nothing
    /// while its id is null.
    /// </summary>
    ResponseRestaurantsList restaurants { get; set; }  = new();
    OrderDetailsViewModal orderDetailsViewModal { get; set; } = new();

    string phone;
    /// <summary>
    /// One validity flag per field; confirmAble becomes true only when all five are true.
    /// </summary>
    bool addressStatus,apartmentStatus,floorStatus,roomStatus,commentStatus;
    /// <summary>
    /// Starts true, so the button is red before any check runs; it only changes the colour, because
    /// confirmTakeOutPoint does not read it.
    /// </summary>
    bool confirmAble = true;
    public _mapInMobileRestourants()
    {
        phone = phoneModel?.number;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div id=\"yandexMapMobileRestourants\" style=\"height:100%; width:inherit;\"></div>\n\n");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "id", "takeAwayConfirmModal");
        builder.AddAttribute(3, "class", "confirm-location-modal");
        builder.AddAttribute(4, "style", "z-index:1;");

        builder.OpenElement(6, "div");
        builder.OpenElement(8, "span");
        builder.AddAttribute(9, "style", "font-size:16px; font-weight:700; padding-bottom:25px;");
        builder.AddContent(11, localizer["Takeaway address"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(12, "\n    ");

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "style", "display:flex; flex-direction:column; ");
        builder.OpenElement(16, "span");
        builder.AddAttribute(17, "style", "font-size:13px; font-family:'LightHelvet'; color:#9F9F9F");
        builder.AddContent(19, localizer["Address"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(20, "\n        ");
        builder.AddMarkupContent(21, "<span id=\"addressInRestourant\" style=\"font-size:16px; font-family:'LightHelvet'; border-bottom:1px solid #EBEBEB\">\n            Ташкент, улица Образцовая\n        </span>");
        builder.CloseElement();
        builder.AddMarkupContent(22, "\n\n    ");

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "style", "display:flex; flex-direction:column; ");
        builder.OpenElement(26, "span");
        builder.AddAttribute(27, "style", "font-size:13px; font-family:'LightHelvet'; color:#9F9F9F");
        builder.AddContent(29, localizer["Schedule"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(30, "\n        ");
        builder.AddMarkupContent(31, "<span id=\"workHoursInRestourant\" style=\"font-size:16px; font-family:'LightHelvet'; border-bottom:1px solid #EBEBEB\">\n            Ташкент, улица Образцовая\n        </span>");
        builder.CloseElement();
        builder.AddMarkupContent(32, "\n\n    ");

        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "style", "display:flex; flex-direction:column; padding-bottom:80px;");
        builder.OpenElement(36, "span");
        builder.AddAttribute(37, "style", "font-size:13px; font-family:'LightHelvet'; color:#9F9F9F");
        builder.AddContent(39, localizer["Phone"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(40, "\n        ");
        builder.AddMarkupContent(41, "<span id=\"phoneInputMobile\" style=\"font-size:16px; font-family:'LightHelvet'; border-bottom:1px solid #EBEBEB\">\n            +99800 000 00 00\n        </span>");
        builder.CloseElement();
        builder.AddMarkupContent(42, "\n    ");

        builder.OpenElement(43, "button");
        // Every click invokes confirmTakeOutPoint, whatever colour the button currently has.
        builder.AddAttribute(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, confirmTakeOutPoint));
        builder.AddAttribute(45, "class", "red-button full-width");
        builder.AddAttribute(46, "style", "background-color:" + (confirmAble ? "#E52D2B;" : "#9F9F9F;"));
        builder.AddContent(48, localizer["Confirm"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(49, "\n\n");

        builder.OpenComponent<_zoomContollerButtons>(50);
        builder.CloseComponent();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Runs once, after the first render, when the map container div exists in the DOM for the
        // script to use.
        if (firstRender && jSRuntime != null && menuService != null)
        {
            // Lets the script call the JSInvokable methods on this instance.
            var dotNetReference = DotNetObjectReference.Create(this);
            restaurantsList = await menuService.GetRestaurants();

            if(menuService != null)
            {
                var regionDatas = new savedUserRegionData();
                regionDatas = await commonMethodService.GetUserRegion();
                // With a saved RegionId of 2, only restaurants whose regionId is 2 are kept; with
                // no saved region the full list stays.
                if(regionDatas.RegionId is not null){
                    restaurantsList = restaurantsList?.Where(x=>x.regionId == regionDatas.RegionId).ToList();
                }
                // Re-renders so the component reflects the loaded and filtered list.
                StateHasChanged();
            }

            string institutionName = localizer["Institution address"];
            string clarifying = localizer["Clarifying..."];
            string confirm = localizer["Confirm"];
            // The region is fetched again for its name; if the service is missing or RegionName is
            // null, "Tashkent" is sent to the script.
            var regionName = new savedUserRegionData();
            if(commonMethodService!=null)
                regionName = await commonMethodService.GetUserRegion();
            var region = regionName?.RegionName ?? "Tashkent";
            // The list and labels are serialized to JSON by the interop layer before reaching the
            // script.
            await jSRuntime.InvokeVoidAsync("initMobileMapRestourant", dotNetReference , restaurantsList , institutionName , clarifying, confirm , region);
        }
    }

    /// <summary>
    /// Called from script with the chosen branch deserialized into the model; each call replaces
    /// the previous selection.
    /// </summary>
    [JSInvokable("getSelectedBranch")]
    public void getSelectedBranch(ResponseRestaurantsList restaurantsList)
    {
        restaurants = restaurantsList;
    }

    [JSInvokable("backToOrderChoosePage")]
    public void backToOrderChoosePage()
    {
        navigationManager?.NavigateTo("/ordertype");
    }

    async Task confirmTakeOutPoint()
    {
        if (restaurants?.id is null) return;
        try
        {
            // A pickup order has no delivery cost, so both price fields are zero, and it takes the
            // address, coordinates, region and id from the chosen branch.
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
                restaurantId = restaurants?.id,
            };
            // Saved as a JSON string under the orderDetails key for pages that read the order
            // later.
            string token = JsonConvert.SerializeObject(orderDetailsViewModal);
            await localStorageService.SetItemAsync<string>(localStorageKeys.orderDetails,token);
            string delivery = localizer["Pickup"];
            // Not awaited, so navigation goes ahead without waiting for the label update.
            jSRuntime?.InvokeVoidAsync("putText", "deliveryText", delivery);
            if (redirectUrl is null)
            {
                // Written before navigating because forceLoad reloads the app, and the value must
                // already be stored when it starts again.
                await localStorageService.SetItemAsync(localStorageKeys.ActiveComponent, "menu");
                navigationManager?.NavigateTo($"Home",true);
            }
            else
            {
                navigationManager?.NavigateTo(redirectUrl);
            }

        }
        catch (Exception)
        {
                    
        }
    }

    void addressCheck(ChangeEventArgs value){
        // "Main street" has 11 characters and passes the minimum of 5; "Main" has 4 and fails, and
        // a null value also gives false.
        addressStatus = (!string.IsNullOrEmpty(value?.Value?.ToString())) && (value?.Value?.ToString()?.Length >= 5);
        confirmAble = (addressStatus&&apartmentStatus&&floorStatus&&roomStatus&&commentStatus) ? true : false;
    }

    void apratmantCheck(ChangeEventArgs value){
        // A minimum length of 1 means any non-empty text passes; the floor and room checks below
        // follow the same rule.
        apartmentStatus = (!string.IsNullOrEmpty(value?.Value?.ToString())) && (value?.Value?.ToString()?.Length >= 1);
        confirmAble = (addressStatus&&apartmentStatus&&floorStatus&&roomStatus&&commentStatus) ? true : false;
    }

    void floorCheck(ChangeEventArgs value){
        floorStatus = (!string.IsNullOrEmpty(value?.Value?.ToString())) && (value?.Value?.ToString()?.Length >= 1);
        confirmAble = (addressStatus&&apartmentStatus&&floorStatus&&roomStatus&&commentStatus) ? true : false;
    }
    void roomCheck(ChangeEventArgs value){
        roomStatus = (!string.IsNullOrEmpty(value?.Value?.ToString())) && (value?.Value?.ToString()?.Length >= 1);
        confirmAble = (addressStatus&&apartmentStatus&&floorStatus&&roomStatus&&commentStatus) ? true : false;
    }

    void commentCheck(ChangeEventArgs value){
        // Like the address, the comment needs at least 5 characters to pass.
        commentStatus = (!string.IsNullOrEmpty(value?.Value?.ToString())) && (value?.Value?.ToString()?.Length >= 5);
        confirmAble = (addressStatus&&apartmentStatus&&floorStatus&&roomStatus&&commentStatus) ? true : false;
    }
}
