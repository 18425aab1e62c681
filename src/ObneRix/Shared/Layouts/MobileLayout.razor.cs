/*
 * Provides the site-wide layout: a desktop header, a mobile top and bottom bar, the page body with
 * footer, and several modals, all written by hand in BuildRenderTree from fields on this instance.
 * Startup runs in two stages. OnInitializedAsync loads the token, the region list, the active tab
 * and any saved order details. The first OnAfterRenderAsync restores culture, customer addresses
 * and region, registers this instance with the page script, and asks for geolocation or shows the
 * region dialog when no region is saved. In the map modal, ShowModal loads restaurants and starts
 * the map script; the script calls back through the JSInvokable methods, and the confirm methods
 * price the order, save it to local storage and reload the page. Local storage carries culture,
 * region, order details, cart, customer id and the active tab across those reloads.
 */
using Blazored.LocalStorage;
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Models;
using Models.Order;
using Models.Restoraunts;
using Models.StaticModels;
using Newtonsoft.Json;
using ObneRix.Pages.MobileViewPages;
using ObneRix.Resources;
using ObneRix.Services;
using ObneRix.Shared.ComonPages;
using NorsaNex.Services;
using NorsaNex.Services.IService;
using NorsaNex.StateContainers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using static System.Net.Mime.MediaTypeNames;

namespace ObneRix.Shared.Layouts
{
    /// <summary>
    /// Layout component with no markup file of its own: BuildRenderTree below produces all of its
    /// output, and the page content arrives through the Body property inherited from
    /// LayoutComponentBase.
    /// </summary>
    public class MobileLayout : LayoutComponentBase
    {

        /// <summary>
        /// Mode of the map modal: true shows the address search, the customer's places and the
        /// delivery confirm button; false shows the branch search, the restaurant list and the
        /// pickup confirm button. Only ChangeOrderTypeToDelivery and ChangeOrderTypeToTakeOut
        /// change it.
        /// </summary>
        public bool _isDelivery = true;

        /// <summary>
        /// Selected bottom-bar tab, compared against "menu", "favorites", "cart" and "profile" to
        /// choose active or inactive classes. It is restored from local storage at startup, and the
        /// Open methods write it back so the highlight survives a reload.
        /// </summary>
        private string ActiveComponent;

        [Inject]
        NavigationManager navigationManager { get; set; }

        [Inject]
        IMenuService menuService { get; set; }
        [Inject]
        IHttpRequestsService httpRequestsService { get; set; }

        /// <summary>
        /// Cultures offered in the language dropdown. Items are matched by name (for example
        /// "uz-UZ"), and the numeric id of the chosen item is passed to the region and language
        /// services.
        /// </summary>
        [Inject]
        List<CultureModel> cultureModel { get; set; }
        [Inject]
        IJSRuntime jSRuntime { get; set; }

        [Inject]
        StateContainer stateContainer { get; set; }

        [Inject]
        ILocalStorageService localStorageService { get; set; }

        [Inject]
        CookieService cookieService { get; set; }
        /// <summary>
        /// Region name shown in the region confirmation dialog (_bigModal). Set by the geolocation
        /// callbacks and by the fallback in OnAfterRenderAsync.
        /// </summary>
        private string regionName;
        /// <summary>
        /// Region id found by successfulGetRegion when the reported region name matches an entry in
        /// the region list; null when nothing matched.
        /// </summary>
        private int? regionId;
        /// <summary>
        /// Id of the delivery place currently chosen in the map modal. It refers to a Place in
        /// places; the delivery confirm button is enabled only while it has a value.
        /// </summary>
        private Guid? deliveryPointAddress;
        /// <summary>
        /// Set once the map script reports, through GetMapInitilizedStatus, that the map is ready.
        /// Together with _mapInitCount it lets ShowModal skip reloading restaurants and re-creating
        /// the map.
        /// </summary>
        public bool _mapInitStatus;


        /// <summary>
        /// When true, the close cross in the map modal header is not rendered. ShowModal(true) sets
        /// it, and both confirm methods set it after saving; nothing here sets it back to false.
        /// </summary>
        public bool _mapModalClosAble;
        /// <summary>
        /// Set in confirmDeliveryPoint when a customer id is found in local storage just before the
        /// menu request.
        /// </summary>
        public bool _isNavigateABle;

        //region modal
        public bool regionModalVisiblity;

        [Inject]
        private IConfiguration Config { get; set; }

        public bool navMenuMobile;


        [Inject]
        public ICostumerService costumerService { get; set; }

        [Inject]
        public CommonMethodService methodService { get; set; }
        public RenderFragment topNavbarBottom { get; set; }

        //maps modal values
        public string mapModalVisibility = "none";
        /// <summary>
        /// CSS display value ("none" or "grid") for the inline information modal. The same pattern
        /// drives mapModalVisibility, infoModalGlobal and regionErrorModal: each is spliced into a
        /// style attribute during rendering.
        /// </summary>
        public string infoModal = "none";
        /// <summary>
        /// Display value for the shared _infoModal used for errors from the confirm methods and
        /// geolocation failures; closeInfoModal sets it back to "none".
        /// </summary>
        public string infoModalGlobal = "none";
        /// <summary>
        /// Display value for the yes/no modal shown when a chosen delivery address lies in a region
        /// other than the saved one. Yes runs changeUserRegion and No runs closeRegionInfoModal.
        /// </summary>
        public string regionErrorModal = "none";

        //take out page
        private OrderDetailsViewModal orderDetailsViewModal = new OrderDetailsViewModal();

        /// <summary>
        /// Holds the message shown by the information modals. It is replaced with a new instance
        /// before each new message, so a stale text is not shown with a new modal.
        /// </summary>
        private Error error = new Error();




        /// <summary>
        /// Copy of the injected culture list that the language dropdown renders from; assigned in
        /// OnInitializedAsync, so the dropdown is empty until then.
        /// </summary>
        private List<CultureModel> cultureModelDisplay = new List<CultureModel>();




        [Parameter]
        public string SelectedCategoryId { get; set; }
        private string Address { get; set; }

        /// <summary>
        /// Restaurant id chosen for pickup, either by clicking a list row (selectAddressId) or a
        /// map branch (getSelectedBranch). Null means nothing is chosen; confirmTakeOutPoint then
        /// saves nothing.
        /// </summary>
        private string selectedAdressID { get; set; }
        /// <summary>
        /// Last parsed form of the stored active-component value when it was saved as JSON with a
        /// componentName property.
        /// </summary>
        private activeComponentString component = new activeComponentString();

        
        /// <summary>
        /// Signed-in flag from methodService.getCustomerId; it switches the header between the
        /// profile icon and the login button.
        /// </summary>
        bool _isAuthorized;
        /// <summary>
        /// True when the stored order details are confirmed. The header then shows the Cart button
        /// instead of Start order, which opens the map modal.
        /// </summary>
        bool _locationchoosen;
        /// <summary>
        /// Set on the first render only; no method here reads it back.
        /// </summary>
        bool _isRendered;



        #region Models Generate
        Models.MenuModels.ResponseGetMenuModel menuModel = new Models.MenuModels.ResponseGetMenuModel();

        #endregion

        #region Customer models
        Models.Costumer.CustomerDetails customerDetails = new Models.Costumer.CustomerDetails();


        #endregion

        #region delivery confirmed button activites

        /// <summary>
        /// True only when all five address field checks below pass at once.
        /// </summary>
        bool confirmAble;

        #endregion

        #region not Order Able
        bool _notOrderAble; // true if no session for this time is not found
        #endregion

        #region AddressStatus
        /// <summary>
        /// Per-field validity flags maintained by the addressCheck, apratmantCheck, floorCheck,
        /// roomCheck and commentCheck handlers; each handler recomputes confirmAble from all five.
        /// </summary>
        bool addressStatus;

        bool hasCartProduct;
        bool apartmentStatus;
        bool floorStatus;
        bool roomStatus;
        bool commentStatus;
        #endregion

        #region Telegram Popup Visiblity
        bool telegramPopUpVisiblity;
        #endregion
        #region localstorage model

        /// <summary>
        /// Current region shown in the header and used to filter restaurants. Loaded from local
        /// storage, replaced on region change, and written back by SaveUserRegionData and
        /// RequestRegionChange.
        /// </summary>
        Models.Helper.savedUserRegionData regionData = new Models.Helper.savedUserRegionData();

        Models.Helper.savedUserRegionData regionDataModal = new Models.Helper.savedUserRegionData();
        #endregion

        #region addressmodel
        /// <summary>
        /// Delivery places listed in the map modal. Built from the customer's saved addresses at
        /// first render, then replaced by address search results from SearchPlacesCallback. Search
        /// clears it before each query.
        /// </summary>
        private List<Models.Helper.Place> places = new List<Models.Helper.Place>();
        #endregion

        #region
        /// <summary>
        /// Regions listed in the header dropdown, loaded once in OnInitializedAsync.
        /// </summary>
        List<Models.Regions.RegionsList> regionsList = new List<Models.Regions.RegionsList>();
        #endregion



        #region Map INIT

        /// <summary>
        /// Counts successful map initialisations reported by the script. ShowModal reloads
        /// restaurants and re-creates the map only while this is 0 or _mapInitStatus is false.
        /// </summary>
        public int _mapInitCount = 0;
        #endregion


        #region Region Helpers
        /// <summary>
        /// Region id and name from the last region lookup in confirmDeliveryPoint. If the customer
        /// accepts the region-mismatch dialog, changeUserRegion turns these into the region to
        /// switch to.
        /// </summary>
        public int? _regionIdToBeChanged;
        public string _regionName;
        /// <summary>
        /// Region name passed to the map script and used as the middle part of address search
        /// queries. Set in ShowModal from regionData, or from the fixed default when no region is
        /// stored.
        /// </summary>
        private string region;
        #endregion

        /// <summary>
        /// Short form of the customer's first name: names longer than three characters are cut to
        /// three plus an ellipsis.
        /// </summary>
        public string _userName;

        private NavMenuMobile navMenuMobileComponnet;

        public ElementReference languageSelect;
        public ElementReference coverRef;
        public ElementReference modalRef;

        public string lang;
        public string currentUrl;

        /// <summary>
        /// Culture name driving the flag, label and highlighted item of the language dropdown. It
        /// starts from the current thread culture, and first render overwrites it with the culture
        /// stored in local storage or with "uz-UZ".
        /// </summary>
        string selectedCulture = System.Threading.Thread.CurrentThread.CurrentCulture.Name;

        public string address = "";

        [Inject]
        private IStringLocalizer<Resource> localizer { get; set; }

        #region Layout

        /// <summary>
        /// Builds the whole layout in one pass. The desktop header (logo, links, delivery summary,
        /// region and language dropdowns, search, account and cart) comes first. Then the mobile
        /// top bar, the body with the desktop footer, and the mobile bottom bar. Last come the map
        /// modal, the information modals, the region dialog and the mobile menu. Every conditional
        /// branch reads fields of this instance, so a change shows only after a re-render through
        /// StateHasChanged or an event callback.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are what the renderer's diff uses to match frames between renders,
            // so each call site keeps a fixed literal and loop bodies reuse the same numbers on
            // every iteration. When adding markup, pick a number not used elsewhere rather than
            // renumbering existing calls.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "main-container");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "top");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "navbar-comp");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "icon-comp");
            // EventCallback.Factory.Create with this as the receiver makes the layout re-render
            // after the handler runs, which is how changes made inside OpenHome and the other
            // click handlers reach the screen.
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenHome));
            builder.AddAttribute(12, "style", "width: 180px; height: 91px; overflow: hidden; display: flex; justify-content: center; align-items: center;");
            builder.AddMarkupContent(14, "<img class=\"logo cursor-pointer\" style=\"width:150px\" src=\"/assets/images/new/logo_3.0.jpg\">");
            builder.CloseElement();

            // Everything from the navigation links to the cart button is written only when the
            // localizer is available. Otherwise the navbar holds just the logo.
            if (localizer != null)
            {
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "col nav-bar-items-comp");
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", " nav-text-itmes");

                builder.OpenElement(21, "span");
                builder.AddAttribute(22, "style", "width:max-content;");
                builder.AddAttribute(23, "class", "cursor-pointer");
                builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenHome));
                builder.AddContent(26, localizer["Menu"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(27, "\n");
                builder.OpenElement(28, "span");
                builder.AddAttribute(29, "style", "width:max-content;");
                builder.AddAttribute(30, "class", "cursor-pointer");
                builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenAbout));
                builder.AddContent(33, localizer["About us"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(34, "\n");
                builder.OpenElement(35, "span");
                builder.AddAttribute(36, "class", "cursor-pointer");
                builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenBranches));
                builder.AddContent(39, localizer["Branches"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(40, "\n");
                builder.OpenElement(41, "span");
                builder.AddAttribute(42, "style", "width:max-content;");
                builder.AddAttribute(43, "class", "cursor-pointer");
                builder.AddAttribute(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenContacts));
                builder.AddContent(46, localizer["Contacts"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(47, "\n");

                //delivery address and order type
                builder.OpenElement(48, "div");
                builder.AddAttribute(49, "class", "cursor-pointer");
                // Clicking the delivery summary opens the map modal through ShowModal(false), so
                // the close cross stays available unless an earlier call locked it.
                builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => ShowModal(false)));
                builder.AddAttribute(51, "style", "display:flex; justify-content:flex-end; align-items:center;");
                builder.AddMarkupContent(53, "<span><img class=\"address-icon\" src=\"assets/images/location_icon.svg\"></span>\n");
                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "style", "padding-left:10px");
                builder.AddAttribute(56, "class", "dilvery-adress-text");
                builder.OpenElement(58, "span");
                builder.AddAttribute(59, "style", "display:flex; column-gap:10px; text-align:start;");
                builder.AddAttribute(60, "class", "cursor-pointer");
                builder.OpenElement(62, "div");
                builder.AddAttribute(63, "style", "display:flex;flex-direction:column;");
                // Address text comes from the stored order details. With no saved order, a prompt
                // to choose delivery or takeaway is shown instead.
                if (orderDetailsViewModal?.address == null)
                {
                    builder.OpenElement(65, "span");
                    builder.AddAttribute(66, "style", "font-size:12px; width: 150px; display: inline-block; overflow: hidden; text-overflow: ellipsis; white-space: nowrap;");
                    builder.AddContent(68, localizer["Delivery or takeaway"].Value);
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(69, "span");
                    builder.AddAttribute(70, "style", "font-size:12px; width: 150px; display: inline-block; overflow: hidden; text-overflow: ellipsis; white-space: nowrap; ");
                    builder.AddContent(72, orderDetailsViewModal?.address);
                    builder.CloseElement();
                }
                // A null order type shows the red prompt to choose a reception type. The Delivery
                // value shows the delivery label, and any other value shows the pickup label.
                if (orderDetailsViewModal?.orderType == null)
                {
                    builder.OpenElement(73, "span");
                    builder.AddAttribute(74, "style", "color:red; font-size:12px;");
                    builder.AddContent(76, localizer["Select the type of reception"].Value);
                    builder.CloseElement();
                }
                else if (orderDetailsViewModal.orderType == (int)OrderType.Delivery)
                {
                    builder.OpenElement(77, "span");
                    builder.AddAttribute(78, "style", "color:red; font-size:12px;");
                    builder.AddContent(80, localizer["Delivery"].Value);
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(81, "span");
                    builder.AddAttribute(82, "style", "color:red; font-size:12px;");
                    builder.AddContent(84, localizer["Pickup"].Value);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(85, "\n");

                //region select
                builder.OpenElement(86, "div");
                builder.AddAttribute(87, "style", "display:flex; padding-left:10px; justify-content:flex-end;");
                builder.OpenElement(89, "details");
                builder.AddAttribute(90, "class", "custom-select");
                builder.OpenElement(92, "summary");
                builder.AddAttribute(93, "class", "radios hide-after");
                builder.AddAttribute(94, "style", "padding-right:0px;");
                builder.OpenElement(96, "div");
                builder.AddAttribute(97, "style", "display:flex; flex-direction:row; align-items:center; column-gap:10px;");
                builder.AddMarkupContent(99, "<img style=\"height:auto\" src=\"/assets/images/regionIcon.svg\">\n");
                builder.OpenElement(100, "div");
                builder.AddAttribute(101, "class", "region-names-container");
                builder.OpenElement(103, "span");
                builder.AddAttribute(104, "style", "font-size:12px");
                builder.AddContent(106, localizer["Region"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(107, "\n");
                builder.OpenElement(108, "span");
                builder.AddAttribute(109, "class", "lang-title regionIdetfierText");
                builder.AddContent(111, regionData?.RegionName);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                // Radio inputs mirroring the region list. OrderByDescending on a boolean key puts
                // true first, so the saved region comes first and the others keep their order; for
                // ids [3, 5, 7] with RegionId 5 the result is [5, 3, 7].
                foreach (var regionItem in regionsList.OrderByDescending(o => o.id == regionData.RegionId))
                {
                    builder.OpenElement(112, "input");
                    builder.AddAttribute(113, "class", "lang-option");
                    builder.AddAttribute(114, "type", "radio");
                    builder.AddAttribute(115, "name", "item");
                    builder.AddAttribute(116, "id", regionItem.id);
                    builder.AddAttribute(117, "title", regionItem.name);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(119, "\n");
                builder.OpenElement(120, "ul");
                builder.AddAttribute(121, "class", "list card-shadow");
                builder.AddAttribute(122, "style", "left:-54px;");
                foreach (var item in regionsList.OrderByDescending(o => o.id == regionData.RegionId))
                {
                    // Selection is matched by name here but by id in the ordering above, so a
                    // region whose stored name differs from the list's name is sorted first
                    // without being highlighted.
                    bool isSelected = regionData?.RegionName == item.name;
                    builder.OpenElement(124, "li");
                    // The lambda captures the foreach variable, which is a fresh variable per
                    // iteration, so each list item requests its own region.
                    builder.AddAttribute(125, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => RequestRegionChange(item)));
                    builder.AddAttribute(126, "style", "padding:0px 10px; " + (isSelected ? "background-color:#E52D2B1A; color:#E52D2B;" : ""));
                    builder.OpenElement(128, "div");
                    builder.AddAttribute(129, "style", "display:flex; flex-direction:row; column-gap:10px; padding:8px 0px;");
                    builder.OpenElement(131, "span");
                    builder.AddAttribute(132, "class", "labal-lang lang-option-label");
                    builder.AddAttribute(133, "style", "padding:0px 10px; " + (isSelected ? "color:#E52D2B" : "") + ";");
                    builder.AddAttribute(134, "for", item.id);
                    builder.AddContent(136, item.name);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(137, "\n");

                //search
                builder.OpenElement(138, "div");
                builder.AddAttribute(139, "class", "search-input-container");
                builder.AddMarkupContent(141, "<i class=\"prefix-icon\" style=\"background-image: url('/assets/images/search_icon.svg');\"></i>\n");
                builder.OpenElement(142, "input");
                // Both the input and change events navigate to the search route, so every
                // keystroke moves the browser to Home/ followed by the current text, placed raw
                // into the path.
                builder.AddAttribute(143, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) => TriggerSearch(e.Value.ToString())));
                builder.AddAttribute(144, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) => TriggerSearch(e?.Value?.ToString())));
                builder.AddAttribute(145, "type", "text");
                builder.AddAttribute(146, "style", "width:inherit; border-radius:0px 8px 8px 0px;");
                builder.AddAttribute(147, "placeholder", localizer["SearchBarText"].Value);
                builder.AddAttribute(148, "class", "input-field-search");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(150, "\n");

                //language, account and cart buttons
                builder.OpenElement(151, "div");
                builder.AddAttribute(152, "class", "col no-scrollbar nav-bar-buttons-comp");
                builder.OpenElement(154, "div");
                builder.AddAttribute(155, "class", "nav-buttons");
                builder.OpenElement(157, "details");
                builder.AddAttribute(158, "class", "custom-select");
                builder.OpenElement(160, "summary");
                builder.AddAttribute(161, "class", "radios");
                builder.OpenElement(163, "div");
                builder.AddAttribute(164, "style", "display:flex; flex-direction:row; padding: 0px 10px; align-items:center;");
                builder.OpenElement(166, "div");
                builder.AddAttribute(167, "style", "display: flex; flex-direction: row; column-gap: 15px; background: #FCEAEA; padding: 4px; border-radius: 50%; margin-right:5px;");
                // Flag icon chosen by culture prefix: "en" gives the English flag, "ru" the
                // Russian one, and anything else, including "uz-UZ", the Uzbek flag.
                if (selectedCulture.StartsWith("en"))
                {
                    builder.AddMarkupContent(169, "<img src=\"/assets/images/english.svg\">");
                }
                else if (selectedCulture.StartsWith("ru"))
                {
                    builder.AddMarkupContent(170, "<img src=\"/assets/images/russian.svg\">");
                }
                else
                {
                    builder.AddMarkupContent(171, "<img src=\"/assets/images/uzbek.svg\">");
                }
                builder.CloseElement();
                builder.AddMarkupContent(172, "\n");
                builder.OpenElement(173, "span");
                builder.AddAttribute(174, "class", "lang-title");
                // Short language label derived from the culture name: "en-US" becomes "US" and
                // then "EN", "uz-UZ" becomes "UZ", and "ru-RU" becomes "RU" and then its Cyrillic
                // form.
                builder.AddContent(176, selectedCulture.Replace("en-", "").Replace("ru-", "").Replace("uz-", "").Replace("RU", "РУ").Replace("US", "EN"));
                builder.CloseElement();
                builder.CloseElement();
                // Same first-sort trick as the region list: the culture whose name equals
                // selectedCulture is listed first.
                foreach (var cultureItem in cultureModelDisplay.OrderByDescending(o => o.name == selectedCulture))
                {
                    builder.OpenElement(177, "input");
                    builder.AddAttribute(178, "class", "lang-option");
                    builder.AddAttribute(179, "type", "radio");
                    builder.AddAttribute(180, "name", "item");
                    builder.AddAttribute(181, "id", cultureItem.id);
                    builder.AddAttribute(182, "title", cultureItem.displayName);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(184, "\n");
                builder.OpenElement(185, "ul");
                builder.AddAttribute(186, "class", "list no-scrollbar card-shadow");
                builder.AddAttribute(187, "style");
                foreach (var item in cultureModelDisplay.OrderByDescending(o => o.name == selectedCulture))
                {
                    bool isSelected = selectedCulture == item.name;
                    builder.OpenElement(189, "li");
                    // Choosing a language passes the culture name to RequestCultureChange, which
                    // saves it and reloads the page.
                    builder.AddAttribute(190, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => RequestCultureChange(item?.name)));
                    builder.AddAttribute(191, "style", "padding:0px 10px; " + (isSelected ? "background-color:#E52D2B1A; color:#E52D2B" : ""));
                    builder.OpenElement(193, "div");
                    builder.AddAttribute(194, "style", "display:flex; flex-direction:row; column-gap:15px; padding:8px 0px;");
                    builder.OpenElement(196, "img");
                    builder.AddAttribute(197, "style", "height:24px");
                    builder.AddAttribute(198, "src", item.imgPath);
                    builder.CloseElement();
                    builder.AddMarkupContent(200, "\n");
                    builder.OpenElement(201, "span");
                    builder.AddAttribute(202, "class", "labal-lang lang-option-label");
                    builder.AddAttribute(203, "style", "padding:0px 10px; " + (isSelected ? "color:#E52D2B" : "") + ";");
                    builder.AddAttribute(204, "for", item.id);
                    builder.AddContent(206, item.displayName);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();

                // Signed-in users get a profile icon that navigates to the profile page; others
                // get a login button.
                if (_isAuthorized)
                {
                    builder.OpenElement(207, "div");
                    builder.AddAttribute(208, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, openProfile));
                    builder.AddAttribute(209, "style", "border-radius:50%; background-color:#FCEAEA; height:30px");
                    builder.AddMarkupContent(211, "<img style=\"padding:3px\" class=\"cursor-pointer\" src=\"/assets/images/user_red.svg\">");
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(212, "button");
                    builder.AddAttribute(213, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, openLogin));
                    builder.AddAttribute(214, "class", "white-button");
                    builder.AddAttribute(215, "style", "height:40px;");
                    builder.AddContent(217, localizer["Login"].Value);
                    builder.CloseElement();
                }
                builder.CloseElement();

                // Once a confirmed order location exists, the header shows the Cart button. Before
                // that, the same slot shows Start order, which opens the map modal so a location
                // can be chosen first.
                if (_locationchoosen)
                {
                    builder.OpenElement(218, "button");
                    builder.AddAttribute(219, "class", "cart-button");
                    builder.AddAttribute(220, "style", "width:100%;");
                    builder.AddAttribute(221, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => OpenCartPC()));
                    builder.AddMarkupContent(223, "<i class=\"prefix-icon-cart\" style=\"background-image: url('/assets/images/cart_icon.svg')\"></i>\n");
                    builder.OpenElement(224, "span");
                    builder.AddAttribute(225, "style", "flex:1; text-align:center; font-family:'LightHelvet'");
                    builder.AddContent(227, localizer["Cart"].Value);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(228, "button");
                    builder.AddAttribute(229, "class", "cart-button");
                    builder.AddAttribute(230, "style", "width:100%;");
                    // This is the path taken before any order location is confirmed.
                    builder.AddAttribute(231, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => ShowModal(false)));
                    builder.OpenElement(233, "span");
                    builder.AddAttribute(234, "style", "flex:1; text-align:center; font-family:'LightHelvet'");
                    builder.AddContent(236, localizer["Start order"].Value);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(237, "\n");

            //top bar for mobile
            builder.OpenElement(238, "div");
            builder.AddAttribute(239, "style", "display:flex; flex-direction:column;");
            builder.OpenElement(241, "div");
            builder.AddAttribute(242, "class", "top-nav-bar-mobile");
            builder.OpenElement(244, "div");
            builder.AddAttribute(245, "style", "width: 80px; height: 32px; overflow: hidden; display: flex; justify-content: center; align-items: center;");
            builder.OpenElement(247, "img");
            builder.AddAttribute(248, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenHome));
            builder.AddAttribute(249, "src", "/assets/images/new/logo_3.0.jpg");
            builder.AddAttribute(250, "style", "object-fit: cover; width: inherit;");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(252, "\n");
            builder.OpenElement(253, "div");
            builder.AddAttribute(254, "style", "display:flex; column-gap:10px");
            builder.OpenElement(256, "span");
            builder.AddAttribute(257, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => ShowModal(false)));
            builder.AddAttribute(258, "style", "display:flex; column-gap:10px; text-align:end;");
            builder.AddAttribute(259, "class", "cursor-pointer");
            builder.OpenElement(261, "div");
            builder.AddAttribute(262, "style", "display:flex;flex-direction:column;");
            builder.OpenElement(264, "div");
            builder.AddAttribute(265, "style", "display:none;");
            if (orderDetailsViewModal?.address == null)
            {
                builder.OpenElement(267, "span");
                builder.AddAttribute(268, "style", "font-size:12px; font-family:'LightHelvet'; width: 150px; display: inline-block; overflow: hidden; text-overflow: ellipsis; white-space: nowrap;");
                builder.AddContent(270, localizer["Delivery or takeaway"].Value);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(271, "span");
                builder.AddAttribute(272, "id", "deliveryStreet");
                builder.AddAttribute(273, "style", "font-size:12px; font-family:'LightHelvet'; width: 150px; display: inline-block; overflow: hidden; text-overflow: ellipsis; white-space: nowrap; ");
                builder.AddContent(275, orderDetailsViewModal?.address);
                builder.CloseElement();
            }
            if (orderDetailsViewModal?.orderType == null)
            {
                builder.OpenElement(276, "span");
                builder.AddAttribute(277, "style", "color:red; font-size:12px;");
                builder.AddAttribute(278, "class", "light-font-family");
                builder.AddContent(280, localizer["Select the type of reception"].Value);
                builder.CloseElement();
            }
            else if (orderDetailsViewModal.orderType == (int)OrderType.Delivery)
            {
                builder.OpenElement(281, "span");
                builder.AddAttribute(282, "id", "deliveryText");
                builder.AddAttribute(283, "style", "color:red; font-size:12px;");
                builder.AddAttribute(284, "class", "light-font-family");
                builder.AddContent(286, localizer["Delivery"].Value);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(287, "span");
                builder.AddAttribute(288, "style", "color:red; font-size:12px;");
                builder.AddAttribute(289, "class", "light-font-family");
                builder.AddContent(291, localizer["Pickup"].Value);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(292, "\n<img src=\"assets/images/location_icon.svg\">");
            builder.CloseElement();
            builder.AddMarkupContent(293, "\n");
            builder.OpenElement(294, "img");
            builder.AddAttribute(295, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, openMobileNav));
            builder.AddAttribute(296, "class", "cursor-pointer");
            builder.AddAttribute(297, "src", "assets/images/burgerIcon.svg");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(299, "\n");

            //page body and footer
            builder.OpenElement(300, "div");
            builder.AddAttribute(301, "class", "middle");
            builder.OpenElement(303, "div");
            builder.AddAttribute(304, "style", "height:100%; grid-column-start: 1;grid-column-end: 13;");
            // The layout instance is cascaded to the page content so pages can call its public
            // members, for example showMapModal or ShowModal. IsFixed means children receive it
            // once and are not notified of later changes, which suits a value that is the same
            // object for the layout's lifetime.
            builder.OpenComponent<CascadingValue<MobileLayout>>(306);
            builder.AddAttribute(3061, "Value", this);
            builder.AddAttribute(3062, "ChildContent", Body);
            builder.AddAttribute(3063, "IsFixed", true);
            builder.CloseComponent();
            builder.AddMarkupContent(307, "\n<div class=\"space-bottom\"></div>\n");
            builder.OpenElement(308, "div");
            builder.AddAttribute(309, "class", "bottom-computer");
            builder.OpenElement(311, "div");
            builder.AddAttribute(312, "style", "width: 180px; height: 91px; overflow: hidden; display: flex; justify-content: center; align-items: center;");
            builder.AddAttribute(313, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenHome));
            builder.AddMarkupContent(315, "<img class=\"cursor-pointer\" style=\"width:150px\" src=\"/assets/images/new/logo_3.0.jpg\">");
            builder.CloseElement();
            builder.AddMarkupContent(316, "\n");
            builder.OpenElement(317, "div");
            builder.AddAttribute(318, "class", "row bottom-menu");
            builder.OpenElement(320, "span");
            builder.AddAttribute(321, "class", "cursor-pointer");
            builder.AddAttribute(322, "style", "width:fit-content;");
            builder.AddAttribute(323, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenHome));
            builder.AddContent(325, localizer["Menu"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(326, "\n");
            builder.OpenElement(327, "span");
            builder.AddAttribute(328, "class", "cursor-pointer");
            builder.AddAttribute(329, "style", "width:fit-content;");
            builder.AddAttribute(330, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenAbout));
            builder.AddContent(332, localizer["About us"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(333, "\n");
            builder.OpenElement(334, "span");
            builder.AddAttribute(335, "class", "cursor-pointer");
            builder.AddAttribute(336, "style", "width:fit-content;");
            builder.AddAttribute(337, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenBranches));
            builder.AddContent(339, localizer["Branches"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(340, "\n");
            builder.OpenElement(341, "span");
            builder.AddAttribute(342, "class", "cursor-pointer");
            builder.AddAttribute(343, "style", "width:fit-content;");
            builder.AddAttribute(344, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenContacts));
            builder.AddContent(346, localizer["Contacts"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(347, "\n<div class=\"nav-text-itmes-bottom\"></div>");
            builder.CloseElement();
            builder.AddMarkupContent(348, "\n");
            builder.OpenElement(349, "div");
            builder.AddAttribute(350, "class", "row bottom-menu");
            builder.OpenElement(352, "a");
            // Footer contact links are fixed markup and open in a new tab.
            builder.AddAttribute(353, "href", "https://t.me/sample_delivery_bot");
            builder.AddAttribute(354, "target", "_blank");
            builder.AddAttribute(355, "class", "cursor-pointer");
            builder.AddAttribute(356, "style", "width:fit-content;");
            builder.AddMarkupContent(358, "<img src=\"/assets/images/telegramIcon.svg\">\n");
            builder.AddContent(359, localizer["Telegram"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(360, "\n");
            builder.AddMarkupContent(361, "<a href=\"tel:+998001234567\" class=\"cursor-pointer\" target=\"_blank\" style=\"width:fit-content;\"><img src=\"/assets/images/phoneIcon.svg\">\n+998 00 123 45 67\n</a>\n");
            builder.OpenElement(362, "a");
            builder.AddAttribute(363, "href", "https://www.instagram.com/sample_delivery/");
            builder.AddAttribute(364, "target", "_blank");
            builder.AddAttribute(365, "class", "cursor-pointer");
            builder.AddAttribute(366, "style", "width:fit-content;");
            builder.AddMarkupContent(368, "<img src=\"/assets/images/instagramIcon.svg\">\n");
            builder.AddContent(369, localizer["Instagram"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(370, "\n");
            builder.AddMarkupContent(371, "<div class=\"bottom-computer-2\"><span style=\"width:fit-content;\">©SAMPLE FOOD</span>\n<span style=\"width:fit-content;\">SAMPLE STUDIO</span></div>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(372, "\n");

            //bottom bar for mobile
            builder.OpenElement(373, "div");
            builder.AddAttribute(374, "class", "bottom");
            builder.OpenElement(376, "div");
            builder.AddAttribute(377, "class", "buttom-nav-bar-mobile");

            builder.OpenElement(379, "div");
            builder.AddAttribute(380, "class", "buttom-nav-bar-mobile-item cursor-pointer");
            builder.AddAttribute(381, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenHome));
            builder.OpenElement(383, "img");
            // Each bottom-bar item compares ActiveComponent with its own key to choose the
            // highlighted icon and text classes; the four keys match the values written by
            // OpenHome, OpenFavorites, OpenCart and OpenProfile.
            builder.AddAttribute(384, "class", ActiveComponent == "menu" ? "active-svg" : "");
            builder.AddAttribute(385, "src", "/assets/images/menu_icon.svg");
            builder.CloseElement();
            builder.AddMarkupContent(387, "\n");
            builder.OpenElement(388, "span");
            builder.AddAttribute(389, "class", (ActiveComponent == "menu" ? "acitive-string" : "in-active-string") + " select-restrict");
            builder.AddAttribute(390, "style", "user-select: none; touch-action: none;");
            builder.AddContent(392, localizer["Menu"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(393, "\n");

            builder.OpenElement(394, "div");
            builder.AddAttribute(395, "class", "buttom-nav-bar-mobile-item cursor-pointer");
            builder.AddAttribute(396, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenFavorites));
            builder.OpenElement(398, "img");
            builder.AddAttribute(399, "class", ActiveComponent == "favorites" ? "active-svg" : "");
            builder.AddAttribute(400, "src", "/assets/images/favaorites_icon.svg");
            builder.CloseElement();
            builder.AddMarkupContent(402, "\n");
            builder.OpenElement(403, "span");
            builder.AddAttribute(404, "class", (ActiveComponent == "favorites" ? "acitive-string" : "in-active-string") + " select-restrict");
            builder.AddAttribute(405, "style", "user-select: none; touch-action: none;");
            builder.AddContent(407, localizer["Favorites"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(408, "\n");

            builder.OpenElement(409, "div");
            builder.AddAttribute(410, "class", "buttom-nav-bar-mobile-item cursor-pointer");
            builder.AddAttribute(411, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenCart));
            builder.OpenElement(413, "img");
            builder.AddAttribute(414, "class", ActiveComponent == "cart" ? "active-svg" : "");
            builder.AddAttribute(415, "src", "/assets/images/cart_icon_tav.svg");
            builder.CloseElement();
            builder.AddMarkupContent(417, "\n");
            builder.OpenElement(418, "span");
            builder.AddAttribute(419, "class", (ActiveComponent == "cart" ? "acitive-string" : "in-active-string") + " select-restrict");
            builder.AddAttribute(420, "style", "user-select: none; touch-action: none;");
            builder.AddContent(422, localizer["Cart"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(423, "\n");

            builder.OpenElement(424, "div");
            builder.AddAttribute(425, "class", "buttom-nav-bar-mobile-item cursor-pointer");
            builder.AddAttribute(426, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenProfile));
            builder.OpenElement(428, "img");
            builder.AddAttribute(429, "class", ActiveComponent == "profile" ? "active-svg" : "");
            builder.AddAttribute(430, "src", "/assets/images/profile_icon.svg");
            builder.CloseElement();
            builder.AddMarkupContent(432, "\n");
            builder.OpenElement(433, "span");
            builder.AddAttribute(434, "class", (ActiveComponent == "profile" ? "acitive-string" : "in-active-string") + " select-restrict");
            builder.AddAttribute(435, "style", "user-select: none; touch-action: none;");
            builder.AddContent(437, localizer["Profile"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            //map modal
            if (localizer != null)
            {
                // The map modal is always in the DOM and is shown or hidden only through the
                // display value in mapModalVisibility. That keeps the map container element alive
                // between openings, so the map need not be re-created each time.
                builder.OpenElement(438, "div");
                builder.AddAttribute(439, "id", "mapModalPC");
                builder.AddAttribute(440, "class", "modal-background space-padding");
                builder.AddAttribute(441, "style", "display: " + mapModalVisibility + "; z-index:2700");
                builder.OpenElement(443, "div");
                builder.AddAttribute(444, "class", "modal-map");
                builder.AddElementReferenceCapture(446, value => modalRef = value);
                builder.OpenElement(447, "div");
                builder.AddAttribute(448, "class", "modal-header");
                builder.AddAttribute(449, "style", "border-bottom:none;");
                builder.OpenElement(451, "div");
                builder.AddAttribute(452, "style", "display:flex; flex-direction:column;");
                builder.OpenElement(454, "span");
                builder.AddAttribute(455, "class", "modal-title-font");
                builder.AddAttribute(456, "style", "font-weight: 700; font-size: 24px; ");
                builder.AddContent(458, localizer["Select the type of reception"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(459, "\n");
                builder.OpenElement(460, "span");
                builder.AddAttribute(461, "class", "modal-title-font");
                builder.AddAttribute(462, "style", "font-weight: 400; font-size: 16px; color:#9F9F9F; font-family:  'LightHelvet';");
                builder.AddContent(464, localizer["modalDescription"].Value);
                builder.CloseElement();
                builder.CloseElement();
                // The close cross is omitted when _mapModalClosAble is true; the modal then closes
                // only through a confirm action or the Ok button of the information modal.
                if (!_mapModalClosAble)
                {
                    builder.OpenElement(465, "span");
                    builder.AddAttribute(466, "class", "cursor-pointer modal-close-button");
                    builder.AddAttribute(467, "style", "font-size:32px;");
                    builder.AddAttribute(468, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseMapModal));
                    builder.AddAttribute(469, "aria-hidden", "true");
                    builder.AddContent(471, "×");
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(472, "\n");

                builder.OpenElement(473, "div");
                builder.AddAttribute(474, "style", "row-gap: 20px; padding-right:16px; display: flex; flex-direction: column; position:relative");
                builder.OpenElement(476, "div");
                builder.AddAttribute(477, "class", "language-div");
                builder.OpenElement(479, "div");
                builder.AddAttribute(480, "class", "button");
                // The radio inputs are static markup with the delivery option checked by default.
                // The actual mode switch happens in the click handlers on the wrapping divs.
                builder.AddAttribute(481, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeOrderTypeToDelivery));
                builder.AddMarkupContent(483, "<input type=\"radio\" id=\"a50\" checked name=\"check-substitution-2\">\n");
                builder.OpenElement(484, "label");
                builder.AddAttribute(485, "class", "btn btn-default");
                builder.AddAttribute(486, "style", "color:#9F9F9F");
                builder.AddAttribute(487, "for", "a50");
                builder.AddContent(489, localizer["Delivery"].Value);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(490, "\n");
                builder.OpenElement(491, "div");
                builder.AddAttribute(492, "class", "button");
                builder.AddAttribute(493, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeOrderTypeToTakeOut));
                builder.AddMarkupContent(495, "<input type=\"radio\" id=\"a75\" name=\"check-substitution-2\">\n");
                builder.OpenElement(496, "label");
                builder.AddAttribute(497, "class", "btn btn-default");
                builder.AddAttribute(498, "style", "color: #9F9F9F");
                builder.AddAttribute(499, "for", "a75");
                builder.AddContent(501, localizer["Pickup"].Value);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // Delivery and pickup modes use separate inputs with different ids.
                // unSelectClearDeliveryPoint and unSelectAndClear pass exactly these ids to the
                // script's clearInput function, so renaming an id must be matched there.
                if (_isDelivery)
                {
                    builder.OpenElement(502, "div");
                    builder.AddAttribute(503, "class", "search-input-container");
                    builder.AddAttribute(504, "style", "flex-direction:row-reverse; padding:0px 8px;");
                    builder.OpenElement(506, "i");
                    builder.AddAttribute(507, "class", "prefix-icon cursor-pointer");
                    builder.AddAttribute(508, "style", "background-image: url('/assets/images/closeIcon.png');");
                    builder.AddAttribute(509, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, unSelectClearDeliveryPoint));
                    builder.CloseElement();
                    builder.AddMarkupContent(511, "\n");
                    builder.OpenElement(512, "input");
                    builder.AddAttribute(513, "class", "input-field-search");
                    builder.AddAttribute(514, "id", "searchBar");
                    // Typing in the delivery search first calls the script's NoSearchUndefined and
                    // then starts an address search; a change event searches again without that
                    // first call.
                    builder.AddAttribute(515, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, DelPointSearchOninput));
                    builder.AddAttribute(516, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                    builder.AddAttribute(517, "placeholder", localizer["Enter address"].Value);
                    builder.AddAttribute(518, "style", "font-family:  'LightHelvet'; font-size:12px;");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(520, "div");
                    builder.AddAttribute(521, "class", "search-input-container");
                    builder.AddAttribute(522, "style", "flex-direction:row-reverse; padding:0px 8px;");
                    builder.OpenElement(524, "i");
                    builder.AddAttribute(525, "class", "prefix-icon cursor-pointer");
                    builder.AddAttribute(526, "style", "background-image: url('/assets/images/closeIcon.png');");
                    builder.AddAttribute(527, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, unSelectAndClear));
                    builder.CloseElement();
                    builder.AddMarkupContent(529, "\n");
                    builder.OpenElement(530, "input");
                    builder.AddAttribute(531, "class", "input-field-search");
                    builder.AddAttribute(532, "id", "searchBranchEditText");
                    builder.AddAttribute(533, "placeholder", localizer["Enter address"].Value);
                    builder.AddAttribute(534, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, searchBranch));
                    builder.AddAttribute(535, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, searchBranch));
                    builder.AddAttribute(536, "style", "font-family:  'LightHelvet'; flex:0px; font-size:12px;");
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.OpenElement(538, "div");
                builder.AddAttribute(539, "class", "card-shadow cover-map-items-street-and-branches");
                builder.AddAttribute(540, "style", "height:271px");
                builder.AddElementReferenceCapture(542, value => coverRef = value);
                // The shared list area shows the customer's or searched places in delivery mode
                // and the region-filtered restaurants in pickup mode.
                if (_isDelivery)
                {
                    if (places != null)
                    {
                        foreach (var item in places)
                        {
                            // Compares the nullable selected id with each place's Guid; with no
                            // selection the comparison is false for every row.
                            bool isSelected = deliveryPointAddress == item.id;
                            builder.OpenElement(543, "div");
                            builder.AddAttribute(544, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => selectDeliveryPoint(item)));
                            builder.AddAttribute(545, "class", isSelected ? "inactive-map-street-or-branch" : "active-map-street-or-branch");
                            builder.OpenElement(547, "div");
                            builder.AddAttribute(548, "style", "height:max-content; font-family: LightHelvet;");
                            builder.OpenElement(550, "div");
                            builder.AddAttribute(551, "style", "display:flex; flex-direction:column; column-gap: 12px; align-items: start;");
                            builder.OpenElement(553, "div");
                            builder.AddAttribute(554, "style", "flex-direction:column");
                            builder.OpenElement(556, "span");
                            builder.AddAttribute(557, "class", isSelected ? "active-text" : "inactive-text");
                            builder.AddContent(559, item.name);
                            builder.CloseElement();
                            builder.AddMarkupContent(560, "<br>\n");
                            builder.OpenElement(561, "span");
                            builder.AddAttribute(562, "style", "font-weight:400; font-size:13px; color:#9F9F9F; width:max-content; font-family: LightHelvet;");
                            builder.AddContent(564, item.address);
                            builder.CloseElement();
                            builder.CloseElement();
                            builder.CloseElement();
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                    }
                }
                else if (restaurantsForClient != null)
                {
                    foreach (var item in restaurantsForClient)
                    {
                        bool isSelected = selectedAdressID == item.id;
                        builder.OpenElement(565, "div");
                        builder.AddAttribute(566, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => selectAddressId(item)));
                        builder.AddAttribute(567, "class", isSelected ? "inactive-map-street-or-branch" : "active-map-street-or-branch");
                        builder.OpenElement(569, "div");
                        builder.AddAttribute(570, "style", "height:max-content; font-family: LightHelvet;");
                        builder.OpenElement(572, "div");
                        builder.AddAttribute(573, "style", "display:flex; flex-direction:row; column-gap: 12px; align-items: center;");
                        builder.AddMarkupContent(575, "<span style=\"padding-bottom:7px;\"><img class=\"address-icon\" src=\"assets/images/location_icon.svg\"></span>\n");
                        builder.OpenElement(576, "div");
                        builder.AddAttribute(577, "style", "flex-direction:column");
                        builder.OpenElement(579, "span");
                        builder.AddAttribute(580, "class", isSelected ? "active-text" : "inactive-text");
                        builder.AddContent(582, item.name);
                        builder.CloseElement();
                        builder.AddMarkupContent(583, "<br>\n");
                        builder.OpenElement(584, "span");
                        builder.AddAttribute(585, "style", "font-weight:400; font-size:13px; color:#9F9F9F; width:max-content; font-family: LightHelvet;");
                        builder.AddContent(587, item.address);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(588, "\n");
                        builder.OpenElement(589, "span");
                        builder.AddAttribute(590, "style", "font-weight:400; font-size:13px; color:#0085FF; font-family: LightHelvet;");
                        builder.AddContent(592, localizer["The restaurant will close at"].Value);
                        builder.AddContent(593, " ");
                        builder.AddContent(594, item.endOfWorkingHour);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();

                if (_isDelivery)
                {
                    builder.OpenElement(595, "div");
                    builder.AddAttribute(596, "class", "full-width");
                    builder.AddAttribute(597, "style", "position: absolute;bottom: 0;margin-right: 16px;");
                    // A null Guid? formats as an empty string, so until a place is selected the
                    // grey button without a click handler is shown.
                    if (string.IsNullOrEmpty(deliveryPointAddress.ToString()))
                    {
                        builder.OpenElement(599, "button");
                        builder.AddAttribute(600, "class", "red-button full-width");
                        builder.AddAttribute(601, "id", "confirmGeoLocationButton");
                        builder.AddAttribute(602, "style", "background-color: #9F9F9F; cursor:default;");
                        builder.AddContent(604, localizer["ConfirmLocation"].Value);
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(605, "button");
                        builder.AddAttribute(606, "class", "red-button full-width");
                        builder.AddAttribute(607, "id", "confirmGeoLocationButton");
                        builder.AddAttribute(608, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, confirmDeliveryPoint));
                        builder.AddAttribute(609, "style", "background-color: #E52D2B");
                        builder.AddContent(611, localizer["ConfirmLocation"].Value);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(612, "div");
                    builder.AddAttribute(613, "class", "full-width");
                    builder.AddAttribute(614, "style", "position: absolute;bottom: 0;margin-right: 16px;");
                    builder.OpenElement(616, "button");
                    builder.AddAttribute(617, "class", "red-button full-width");
                    builder.AddAttribute(618, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, confirmTakeOutPoint));
                    // The pickup confirm button always has a handler; its colour only signals
                    // whether a branch is chosen. Clicking it with no branch runs
                    // confirmTakeOutPoint's path that skips saving and just hides and reloads.
                    builder.AddAttribute(619, "style", "background-color:" + (!string.IsNullOrEmpty(selectedAdressID) ? "#E52D2B" : "#9F9F9F") + ";");
                    builder.AddContent(621, localizer["ConfirmLocation"].Value);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(622, "\n");
                // The map host is written as raw markup. The diff leaves it alone while the string
                // is unchanged, so content the page script puts inside it is not removed on
                // re-render.
                builder.AddMarkupContent(623, "<div style=\"border-radius:8px;\"><div style=\"height:100% !important; width:100% !important; display:flex;\"><div id=\"yandexMap\" style=\"object-fit:cover; height:inherit !important; width:inherit !important; position: relative;\"></div></div></div>");
                builder.CloseElement();
                builder.CloseElement();
            }

            //information modal
            if (localizer != null)
            {
                builder.OpenElement(624, "div");
                builder.AddAttribute(625, "class", "modal-background space-padding ");
                builder.AddAttribute(626, "style", "display: " + infoModal + "; z-index:2701");
                builder.OpenElement(628, "div");
                builder.AddAttribute(629, "class", "modal-reg");
                builder.OpenElement(631, "div");
                builder.AddAttribute(632, "class", "modal-header");
                builder.OpenElement(634, "span");
                builder.AddAttribute(635, "style", "font-weight:700; font-size:18px;");
                builder.AddContent(637, localizer["Information"].Value);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(638, "\n");
                builder.OpenElement(639, "div");
                builder.AddAttribute(640, "style", "width:100%; padding:1rem;");
                builder.OpenElement(642, "span");
                builder.AddAttribute(643, "style", "font-size:22px");
                builder.AddContent(645, error?.error);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(646, "\n");
                builder.OpenElement(647, "div");
                builder.AddAttribute(648, "class", "modal-footer");
                builder.AddAttribute(649, "style", "padding:0px; margin:0px; display:flex; flex-direction:row;");
                // While the map modal is open, the footer offers Ok, which closes both this modal
                // and the map. Otherwise it offers a button that reopens the map modal to change
                // location.
                if (mapModalVisibility != "grid")
                {
                    builder.OpenElement(651, "div");
                    builder.AddAttribute(652, "style", "padding:0.9rem");
                    builder.OpenElement(654, "button");
                    builder.AddAttribute(655, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs x) => ShowModal(false)));
                    builder.AddAttribute(656, "style", "background-color:#E52D2B; cursor: pointer;");
                    builder.AddAttribute(657, "class", "red-button card-shadow");
                    builder.AddContent(659, localizer["Change geolocation"].Value);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(660, "div");
                    builder.AddAttribute(661, "style", "padding:0.9rem");
                    builder.OpenElement(663, "button");
                    builder.AddAttribute(664, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs x) => closeInfoAndMapModal()));
                    builder.AddAttribute(665, "style", "background-color:#E52D2B; cursor: pointer;");
                    builder.AddAttribute(666, "class", "red-button card-shadow");
                    builder.AddMarkupContent(668, "\nOk\n");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Global information modal for errors and geolocation failures; its Ok button calls
            // closeInfoModal.
            builder.OpenComponent<_infoModal>(669);
            builder.AddAttribute(670, "title", localizer["Information"].Value);
            builder.AddAttribute(671, "content", error?.error);
            builder.AddAttribute(672, "buttonOkContent", "Ok");
            builder.AddAttribute(673, "display", infoModalGlobal);
            builder.AddAttribute(674, "method", new Action(closeInfoModal));
            builder.CloseComponent();
            builder.AddMarkupContent(675, "\n");

            // Region-mismatch dialog filled by confirmDeliveryPoint. Yes switches the saved region
            // through changeUserRegion, and No only hides the dialog.
            builder.OpenComponent<_infoModal>(676);
            builder.AddAttribute(677, "title", localizer["Information"].Value);
            builder.AddAttribute(678, "content", error?.error);
            builder.AddAttribute(679, "display", regionErrorModal);
            builder.AddAttribute(680, "cancelButtonContent", localizer["No"].Value);
            builder.AddAttribute(681, "buttonOkContent", localizer["Yes"].Value);
            builder.AddAttribute(682, "isCancelVisible", true);
            builder.AddAttribute(683, "cancelMethod", new Action(closeRegionInfoModal));
            builder.AddAttribute(684, "method", new Action(changeUserRegion));
            builder.CloseComponent();
            builder.AddMarkupContent(685, "\n");

            // Region confirmation dialog shown at startup or after geolocation; its Yes button
            // saves regionData through SaveUserRegionData and reloads.
            builder.OpenComponent<_bigModal>(686);
            builder.AddAttribute(687, "Visivblity", regionModalVisiblity);
            builder.AddAttribute(688, "Title", localizer["Region"].Value);
            builder.AddAttribute(689, "regionName", regionName);
            builder.AddAttribute(690, "YesOnClick", new Action(SaveUserRegionData));
            builder.CloseComponent();
            builder.AddMarkupContent(691, "\n");

            // Mobile slide-out menu. It reports visibility changes through NavBarMobileVisiblity
            // and tab changes through SetActiveComponent, and its instance is captured in
            // navMenuMobileComponnet.
            builder.OpenComponent<NavMenuMobile>(692);
            builder.AddAttribute(693, "DisplayAction", new Action<bool>(NavBarMobileVisiblity));
            builder.AddAttribute(694, "dislplay", navMenuMobile);
            builder.AddAttribute(695, "changeBottomNavBar", new Action<string>(SetActiveComponent));
            // The captured reference is assigned after the component is created during rendering,
            // so it is null before the first render completes.
            builder.AddComponentReferenceCapture(696, value => navMenuMobileComponnet = (NavMenuMobile)value);
            builder.CloseComponent();
        }

        #endregion

        /// <summary>
        /// First startup stage. It loads data that does not need the browser's JavaScript runtime
        /// to be ready: token, region list, active tab and order details. Any exception is
        /// swallowed, leaving the defaults ("menu" tab, empty lists, empty order) in place.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Token retrieval comes first, so the region request below runs after it.
                await httpRequestsService?.GetTokenAsync();

                // The header region list is loaded with language id 1. RequestCultureChange and
                // successfulGetRegion fetch regions with other language ids for their own lookups.
                regionsList = await menuService?.GetRegionsList(1);

                ActiveComponent = "menu";
                cultureModelDisplay = cultureModel;
                // The stored tab is either plain text such as "cart" or JSON with a componentName
                // property. The Contains check tells them apart: {"componentName":"cart"} is
                // deserialized to "cart", while "favorites" is used as is.
                string component = await localStorageService.GetItemAsync<string>(localStorageKeys.ActiveComponent);
                if (component != null)
                {
                    if (component.Contains("componentName"))
                    {
                        this.component = JsonConvert.DeserializeObject<activeComponentString>(component);
                        ActiveComponent = this.component?.componentName ?? "menu";
                    }
                    else
                    {
                        ActiveComponent = component ?? "menu";
                    }
                }

                // Restoring the saved order lets the header show the address and order type on the
                // first render.
                string checkOrderDetails = await localStorageService.GetItemAsync<string>(localStorageKeys.orderDetails);
                if (checkOrderDetails != null)
                {
                    orderDetailsViewModal = JsonConvert.DeserializeObject<OrderDetailsViewModal>(checkOrderDetails);
                    address = orderDetailsViewModal?.address;
                }
                this.StateHasChanged();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Second startup stage, run once on the first render when local storage is available. It
        /// restores culture, confirmation state, customer data and region, and registers this
        /// instance with the page script. Errors anywhere in the block are swallowed, so a failure
        /// leaves later steps undone without any message.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender && localStorageService != null)
            {
                _isRendered = true;
                try
                {
                    // This reference is the one handed to getUserRegionName further down; the
                    // script helpers get a second reference created later.
                    var DotNetReference = DotNetObjectReference.Create(this);

                    #region set Culture
                    if (methodService != null)
                    {
                        // A saved order marked as confirmed switches the header's Start order
                        // button to Cart.
                        if ((await methodService.GetOrderDetails())?._isConfirmed ?? false)
                        {
                            _locationchoosen = true;
                        }
                        CultureModel selectedculture = new CultureModel();

                        ValueTask<string> cultureKeyGetMethod = localStorageService.GetItemAsync<string>(localStorageKeys.culture);

                        string? _selectedCulture = await cultureKeyGetMethod;
                        // Besides empty values, the literal text "null" is rejected: JsonConvert
                        // serializes a missing culture to that text, which the default branch
                        // below and RequestCultureChange can both store.
                        if (!string.IsNullOrEmpty(_selectedCulture) && _selectedCulture != null && _selectedCulture != "null")
                        {
                            selectedculture = JsonConvert.DeserializeObject<CultureModel>(_selectedCulture);
                            if (selectedculture != null && this.selectedCulture != selectedculture?.name)
                            {
                                this.selectedCulture = selectedculture?.name;
                            }
                        }
                        else
                        {
                            // With no stored culture, "uz-UZ" becomes the selected culture and its
                            // model, looked up by name in the injected list, is written to
                            // storage.
                            string culture = "uz-UZ";
                            string serlizeCulture = JsonConvert.SerializeObject(cultureModel?.Where(x => x?.name == culture)?.FirstOrDefault());
                            localStorageService?.SetItemAsync<string>(localStorageKeys.culture, serlizeCulture);
                            selectedCulture = culture;
                        }
                    }

                    #endregion

                    #region orderDetails
                    // The order details key is read again here and replaces what
                    // OnInitializedAsync loaded, so this reflects storage as of the first render.
                    ValueTask<string> orderDataGet = localStorageService.GetItemAsync<string>(localStorageKeys.orderDetails);
                    string? checkOrderDetails = await orderDataGet;
                    if (checkOrderDetails != null)
                    {
                        orderDetailsViewModal = JsonConvert.DeserializeObject<OrderDetailsViewModal>(checkOrderDetails);
                        address = orderDetailsViewModal?.address;

                    }
                    #endregion


                    (bool,string) result = await methodService.getCustomerId();

                    // The tuple's first item is the signed-in flag and its second the customer id;
                    // customer details are fetched only when both are present.
                    _isAuthorized = result.Item1;

                    string customerId = result.Item2;



                    if (_isAuthorized)
                    {
                        if (!string.IsNullOrEmpty(customerId))
                        {
                            Models.Costumer.CustomerDetails details = await costumerService?.getCustomerDetails(customerId, 1);
                            customerDetails = details;
                            if (customerDetails != null)
                            {
                                if (customerDetails.addressList != null)
                                {
                                    // Saved customer addresses become selectable delivery places.
                                    // Each gets a fresh Guid, so a selected id is valid only until
                                    // places is replaced by a search or a reload. The address text
                                    // serves as both name and address.
                                    places = new List<Models.Helper.Place>();
                                    foreach (var item in customerDetails.addressList)
                                    {
                                        Models.Helper.Place place = new Models.Helper.Place();
                                        place.latitude = convertByLocation(item.latitude??"");
                                        place.longitude = convertByLocation(item.longitude ?? "");
                                        place.name = item.address;
                                        place.address = item.address;
                                        // The ids are generated here rather than taken from the
                                        // stored address, which is why deliveryPointAddress must
                                        // be matched only against the current places list.
                                        place.id = Guid.NewGuid();
                                        places.Add(place);
                                    }
                                }
                                _userName = customerDetails?.firstName;
                                // Names longer than three characters are shortened; "Alexander"
                                // becomes "Ale...", while "Bob" stays unchanged.
                                _userName = _userName?.Length > 3 ? _userName.Substring(0, 3) + "..." : _userName;

                            }
                        }
                    }

                    // Both script helpers receive this instance, so the page script can call the
                    // JSInvokable methods below by their registered names.
                    DotNetObjectReference<MobileLayout> dotnet = DotNetObjectReference.Create(this);
                    if (jSRuntime != null)
                    {
                        await jSRuntime.InvokeVoidAsync("MobileLayoutDoNetHelper",dotnet);
                        await jSRuntime.InvokeVoidAsync("MobileLayoutDoNetHelperYmaps", dotnet);
                    }

                    #region ActiveComponentSetter

                    //set Active Component in All Devices
                    ValueTask<string> activeComponentGet = localStorageService.GetItemAsync<string>(localStorageKeys.ActiveComponent);
                    string? component = await activeComponentGet;

                    // Same two stored formats as in OnInitializedAsync; a missing value falls back
                    // to "menu".
                    if (!string.IsNullOrEmpty(component) && component.Contains("componentName"))
                    {
                        this.component = JsonConvert.DeserializeObject<activeComponentString>(component);
                        ActiveComponent = this.component?.componentName ?? "menu";
                    }
                    else
                    {
                        ActiveComponent = component ?? "menu";
                    }

                    #endregion


                    #region regionCheckandGet
                    ValueTask<string> userRegionData = localStorageService.GetItemAsync<string>(localStorageKeys.userRegionData);
                    string? _userRegion = await userRegionData;

                    // A stored region is shown in the header right away, before the checks below.
                    if (_userRegion != null)
                    {
                        regionData = JsonConvert.DeserializeObject<Models.Helper.savedUserRegionData>(_userRegion);
                        this.StateHasChanged();
                    }

                    // Region detection runs when nothing is stored or the stored region has no
                    // name; otherwise only a re-render happens.
                    if (string.IsNullOrEmpty(_userRegion) || _userRegion==null || this == null || string.IsNullOrEmpty(regionData?.RegionName))
                    {
                        // Permission is requested before it is checked, so the check sees the
                        // user's answer.
                        await methodService.RequestLocationPermission();
                        if (await methodService.checkGeolocationPermission())
                        {
                            // With geolocation allowed, the script is asked for the region name
                            // and this method ends here. The region dialog is then left to
                            // successfulGetRegion or errorGettingRegion, which the script can call
                            // by name and which each set regionModalVisiblity.
                            await jSRuntime.InvokeVoidAsync("getUserRegionName", DotNetReference);
                            return;
                        }

                        string? availableCulture = await localStorageService.GetItemAsync<string>(localStorageKeys.culture);
                        CultureModel? userLang = await methodService.GetUserLanguage();

                        // Without geolocation, a fixed default region name is chosen by the user's
                        // language name. A null language model gets the same name as "ru-RU", and
                        // an unmatched culture name leaves regionName unchanged.
                        if (userLang != null)
                        {
                            if (userLang.name == "ru-RU")
                            {
                                regionName = "Ташкент";
                            }
                            else if (userLang.name == "uz-UZ")
                            {
                                regionName = "Toshkent";
                            }
                            else if (userLang.name == "en-US")
                            {
                                regionName = "Toshkent";
                            }
                        }
                        else
                        {
                            regionName = "Ташкент";
                        }

                        // The fallback region is given id 0, the same id ShowModal and
                        // getMapInitilizedStatus use to filter restaurants when no region is
                        // known.
                        regionData.RegionName = regionName;
                        regionData.RegionId = 0;
                        regionModalVisiblity = true;
                        this.StateHasChanged();
                    }
                    else
                    {
                        this.StateHasChanged();
                    }
                    #endregion

                }
                catch (Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// Parses a coordinate stored as text, allowing for either decimal separator. If the
        /// current culture parses it to a value under 1000, that value is returned. Otherwise the
        /// separator is swapped and the parse tried once more, with 0 returned if the second
        /// attempt also fails. Under a culture where "." groups thousands, "41.311" parses to
        /// 41311, so it is retried as "41,311" and gives 41.311.
        /// </summary>
        private double convertByLocation(string text, bool isrepeat = false)
        {
            // The under-1000 bound is what catches the misparse above: valid latitudes and
            // longitudes never reach it, while a separator read as a thousands group usually does.
            if (double.TryParse(text, out double location) && location < 1000)
            {
                return location;
            }

            // Comma text is switched to a dot and dot text to a comma; text with neither, such as
            // "", is retried unchanged and then returns 0.
            if (text.Contains(","))
            {
                text = text.Replace(",", ".");
            }
            else if (text.Contains("."))
            {
                text = text.Replace(".", ",");
            }

            // The flag limits the method to one retry, so a string that fails both ways ends in 0
            // instead of recursing forever.
            if (isrepeat)
            {
                return 0;
            }
            return convertByLocation(text, true);
        }

        /// <summary>
        /// Header search does no filtering here; it navigates to the home route with the text as a
        /// path segment and leaves the search to that page.
        /// </summary>
        private void TriggerSearch(string value)
        {
            navigationManager.NavigateTo($"Home/{value}");

        }

        /// <summary>
        /// Switches the saved region to the given one: it updates regionData, stores it, removes
        /// the stored order details and cart items, and force-reloads the current address. The
        /// order and cart are removed because both were built for the old region.
        /// </summary>
        public async Task RequestRegionChange(Models.Regions.RegionsList regions)
        {
            if (regionData != null)
            {
                regionData.RegionId = regions.id;
                regionData.RegionName = regions.name;
                // The region must be saved before the reload below, or the reloaded page would
                // read the old one.
                await localStorageService.SetItemAsync<Models.Helper.savedUserRegionData>(localStorageKeys.userRegionData, regionData);
                // Clearing the order also clears the confirmed flag, so after the reload the
                // header shows Start order again.
                await localStorageService.RemoveItemAsync(localStorageKeys.orderDetails);
                await localStorageService.RemoveItemAsync(localStorageKeys.CartItems);
                // forceLoad true reloads the whole app at the same address rather than routing
                // inside it.
                navigationManager?.NavigateTo(navigationManager.Uri, true);
            }
        }

        /// <summary>
        /// Saves the chosen culture, renames the current region using the region list in the new
        /// language, tells the HTTP service the language id, and reloads. If the name matches no
        /// culture, the stored value becomes the text "null", which first render treats as no
        /// culture and replaces with "uz-UZ".
        /// </summary>
        async void RequestCultureChange(string culture)
        {
            try
            {
                if (navigationManager != null && localStorageService != null)
                {
                    // The culture model is looked up by name in the displayed list; its id is what
                    // the region and language services receive.
                    var c = cultureModelDisplay?.Where(x => x?.name == culture)?.FirstOrDefault();
                    var serlizeCulture = JsonConvert.SerializeObject(c);
                    await localStorageService.SetItemAsync<string>(localStorageKeys.culture, serlizeCulture);
                    Models.Regions.RegionsList regionsList = new Models.Regions.RegionsList();
                    if (menuService != null)
                    {
                        Models.Helper.savedUserRegionData regionData = new Models.Helper.savedUserRegionData();
                        regionData = await methodService.GetUserRegion();
                        // Regions are requested in the chosen culture's language id, defaulting to
                        // 1 when the culture was not found.
                        var regions = await menuService.GetRegionsListInChosenLanguage(c?.id ?? 1);
                        // Only the name changes here; the id lookup below finds the same id if the
                        // region exists in the new list. If it does not, both become null.
                        regionData.RegionName = regions?.Where(x => x?.id == regionData?.RegionId).FirstOrDefault()?.name;
                        regionData.RegionId = regions?.Where(x => x?.id == regionData?.RegionId).FirstOrDefault()?.id;

                        if (regionData != null)
                        {
                            await localStorageService.SetItemAsync<Models.Helper.savedUserRegionData>(localStorageKeys.userRegionData, regionData);
                            this.regionData.RegionName = regionData.RegionName;
                            this.regionData.RegionId = regionData.RegionId;
                            this.StateHasChanged();
                        }

                    }
                    if (httpRequestsService != null)
                    {
                        // The language change is sent only when a culture was found; "c?.id is
                        // int" is false for a null model.
                        if (c?.id is int)
                        {
                            httpRequestsService?.ChangeLanguage(c.id);
                        }
                    }

                    // The page reloads even if the region lookup above failed, so the new culture
                    // always takes effect.
                    navigationManager.NavigateTo(navigationManager.Uri, true);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Ok button of the inline information modal; it hides that modal and the map modal
        /// together.
        /// </summary>
        private void closeInfoAndMapModal()
        {
            infoModal = "none";
            mapModalVisibility = "none";
        }

        /// <summary>
        /// Opens the order-type flow. Narrow screens (width 767 or less, as reported by the script)
        /// go to the /ordertype page instead of the modal. Wider screens load restaurants for the
        /// saved region, start the map script if it is not yet ready, and show the modal. The name
        /// mapModalShow lets the page script call it, and buttonClicked blocks repeated opens while
        /// one is in progress.
        /// </summary>
        [JSInvokable("mapModalShow")]
        public async void ShowModal(bool error = false)
        {
            string? reg = default;
            // Passing true locks the modal open by hiding its close cross; passing false leaves
            // the current lock state as it is.
            if (error)
            {
                _mapModalClosAble = error;
            }
            if (jSRuntime != null)
            {
                var dimensionsJson = await jSRuntime.InvokeAsync<Dictionary<string, int>>("getScreenSize");
                var width = dimensionsJson["width"];
                var height = dimensionsJson["height"];
                // The 767-pixel breakpoint decides between the dedicated page and the in-layout
                // modal.
                if (width <= 767)
                {
                    navigationManager?.NavigateTo("/ordertype", false);
                }
                else
                {
                    // Re-entry guard: a second call while an open is in progress returns at once.
                    // The flag clears 1.5 seconds after the modal is shown, or when an exception
                    // is caught.
                    if (buttonClicked)
                    {
                        return;
                    }
                    buttonClicked = true;

                    await SetCoverHeightAsync();
                    var lDotNetReference = DotNetObjectReference.Create(this);
                    try
                    {

                        if (jSRuntime != null && menuService != null)
                        {
                            // Restaurants are fetched and the map is started only until the script
                            // has reported a successful init; later opens just show the modal
                            // again.
                            if (!_mapInitStatus || _mapInitCount == 0)
                            {
                                restaurantsList = await menuService.GetRestaurants();
                                restaurantsForClient = restaurantsList;
                                // With a region name in memory, the list is narrowed to
                                // restaurants whose regionId equals the region's id.
                                if (regionData?.RegionName != null)
                                {
                                    region = regionData.RegionName;
                                    restaurantsForClient = restaurantsForClient?.Where(x => x.regionId == regionData?.RegionId)?.ToList();
                                }
                                else {
                                    // Otherwise the stored region is read directly from local
                                    // storage; reg receives the raw JSON so it can be deserialized
                                    // below.
                                    bool regionGetMethod = localStorageService != null;
                                    if (regionGetMethod)
                                    {
                                        var getOfregionDataMethod = await localStorageService.GetItemAsync<string>(localStorageKeys.userRegionData);
                                        regionGetMethod = !string.IsNullOrEmpty(reg = getOfregionDataMethod);
                                    }
                                    if (regionGetMethod)
                                    {
                                        regionData = JsonConvert.DeserializeObject<Models.Helper.savedUserRegionData>(reg);
                                        if (regionData != null)
                                        {
                                            region = regionData.RegionName;
                                            restaurantsForClient = restaurantsForClient?.Where(x => x.regionId == regionData?.RegionId)?.ToList();
                                        }
                                        else {
                                            // With no usable stored region, the fixed default
                                            // region name is used and restaurants are filtered to
                                            // regionId 0.
                                            region = "Ташкент";
                                            restaurantsForClient = restaurantsForClient?.Where(x => x.regionId == 0)?.ToList();
                                        }
                                    }
                                    else
                                    {
                                        region = "Ташкент";
                                        restaurantsForClient = restaurantsForClient?.Where(x => x.regionId == 0)?.ToList();
                                    }
                                }

                                // The map script receives this instance, the filtered restaurants,
                                // two true flags, no selected branch, and the region name it
                                // starts from.
                                await jSRuntime.InvokeVoidAsync("initYandex", lDotNetReference, restaurantsForClient, true, true, null, region);
                            }
                            mapModalVisibility = "grid";
                            this.StateHasChanged();
                            // The guard stays set for 1.5 seconds after the modal appears, which
                            // absorbs quick repeated clicks.
                            await Task.Delay(1500);
                            buttonClicked = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        buttonClicked = false;
                    }


                }

            }





            this.StateHasChanged();
        }

        /// <summary>
        /// Opens the mobile slide-out menu; NavMenuMobile closes it again through
        /// NavBarMobileVisiblity.
        /// </summary>
        private void openMobileNav()
        {
            navMenuMobile = true;
            this.StateHasChanged();
        }

        /// <summary>
        /// Called by the map script once the map is ready. It marks the map as initialised and
        /// refilters restaurants from the full list by the region id (0 when none), so later
        /// ShowModal calls can skip re-initialising. The status argument decides only whether the
        /// init counter grows; the ready flag is set either way.
        /// </summary>
        [JSInvokable("GetMapInitilizedStatus")]
        public void getMapInitilizedStatus(bool status)
        {
            _mapInitStatus = true;
            // "is int" is true only when the nullable RegionId has a value.
            if (regionData?.RegionId is int)
            {
                restaurantsForClient = restaurantsList.Where(x => x.regionId == regionData?.RegionId).ToList();
            }
            else
            {
                restaurantsForClient = restaurantsList.Where(x => x.regionId == 0).ToList();
            }

            // The counter grows only for a true status, and ShowModal's reload check looks at both
            // this counter and _mapInitStatus.
            _mapInitCount = status ? _mapInitCount + 1 : _mapInitCount;
            mapModalVisibility = "grid";
            this.StateHasChanged();
        }

        #region ShowMapModalForBranches
        /// <summary>
        /// Lets pages that receive this layout as a cascading value reveal the map modal without
        /// reloading restaurants or touching the map; the caller is responsible for re-rendering.
        /// </summary>
        public void showMapModal()
        {
            mapModalVisibility = "grid";

        }

        #endregion

        /// <summary>
        /// Confirms pickup from the chosen branch. It fetches the menu for the branch's coordinates
        /// and region to get delivery duration and price, saves a confirmed pickup order to local
        /// storage, hides the modal and reloads. Exceptions show their message in the global
        /// information modal.
        /// </summary>
        public async Task confirmTakeOutPoint()
        {
            try
            {
                orderDetailsViewModal.orderType = (int)OrderType.PickUp;
                Models.Costumer.customerID customerID = new Models.Costumer.customerID();
                List<Models.Regions.RegionsList> regionsList = new List<Models.Regions.RegionsList>();
                // The region list fetched here with language id 2 is not kept.
                await menuService.GetRegionsList(2);
                // With no branch chosen, nothing is fetched or saved, but the modal is still
                // hidden and the page reloaded below.
                if (selectedAdressID != null)
                {
                    var restaurant = restaurantsList?.Where(x => x.id == selectedAdressID).FirstOrDefault();
                    int regionID = restaurant?.regionId ?? 0;
                    if (localStorageService != null && menuService != null)
                    {
                        // The menu request uses the branch's longitude and latitude, language id
                        // 1, the pickup order type and the branch's region. The customer id comes
                        // from a freshly created customerID object rather than from storage.
                        menuModel = await menuService?.GetMenu(restaurant?.longitude, restaurant?.latitude, 1, orderDetailsViewModal.orderType ?? 0, customerID?.customerId, regionID, false);
                    }

                    // Prices are formatted with the invariant format and a space as group
                    // separator; for a price of 15000, "{0:N0}" gives "15 000".
                    NumberFormatInfo nfi = (NumberFormatInfo)System.Globalization.CultureInfo.InvariantCulture.NumberFormat.Clone();
                    nfi.NumberGroupSeparator = " ";

                    address = restaurant?.address;
                    // A new order object replaces the previous one, marked confirmed so the header
                    // shows Cart after the reload. Its restaurant id is the chosen branch's id.
                    orderDetailsViewModal = new OrderDetailsViewModal()
                    {
                        address = restaurant?.address,
                        latitude = restaurant?.latitude,
                        longitude = restaurant?.longitude,
                        orderType = (int)OrderType.PickUp,
                        _isConfirmed = true,
                        name = restaurant?.name,
                        deliveryDuration = menuModel.deliveryDuration,
                        deliveryPrice = menuModel.priceOfDelivery,
                        regionId = regionID,
                        restaurantId = restaurant?.id,
                        deliveryPriceStr = string.Format(nfi, "{0:N0}", menuModel.priceOfDelivery),

                    };



                    var serializedOrder = JsonConvert.SerializeObject(orderDetailsViewModal);
                    await localStorageService.SetItemAsync<string>(localStorageKeys.orderDetails, serializedOrder);

                }
                // The reload starts before _mapModalClosAble is set, so that assignment only
                // affects this instance until the page is replaced.
                mapModalVisibility = "none";
                navigationManager.NavigateTo(navigationManager.Uri, true);

                _mapModalClosAble = true;
            }
            catch (Exception ex)
            {
                error = Error.From(ex.Message);
                infoModalGlobal = "grid";
                this.StateHasChanged();
            }
        }

        /// <summary>
        /// Confirms delivery to the chosen place. It looks up the place's region through
        /// methodService and checks that the place belongs to the region named there. On a match it
        /// fetches the menu for the place's coordinates, saves a confirmed delivery order and
        /// reloads. On a mismatch it offers a region switch or reports that there is no service. An
        /// exception with an empty message is treated as orders not being accepted at this time.
        /// </summary>
        public async Task confirmDeliveryPoint()
        {
            try
            {
                orderDetailsViewModal.orderType = (int)OrderType.Delivery;
                Models.Costumer.customerID customerID = new Models.Costumer.customerID();
                if (deliveryPointAddress != null && menuService != null)
                {

                    Models.Helper.Place deliveryPoint = new Models.Helper.Place();

                    // The selection id is matched against the current places list; if the list was
                    // replaced since the click, no place is found and nothing happens.
                    deliveryPoint = places?.Where(x => x?.id == deliveryPointAddress).FirstOrDefault();

                    if (deliveryPoint != null)
                    {
                        // Of the five returned values, the first is the user's region name, the
                        // second the current region, the third the name checked against the place,
                        // the fourth a region id and the fifth the name stored for a possible
                        // region switch.
                        var regionDataObject = await methodService.GetUserRegionAndSelectedRegion(deliveryPoint);
                        string userRegion = regionDataObject.Item1;
                        string currentRegion = regionDataObject.Item2;
                        string regionName = regionDataObject.Item3;
                        int? regionID = regionDataObject.Item4;
                        string restaurantName = regionDataObject.Item5;
                        // Kept for the mismatch dialog: if the customer accepts, changeUserRegion
                        // switches to this id and name.
                        _regionIdToBeChanged = regionID;
                        _regionName = restaurantName;

                        // A place without its own region text takes the user's region name from
                        // the lookup.
                        deliveryPoint.region = deliveryPoint.region ?? userRegion;

                        if (deliveryPoint.address != null)
                        {

                            // The place counts as inside the region when either its region text or
                            // its address contains the region name returned by the lookup.
                            if (deliveryPoint.region.Contains(regionName) || deliveryPoint.address.Contains(regionName) || deliveryPoint.region != null && deliveryPoint.region.Contains(regionName))
                            {
                                regionID = regionData?.RegionId ?? 0;

                                if (localStorageService != null && menuService != null)
                                {
                                        // The stored customer id is passed to the menu request
                                        // when present, and its presence also sets
                                        // _isNavigateABle.
                                        customerID = await localStorageService.GetItemAsync<Models.Costumer.customerID>(localStorageKeys.customerID);
                                    if (!string.IsNullOrEmpty(customerID?.customerId))
                                    {
                                        _isNavigateABle = true;
                                    }
                                    // The region id sent here is the saved region's id, or 0, not
                                    // the id returned by the region lookup.
                                    menuModel = await menuService?.GetMenu(deliveryPoint?.longitude, deliveryPoint?.latitude, 1, orderDetailsViewModal.orderType ?? 0, customerID?.customerId ?? null, regionID ?? 0, false);

                                }

                                NumberFormatInfo nfi = (NumberFormatInfo)System.Globalization.CultureInfo.InvariantCulture.NumberFormat.Clone();
                                nfi.NumberGroupSeparator = " ";
                                address = deliveryPoint?.address;
                                // A new confirmed delivery order replaces the old one. Its
                                // restaurant id is the one the menu response reports for this
                                // location, not a branch chosen by the customer.
                                orderDetailsViewModal = new OrderDetailsViewModal()
                                {
                                    address = deliveryPoint?.address,
                                    latitude = deliveryPoint?.latitude,
                                    longitude = deliveryPoint?.longitude,
                                    orderType = (int)OrderType.Delivery,
                                    name = deliveryPoint?.name,
                                    _isConfirmed = true,
                                    deliveryDuration = menuModel.deliveryDuration,
                                    deliveryPrice = menuModel.priceOfDelivery,
                                    regionId = regionData?.RegionId,
                                    restaurantId = menuModel.restaurantId,
                                    deliveryPriceStr = string.Format(nfi, "{0:N0}", menuModel.priceOfDelivery),
                                };

                                // The order must be in storage before the reload below, because
                                // the reloaded page restores it from there.
                                var serializedOrder = JsonConvert.SerializeObject(orderDetailsViewModal);
                                await localStorageService.SetItemAsync<string>(localStorageKeys.orderDetails, serializedOrder);

                                mapModalVisibility = "none";
                                _mapModalClosAble = true;
                                // The reload begins before the getAddress script call, so that
                                // call runs only if the page has not yet been replaced.
                                navigationManager?.NavigateTo(navigationManager.Uri, true);
                                await jSRuntime.InvokeAsync<string>("getAddress");
                            }
                            else
                            {
                                error = new Error();

                                // A non-empty current region means delivery exists elsewhere. The
                                // localized text has its "regionName" and "currentRegion"
                                // placeholders replaced with the two names, and the yes/no region
                                // dialog is shown.
                                if (!string.IsNullOrEmpty(currentRegion))
                                {
                                    regionErrorModal = "grid";
                                    error.error = $@"{localizer["DifferentRegion"].Value.Replace("regionName", userRegion).Replace("currentRegion", currentRegion)}";

                                }
                                else
                                {
                                    infoModalGlobal = "grid";
                                    error.error = localizer["NoDeliveryServiceInSelectedRegion"];
                                }
                                this.StateHasChanged();
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                error = new Error();
                // An empty exception message is taken to mean no ordering session for the current
                // time; _notOrderAble is set and the matching localized text is shown instead of a
                // raw message.
                if (string.IsNullOrEmpty(ex.Message))
                {
                    _notOrderAble = true;
                    error.error = $@"{localizer["AtThisTimeOrdersWillNotBeAccepted"]}";
                }
                else
                {
                    error = Error.From(ex.Message);
                }
                infoModalGlobal = "grid";
                this.StateHasChanged();
            }
        }

        /// <summary>
        /// Every restaurant as returned by the menu service; loaded in ShowModal and
        /// getRestaurantList and passed whole to the map script when the order type changes.
        /// </summary>
        public List<Models.Restoraunts.ResponseRestaurantsList> restaurantsList { get; set; }

        /// <summary>
        /// Restaurants shown in the pickup list: restaurantsList narrowed to the current region,
        /// and possibly reordered by searchBranch.
        /// </summary>
        public List<Models.Restoraunts.ResponseRestaurantsList> restaurantsForClient { get; set; }

        /// <summary>
        /// Called by the script when the user's position cannot be found; it shows the localized
        /// message in the global information modal.
        /// </summary>
        [JSInvokable("couldNotFindUserLocationErrorPC")]
        public void couldNotFindUserLocationErrorPC()
        {
            infoModalGlobal = "grid";
            error = new Error();
            error.error = localizer["couldNotFindUserLocation"];
            this.StateHasChanged();
        }


        /// <summary>
        /// Called by the script with the detected region name. The name is matched against the
        /// region list in language id 2 to get an id, and the name to show is then taken from the
        /// list in the user's language. With no match, a fixed default name is chosen by language
        /// instead. Either way the region confirmation dialog opens with the result in regionData.
        /// </summary>
        [JSInvokable("successfulGetRegion")]
        public async void successfulGetRegion(string regionName)
        {
            try
            {
                List<Models.Regions.RegionsList> baseRegionList = new List<Models.Regions.RegionsList>();
                if (menuService != null)
                {
                    List<Models.Regions.RegionsList> regions = new List<Models.Regions.RegionsList>();
                    ValueTask<string> availableCultureGetMethod = localStorageService.GetItemAsync<string>(localStorageKeys.culture);
                    string? availableCulture = await availableCultureGetMethod;
                    CultureModel? userLang = await methodService.GetUserLanguage();
                    // Language id from the culture name: "uz-UZ" maps to 1, "en-US" to 3, and any
                    // other name or a null model to 2.
                    int language = userLang != null ? (userLang.name == "uz-UZ" ? 1 : userLang.name == "en-US" ? 3 : 2) : 2;

                    // The detected name is always compared against the language-2 list, so the
                    // script's name must match that list's spelling to yield an id.
                    regions = await menuService.GetRegionsListInChosenLanguage(2);
                    // No match leaves regionId null, which selects the fallback branch below.
                    regionId = regions?.Where(x => x?.name == regionName).FirstOrDefault()?.id;
                    baseRegionList = await menuService.GetRegionsList(language);
                    // The fallback sets only the name; regionData then gets a null RegionId,
                    // unlike the id 0 used by the other fallbacks.
                    if (!regionId.HasValue)
                    {
                        if (userLang != null)
                        {
                            if (userLang.name == "ru-RU")
                            {
                                this.regionName = "Ташкент";
                            }
                            else if (userLang.name == "uz-UZ")
                            {
                                this.regionName = "Toshkent";
                            }
                            else if (userLang.name == "en-US")
                            {
                                this.regionName = "Toshkent";
                            }
                        }
                        else
                        {
                            this.regionName = "Ташкент";
                        }
                    }
                    else
                    {
                        // On a match, the displayed name is looked up by id in the user's
                        // language, so a region reported as "X" is shown in the user's own
                        // spelling.
                        this.regionName = baseRegionList?.Where(x => x?.id == regionId)?.FirstOrDefault()?.name;
                    }

                    // regionData is filled but not stored here; storage happens only when the user
                    // accepts the dialog in SaveUserRegionData.
                    regionModalVisiblity = true;
                    regionData.RegionName = this.regionName;
                    regionData.RegionId = regionId;
                    this.StateHasChanged();
                }

            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Called by the script when region detection fails. It picks a fixed default region name
        /// by language, gives it id 0, and opens the region confirmation dialog.
        /// </summary>
        [JSInvokable("errorGettingRegion")]
        public async void errorGetUserRegion()
        {
            ValueTask<string> availableCultureGetMethod = localStorageService.GetItemAsync<string>(localStorageKeys.culture);
            string? availableCulture = await availableCultureGetMethod;
            CultureModel? userLang = await methodService.GetUserLanguage();

            // An unmatched culture name leaves regionName as it was; a null language model uses
            // the same name as "ru-RU".
            if (userLang != null)
            {
                if (userLang.name == "ru-RU")
                {
                    regionName = "Ташкент";
                }
                else if (userLang.name == "uz-UZ")
                {
                    regionName = "Toshkent";
                }
                else if (userLang.name == "en-US")
                {
                    regionName = "Tashkent";
                }
            }
            else
            {
                regionName = "Ташкент";
            }

            regionData.RegionName = regionName;
            // Id 0 is the region id the restaurant filters fall back to when no region is known.
            regionData.RegionId = 0;

            regionModalVisiblity = true;

            this.StateHasChanged();
        }

        /// <summary>
        /// Handler for the map modal's close cross; it only hides the modal and leaves any
        /// selection in place for the next opening.
        /// </summary>
        public void CloseMapModal()
        {
            mapModalVisibility = "none";
        }

        /// <summary>
        /// Switches the modal to delivery mode, drops any chosen branch and restarts the map with
        /// the full restaurant list. The layout re-renders when the synchronous part of this
        /// handler returns, so the mode change shows before the map call finishes.
        /// </summary>
        async public void ChangeOrderTypeToDelivery()
        {
            _isDelivery = true;
            selectedAdressID = null;
            var dotnet = DotNetObjectReference.Create(this);
            // Here the map receives restaurantsList, not the region-filtered restaurantsForClient;
            // the flags are delivery true and false for the second argument.
            await jSRuntime.InvokeVoidAsync("initYandex", dotnet, restaurantsList, true, false);
        }
        /// <summary>
        /// Pickup counterpart: it leaves delivery mode, drops any chosen delivery place and
        /// restarts the map with delivery set to false.
        /// </summary>
        async public void ChangeOrderTypeToTakeOut()
        {
            _isDelivery = false;
            deliveryPointAddress = null;
            var dotnet = DotNetObjectReference.Create(this);
            await jSRuntime.InvokeVoidAsync("initYandex", dotnet, restaurantsList, false, false);
        }


        /// <summary>
        /// Clears the branch search box through the script by its element id, then clears the
        /// chosen branch; with no JS runtime nothing changes.
        /// </summary>
        async private void unSelectAndClear()
        {
            if (jSRuntime != null)
            {
                await jSRuntime.InvokeVoidAsync("clearInput", "searchBranchEditText");
                selectedAdressID = null;
                this.StateHasChanged();
            }


        }
        /// <summary>
        /// Delivery counterpart of unSelectAndClear: clears the address search box by its id and
        /// the chosen place.
        /// </summary>
        async private void unSelectClearDeliveryPoint()
        {
            if (jSRuntime != null)
            {
                await jSRuntime.InvokeVoidAsync("clearInput", "searchBar");
                deliveryPointAddress = null;

                this.StateHasChanged();
            }


        }
        /// <summary>
        /// Lets the script clear the chosen delivery place, for example after the map selection
        /// changes; this disables the delivery confirm button.
        /// </summary>
        [JSInvokable("clearDeliveryPointDotNet")]
        public void clearDeliveryPoint()
        {
            deliveryPointAddress = null;
            this.StateHasChanged();
        }
        /// <summary>
        /// Moves branches whose displayName contains the typed text, ignoring case, to the front.
        /// The stable sort keeps the relative order within each group: for names [Center, North,
        /// South] and text "nor" the list becomes [North, Center, South]. The reordered list
        /// replaces restaurantsForClient, so the next search starts from this order; empty text
        /// leaves it unchanged.
        /// </summary>
        async private void searchBranch(ChangeEventArgs e)
        {
            Address = e?.Value?.ToString();
            if (!string.IsNullOrEmpty(Address))
            {
                // A restaurant with a null displayName would make Contains throw inside this async
                // void handler.
                restaurantsForClient = restaurantsForClient?.OrderByDescending(x => x.displayName.Contains(Address, StringComparison.OrdinalIgnoreCase)).ToList();

            }
            this.StateHasChanged();
        }

        /// <summary>
        /// Fetches all restaurants and caches them in local storage as JSON under the restaurant
        /// list key; a null response leaves storage untouched.
        /// </summary>
        async private void getRestaurantList()
        {
            restaurantsList = await menuService.GetRestaurants();

            if (restaurantsList != null)
            {
                var Serialized = JsonConvert.SerializeObject(restaurantsList);
                await localStorageService.SetItemAsync<string>(localStorageKeys.restaurantList, Serialized);
            }
        }

        /// <summary>
        /// Asks the script to size the list area before the modal opens; ShowModal awaits this
        /// before loading data.
        /// </summary>
        private async Task SetCoverHeightAsync()
        {
            if (jSRuntime != null)
            {
                await jSRuntime.InvokeVoidAsync("setHeightCover");

            }
        }
        /// <summary>
        /// Chooses a branch from the list and restarts the map centred on it. The full restaurant
        /// list, the current mode, the branch and the region name are passed so the map can mark
        /// the selection.
        /// </summary>
        async private void selectAddressId(ResponseRestaurantsList restaurant)
        {
            var dotnet = DotNetObjectReference.Create(this);
            //JS INTEROP MAP IMPLEMTENT
            selectedAdressID = restaurant.id;
            if (jSRuntime != null)
            {
                // The selection is stored before the script call, so the list highlight is correct
                // even if the call fails.
                await jSRuntime.InvokeVoidAsync("initYandex", dotnet, restaurantsList, _isDelivery, false, restaurant, region);
            }
        }
        /// <summary>
        /// Re-entry guard for ShowModal; true while a modal open is in progress.
        /// </summary>
        bool buttonClicked;
        //search Methods
        #region search method for address

        private async Task DelPointSearchOninput(ChangeEventArgs searchText)
        {
            // NoSearchUndefined runs before every typed search; the search itself is shared with
            // the change event.
            await jSRuntime.InvokeVoidAsync("NoSearchUndefined");
            await Search(searchText);
        }

        /// <summary>
        /// Starts an address search. It clears the current places, builds a query from a fixed
        /// country prefix, the current region and the typed text, and hands it to the script.
        /// Results arrive later through SearchPlacesCallback. With region "Toshkent" and text
        /// "Amir", the query is "Узбекистан, Toshkent, Amir".
        /// </summary>
        public async Task Search(ChangeEventArgs searchText)
        {

            places.Clear();
            // A null region or text leaves an empty slot in the query rather than failing.
            string search = $"Узбекистан, {region}, {searchText?.Value?.ToString()}";
            var dotnet = DotNetObjectReference.Create(this);
            // Places stay empty between this call and the callback, so the list shows nothing
            // while a search is pending.
            await jSRuntime.InvokeVoidAsync("searchPl", search, dotnet);
        }

        //method call when deliveryPoint selected on map
        async void selectDeliveryPoint(Models.Helper.Place deliveryPoint)
        {
            // Selects a delivery place and restarts the map at its coordinates; longitude is
            // passed before latitude, after the branch and region arguments.
            var dotnet = DotNetObjectReference.Create(this);
            //JS INTEROP MAP IMPLEMTENT
            deliveryPointAddress = deliveryPoint.id;
            double latitude = deliveryPoint.latitude;
            double longitude = deliveryPoint.longitude;
            if (jSRuntime != null)
            {

                // The null in the branch slot tells the script apart from selectAddressId's call,
                // which passes a restaurant there.
                await jSRuntime.InvokeVoidAsync("initYandex", dotnet, restaurantsList, _isDelivery, false, null, region, longitude, latitude);

            }

            StateHasChanged();
        }
        /// <summary>
        /// Called by the script when a branch is clicked on the map; it marks that branch as chosen
        /// so the list and the confirm button follow the map.
        /// </summary>
        [JSInvokable("getSelectedBranchID")]
        public void getSelectedBranch(ResponseRestaurantsList restaurant)
        {
            selectedAdressID = restaurant.id;
            this.StateHasChanged();
        }


        /// <summary>
        /// Receives address search results as JSON and replaces places with them. A result that
        /// came from a map click selects the first place, so confirming works without a list click.
        /// A typed search clears the selection instead, because its previous id no longer exists in
        /// the new list.
        /// </summary>
        [JSInvokable("SearchPlacesCallback")]
        public void SearchPlacesCallback(string result, bool _isLocationFromMap = false)
        {
            places = JsonConvert.DeserializeObject<List<Models.Helper.Place>>(result);

            // First requires at least one result; an empty list from a map click would throw here.
            if (_isLocationFromMap)
            {
                deliveryPointAddress = places.First().id;
            }
            else
            {
                deliveryPointAddress = null;
            }
            this.StateHasChanged();
        }
        #endregion



        #region InvokeMethods


        /// <summary>
        /// Lets other components mark the profile tab as active and re-render the layout.
        /// </summary>
        public void StateHasChangedMehthod()
        {

            ActiveComponent = "profile";
            this.StateHasChanged();
        }

        #region About

        /// <summary>
        /// Plain navigation to the about page; unlike the tab handlers, it leaves the active tab
        /// unchanged.
        /// </summary>
        public void OpenAbout()
        {
            navigationManager?.NavigateTo("/about");
        }

        #endregion

        #region Home

        /// <summary>
        /// Marks the menu tab active, in memory and in storage, then routes to the root. The
        /// storage write is not awaited, so navigation does not wait for it.
        /// </summary>
        public async void OpenHome()
        {
            if (localStorageService != null)
            {
                localStorageService?.SetItemAsync<string>(localStorageKeys.ActiveComponent, "menu");
            }

            ActiveComponent = "menu";
            navigationManager?.NavigateTo("/");
        }

        #endregion

        #region Telegram Visiblity
        /// <summary>
        /// Stores the telegram pop-up visibility flag passed in; no markup here reads the flag.
        /// </summary>
        private void telegramPopUpVisiblityChanged(bool telegramPopVisility)
        {
            telegramPopUpVisiblity = telegramPopVisility;
        }
        #endregion

        /// <summary>
        /// Callback given to NavMenuMobile; it sets the menu's visibility and re-renders so the
        /// menu opens or closes.
        /// </summary>
        private void NavBarMobileVisiblity(bool visiblity)
        {
            navMenuMobile = visiblity;
            this.StateHasChanged();
        }

        /// <summary>
        /// Navigates to the auth route under Home, the header login button's target.
        /// </summary>
        public void openLogin()
        {
            navigationManager.NavigateTo("Home/auth");
        }
        /// <summary>
        /// Header profile icon handler: navigates to the profile page and records "profile" as the
        /// active tab in storage without awaiting the write.
        /// </summary>
        public void openProfile()
        {
            navigationManager.NavigateTo("account/profile");
            if (localStorageService != null)
            {
                localStorageService?.SetItemAsync<string>(localStorageKeys.ActiveComponent, "profile");
            }
        }


        #region Contacts

        /// <summary>
        /// Plain navigation to the contacts page, used by both header and footer links.
        /// </summary>
        public void OpenContacts()
        {
            navigationManager?.NavigateTo("/contacts");
        }

        #endregion

        #region Branches
        /// <summary>
        /// Plain navigation to the branches page, used by both header and footer links.
        /// </summary>
        public void OpenBranches()
        {
            navigationManager?.NavigateTo("/branches");
        }
        #endregion

        #region Favorites

        /// <summary>
        /// Favourites tab handler. With a stored customer id it opens the account favourites page;
        /// otherwise it opens the auth page. The favourites tab is marked active in both cases, so
        /// it is highlighted after sign-in returns.
        /// </summary>
        public async void OpenFavorites()
        {
            try
            {
                var localStorage = new Models.Costumer.customerID();
                localStorage = await localStorageService.GetItemAsync<Models.Costumer.customerID>(localStorageKeys.customerID);

                // A missing customer id record and one with a null id take the same branch to
                // /auth.
                if (localStorage?.customerId != null)
                {
                    ActiveComponent = "favorites";
                    if (localStorageService != null)
                    {
                        localStorageService?.SetItemAsync<string>(localStorageKeys.ActiveComponent, "favorites");
                        await localStorageService.GetItemAsync<string>(localStorageKeys.ActiveComponent);
                    }
                    navigationManager?.NavigateTo("/account/favorites");
                }
                else
                {
                    ActiveComponent = "favorites";
                    if (localStorageService != null)
                    {
                        localStorageService?.SetItemAsync<string>(localStorageKeys.ActiveComponent, "favorites");
                    }

                    navigationManager?.NavigateTo("/auth");
                }
            }
            catch (Exception ex)
            {

            }
        }
        #endregion


        #region Cart

        /// <summary>
        /// Mobile cart tab: marks the cart tab active and opens the account cart page.
        /// </summary>
        public async void OpenCart()
        {
            ActiveComponent = "cart";
            if (localStorageService != null)
            {
                localStorageService?.SetItemAsync<string>(localStorageKeys.ActiveComponent, "cart");
            }
            navigationManager?.NavigateTo("/account/cart");

        }
        /// <summary>
        /// Desktop cart button: marks the same cart tab active as OpenCart but routes to the
        /// account root rather than its cart page.
        /// </summary>
        public async void OpenCartPC()
        {
            ActiveComponent = "cart";
            if (localStorageService != null)
            {
                localStorageService?.SetItemAsync<string>(localStorageKeys.ActiveComponent, "cart");
            }
            navigationManager?.NavigateTo("/account");

        }
        #endregion



        //ActiveComponent Handling from both Component
        //         1. Menu
        //         2. favorites
        //         3. cart
        //         4. profile
        private void SetActiveComponent(string name)
        {

            // Called by NavMenuMobile; it keeps the bottom bar highlight and the stored tab in
            // step with the menu's choice, then re-renders.
            ActiveComponent = name;
            if (localStorageService != null)
            {
                localStorageService?.SetItemAsync<string>(localStorageKeys.ActiveComponent, name);
            }
            StateHasChanged();
        }

        #region Profile

        /// <summary>
        /// Profile tab handler. With a stored customer id it opens the profile page; otherwise it
        /// sends the user to /auth. The profile tab is marked active in both cases.
        /// </summary>
        public async void OpenProfile()
        {
            try
            {
                var localStorage = new Models.Costumer.customerID();
                localStorage = await localStorageService.GetItemAsync<Models.Costumer.customerID>(localStorageKeys.customerID);

                if (localStorage?.customerId != null)
                {

                    ActiveComponent = "profile";
                    if (localStorageService != null)
                    {
                        localStorageService?.SetItemAsync<string>(localStorageKeys.ActiveComponent, "profile");
                    }
                    navigationManager?.NavigateTo("/account/profile");
                }
                else
                {
                    ActiveComponent = "profile";
                    if (localStorageService != null)
                    {
                        localStorageService?.SetItemAsync<string>(localStorageKeys.ActiveComponent, "profile");
                    }
                    
                    navigationManager?.NavigateTo("/auth");

                }
            }
            catch (Exception ex)
            {

            }
        }

        #endregion

        /// <summary>
        /// Shape of the stored active tab when saved as JSON, as read in OnInitializedAsync and
        /// OnAfterRenderAsync: a single componentName property.
        /// </summary>
        public class activeComponentString
        {
            public string componentName { get; set; }

        }

        #endregion



        //display method
        private void closeInfoModal()
        {
            infoModalGlobal = "none";
        }
        /// <summary>
        /// No button of the region-mismatch dialog; it hides the dialog and leaves the saved region
        /// and order untouched.
        /// </summary>
        private void closeRegionInfoModal()
        {
            regionErrorModal = "none";
        }
        /// <summary>
        /// Yes button of the region-mismatch dialog: builds a region from the id and name kept by
        /// confirmDeliveryPoint and switches to it. Because RequestRegionChange removes the order
        /// and cart and reloads, the customer confirms the location again in the new region.
        /// </summary>
        private void changeUserRegion()
        {
            regionErrorModal = "none";

            Models.Regions.RegionsList r = new Models.Regions.RegionsList()
            {
                id = _regionIdToBeChanged,
                name = _regionName
            };
            // The returned task is not awaited, so this handler returns before the storage writes
            // and the reload happen.
            RequestRegionChange(r);
        }

        /// <summary>
        /// Yes button of the region confirmation dialog: stores regionData as filled by startup or
        /// the geolocation callbacks, hides the dialog and force-reloads the app root so the region
        /// takes effect everywhere.
        /// </summary>
        private async void SaveUserRegionData()
        {
            await localStorageService.SetItemAsync<Models.Helper.savedUserRegionData>(localStorageKeys.userRegionData, regionData);
            regionModalVisiblity = false;
            // The empty path with forceLoad navigates to the app's base address, not the current
            // page.
            navigationManager?.NavigateTo("",true);
        }
        /// <summary>
        /// Stores the given region and hides the region dialog without reloading; the storage write
        /// is not awaited.
        /// </summary>
        private void RegionDataSave(Models.Helper.savedUserRegionData regionData)
        {
            localStorageService?.SetItemAsync<Models.Helper.savedUserRegionData>(localStorageKeys.userRegionData, regionData);
            regionModalVisiblity = false;
        }

        #region textboxChange

        private void addressCheck(ChangeEventArgs value)
        {
            // An address counts as valid from 5 characters; "Main" (4) fails and "Main St" (7)
            // passes. Null or empty values fail before the length test.
            addressStatus = !string.IsNullOrEmpty(value?.Value?.ToString()) && value != null && value.Value?.ToString()?.Length >= 5 ? true : false;
            // Each field handler recomputes the combined flag from all five, so one field turning
            // invalid disables confirmation at once.
            confirmAble = (addressStatus && apartmentStatus && floorStatus && roomStatus && commentStatus) ? true : false;

            if (orderDetailsViewModal != null && value != null)
            {
                if (value.Value?.ToString() != null)
                {
                    // Valid or not, any non-null text is copied into the order's address, so the
                    // order keeps what was typed even when confirmAble is false.
                    orderDetailsViewModal.address = value.Value.ToString();
                }

            }

        }

        /// <summary>
        /// Apartment, floor and room each need at least one character.
        /// </summary>
        private void apratmantCheck(ChangeEventArgs value)
        {
            apartmentStatus = !string.IsNullOrEmpty(value?.Value?.ToString()) && value != null && value.Value?.ToString()?.Length >= 1 ? true : false;
            confirmAble = (addressStatus && apartmentStatus && floorStatus && roomStatus && commentStatus) ? true : false;
        }

        /// <summary>
        /// Floor check, same one-character rule; it feeds the same combined flag.
        /// </summary>
        private void floorCheck(ChangeEventArgs value)
        {
            floorStatus = !string.IsNullOrEmpty(value?.Value?.ToString()) && value != null && value.Value?.ToString()?.Length >= 1 ? true : false;
            confirmAble = (addressStatus && apartmentStatus && floorStatus && roomStatus && commentStatus) ? true : false;
        }
        /// <summary>
        /// Room check, same one-character rule.
        /// </summary>
        private void roomCheck(ChangeEventArgs value)
        {
            roomStatus = !string.IsNullOrEmpty(value?.Value?.ToString()) && value != null && value.Value?.ToString()?.Length >= 1 ? true : false;
            confirmAble = (addressStatus && apartmentStatus && floorStatus && roomStatus && commentStatus) ? true : false;

        }
        /// <summary>
        /// The comment needs at least 5 characters to count as valid, like the address. Any
        /// non-null text is copied into the order's address comment.
        /// </summary>
        private void commentCheck(ChangeEventArgs value)
        {
            commentStatus = !string.IsNullOrEmpty(value?.Value?.ToString()) && value != null && value.Value?.ToString()?.Length >= 5 ? true : false;
            confirmAble = (addressStatus && apartmentStatus && floorStatus && roomStatus && commentStatus) ? true : false;

            if (orderDetailsViewModal != null && value != null)
            {
                if (value.Value?.ToString() != null)
                {
                    // Copied regardless of length, so a short comment is saved even though
                    // confirmAble stays false.
                    orderDetailsViewModal.addressComment = value.Value.ToString();
                }

            }

        }

        #endregion
    }
}
