/*
 * Renders the mobile-layout menu page of an ordering client: a category sidebar and tab strip, a
 * product grid with favourite hearts and cart counters, a two-stage SMS registration modal, a
 * product details modal and an information modal. After the first render it reads the cart,
 * region, culture and order details from browser local storage. It then loads either a region menu
 * or a location-based menu, depending on whether the stored order details are confirmed, and
 * OpenMenu narrows the shown products to one category. Cart edits change orderItemViewModels and
 * write it back to local storage, while favourites and customer creation go through the customer
 * service. Route segments drive language switching, opening the login modal and product search.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;
using Models;
using Models.Costumer;
using Models.Helper;
using Models.MenuModels;
using Models.Order;
using Models.Regions;
using Models.StaticModels;
using Newtonsoft.Json;
using ObneRix.Resources;
using ObneRix.Shared;
using ObneRix.Shared.Components;
using ObneRix.Shared.Layouts;
using NorsaNex.Services;
using NorsaNex.Services.IService;
using NorsaNex.StateContainers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Timer = System.Threading.Timer;
namespace ObneRix.Pages
{
    /// <summary>
    /// Four routes reach the page. The bare path and /Home show the menu, /lang/{lang} switches
    /// culture in OnParametersSet, and /Home/{auth} either opens the login modal (when the segment
    /// is exactly "auth") or is used as a product search query.
    /// </summary>
    [Route("/Home")]
    [Route("/Home/{auth}")]
    [Route("/lang/{lang}")]
    [Route("/")]
    [Layout(typeof(MobileLayout))]
    public class HomePage : ComponentBase
    {
        /// <summary>
        /// Countdown timer for the SMS resend link, kept so it can be disposed before a new one
        /// starts or when the registration modal closes. The seconds it counts down live in the
        /// separate int field timer.
        /// </summary>
        private Timer _timer;
        public string otpCode;
        public string _productIDtoAddRemoveFav;
        public string _confirmCodeError;
        public string productTitle;
        public string productName;
        public string productDescription;
        public string productImg;
        public string productID;
        public bool _isProductAdded;
        /// <summary>
        /// Set by SearchProduct when a query matches no product; it replaces the product grid with
        /// the nothing-found message, and OnParametersSet resets it whenever the auth segment is
        /// empty.
        /// </summary>
        public bool _NoProductFoundInSearch;
        public bool _isAuthorized;
        public bool _isCodeSent;
        public bool _confirmAbleCode;
        public bool _nameConfirmAble;
        public bool _phoneConfirmAble;
        /// <summary>
        /// Written by the JS-invokable getMapInitilizedStatus with the initialisation status
        /// reported by the map script.
        /// </summary>
        public bool _yandexMapsStatus;
        public bool loading;
        public bool _isRendered;
        public double latitude;
        public double longitude;
        public bool _categoryLoaded;
        /// <summary>
        /// True after a failed code confirmation. Together with a non-empty _confirmCodeError it
        /// shows the error line under the PIN input, and PinCodeWriter can clear it through
        /// getInputCleareStatus.
        /// </summary>
        public bool _confrimCodeFialed;
        public int count;
        private string location;
        private bool _restaurantIsNotWorking;
        /// <summary>
        /// True while OpenMenu switches category; during that time the grid shows a loading
        /// animation in place of each product image, until OpenMenu's finally block resets it.
        /// </summary>
        private bool _changingCategory;
        private RenderFragment renderFragment;
        [Inject]
        public IJSRuntime jSRuntime { get; set; }
        [Inject]
        public IMenuService menuService { get; set; }
        [Inject]
        public IHttpRequestsService httpRequestsService { get; set; }
        [Inject]
        private ILocalStorageService localStorageService { get; set; }
        [Inject]
        public StateContainer stateContainer { get; set; }
        [Inject]
        public NavigationManager navigationManager { get; set; }
        [Inject]
        public CommonMethodService commonMethodService { get; set; }
        [Inject]
        public ICostumerService costumerService { get; set; }
        [Parameter]
        public string Search { get; set; }
        public Error error { get; set; }
        public BaseRegionMenuModel baseRegionMenuModel { get; set; } = new BaseRegionMenuModel();
        public ResponseGetMenuModel menuModel { get; set; } = new ResponseGetMenuModel();
        public List<RegionsList> regions { get; set; } = new List<RegionsList>();
        public List<Product> products { get; set; }
        public List<Category> categories { get; set; }
       
       
        /// <summary>
        /// Request models for registration: createUserModal is bound to the name and phone inputs,
        /// sendSMSModal and confirmSMS carry the phone through sending and confirming the code, and
        /// the customer create and update models are filled in confirmCode.
        /// </summary>
        public createUserModal createUserModal = new createUserModal();
        public sendSMSModal sendSMSModal = new sendSMSModal();
        public sendSMSModalResponse sendSMSResponse = new sendSMSModalResponse();
        public ConfirmSMS confirmSMS = new ConfirmSMS();
        public CustomerCreateModal customerCreateModal = new CustomerCreateModal();
        public CustomerUpdateModal customerUpdateModal = new CustomerUpdateModal();
        public customerID customerID = new customerID();
        public ErrorBaseModal errorBaseModal = new ErrorBaseModal();
        public AddRemoveFavoriteModal addRemoveFavorite = new AddRemoveFavoriteModal();
        [Inject]
        private IStringLocalizer<Resource> localizer { get; set; }
        [Parameter]
        public string ModalText { get; set; } = "You are not authorized please get authorized to add product in your favorite list";
        /// <summary>
        /// The modal fields from here on hold CSS display values rather than booleans: "none" hides
        /// the element and "grid" or "flex" shows it, and BuildRenderTree writes them straight into
        /// a style attribute.
        /// </summary>
        public string ModalDisplay = "none";
        public string registerModal = "none";
        /// <summary>
        /// Id of the category whose products are shown, empty until OpenMenu runs. Both category
        /// lists compare against it to highlight the selected entry.
        /// </summary>
        public string selectedCategoryId = "";
        public string categoryName = "";
        public string borderShadow = "0px 0px 10px rgba(0, 0, 0, 0.1);";
        public string _productDetails = "none";
        public string infoModal = "none";
        /// <summary>
        /// Captured once, when the component is constructed, from the culture of the thread that
        /// creates it.
        /// </summary>
        private string selectedCulture = Thread.CurrentThread.CurrentCulture.Name;
        /// <summary>
        /// Seconds left before the resend link replaces the countdown text. It is reset to 60 when
        /// the modal closes or a code is resent, and StartTimer decrements it once a second.
        /// </summary>
        private int timer = 60;
        [Parameter]
        public string Title { get; set; }
        [Parameter]
        public bool ShowModal { get; set; }
        public List<OrderItemViewModel> orderItemViewModels { get; set; }
        public OrderDetailsViewModal orderDetailsViewModal { get; set; }
        public List<OrderItem> orderItems { get; set; }
        public savedUserRegionData regionData = new savedUserRegionData();
        [Parameter]
        public string auth { get; set; }
        [Parameter]
        public string lang { get; set; }
        [CascadingParameter]
        public MobileLayout mobileLayout { get; set; }
        /// <summary>
        /// Builds the page markup by hand. The integer in each builder call is a sequence number
        /// that Blazor uses to match output between renders. The numbers are fixed per source
        /// position, so the same number repeating inside a loop is expected. Renumbering changes
        /// how the diff pairs up elements.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The Menu heading appears only once loading has finished.
            if (!loading)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "menu-text");
                builder.AddContent(3, localizer["Menu"].Value);
                builder.CloseElement();
            }
            // The spinner replaces the menu only while loading and before either list of the
            // location-based menu exists. Once one of those lists is set, the menu markup renders
            // even if loading is still true.
            if (loading && menuModel?.products == null && menuModel?.categories == null)
            {
                builder.OpenComponent<MyLoading>(4);
                builder.AddAttribute(5, "Loading", true);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "main-wrapper-menu");
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "main-wrapper-menu-left");
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "col category-comp-div");
                builder.AddAttribute(14, "aria-hidden", "true");
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "style", "display:flex; justify-content:start; column-gap:10px");
                builder.AddMarkupContent(19, "<span><img src=\"/assets/images/categoryIcon.svg\"></span>");
                builder.OpenElement(20, "span");
                builder.AddAttribute(21, "style", "padding-top:3px;");
                builder.AddContent(23, localizer["Catalog"].Value);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "category-wrapper");
                // Desktop sidebar: one tile per category, highlighted when its id matches
                // selectedCategoryId; clicking a tile calls OpenMenu with that id.
                if (categories != null)
                {
                    foreach (var item in categories)
                    {
                        // Categories that removeCategoryWhichNoProduct flagged as having no
                        // products are skipped here.
                        if (item.noElement)
                        {
                            continue;
                        }
                        builder.OpenElement(28, "div");
                        builder.AddAttribute(29, "class", "categrory-item cursor-pointer " + (selectedCategoryId == item.id ? "card-shadow" : ""));
                        builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => OpenMenu(item.id)));
                        builder.OpenElement(32, "div");
                        builder.AddAttribute(33, "class", "category-img-container");
                        // A category whose name contains "lavash" shows the placeholder image
                        // instead of its own big image. The match is case-sensitive, so "Lavash"
                        // does not hit it.
                        if (!string.IsNullOrEmpty(item.name) && item.name.Contains("lavash"))
                        {
                            builder.OpenElement(35, "img");
                            builder.AddAttribute(36, "class", "category-img");
                            builder.AddAttribute(37, "alt", item.name);
                            builder.AddAttribute(38, "src", "/assets/images/no_img.png");
                            builder.CloseElement();
                        }
                        else
                        {
                            builder.OpenElement(40, "img");
                            builder.AddAttribute(41, "class", "category-img");
                            builder.AddAttribute(42, "alt", item.name);
                            builder.AddAttribute(43, "src", item.bigImageUrl);
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                        builder.OpenElement(46, "div");
                        builder.OpenElement(48, "span");
                        builder.AddAttribute(49, "style", "text-align:center; font-size:24px; font-weight:400px; color:" + (selectedCategoryId == item.id ? "#000000" : "#9F9F9F"));
                        builder.AddContent(51, item.nameUpper);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(53, "div");
                builder.AddAttribute(54, "class", "main-wrapper-menu-right");
                builder.OpenElement(56, "div");
                builder.AddAttribute(57, "class", "category-name");
                builder.OpenElement(59, "h1");
                builder.AddAttribute(60, "style", "font-weight:700;");
                builder.AddContent(62, categoryName);
                builder.CloseElement();
                builder.CloseElement();

                // Horizontal tab strip for narrow screens. The selected tab gets a red bottom
                // border and the others a white one of the same width, so tab heights match.
                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "style", "height:39px; background: white; position: absolute; background: white;position: absolute;margin-bottom: 10px;");
                builder.AddAttribute(66, "class", "full-width top-nav-bar-mobile-bottom");
                builder.OpenElement(68, "div");
                builder.AddAttribute(69, "style", "display: flex; overflow-x: scroll;-webkit-overflow-scrolling: touch; border-bottom: 1px solid #E52D2B;");
                builder.AddAttribute(70, "class", "no-scrollbar");
                if (categories != null)
                {
                    foreach (var item in categories)
                    {
                        builder.OpenElement(72, "div");
                        builder.AddAttribute(73, "style", "padding: 8px; border-bottom: " + (selectedCategoryId == item.id ? "3px solid red;border-radius: 0px 0px 2px 2px" : "3px solid white; ") + " ;  white-space: nowrap;");
                        builder.AddAttribute(74, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => OpenMenu(item.id)));
                        builder.AddContent(76, item.nameUpper);
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(78, "div");
                builder.AddAttribute(79, "class", "main-wrapper-menu-right-product");
                // Products render only when a list exists and the last search did not come up
                // empty; otherwise the nothing-found message takes the grid's place.
                if (products != null && !_NoProductFoundInSearch)
                {
                    // Sorted by category order and then by in-category order at render time, so
                    // the display order does not depend on how the list was last built.
                    foreach (var item in products.OrderBy(x => x.orderCategory).ThenBy(x => x.order))
                    {
                        builder.OpenElement(81, "div");
                        builder.AddAttribute(82, "class", "product-container");
                        builder.OpenElement(84, "div");
                        builder.AddAttribute(85, "class", "heart-icon cursor-pointer");
                        builder.AddAttribute(86, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => AddToFavorite(item.id)));
                        if (item._isFavorite)
                        {
                            builder.AddMarkupContent(88, "<img src=\"/assets/images/heart_checked.svg\">");
                        }
                        else
                        {
                            builder.AddMarkupContent(89, "<img src=\"/assets/images/heart_unchecked.svg\">");
                        }
                        builder.CloseElement();
                        builder.OpenElement(91, "div");
                        builder.AddAttribute(92, "class", "img-div-product");
                        builder.AddAttribute(93, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => openProductDetails(item)));
                        // While OpenMenu is switching category, each image slot shows the loading
                        // GIF instead of the product picture.
                        if (_changingCategory)
                        {
                            builder.AddMarkupContent(95, "<img class=\"img-product\" src=\"/assets/gifs/loading_anim.gif\" style=\"object-fit:contain;\">");
                        }
                        else
                        {
                            builder.OpenElement(96, "img");
                            builder.AddAttribute(97, "class", "img-product");
                            builder.AddAttribute(98, "src", item.bigImageUrl);
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                        builder.OpenElement(101, "div");
                        builder.AddAttribute(102, "class", "price-and-pruduct-name");
                        builder.OpenElement(104, "span");
                        builder.AddAttribute(105, "class", "product-name");
                        builder.AddAttribute(106, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => openProductDetails(item)));
                        builder.AddContent(108, item.nameUpper);
                        builder.CloseElement();
                        builder.OpenElement(110, "span");
                        builder.AddAttribute(111, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => openProductDetails(item)));
                        builder.AddAttribute(112, "class", "product-price");
                        builder.AddContent(114, item.priceStr);
                        builder.AddContent(115, " ");
                        builder.OpenElement(116, "span");
                        builder.AddAttribute(117, "style", "color:black; font-weight:400");
                        builder.AddContent(119, localizer["sum"].Value);
                        builder.CloseElement();
                        builder.CloseElement();
                        // A product whose cart entry has a quantity above zero shows minus,
                        // quantity and plus controls; otherwise it shows the Add button that calls
                        // AddToCart. Only the first cart entry for a product id is looked at.
                        if (orderItemViewModels?.FirstOrDefault(x => x.productId == item.id) != null
                            && orderItemViewModels?.FirstOrDefault(x => x?.productId == item?.id)?.quantity > 0)
                        {
                            builder.OpenElement(120, "div");
                            builder.AddAttribute(121, "class", "col");
                            builder.OpenElement(123, "div");
                            builder.AddAttribute(124, "class", "actions-add-remove-item");
                            builder.OpenElement(126, "div");
                            builder.AddAttribute(127, "class", "actions-buttons cursor-pointer");
                            builder.AddAttribute(128, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => RemoveOneItemFromCart(item)));
                            builder.AddMarkupContent(130, "<span>-</span>");
                            builder.CloseElement();
                            builder.OpenElement(132, "span");
                            builder.AddContent(134, orderItemViewModels?.FirstOrDefault(x => x?.productId == item?.id)?.quantity);
                            builder.CloseElement();
                            builder.OpenElement(136, "div");
                            builder.AddAttribute(137, "class", "actions-buttons cursor-pointer");
                            builder.AddAttribute(138, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => AddOneItemFromCart(item)));
                            builder.AddMarkupContent(140, "<span>+</span>");
                            builder.CloseElement();
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                        else
                        {
                            builder.OpenElement(141, "div");
                            builder.AddAttribute(142, "class", "price-div cursor-pointer");
                            builder.AddAttribute(143, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => AddToCart(item)));
                            builder.AddContent(145, localizer["Add"].Value);
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
                else if (_NoProductFoundInSearch)
                {
                    builder.OpenElement(146, "div");
                    builder.AddAttribute(147, "style", "display:flex; align-content:center; justify-content:center; grid-column-start:1; grid-column-end:4");
                    builder.OpenElement(149, "span");
                    builder.AddAttribute(150, "style", "font-size:24px; color:#9f9f9f");
                    builder.AddContent(152, localizer["Nothing was found for your request :("].Value);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Registration modal. Its visibility comes from registerModal, which
            // OpenRegistrationModal sets to "grid" and which returns to "none" on close or after
            // confirmation.
            builder.OpenElement(153, "div");
            builder.AddAttribute(154, "class", "modal-background space-padding");
            builder.AddAttribute(155, "id", "authModal");
            builder.AddAttribute(156, "style", "display: " + registerModal + ";");
            builder.OpenElement(158, "div");
            builder.AddAttribute(159, "class", "modal-reg");
            builder.OpenElement(161, "div");
            builder.AddAttribute(162, "class", "modal-header");
            builder.OpenElement(164, "span");
            builder.AddAttribute(165, "style", "font-weight:700; font-size:24px;");
            builder.AddContent(167, Title);
            builder.CloseElement();
            builder.OpenElement(169, "span");
            builder.AddAttribute(170, "style", "font-size:32px;");
            builder.AddAttribute(171, "class", "cursor-pointer");
            builder.AddAttribute(172, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CLoseRegistrationModal));
            builder.AddAttribute(173, "aria-hidden", "true");
            builder.AddContent(175, "×");
            builder.CloseElement();
            builder.CloseElement();
            // Stage one, before a code has been sent, collects name and phone. Stage two starts
            // when sendSMS gets a response and shows the PIN input, the countdown and the Login
            // button.
            if (!_isCodeSent)
            {
                builder.OpenComponent<EditForm>(176);
                builder.AddAttribute(177, "Model", createUserModal);
                // EditForm supplies an EditContext to this fragment. The name input writes through
                // checkNameStatus rather than a binding, so the form mainly serves as the
                // container for the two inputs.
                builder.AddAttribute(178, "ChildContent", (RenderFragment<EditContext>)(context => childBuilder =>
                {
                    childBuilder.OpenElement(179, "div");
                    childBuilder.AddAttribute(180, "class", "modal-body");
                    childBuilder.AddAttribute(181, "style", "padding-bottom:120px;");
                    childBuilder.OpenElement(183, "div");
                    childBuilder.AddAttribute(184, "style", "display:flex; flex-direction:column; row-gap:15px;");
                    childBuilder.OpenElement(186, "span");
                    childBuilder.AddAttribute(187, "class", "fon-size-16px-red-400");
                    childBuilder.AddContent(189, localizer["Your name"].Value);
                    childBuilder.CloseElement();
                    childBuilder.OpenElement(191, "div");
                    childBuilder.OpenElement(193, "input");
                    childBuilder.AddAttribute(194, "autofocus");
                    childBuilder.AddAttribute(195, "class", "card-shadow input-text");
                    childBuilder.AddAttribute(196, "type", "text");
                    childBuilder.AddAttribute(197, "maxlength", "30");
                    childBuilder.AddAttribute(198, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, checkNameStatus));
                    childBuilder.AddAttribute(199, "placeholder", localizer["Name"].Value);
                    childBuilder.CloseElement();
                    childBuilder.CloseElement();
                    childBuilder.OpenElement(202, "span");
                    childBuilder.AddAttribute(203, "class", "fon-size-16px-red-400");
                    childBuilder.AddContent(205, localizer["Your phone number"].Value);
                    childBuilder.CloseElement();
                    // The masked input reports validity through checkNumberStatus and binds
                    // createUserModal.phone through Value, ValueChanged and ValueExpression. The
                    // mask "(00) 000 00 00" produces the 14-character value that sendSMS expects.
                    childBuilder.OpenComponent<_InputMask>(207);
                    childBuilder.AddAttribute(208, "data-mask", "(00) 000 00 00");
                    childBuilder.AddAttribute(209, "confrimAble", new Action<bool>(checkNumberStatus));
                    childBuilder.AddAttribute(210, "Placeholder", "( _ _ )  _ _ _  _ _  _ _");
                    childBuilder.AddAttribute(211, "Value", createUserModal.phone);
                    childBuilder.AddAttribute(212, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => createUserModal.phone = value));
                    childBuilder.AddAttribute(213, "ValueExpression", (Expression<Func<string>>)(() => createUserModal.phone));
                    childBuilder.CloseComponent();
                    childBuilder.CloseElement();
                    childBuilder.CloseElement();
                }));
                builder.CloseComponent();
                builder.OpenElement(215, "div");
                builder.AddAttribute(216, "class", "modal-footer");
                builder.AddAttribute(217, "style", "padding:0px; margin:0px;");
                builder.OpenElement(219, "div");
                builder.AddAttribute(220, "class", "full-width");
                builder.AddAttribute(221, "style", "padding:0.9rem");
                builder.OpenElement(223, "button");
                builder.AddAttribute(224, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, sendSMS));
                // The Confirm button turns red only when both name and phone are reported valid.
                // sendSMS runs on click either way and applies its own length checks.
                builder.AddAttribute(225, "style", "background-color:" + (_nameConfirmAble && _phoneConfirmAble ? "#E52D2B" : "#9F9F9F;"));
                builder.AddAttribute(226, "class", "red-button full-width");
                builder.AddContent(228, localizer["Confirm"].Value);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(229, "div");
                builder.AddAttribute(230, "class", "modal-body");
                builder.AddAttribute(231, "style", "padding-bottom:120px;");
                builder.OpenElement(233, "div");
                builder.AddAttribute(234, "style", "display:flex; flex-direction:column; padding:60px 16px; row-gap:15px;height: inherit; position:relative; align-items:center");
                builder.OpenElement(236, "span");
                builder.AddAttribute(237, "style", "font-size:20px; font-weight:400; text-align:center");
                builder.AddContent(239, localizer["Enter SMS verification code"].Value);
                builder.CloseElement();
                // PinCodeWriter hands the typed code to CheckOTP, reports whether the code is
                // complete to checkConfirmStatus, and reports a cleared input to
                // getInputCleareStatus. borderShadow carries the red error style after a failed
                // confirmation.
                builder.OpenComponent<PinCodeWriter>(241);
                builder.AddAttribute(242, "CheckCode", new Action<string>(CheckOTP));
                builder.AddAttribute(243, "inputCleared", new Action<bool>(getInputCleareStatus));
                builder.AddAttribute(244, "BorderShadow", borderShadow);
                builder.AddAttribute(245, "confrimAble", new Action<bool>(checkConfirmStatus));
                builder.CloseComponent();
                if (_confirmCodeError?.Length > 0 && _confrimCodeFialed)
                {
                    builder.OpenElement(246, "span");
                    builder.AddAttribute(247, "style", "color:#E52D2B");
                    builder.AddContent(249, _confirmCodeError);
                    builder.CloseElement();
                }
                // While seconds remain, the resource text is shown with its "ssecond" token
                // replaced by the count; for example, 42 seconds left puts 42 into the message. At
                // zero the clickable resend link appears instead.
                if (timer > 0)
                {
                    builder.OpenElement(250, "span");
                    builder.AddAttribute(251, "style", "font-size:21px; font-weight:400; color:#9F9F9F; text-align:center; padding-top:5px;");
                    builder.AddContent(253, localizer["didntReciveSMS"].Value.Replace("ssecond", timer.ToString()));
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(254, "span");
                    builder.AddAttribute(255, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, reSendCode));
                    builder.AddAttribute(256, "class", "cursor-pointer");
                    builder.AddAttribute(257, "style", "font-size:20px; font-weight:400; color:#9F9F9F; text-align:center; padding-top:5px;");
                    builder.AddContent(259, localizer["RequestSMSAgain"].Value);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(260, "div");
                builder.AddAttribute(261, "class", "modal-footer");
                builder.AddAttribute(262, "style", "padding:0px; margin:0px;");
                builder.OpenElement(264, "div");
                builder.AddAttribute(265, "class", "full-width");
                builder.AddAttribute(266, "style", "padding:0.9rem");
                builder.OpenElement(268, "button");
                builder.AddAttribute(269, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, confirmCode));
                // The Login button's styling follows _confirmAbleCode. confirmCode checks the same
                // flag, so clicks before the code is complete do nothing.
                builder.AddAttribute(270, "style", "background-color:" + (_confirmAbleCode ? " #E52D2B" : "#9F9F9F") + "; cursor:" + (_confirmAbleCode ? "pointer" : "default"));
                builder.AddAttribute(271, "class", "red-button full-width " + (_confirmAbleCode ? "" : "#9F9F9F"));
                builder.AddContent(273, localizer["Login"].Value);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(275, "div");
            builder.AddAttribute(276, "class", "modal-background space-padding ");
            // Product details modal for wide screens, filled by openProductDetails; narrow screens
            // navigate to a separate page instead.
            builder.AddAttribute(277, "style", "display: " + _productDetails);
            builder.OpenElement(279, "div");
            builder.AddAttribute(280, "class", "modal-map");
            builder.AddMarkupContent(282, "<div></div>");
            builder.OpenElement(283, "div");
            builder.AddAttribute(284, "class", "modal-header");
            builder.OpenElement(286, "span");
            builder.AddAttribute(287, "style", "font-weight:700; font-size:24px;");
            builder.AddContent(289, productTitle);
            builder.CloseElement();
            builder.OpenElement(291, "span");
            builder.AddAttribute(292, "style", "font-size:32px;");
            builder.AddAttribute(293, "class", "cursor-pointer");
            builder.AddAttribute(294, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseProductDetailsModal));
            builder.AddAttribute(295, "aria-hidden", "true");
            builder.AddContent(297, "×");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(299, "div");
            builder.AddAttribute(300, "class", "modal-map-content full-width");
            builder.OpenElement(302, "div");
            builder.AddAttribute(303, "style", "width:100%; ");
            builder.OpenElement(305, "img");
            builder.AddAttribute(306, "style", "width:100%; height:100%; object-fit:cover;");
            builder.AddAttribute(307, "src", productImg);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(310, "div");
            builder.AddAttribute(311, "style", "width:100%;  display:flex; flex-direction:column; position:relative;");
            builder.OpenElement(313, "div");
            builder.AddAttribute(314, "style", "display:flex; flex-direction:row; row-gap:36px; justify-content:space-between;");
            builder.OpenElement(316, "span");
            builder.AddAttribute(317, "style", "font-size:24px; font-weight:700;");
            builder.AddContent(319, productName);
            builder.CloseElement();
            builder.OpenElement(321, "span");
            builder.AddAttribute(322, "class", "cursor-pointer");
            builder.AddAttribute(323, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => AddToFavorite(productID)));
            // The heart reflects the _isFavorite flag of the product with id productID in the
            // current products list, so a product that is not in that list shows unchecked.
            if (productID != null && products != null && products?.FirstOrDefault(x => x?.id == productID)?._isFavorite == true)
            {
                builder.AddMarkupContent(325, "<img src=\"/assets/images/heart_checked.svg\">");
            }
            else
            {
                builder.AddMarkupContent(326, "<img src=\"/assets/images/heart_unchecked.svg\">");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(328, "span");
            builder.AddAttribute(329, "style", "font-size:24px; color:#9F9F9F; font-weight:400");
            builder.AddContent(331, productDescription);
            builder.CloseElement();
            // The modal shows cart controls when the open product has a cart entry with quantity
            // above zero, and an Add button when a product is open but not in the cart. With no
            // productID, neither appears.
            if (productID != null
                && orderItemViewModels?.FirstOrDefault(x => x.productId == productID) != null
                && orderItemViewModels?.FirstOrDefault(x => x?.productId == productID)?.quantity > 0)
            {
                builder.OpenElement(332, "div");
                builder.AddAttribute(333, "class", "col full-width");
                builder.AddAttribute(334, "style", "align-self:flex-end; position:absolute; bottom:0;");
                builder.OpenElement(336, "div");
                builder.AddAttribute(337, "class", "actions-add-remove-item");
                builder.OpenElement(339, "div");
                builder.AddAttribute(340, "class", "actions-buttons cursor-pointer");
                builder.AddAttribute(341, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => RemoveOneItemFromCartUsingModal(productID)));
                builder.AddMarkupContent(343, "<span>-</span>");
                builder.CloseElement();
                builder.OpenElement(345, "span");
                builder.AddContent(347, orderItemViewModels?.FirstOrDefault(x => x?.productId == productID)?.quantity);
                builder.CloseElement();
                builder.OpenElement(349, "div");
                builder.AddAttribute(350, "class", "actions-buttons cursor-pointer");
                builder.AddAttribute(351, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => AddOneItemFromCartUsingModal(productID)));
                builder.AddMarkupContent(353, "<span>+</span>");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else if (!string.IsNullOrEmpty(productID))
            {
                builder.OpenElement(354, "div");
                builder.AddAttribute(355, "class", "red-button full-width cursor-pointer");
                builder.AddAttribute(356, "style", "align-self:flex-end; position:absolute; bottom:0; height:50px;");
                builder.AddAttribute(357, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => AddToCartUsingModal(productID)));
                builder.AddContent(359, localizer["Add"].Value);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Information modal that shows the error text set in OnAfterRenderAsync. It is visible
            // while infoModal is "flex", and its OK action calls openMap.
            builder.OpenComponent<_infoModal>(361);
            builder.AddAttribute(362, "title", localizer["Information"].Value);
            builder.AddAttribute(363, "content", error?.error);
            builder.AddAttribute(364, "buttonOkContent", "Ok");
            builder.AddAttribute(365, "display", infoModal);
            builder.AddAttribute(366, "method", new Action(openMap));
            builder.CloseComponent();
        }
        /// <summary>
        /// Runs before the first render. It sets loading so the spinner shows, and it creates the
        /// cart list and the order details object, which GetCartItemsFromLocalStorage and the later
        /// menu logic need to be non-null. The JS call is started without awaiting, and any
        /// exception is swallowed.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                loading = true;
                orderItemViewModels = new List<OrderItemViewModel>();
                orderDetailsViewModal = new OrderDetailsViewModal();
                jSRuntime?.InvokeVoidAsync("changeCategoryNameMobileWidth");
            }
            catch(Exception ex)
            {

            }          
        }
        /// <summary>
        /// All data loading happens here on the first render, because local storage and JS interop
        /// go through the browser and are used only after the component has rendered. Later renders
        /// do nothing in this method.
        /// </summary>
        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Without a JS runtime nothing is loaded and loading stays true.
                if (jSRuntime == null)
                {
                    return;
                }
                
                _isRendered = true;
                CultureModel regionCulture = new CultureModel();
             
                try
                {
                    // Order matters here. The cart is restored first so the temp-item check
                    // further down compares against the stored cart, and the region is needed by
                    // both menu requests.
                    await GetCartItemsFromLocalStorage();
                    regionData = await GetUserRegion();
                    // The stored culture is a JSON CultureModel; when present, its id switches the
                    // language of the HTTP request service.
                    var culture = await localStorageService.GetItemAsync<string>(localStorageKeys.culture);
                    if (!string.IsNullOrEmpty(culture))
                    {
                        regionCulture = JsonConvert.DeserializeObject< CultureModel>(culture);
                        if (httpRequestsService != null && regionCulture != null)
                        {
                            httpRequestsService?.ChangeLanguage(regionCulture.id);
                        }
                    }
                    // The stored order details decide the menu source. No details, or unconfirmed
                    // details, load the region menu; confirmed details load the menu for the
                    // order's coordinates and order type.
                    var orderDetailsStr = await localStorageService.GetItemAsync<string>(localStorageKeys.orderDetails);
                    // Both menu requests below pass language id 1 regardless of the stored
                    // culture.
                    const int langId = 1;
                    DotNetObjectReference.Create(this);
                   
                    (_isAuthorized, var customerId)  = 
                        await (commonMethodService?.getCustomerId());

                    // When menuService is null, neither branch loads a menu.
                    if (!string.IsNullOrEmpty(orderDetailsStr) && menuService != null)
                    {
                        orderDetailsViewModal = JsonConvert.DeserializeObject<OrderDetailsViewModal>(orderDetailsStr);
                        // Unconfirmed details: load the region menu, keep top-level categories
                        // (empty parentId) and products that have a category, drop categories
                        // without products, then open the first remaining one. If every category
                        // was removed, First() throws and the catch below shows the error modal.
                        if (orderDetailsViewModal?._isConfirmed == false && jSRuntime != null)
                        {
                            baseRegionMenuModel = await menuService.GetRegionMenu(regionData.RegionId, langId, customerId);
                            categories = baseRegionMenuModel?.categories?.Where(x => string.IsNullOrEmpty(x.parentId)).OrderBy(a => a.parentId).ToList();
                            products = baseRegionMenuModel?.products?.Where(x => x.category != null).ToList();
                            products = products.OrderBy(x => x.orderCategory).ThenBy(o => o.order).ToList();
                            // removeCategoryWhichNoProduct also copies these region categories and
                            // this products list into menuModel when menuModel has neither list.
                            // OpenMenu and SearchProduct later read menuModel on some paths.
                            categories = removeCategoryWhichNoProduct();
                            if (categories != null)
                            {
                                OpenMenu(categories?.First()?.id);
                            }
                            StateHasChanged();
                        }
                        else
                        {
                            // Coordinates and order type come from the stored details. They fall
                            // back to the longitude and latitude fields (0 unless set) and to
                            // order type 0, and a missing region id becomes 0.
                            int regionId = regionData?.RegionId ?? 0;
                            menuModel = await (menuService?.GetMenu(orderDetailsViewModal?.longitude ?? longitude,
                                    orderDetailsViewModal?.latitude ?? latitude,
                                    langId,
                                    orderDetailsViewModal?.orderType ?? 0,
                                    customerId,
                                    regionId));

                            if (menuModel != null)
                            {

                                // The same top-level and has-a-category filtering as the region
                                // path, applied to the location-based menu.
                                categories = menuModel?.categories?.Where(x => string.IsNullOrEmpty(x.parentId)).OrderBy(a => a.parentId).ToList();
                                products = menuModel?.products?.Where(x => x.category != null).ToList();
                                
                                var tempItem = new OrderItemViewModel();
                                // On this path products are sorted by order alone; OpenMenu
                                // re-sorts them by category order and then order when it filters.
                                products = products?.OrderBy(x => x.order).ToList();
                                categories = removeCategoryWhichNoProduct();
                                if (categories != null)
                                {
                                    OpenMenu(categories?.First()?.id);
                                }
                                // A cart item chosen before a location existed is kept under
                                // tempCartItem by AddToCart. It is merged into the cart here, now
                                // that a location-based menu is loaded.
                                var tempItemStr = await localStorageService.GetItemAsStringAsync(localStorageKeys.tempCartItem);
                                tempItem = new OrderItemViewModel();
                                if (!string.IsNullOrEmpty(tempItemStr))
                                {
                                    tempItem = JsonConvert.DeserializeObject<OrderItemViewModel>(tempItemStr);
                                }
                                // The temp item is added only if its product is on this menu and
                                // either the cart is empty or the cart holds an item of another
                                // product. For example, cart [p1] with temp p2 adds p2, while cart
                                // [p1] with temp p1 adds nothing. The && inside the parentheses
                                // binds tighter than the ||.
                                if (menuModel?.products != null && menuModel.products.Any(x => x.id == tempItem?.productId)
                                    && (orderItemViewModels != null && tempItem != null && orderItemViewModels.Any(x => x?.productId != tempItem?.productId) || orderItemViewModels.Count == 0))
                                {
                                    orderItemViewModels?.Add(tempItem);
                                    if (orderItemViewModels != null)
                                    {
                                        // Cart persistence pattern shared by every cart edit. When
                                        // any item carries image bytes, copies of all items keep
                                        // the bytes, the bytes are cleared on the list's own
                                        // items, those items are serialised to CartItems, and the
                                        // copies replace the list. Storage thus holds the cart
                                        // without image bytes while memory keeps them.
                                        if (orderItemViewModels.Any(x => x.imageByte != null))
                                        {
                                            List<OrderItemViewModel> tempItemViewModels = new();
                                            foreach (var item in orderItemViewModels)
                                            {
                                                OrderItemViewModel temp = new OrderItemViewModel
                                                {
                                                    imageByte = item.imageByte,
                                                    imagePath = item.imagePath,
                                                    imageUrl = item.imageUrl,
                                                    name = item.name,
                                                    price = item.price,
                                                    productId = item.productId,
                                                    quantity = item.quantity,
                                                    totalProducts = item.totalProducts,
                                                };
                                                tempItemViewModels.Add(temp);
                                                item.imageByte = null;
                                            }
                                            var str = JsonConvert.SerializeObject(orderItemViewModels);
                                            localStorageService?.SetItemAsync(localStorageKeys.CartItems, str);
                                            orderItemViewModels.Clear();
                                            orderItemViewModels = new List<OrderItemViewModel>();
                                            orderItemViewModels.AddRange(tempItemViewModels);
                                            StateHasChanged();
                                        }
                                        else
                                        {
                                            var str = JsonConvert.SerializeObject(orderItemViewModels);
                                            localStorageService?.SetItemAsync(localStorageKeys.CartItems, str);
                                        }
                                    }

                                    // After the merge, the temp item is cleared both in the state
                                    // container (replaced with an empty item) and in local
                                    // storage, so it is not merged again on the next load.
                                    OrderItemViewModel emptyCartItem = new OrderItemViewModel();
                                    stateContainer?.SetTempCartItem(emptyCartItem);
                                    if (localStorageService != null)
                                    {
                                        await localStorageService.RemoveItemAsync(localStorageKeys.tempCartItem);
                                    }
                                }
                                _categoryLoaded = true;
                                StateHasChanged();
                            }
                        }
                    }
                    else
                    {
                        if (menuService != null)
                        {
                            
                            baseRegionMenuModel = await (menuService?.GetRegionMenu(regionData.RegionId, langId, customerId));
                            categories = baseRegionMenuModel?.categories?.Where(x => string.IsNullOrEmpty(x.parentId)).OrderBy(a => a.parentId).ToList();
                            products = baseRegionMenuModel?.products?.Where(x => x.category != null).ToList();
                            products = products.OrderBy(x => x.orderCategory).ThenBy(o => o.order).ToList();
                            categories = removeCategoryWhichNoProduct();
                            if (categories != null)
                            {
                                OpenMenu(categories?.First()?.id);
                            }
                            StateHasChanged();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Every failure in the load ends here. A message containing the delivery
                    // working-hours text, in Uzbek, English or Russian, marks the restaurant as
                    // not working, so the info modal's OK clears the order and reloads. Any other
                    // message is converted by Error.From, and OK then opens the map.
                    error = new Error();
                    string exception = ex.Message;
                    if (exception.Contains("Yetkazib berish xizmatimizning ish vaqti") || exception.Contains("Working hours for our delivery service")
                        || exception.Contains("Время работы нашей службы доставки"))
                    {
                        _restaurantIsNotWorking = true;
                        infoModal = "flex";
                        error.error = exception;
                    }
                    else
                    {
                        error = Error.From(exception);
                        infoModal = "flex";
                    }
                }


                // loading is cleared even after an error, so the menu markup, or its empty shell,
                // replaces the spinner.
                loading = false;
                StateHasChanged();
                StateHasChanged();
                StateHasChanged();
            }
        }
        /// <summary>
        /// Runs on every parameter change, including navigation between /Home, /Home/{auth} and
        /// /lang/{lang}. It is async void, so the renderer does not wait for it, and SearchProduct
        /// may finish after this method has returned.
        /// </summary>
        protected override async void OnParametersSet()
        {
            // The language codes uz, ru and en, in any case, map to uz-UZ, ru-RU and en-US, and
            // the parameter is cleared before the change is requested. Any other value is ignored.
            if (!string.IsNullOrEmpty(lang))
            {
                if (lang.Equals("uz", StringComparison.OrdinalIgnoreCase))
                {
                    lang = null;
                    commonMethodService?.RequestCultureChange("uz-UZ", true);
                }
                else if (lang.Equals("ru", StringComparison.OrdinalIgnoreCase))
                {
                    lang = null;
                    commonMethodService?.RequestCultureChange("ru-RU", true);
                }

                else if (lang.Equals("en", StringComparison.OrdinalIgnoreCase))
                {
                    lang = null;
                    commonMethodService?.RequestCultureChange("en-US", true);
                }
            }
            // The auth segment doubles as a search query. Exactly "auth" opens the login modal for
            // a guest; any other value, or "auth" when the user is already authorised, is searched
            // for.
            if (!string.IsNullOrEmpty(auth))
            {
                if (auth == "auth" && !_isAuthorized)
                {
                    OpenRegistrationModal();
                }
                else
                {
                    await SearchProduct(auth);
                }
            }
            else
            {
                // With no segment, the search state is reset: products returns to the full list of
                // the current source, and OpenMenu narrows it back to the selected category.
                _NoProductFoundInSearch = false;
                // The region menu is the source when order details are missing or unconfirmed;
                // confirmed details use the location-based menu.
                if (orderDetailsViewModal?._isConfirmed == false || orderDetailsViewModal == null)
                {
                    products = baseRegionMenuModel?.products;
                }
                else
                {
                    products = menuModel?.products;
                }
                OpenMenu(selectedCategoryId);
                StateHasChanged();
            }

        }
        /// <summary>
        /// Fills the region and language of the SMS confirmation and the customer create and update
        /// requests from the stored user settings, defaulting to region 0 and language 1. Without
        /// commonMethodService, the models keep their previous values.
        /// </summary>
        private async Task GetSetCustomerRegionAndLanguage()
        {
            var region = new savedUserRegionData();
            var lang = new CultureModel();
            if (commonMethodService != null)
            {
                region = await commonMethodService.GetUserRegion();
                customerCreateModal.regionId = region.RegionId ?? 0;
                customerUpdateModal.regionId = region.RegionId ?? 0;
                lang = await commonMethodService.GetUserLanguage();
                confirmSMS.language = lang?.id ?? 1;
                customerCreateModal.language = lang?.id ?? 1;
                customerUpdateModal.language = lang?.id ?? 1;
            }
        }
        /// <summary>
        /// Second registration stage. It confirms the code, then either updates the existing
        /// customer (when the SMS response carried an id) or creates a new one. It then stores the
        /// customer id locally, adds the favourite that triggered the login, and reloads the page.
        /// Any failure shows the server message under the PIN input.
        /// </summary>
        private async Task confirmCode()
        {
            try
            {
                // Nothing happens until PinCodeWriter has reported a complete code through
                // checkConfirmStatus.
                if (_confirmAbleCode)
                {

                    await GetSetCustomerRegionAndLanguage();
                    confirmSMS.confirmCode = otpCode;
                    string confirmCodeStr = await (costumerService?.confirmSMS(confirmSMS));
                    if (costumerService != null)
                    {
                        // A customer id here comes from the hasID case of the response handled in
                        // sendSMS or reSendCode, meaning the phone already belongs to a customer.
                        if (confirmSMS.customerId != null)
                        {
                            customerUpdateModal.phone1 = createUserModal.phone;
                            customerUpdateModal.firstName = createUserModal.name;
                            customerUpdateModal.id = confirmSMS.customerId;
                            customerUpdateModal.regionId = customerUpdateModal.regionId ?? 0;
                            await costumerService.UpdateCustomer(customerUpdateModal);
                            customerID customerId = new customerID();
                            customerId.customerId = customerUpdateModal.id;
                            if (localStorageService != null)
                            {
                                // The customer id object is stored under the customerID key;
                                // AddToFavorite reads it back to decide whether the user is logged
                                // in.
                                await localStorageService.SetItemAsync(localStorageKeys.customerID, customerId);

                            }

                            // The product whose heart was clicked while logged out is now added as
                            // a favourite. Errors in this block, including the menu reload, are
                            // swallowed so the login still completes.
                            addRemoveFavorite.customerId = customerId.customerId;
                            addRemoveFavorite.productId = _productIDtoAddRemoveFav;
                            addRemoveFavorite.isFavorite = true;
                            try
                            {

                                if (costumerService != null)
                                {
                                    if (addRemoveFavorite.productId != null)
                                    {
                                        await costumerService.AddRemoveFavorite(addRemoveFavorite);
                                    }

                                    // The menu is reloaded with the new customer id only when both
                                    // coordinate fields are positive. This request uses
                                    // orderDetailsViewModal.orderType and language 1.
                                    if (longitude > 0 && latitude > 0 && menuService != null)
                                    {
                                        int regionId = regionData?.RegionId ?? 0;
                                        menuModel = await (menuService?.GetMenu(longitude, latitude,
                                                1,
                                                orderDetailsViewModal.orderType ?? 0, addRemoveFavorite.customerId, regionId));
                                        products = menuModel?.products?.Where(x => x.category != null).ToList();
                                        products = products.OrderBy(x => x.order).ToList();
                                    }
                                }

                            }
                            catch (Exception ex)
                            {

                            }
                        }
                        else
                        {
                            customerCreateModal.phone1 = createUserModal.phone;
                            customerCreateModal.firstName = createUserModal.name;
                            customerCreateModal.firstName = createUserModal.name;
                            // For a new customer the service returns the id object, which is
                            // stored and used for the favourite call. Unlike the update branch,
                            // the favourite call here is made even when no product is pending, and
                            // it sits outside the inner try.
                            customerID = await costumerService.CreateCustomer(customerCreateModal);
                            if (localStorageService != null)
                            {
                                await localStorageService.SetItemAsync(localStorageKeys.customerID, customerID);

                            }
                            addRemoveFavorite.customerId = customerID.customerId;
                            addRemoveFavorite.productId = _productIDtoAddRemoveFav;
                            addRemoveFavorite.isFavorite = true;
                            await costumerService.AddRemoveFavorite(addRemoveFavorite);
                        }
                        // AddToFavorite runs without being awaited, so the navigation below can
                        // start before its storage read and service call complete.
                        var tempProductId = stateContainer?.tempProductIdToAddFavList;
                        if (tempProductId != null)
                        {
                            AddToFavorite(tempProductId);
                        }
                        registerModal = "none";
                        // forceLoad reloads the app from the server, so all page state, including
                        // the registration fields, starts over with the new customer id in
                        // storage.
                        navigationManager.NavigateTo("Home",forceLoad: true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Error.From turns the exception message into the displayed text, and the red
                // borderShadow reaches PinCodeWriter on the next render.
                errorBaseModal = new ErrorBaseModal { error = Error.From(ex?.Message)?.error };
                _confirmCodeError = errorBaseModal?.error;
                _confrimCodeFialed = true;
                borderShadow = "0px 0px 10px rgba(229, 45, 43, 0.5); color: #E52D2B";
                StateHasChanged();
            }
        }
        private void inputChange(ChangeEventArgs e)
        {
            var value = e.Value;

        }
        private void CloseInfoModal ()
        {
        }
        /// <summary>
        /// OK action of the information modal. When the restaurant is closed, it deletes the stored
        /// order details and cart (both removals start without awaiting) and reloads the current
        /// URL. Otherwise it asks the JS side to invoke mapModalShow so a location can be chosen.
        /// </summary>
        private void openMap()
        {
          
            if (_restaurantIsNotWorking)
            {
                localStorageService?.RemoveItemAsync(localStorageKeys.orderDetails);
                localStorageService?.RemoveItemAsync(localStorageKeys.CartItems);
                navigationManager.NavigateTo(navigationManager.Uri, forceLoad: true);
            }
            else
            {
                DotNetObjectReference.Create(this);
                jSRuntime?.InvokeVoidAsync("InvokeDotNetMethod", "mapModalShow");
            }
            infoModal = "none";
            StateHasChanged();
        }
        private void ChangeNumber()
        {
            _isCodeSent = false;
            this.Title = localizer["Registration"];
        }
        /// <summary>
        /// Keeps the latest code from PinCodeWriter, which confirmCode then sends.
        /// </summary>
        private void CheckOTP(string otpCode)
        {
            this.otpCode = otpCode;
        }
        /// <summary>
        /// Receives PinCodeWriter's completeness flag and re-renders so the Login button changes
        /// colour.
        /// </summary>
        private void checkConfirmStatus(bool status)
        {
            _confirmAbleCode = status;
            StateHasChanged();
        }
        /// <summary>
        /// The passed flag becomes _confrimCodeFialed. When it is false, the error line hides and
        /// borderShadow returns to the neutral style.
        /// </summary>
        private void getInputCleareStatus(bool status)
        {
            _confrimCodeFialed = status;
            if (!_confrimCodeFialed)
            {
                borderShadow = "box-shadow: 0px 0px 10px rgba(0, 0, 0, 0.1); color:black";
            }
            StateHasChanged();

        }
        /// <summary>
        /// Returns the stored region, or a fresh savedUserRegionData when commonMethodService is
        /// absent.
        /// </summary>
        public async Task<savedUserRegionData> GetUserRegion()
        {
            var regionData = new savedUserRegionData();
            if (commonMethodService != null)
            {
                regionData = await commonMethodService.GetUserRegion();
            }
            return regionData;

        }
        /// <summary>
        /// Replaces the in-memory cart with the JSON list stored under "CartItems". It needs
        /// orderItemViewModels to be non-null, which OnInitializedAsync ensures. An empty or absent
        /// entry, or a failed read or parse, leaves the current list as it is.
        /// </summary>
        public async Task GetCartItemsFromLocalStorage()
        {
            if (localStorageService != null && orderItemViewModels != null)
            {
                try
                {
                    localStorageService.ContainKeyAsync("CartItems");
                    var _orderItemViewModel = await localStorageService.GetItemAsync<string>("CartItems");
                    if (!string.IsNullOrEmpty(_orderItemViewModel))
                    {
                        orderItemViewModels = JsonConvert.DeserializeObject<List<OrderItemViewModel>>(_orderItemViewModel);
                        StateHasChanged();
                    }
                }
                catch (Exception exception)
                {

                }
            }

        }
        /// <summary>
        /// JavaScript calls this under the name GetMapInitilizedStatus; the script uses the
        /// attribute name, not the C# method name.
        /// </summary>
        [JSInvokable("GetMapInitilizedStatus")]
        public void getMapInitilizedStatus(bool status)
        {
            _yandexMapsStatus = status;
        }
        /// <summary>
        /// First registration stage. It validates the inputs, normalises the phone and requests the
        /// SMS. On a response it switches the modal to the PIN stage and starts the resend
        /// countdown. Failures are swallowed, leaving the form unchanged.
        /// </summary>
        public async Task sendSMS()
        {
            try
            {
                // Requires a name of at least 3 characters and a phone of exactly 14, the length
                // of a complete "(00) 000 00 00" mask value.
                if (createUserModal != null && createUserModal?.name?.Length >= 3 && createUserModal?.phone?.Length == 14)
                {
                    // Example: "(90) 123 45 67" loses its spaces and brackets to become
                    // "901234567", then becomes "998901234567". The phone field itself is
                    // overwritten, so a second click sees a 12-character value and fails the
                    // length check.
                    createUserModal.phone = createUserModal.phone.Replace(" ", "").Replace("(", "").Replace(")", "").Replace("+", "");
                    createUserModal.phone = "998" + createUserModal.phone;
                    sendSMSModal.phone = createUserModal.phone;
                    sendSMSModal.language = 1;

                    if (costumerService != null)
                    {
                        sendSMSResponse = await costumerService.SendSMS(sendSMSModal);
                        Title = localizer["Registration"];
                        new PinCodeWriter().focusPin();
                        if (sendSMSResponse != null)
                        {
                            // hasID means the number already belongs to a customer; keeping that
                            // id makes confirmCode update the customer instead of creating one.
                            if (sendSMSResponse.hasID)
                            {
                                confirmSMS.customerId = sendSMSResponse.customerId;
                            }
                            confirmSMS.phone = sendSMSModal.phone;
                            // Setting _isCodeSent switches the modal to the PIN stage on the next
                            // render.
                            _isCodeSent = true;
                            StartTimer();
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Stores the typed name and marks it valid for 3 to 20 characters. The input allows 30, so
        /// "Anna" is valid, while a 25-character name fits in the field but keeps Confirm grey.
        /// </summary>
        public void checkNameStatus(ChangeEventArgs e)
        {
            createUserModal.name = e?.Value?.ToString();
            if (createUserModal?.name?.Length >= 3 && createUserModal?.name?.Length <= 20)
            {
                _nameConfirmAble = true;
            }
            else
            {
                _nameConfirmAble = false;
            }
        }
        public void checkNumberStatus(bool status)
        {
            _phoneConfirmAble = status;
        }
        private void CloseProductDetailsModal()
        {
            _productDetails = "none";
        }
        /// <summary>
        /// Resets the whole registration flow: stops the countdown, clears the inputs, validity
        /// flags and error styling, and returns to stage one. When the modal was opened from
        /// /Home/auth, it also clears auth and navigates to Home, so the next parameter pass does
        /// not reopen the modal.
        /// </summary>
        private void CLoseRegistrationModal()
        {
            
            _timer?.Dispose();
            timer = 60;
            registerModal = "none";
            _confirmCodeError = "";
            borderShadow = "0px 0px 10px rgba(0, 0, 0, 0.1); color: black";
            _isCodeSent = false;
            _InputMask _inputMask = new();
            createUserModal.phone = null;
            createUserModal.name = null;
            _phoneConfirmAble = false;
            _nameConfirmAble = false;
            if (!string.IsNullOrEmpty(auth))
            {
                auth = null;
                navigationManager?.NavigateTo("Home",forceLoad: false,replace: false);
            }

        }
        private void OpenAuth()
        {
            navigationManager?.NavigateTo("/auth/Home",forceLoad: false,replace: false);
        }
        private void OpenModal()
        {
            OpenAuth();
        }
        /// <summary>
        /// Restarts the 60-second countdown and requests a new SMS with the sendSMSModal built by
        /// sendSMS. A returned customer id replaces the one confirmCode will use. Failures are
        /// swallowed.
        /// </summary>
        private async Task reSendCode()
        {
            timer = 60;
            if (sendSMSModal != null && costumerService != null)
            {
                try
                {
                    sendSMSResponse = await costumerService.SendSMS(sendSMSModal);
                    if (sendSMSResponse != null)
                    {
                        if (sendSMSResponse.hasID)
                        {
                            confirmSMS.customerId = sendSMSResponse?.customerId;
                        }
                        _isCodeSent = true;
                        StartTimer();
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }
        /// <summary>
        /// Replaces any running timer with one that fires every second after a one-second delay.
        /// Each tick decrements timer while it is above zero; at zero the timer keeps firing
        /// without changing anything until it is disposed.
        /// </summary>
        private void StartTimer()
        {
            _timer?.Dispose();
            _timer = new Timer(state =>
            {
                if (timer > 0)
                {
                    timer--;
                    // Timer callbacks run on a thread-pool thread, so the re-render is marshalled
                    // through InvokeAsync onto the component's dispatcher.
                    InvokeAsync(() => { StateHasChanged(); } );
                }
            }, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        }
        /// <summary>
        /// Shows the registration modal with the Login title; its stage and field values stay as
        /// they were.
        /// </summary>
        private void OpenRegistrationModal()
        {
            registerModal = "grid";
            this.Title = localizer["Login"];

        }
        /// <summary>
        /// Filters products by a case-insensitive substring match on nameUpper; for example,
        /// "pizza" matches "PIZZA MARGHERITA". The source follows freshly read order details: the
        /// region menu when they are unconfirmed, the location-based menu when they are confirmed.
        /// </summary>
        private async Task SearchProduct(string query)
        {
            if (commonMethodService == null)
            {
                return;
            }
            var orderDetailsModalOrder = await commonMethodService.GetOrderDetails();
            orderDetailsViewModal = orderDetailsModalOrder;
            if (!orderDetailsViewModal._isConfirmed || orderDetailsViewModal == null)
            {
                if (!string.IsNullOrEmpty(query))
                {
                    // In the unconfirmed branch the filter runs only for a non-empty query;
                    // otherwise products keeps its previous value.
                    products = baseRegionMenuModel?.products?.Where(x => x.nameUpper.Contains(query, StringComparison.OrdinalIgnoreCase)).ToList();

                }
            }
            else
            {
                products = menuModel?.products?.Where(x => x.nameUpper.Contains(query, StringComparison.OrdinalIgnoreCase)).ToList();
            }
            // A null products list leaves the flag false, so only an actual empty result shows the
            // nothing-found message.
            _NoProductFoundInSearch = (products?.Count == 0) ? true : false;
            StateHasChanged();
        }
        /// <summary>
        /// Opens product details. Screens up to 767 pixels wide hand the product to the state
        /// container and navigate to the productDetails page; wider screens fill and show the
        /// in-page modal.
        /// </summary>
        private async void openProductDetails(Product product)
        {
            
            if (jSRuntime != null)
            {
                Dictionary<string, int> windowSize = await jSRuntime.InvokeAsync<Dictionary<string, int>>("getScreenSize");
                int width = windowSize["width"];
                int height = windowSize["height"];
                // The width comes from the JS getScreenSize function as a dictionary with width
                // and height keys. 767 is the cutoff here and in AddToFavorite.
                if (width <= 767)
                {
                    stateContainer?.SetProductDetails(product);
                    navigationManager?.NavigateTo("productDetails", forceLoad: false,replace: false);
                }
                else
                {
                    _productDetails = "grid";
                    if(categories != null)
                    {
                        // The modal title is the name of the product's category in the loaded
                        // categories; it stays null when that category was filtered out.
                        productTitle = categories.FirstOrDefault(x => x.id == product?.category?.id)?.nameUpper;
                    }
                    productName = product.nameUpper;
                    productDescription = product.description;
                    // The modal shows imageUrl, while the grid shows bigImageUrl.
                    productImg = product.imageUrl;                                                                      
                    productID = product.id;
                    StateHasChanged();
                }
            }

            StateHasChanged();
        }
        /// <summary>
        /// Toggles a product's favourite state. A stored customer id means the user is logged in:
        /// the local flag is flipped first and the service is called with the new value, so the
        /// heart changes before the server answers. Without an id it opens login and remembers the
        /// product in _productIDtoAddRemoveFav for confirmCode.
        /// </summary>
        public async void AddToFavorite(string id )
        {
            customerID customerId = new customerID();
            _productIDtoAddRemoveFav = id;
            if (localStorageService != null)
            {
                customerId = await localStorageService.GetItemAsync<customerID>(localStorageKeys.customerID);

                if (customerId?.customerId != null)
                {
                    addRemoveFavorite.customerId = customerId.customerId;
                    addRemoveFavorite.productId = id;
                    if (products != null)
                    {
                        try
                        {
                            // If the id is not in products, FirstOrDefault returns null and the
                            // exception is caught; isFavorite then keeps its previous value for
                            // the service call.
                            addRemoveFavorite.isFavorite = !products.FirstOrDefault(x => x?.id == id)._isFavorite;
                            products.FirstOrDefault(x => x?.id == id)._isFavorite = addRemoveFavorite.isFavorite;
                            var updatedProducts = products.Where(x => x.id == id).ToList();
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                    try
                    {
                        if (costumerService != null)
                        {
                            await costumerService.AddRemoveFavorite(addRemoveFavorite);
                         
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                    StateHasChanged();

                }
                else
                {
                    if (jSRuntime != null)
                    {
                        Dictionary<string, int> windowSize = await jSRuntime.InvokeAsync<Dictionary<string, int>>("getScreenSize");
                        int width = windowSize["width"];
                        int height = windowSize["height"];
                        // Narrow screens go to the separate auth page. Wide screens open the
                        // in-page modal and also close the product details modal.
                        if (width <= 767)
                        {
                            OpenModal();
                        }
                        else
                        {
                            OpenRegistrationModal();
                            // SetTempCustomerID receives the product id here.
                            stateContainer?.SetTempCustomerID(id);
                            _productDetails = "none";
                        }
                    }

                    StateHasChanged();
                }
            }
        }
        /// <summary>
        /// Adds a product to the cart, or defers it when there is no confirmed location. With no
        /// stored order details, the item is saved as tempCartItem in storage and in the state
        /// container, and the map opens. With unconfirmed details, only the state container keeps
        /// it. With confirmed details, it is appended with quantity 1 and persisted. Inside this
        /// method, the parameter named products hides the field of the same name.
        /// </summary>
        public async Task AddToCart(Product products)
        {
            var orderDetails = await localStorageService.GetItemAsync<string>(localStorageKeys.orderDetails);
            DotNetObjectReference.Create(this);
            var duplicateOrder = new OrderItemViewModel
            {
                productId = products.id,
                price = products.price,
                quantity = 1,
                imageUrl = products.imageUrl,
                name = products.name,
                
            };
            if (string.IsNullOrEmpty(orderDetails) && jSRuntime != null)
            {
                // openMapCloseable is called with false here and with no argument in the
                // unconfirmed branch below.
                await jSRuntime.InvokeVoidAsync("openMapCloseable", false);
                var tempOrderStr = JsonConvert.SerializeObject(duplicateOrder);
                await localStorageService.SetItemAsStringAsync(localStorageKeys.tempCartItem, tempOrderStr);
                stateContainer?.SetTempCartItem(duplicateOrder);
            }
            else
            {
                // The confirmed check reads the freshly parsed details, so a confirmed order takes
                // the else branch and appends the item.
                orderDetailsViewModal = JsonConvert.DeserializeObject<OrderDetailsViewModal>(orderDetails);
                if (orderDetailsViewModal?._isConfirmed == false && jSRuntime != null)
                {
                    await jSRuntime.InvokeVoidAsync("openMapCloseable");
                    stateContainer?.SetTempCartItem(duplicateOrder);
                }
                else
                {
                    // For a non-null cart this test passes either way: a non-empty list meets the
                    // first part, and for an empty list FirstOrDefault returns null, which makes
                    // the second part true.
                    if ((orderItemViewModels?.Count > 0 || !(orderItemViewModels?.FirstOrDefault(x => x.productId != products.id) != null)))
                    {
                        orderItemViewModels?.Add(duplicateOrder);
                        if (orderItemViewModels.Any(x => x.imageByte != null))
                        {
                            List<OrderItemViewModel> tempItemViewModels = new();
                            foreach (var item in orderItemViewModels)
                            {
                                OrderItemViewModel temp = new OrderItemViewModel
                                {
                                    imageByte = item.imageByte,
                                    imagePath = item.imagePath,
                                    imageUrl = item.imageUrl,
                                    name = item.name,
                                    price = item.price,
                                    productId = item.productId,
                                    quantity = item.quantity,
                                    totalProducts = item.totalProducts,
                                };
                                tempItemViewModels.Add(temp);
                                item.imageByte = null;
                            }
                            var str = JsonConvert.SerializeObject(orderItemViewModels);
                            localStorageService?.SetItemAsync(localStorageKeys.CartItems, str);
                            orderItemViewModels.Clear();
                            orderItemViewModels = new List<OrderItemViewModel>();
                            orderItemViewModels.AddRange(tempItemViewModels);
                            StateHasChanged();
                        }
                        else
                        {
                            var str = JsonConvert.SerializeObject(orderItemViewModels);
                            localStorageService?.SetItemAsync(localStorageKeys.CartItems, str);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Modal counterpart of AddToCart. It skips the order-details checks and appends a
        /// quantity-1 item for the product found by id in the current products list. An id that is
        /// not in the list gives an item with null fields.
        /// </summary>
        public void AddToCartUsingModal(string productID)
        {
            if (orderItemViewModels?.Count > 0 || !(orderItemViewModels?.FirstOrDefault(x => x.productId != productID) != null))
            {
                var product = products?.FirstOrDefault(x => x.id == productID);
                OrderItemViewModel duplicateOrderItemModel = new OrderItemViewModel
                {
                    productId = product?.id,
                    price = product?.price,
                    quantity = 1,
                    imageUrl = product?.imageUrl,
                    name = product?.name,
                };

                orderItemViewModels?.Add(duplicateOrderItemModel);
                if (orderItemViewModels.Any(x => x.imageByte != null))
                {
                    List<OrderItemViewModel> tempItemViewModels = new();
                    foreach (var item in orderItemViewModels)
                    {
                        OrderItemViewModel temp = new OrderItemViewModel
                        {
                            imageByte = item.imageByte,
                            imagePath = item.imagePath,
                            imageUrl = item.imageUrl,
                            name = item.name,
                            price = item.price,
                            productId = item.productId,
                            quantity = item.quantity,
                            totalProducts = item.totalProducts,
                        };
                        tempItemViewModels.Add(temp);
                        item.imageByte = null;
                    }
                    var str = JsonConvert.SerializeObject(orderItemViewModels);
                    localStorageService?.SetItemAsync(localStorageKeys.CartItems, str);
                    orderItemViewModels.Clear();
                    orderItemViewModels = new List<OrderItemViewModel>();
                    orderItemViewModels.AddRange(tempItemViewModels);
                    StateHasChanged();
                }
                else
                {
                    var str = JsonConvert.SerializeObject(orderItemViewModels);
                    localStorageService?.SetItemAsync(localStorageKeys.CartItems, str);
                }
            }
        }
        /// <summary>
        /// Decrements the first cart entry for the product when its quantity is above 1; otherwise
        /// it removes every entry with that product id. For example, quantity 3 becomes 2, while
        /// quantity 1 removes the line and the grid shows Add again. The cart is then persisted
        /// with the shared image-byte pattern.
        /// </summary>
        public void RemoveOneItemFromCart(Product products)
        {
            if (products != null
                && orderItemViewModels?.FirstOrDefault(x => x.productId == products.id) != null
                && orderItemViewModels?.FirstOrDefault(x => x?.productId == products?.id)?.quantity > 1)
            {
                if (orderItemViewModels != null && products != null && !string.IsNullOrEmpty(products.id))
                {
                    orderItemViewModels.FirstOrDefault(a => a?.productId == products?.id).quantity--;
                }
            }
            else
            {
                orderItemViewModels?.RemoveAll(a => a.productId == products?.id);
            }
            if (orderItemViewModels.Any(x => x.imageByte != null))
            {
                List<OrderItemViewModel> tempItemViewModels = new();
                foreach (var item in orderItemViewModels)
                {
                    OrderItemViewModel temp = new OrderItemViewModel
                    {
                        imageByte = item.imageByte,
                        imagePath = item.imagePath,
                        imageUrl = item.imageUrl,
                        name = item.name,
                        price = item.price,
                        productId = item.productId,
                        quantity = item.quantity,
                        totalProducts = item.totalProducts,
                    };
                    tempItemViewModels.Add(temp);
                    item.imageByte = null;
                }
                var str = JsonConvert.SerializeObject(orderItemViewModels);
                localStorageService?.SetItemAsync(localStorageKeys.CartItems, str);
                orderItemViewModels.Clear();
                orderItemViewModels = new List<OrderItemViewModel>();
                orderItemViewModels.AddRange(tempItemViewModels);
                StateHasChanged();
            }
            else
            {
                var str = JsonConvert.SerializeObject(orderItemViewModels);
                localStorageService?.SetItemAsync(localStorageKeys.CartItems, str);
            }
        }
        /// <summary>
        /// Same as RemoveOneItemFromCart, but keyed by the product id of the open details modal.
        /// </summary>
        public void RemoveOneItemFromCartUsingModal(string productID)
        {
            if (productID != null
                && orderItemViewModels?.FirstOrDefault(x => x.productId == productID) != null
                && orderItemViewModels?.FirstOrDefault(x => x?.productId == productID)?.quantity > 1)
            {
                if (orderItemViewModels != null)
                {
                    orderItemViewModels.FirstOrDefault(a => a?.productId == productID).quantity--;
                }
            }
            else
            {
                orderItemViewModels?.RemoveAll(a => a.productId == productID);
            }
            if (orderItemViewModels.Any(x => x.imageByte != null))
            {
                List<OrderItemViewModel> tempItemViewModels = new();
                foreach (var item in orderItemViewModels)
                {
                    OrderItemViewModel temp = new OrderItemViewModel
                    {
                        imageByte = item.imageByte,
                        imagePath = item.imagePath,
                        imageUrl = item.imageUrl,
                        name = item.name,
                        price = item.price,
                        productId = item.productId,
                        quantity = item.quantity,
                        totalProducts = item.totalProducts,
                    };
                    tempItemViewModels.Add(temp);
                    item.imageByte = null;
                }
                var str = JsonConvert.SerializeObject(orderItemViewModels);
                localStorageService?.SetItemAsync(localStorageKeys.CartItems, str);
                orderItemViewModels.Clear();
                orderItemViewModels = new List<OrderItemViewModel>();
                orderItemViewModels.AddRange(tempItemViewModels);
                StateHasChanged();
            }
            else
            {
                var str = JsonConvert.SerializeObject(orderItemViewModels);
                localStorageService?.SetItemAsync(localStorageKeys.CartItems, str);
            }
        }
        /// <summary>
        /// Increments the first cart entry for the product and persists the cart. With no entry for
        /// that id, the null dereference is caught and the cart is not saved.
        /// </summary>
        public void AddOneItemFromCart(Product products)
        {
            try
            {
                if (orderItemViewModels != null && products != null && products.id != null)
                {
                    orderItemViewModels.FirstOrDefault(a => a?.productId == products?.id).quantity++;
                }
                if (orderItemViewModels.Any(x => x.imageByte != null))
                {
                    List<OrderItemViewModel> tempItemViewModels = new();
                    foreach (var item in orderItemViewModels)
                    {
                        OrderItemViewModel temp = new OrderItemViewModel
                        {
                            imageByte = item.imageByte,
                            imagePath = item.imagePath,
                            imageUrl = item.imageUrl,
                            name = item.name,
                            price = item.price,
                            productId = item.productId,
                            quantity = item.quantity,
                            totalProducts = item.totalProducts,
                        };
                        tempItemViewModels.Add(temp);
                        item.imageByte = null;
                    }
                    var str = JsonConvert.SerializeObject(orderItemViewModels);
                    localStorageService?.SetItemAsync(localStorageKeys.CartItems, str);
                    orderItemViewModels.Clear();
                    orderItemViewModels = new List<OrderItemViewModel>();
                    orderItemViewModels.AddRange(tempItemViewModels);
                    StateHasChanged();
                }
                else
                {
                    var str = JsonConvert.SerializeObject(orderItemViewModels);
                    localStorageService?.SetItemAsync(localStorageKeys.CartItems, str);
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Modal counterpart of AddOneItemFromCart, keyed by productID, with the same catch when no
        /// entry matches.
        /// </summary>
        public void AddOneItemFromCartUsingModal(string productID)
        {
            try
            {
                if (orderItemViewModels != null && productID != null)
                {
                    orderItemViewModels.FirstOrDefault(a => a?.productId == productID).quantity++;
                }
                if (orderItemViewModels.Any(x => x.imageByte != null))
                {
                    List<OrderItemViewModel> tempItemViewModels = new();
                    foreach (var item in orderItemViewModels)
                    {
                        OrderItemViewModel temp = new OrderItemViewModel
                        {
                            imageByte = item.imageByte,
                            imagePath = item.imagePath,
                            imageUrl = item.imageUrl,
                            name = item.name,
                            price = item.price,
                            productId = item.productId,
                            quantity = item.quantity,
                            totalProducts = item.totalProducts,
                        };
                        tempItemViewModels.Add(temp);
                        item.imageByte = null;
                    }
                    var str = JsonConvert.SerializeObject(orderItemViewModels);
                    localStorageService?.SetItemAsync(localStorageKeys.CartItems, str);
                    orderItemViewModels.Clear();
                    orderItemViewModels = new List<OrderItemViewModel>();
                    orderItemViewModels.AddRange(tempItemViewModels);
                    StateHasChanged();
                }
                else
                {
                    var str = JsonConvert.SerializeObject(orderItemViewModels);
                    localStorageService?.SetItemAsync(localStorageKeys.CartItems, str);
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Returns the top-level categories of menuModel that have at least one product, and flags
        /// the rest with noElement. For example, categories A, B and C with products only in A and
        /// C return [A, C] and set B.noElement. It returns null when menuModel or either of its
        /// lists is absent.
        /// </summary>
        private List<Category> removeCategoryWhichNoProduct()
        {
            List<string> listOfCategory = new List<string>();

            // When menuModel has neither list, it takes the region categories and the current
            // products list. Callers reassign products with ToList afterwards, so menuModel keeps
            // the full list while products is narrowed per category.
            if (menuModel?.categories == null)
            {
                if (menuModel?.products == null)
                {
                    menuModel.categories = baseRegionMenuModel?.categories;
                    menuModel.products = products;
                }
            }

            if (menuModel != null && menuModel.categories != null && menuModel.products != null)
            {
                categories = menuModel?.categories?.Where(x => string.IsNullOrEmpty(x.parentId)).OrderBy(a => a.parentId).ToList();
                listOfCategory = categories?.Where(x => x?.id != null).Select(a => a?.id).ToList();
                if (listOfCategory != null)
                {
                    foreach (var category in listOfCategory)
                    {
                        // A category counts as empty when no product in menuModel.products has a
                        // matching category id. The flag is set on the shared Category object, so
                        // it stays on the entry in menuModel.categories.
                        if (menuModel.products.Where(x => x.category?.id == category).ToList().Count == 0)
                        {
                            categories?.Where(x => x.id == category).ToList()?.ForEach(item =>
                            {
                                categories.First(x => x.id == item.id).noElement = true;
                            });
                        }
                    }
                    categories = categories.Where(x => x.noElement != true).ToList();
                    return categories;
                }

            }
            return null;
        }
        /// <summary>
        /// Shows one category. It sets the selection, rebuilds the non-empty category list, records
        /// the id in the state container, and narrows products to that category from the chosen
        /// source. Being async void, callers continue at its first await while it finishes later.
        /// Exceptions are swallowed, and the finally block clears the loading flag and re-renders.
        /// </summary>
        public async void OpenMenu(string id)
        {
            try
            {
                // The image loading animation is shown only when the category actually changes;
                // reselecting the same id skips it.
                if (this.selectedCategoryId != id)
                {
                    _changingCategory = true;
                }
                StateHasChanged();
                this.selectedCategoryId = id;
                categories = removeCategoryWhichNoProduct();
                stateContainer?.SetCategoryID(id);
                // Uses the region menu when the order details are unconfirmed and a region menu
                // object exists; otherwise it uses the location-based menu.
                if (orderDetailsViewModal?._isConfirmed == false && baseRegionMenuModel != null)
                {
                    products = baseRegionMenuModel?.products?.Where(x => x.category?.id == id)
                        .OrderBy(x => x.orderCategory).ThenBy(x => x.order).ToList();
                }
                else
                {
                    products = menuModel?.products?.Where(x => x.category?.id == id)
                        .OrderBy(x => x.orderCategory).ThenBy(x => x.order).ToList();
                }

                // The short delay yields so the render with the loading animation can appear
                // before the final state is rendered.
                await Task.Delay(10);
                StateHasChanged();
                // categoryName is set after that render and shows up in the render from the
                // finally block.
                this.categoryName = categories?.FirstOrDefault(x => x?.id == id)?.nameUpper;
                jSRuntime?.InvokeVoidAsync("changeCategoryNameMobileWidth");
            }
            catch (Exception ex)
            {

            }
            finally
            {
                _changingCategory = false;
                StateHasChanged();
            }
        }
    }
}
