/*
 * Renders the mobile order-confirmation page and submits the order. BuildRenderTree draws a
 * delivery-time input when the order is a delivery, a cash/other payment radio group, a confirm
 * button with the total, a success modal and two info modals, with every visible piece driven by
 * private fields. OnInitializedAsync takes the pending CreateOrder and total from the shared
 * StateContainer and prefills the payer phone. OnAfterRenderAsync then loads order details and the
 * menu from local storage and services. confirmOrder builds the request through makeOrderModal,
 * blocks large cash orders, posts the order and switches on the success modal.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Models;
using Models.Costumer;
using Models.Helper;
using Models.MenuModels;
using Models.Order;
using Models.StaticModels;
using Newtonsoft.Json;
using NorsaNex.Services;
using NorsaNex.Services.IService;
using NorsaNex.StateContainers;
using ObneRix.Resources;
using ObneRix.Shared;
using System.Linq.Expressions;

namespace ObneRix.Pages.MobileViewPages
{
    /// <summary>
    /// Uses the mobile layout and is reached at /confirmOrder; the layout is also passed down as
    /// the cascading mobileLayout parameter.
    /// </summary>
    [Layout(typeof(ObneRix.Shared.Layouts.MobileLayout))]
    [Route("/confirmOrder")]
    public class ConfirmOrder : ComponentBase
    {
        /// <summary>
        /// Scoped-CSS attribute name added to every rendered element, so the stylesheet's scoped
        /// selectors match the markup this class builds by hand.
        /// </summary>
        private const string CssScope = "b-wx7eqf6vuv";

        [Inject]
        public ICostumerService costumerService { get; set; }

        [Inject]
        public ILocalStorageService localStorageService { get; set; }

        [Inject]
        public IMenuService? menuService { get; set; }

        [Inject]
        public NavigationManager? navigationManager { get; set; }

        [Inject]
        public CommonMethodService commonMethod { get; set; }

        /// <summary>
        /// Holds the CreateOrder, display total and numeric total that earlier pages store; this
        /// page reads them and never fills them itself.
        /// </summary>
        [Inject]
        public StateContainer stateContainer { get; set; }

        [CascadingParameter]
        public Shared.Layouts.MobileLayout? mobileLayout { get; set; }

        /// <summary>
        /// Filled from menuService in OnAfterRenderAsync; its deliveryDuration is later shown as
        /// the wait time in the success modal.
        /// </summary>
        public Models.MenuModels.ResponseGetMenuModel? menuModal { get; set; } = new();

        public CustomerDetails customerDetails { get; set; } = new();

        /// <summary>
        /// Local-storage copy of the customer id; it is read in both lifecycle methods and used for
        /// the order's customerId.
        /// </summary>
        customerID customerID = new();

        public OrderDetailsViewModal orderDetailsView { get; set; } = new();

        /// <summary>
        /// Region looked up through commonMethod; its RegionId, or 0 when missing, is passed to
        /// GetMenu.
        /// </summary>
        public savedUserRegionData regionData = new();

        /// <summary>
        /// Lines to copy into the request; makeOrderModal skips them while this is null, and the
        /// shown code never assigns it.
        /// </summary>
        public List<OrderItemViewModel> orderItemView { get; set; }

        [Inject]
        public Models.Helper.callCenterPhoneNumber callCenterPhone { get; set; }

        [Inject]
        private IStringLocalizer<Resource> localizer { get; set; }

        /// <summary>
        /// Set from a caught exception message in confirmOrder and shown as the content of the
        /// first info modal.
        /// </summary>
        public Models.Error? error;

        private string? confirmOrderTitle;
        private string? totalAmount;
        /// <summary>
        /// Selected radio value: 0 for cash, 3 for the second option; it starts at 0 to match the
        /// pre-checked cash radio.
        /// </summary>
        private int paymentType;
        /// <summary>
        /// Minutes shown in the success modal, set by CalculateDeliveryOrPreparationTime once an
        /// order has been created.
        /// </summary>
        private int deliveryOrPreparationTime;
        private int? orderNumber;
        /// <summary>
        /// When true the cash-limit info modal is shown ("grid"); confirmOrder sets it and
        /// closeInfoModal clears it.
        /// </summary>
        private bool ifCashOrderCreateAble = false;

        /// <summary>
        /// CSS display value for the error info modal: "none" hides it, "grid" shows it.
        /// </summary>
        public string infoModalGlobal = "none";
        /// <summary>
        /// CSS display value for the success modal, switched to "flex" after a created order
        /// returns a number.
        /// </summary>
        private string confirmedOrderInfoModalDisplay = "none";
        /// <summary>
        /// Last validity flag reported by the phone mask component through checkNumberStatus.
        /// </summary>
        private bool numberCheck = false;

        private Models.Order.CreateOrderResponse? responseCreateOrder = new();

        /// <summary>
        /// The request being assembled; OnInitializedAsync replaces it with the StateContainer
        /// instance, so edits here change that shared object.
        /// </summary>
        Models.Order.CreateOrder? createOrder = new();
        /// <summary>
        /// isDelivery decides whether the time input appears and which texts the success modal
        /// uses; isCash is set only after an order is created.
        /// </summary>
        bool isDelivery;
        bool isCash;
        bool isPickUp;

        /// <summary>
        /// Lays out a full-height flex column of header, payment section and confirm button, then
        /// adds both modal layers after it as siblings so they sit outside that column.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "display:flex; flex-direction:column; justify-content:space-between; height:100%;");
            builder.AddAttribute(2, CssScope);
            RenderTopNavigator(builder);
            RenderPaymentSection(builder);
            RenderConfirmButton(builder);
            builder.CloseElement();

            // Both modals are always in the tree; only their display style values toggle
            // visibility.
            RenderConfirmedOrderModal(builder);
            RenderInfoModals(builder);
        }

        /// <summary>
        /// Header bar with a back arrow that returns to the cart, the localized page title and a
        /// fixed spacer below it.
        /// </summary>
        private void RenderTopNavigator(RenderTreeBuilder builder)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "top-navigator full-width top-nav-bar-mobile-bottom");
            builder.AddAttribute(12, CssScope);
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "style", "display: flex; column-gap:15px; padding-bottom:4px;");
            builder.AddAttribute(15, CssScope);
            builder.OpenElement(16, "img");
            builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, backButton));
            builder.AddAttribute(18, "style", "padding-left:10px;");
            builder.AddAttribute(19, "src", "/assets/images/back_button_main.svg");
            builder.AddAttribute(20, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(21, "\n");
            builder.OpenElement(22, "span");
            builder.AddAttribute(23, CssScope);
            builder.AddContent(24, localizer["Confirm Order"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(25, "\n");

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "spacer-in-mobile-30px");
            builder.AddAttribute(28, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(29, "\n");
        }

        /// <summary>
        /// Sequence numbers sit in fixed ranges per helper, 100s here, 200s for the phone form,
        /// 300s for the button, so the diffing stays stable when the conditional blocks come and
        /// go.
        /// </summary>
        private void RenderPaymentSection(RenderTreeBuilder builder)
        {
            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "modal-body");
            builder.AddAttribute(102, "style", "padding-bottom:70px;");
            builder.AddAttribute(103, CssScope);

            // The time picker appears only for delivery orders; isDelivery is set in
            // OnAfterRenderAsync, so the input shows up on the render after the first.
            if (isDelivery)
            {
                builder.OpenElement(104, "div");
                builder.AddAttribute(105, "style", "display:flex; flex-direction:column; row-gap:15px;");
                builder.AddAttribute(106, CssScope);
                builder.OpenElement(107, "span");
                builder.AddAttribute(108, "style", "text-align:left");
                builder.AddAttribute(109, CssScope);
                builder.AddContent(110, localizer["Delivery time"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(111, "\n");
                builder.OpenElement(112, "input");
                builder.AddAttribute(113, "style", "border:none; border-radius:8px; padding:13px;");
                builder.AddAttribute(114, "class", "card-shadow input-time");
                builder.AddAttribute(115, "type", "text");
                // The input starts as text so the placeholder shows, becomes a native time picker
                // on focus and returns to text on blur.
                builder.AddAttribute(116, "onfocus", "this.type='time'");
                builder.AddAttribute(117, "onblur", "this.type='text'");
                builder.AddAttribute(118, "placeholder", localizer["Next 60 min"].Value);
                builder.AddAttribute(119, "value", BindConverter.FormatValue(plannedDateTime));
                // Manual two-way binding: the value is formatted from plannedDateTime and the
                // change event parses back into a nullable TimeOnly; SetUpdatesAttributeName lets
                // the renderer keep value in step with the browser.
                builder.AddAttribute(120, "onchange", EventCallback.Factory.CreateBinder(this, (TimeOnly? value) => plannedDateTime = value, plannedDateTime));
                builder.SetUpdatesAttributeName("value");
                builder.AddAttribute(121, CssScope);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(122, "div");
            builder.AddAttribute(123, "style", "display:flex; flex-direction:column; row-gap:15px;");
            builder.AddAttribute(124, CssScope);
            builder.OpenElement(125, "span");
            builder.AddAttribute(126, "style", "text-align:left; padding-top:30px;");
            builder.AddAttribute(127, CssScope);
            builder.AddContent(128, localizer["Payment type"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(129, "\n");

            builder.OpenElement(130, "div");
            builder.AddAttribute(131, "class", "container");
            builder.AddAttribute(132, "style", "padding:0px; row-gap:20px; width:100%");
            builder.AddAttribute(133, CssScope);
            builder.OpenElement(134, "form");
            builder.AddAttribute(135, CssScope);

            // Both radios share the name "radio", so only one can be selected; their value strings
            // are what changePaymentType parses into paymentType.
            builder.OpenElement(136, "label");
            builder.AddAttribute(137, "class", "card-shadow");
            builder.AddAttribute(138, CssScope);
            builder.OpenElement(139, "input");
            builder.AddAttribute(140, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, changePaymentType));
            builder.AddAttribute(141, "value", "0");
            builder.AddAttribute(142, "type", "radio");
            builder.AddAttribute(143, "name", "radio");
            // Marks the cash option as initially selected, matching the default paymentType of 0.
            builder.AddAttribute(144, "checked", "");
            builder.AddAttribute(145, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(146, "\n");
            builder.OpenElement(147, "span");
            builder.AddAttribute(148, CssScope);
            builder.AddContent(149, localizer["Cash"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(150, "\n");

            builder.OpenElement(151, "label");
            builder.AddAttribute(152, "class", "card-shadow");
            builder.AddAttribute(153, CssScope);
            builder.OpenElement(154, "input");
            builder.AddAttribute(155, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, changePaymentType));
            builder.AddAttribute(156, "type", "radio");
            builder.AddAttribute(157, "name", "radio");
            builder.AddAttribute(158, "value", "3");
            builder.AddAttribute(159, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(160, "\n");
            builder.OpenElement(161, "span");
            builder.AddAttribute(162, CssScope);
            builder.AddContent(163, "Rahmat");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            // The payer-phone form renders only while the second payment option (value 3) is
            // selected.
            if (paymentType == 3)
            {
                RenderPayerPhoneForm(builder);
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(164, "\n");
        }

        /// <summary>
        /// EditForm over createOrder that holds a masked phone input; the mask reports validity
        /// through checkNumberStatus and each edit writes back to createOrder.paymentPhone.
        /// </summary>
        private void RenderPayerPhoneForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(200);
            builder.AddAttribute(201, "Model", createOrder);
            builder.AddAttribute(202, "style", "text-align:left; padding-top:20px;");
            builder.AddAttribute(203, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                formBuilder.OpenElement(204, "span");
                formBuilder.AddAttribute(205, "style", "padding-bottom:16px;");
                formBuilder.AddAttribute(206, CssScope);
                formBuilder.AddContent(207, localizer["Payer's phone number"].Value);
                formBuilder.CloseElement();
                formBuilder.AddMarkupContent(208, "\n");
                formBuilder.OpenElement(209, "div");
                formBuilder.AddAttribute(210, CssScope);
                formBuilder.OpenComponent<_InputMask>(211);
                formBuilder.AddAttribute(212, "data-mask", "(00) 000 00 00");
                // The mask receives the current phone both as setValue and as the bound Value, so
                // a prefilled number such as "(12) 345 67 89" appears already formatted.
                formBuilder.AddAttribute(213, "setValue", createOrder?.paymentPhone);
                formBuilder.AddAttribute(214, "confrimAble", (Action<bool>)checkNumberStatus);
                formBuilder.AddAttribute(215, "Placeholder", "( _ _ )  _ _ _  _ _  _ _");
                formBuilder.AddAttribute(216, "Value", createOrder.paymentPhone);
                formBuilder.AddAttribute(217, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => createOrder.paymentPhone = value));
                formBuilder.AddAttribute(218, "ValueExpression", (Expression<Func<string>>)(() => createOrder.paymentPhone));
                formBuilder.CloseComponent();
                formBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Footer button that starts confirmOrder and shows the total amount string from the
        /// StateContainer next to the localized currency word.
        /// </summary>
        private void RenderConfirmButton(RenderTreeBuilder builder)
        {
            builder.OpenElement(300, "div");
            builder.AddAttribute(301, "class", "modal-footer");
            builder.AddAttribute(302, "style", "padding-bottom:40px; margin:0px; border-top:none;");
            builder.AddAttribute(303, CssScope);
            builder.OpenElement(304, "button");
            builder.AddAttribute(305, "class", "white-button full-width card-shadow red-coninue");
            builder.AddAttribute(306, "style", "background-color:#E52D2B; color:white; display: flex; justify-content: space-between; align-items: center;}");
            // The lambda drops the mouse event args and starts the async void confirmOrder without
            // awaiting it.
            builder.AddAttribute(307, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => confirmOrder()));
            builder.AddAttribute(308, CssScope);
            builder.OpenElement(309, "span");
            builder.AddAttribute(310, CssScope);
            builder.AddContent(311, localizer["Confirm Order"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(312, "\n");
            builder.OpenElement(313, "span");
            builder.AddAttribute(314, "class", "payment-sum-mobile");
            builder.AddAttribute(315, CssScope);
            builder.AddContent(316, totalAmount);
            builder.AddContent(317, " ");
            builder.OpenElement(318, "span");
            builder.AddAttribute(319, "style", "color:white; width:min-content;");
            builder.AddAttribute(320, "class", "payment-info-text-v2");
            builder.AddAttribute(321, CssScope);
            builder.AddContent(322, localizer["sum"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Success dialog framed by two 16px spacer columns; its title, wait time and texts come
        /// from fields set after a successful CreateOrder, and both the close mark and Ok go to the
        /// order-status page.
        /// </summary>
        private void RenderConfirmedOrderModal(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(400, "\n");
            builder.OpenElement(401, "div");
            builder.AddAttribute(402, "class", "modal-background space-padding ");
            builder.AddAttribute(403, "style", $"display: {confirmedOrderInfoModalDisplay}; z-index:10");
            builder.AddAttribute(404, CssScope);

            builder.OpenElement(405, "div");
            builder.AddAttribute(406, "style", "width:16px");
            builder.AddAttribute(407, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(408, "\n");

            builder.OpenElement(409, "div");
            builder.AddAttribute(410, "class", "modal-reg");
            builder.AddAttribute(411, CssScope);

            builder.OpenElement(412, "div");
            builder.AddAttribute(413, "style", "border-bottom:0px; padding:10px 15px;");
            builder.AddAttribute(414, "class", "modal-header");
            builder.AddAttribute(415, CssScope);
            builder.OpenElement(416, "span");
            builder.AddAttribute(417, "style", "font-weight:700; font-size:16px;");
            builder.AddAttribute(418, CssScope);
            builder.AddContent(419, confirmOrderTitle);
            builder.CloseElement();
            builder.AddMarkupContent(420, "\n");
            builder.OpenElement(421, "span");
            builder.AddAttribute(422, "style", "font-size:32px;");
            builder.AddAttribute(423, "class", "cursor-pointer");
            builder.AddAttribute(424, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigateOrderStatusViewPage));
            builder.AddAttribute(425, "aria-hidden", "true");
            builder.AddAttribute(426, CssScope);
            builder.AddContent(427, "×");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(428, "\n");

            // Chooses one of four localizer key bases by delivery/pickup and cash/other; suffix
            // "1" gives the text before the minutes and suffix "2" the text after. Example:
            // delivery and cash uses "delivery Cash Text1", the minutes, then "delivery Cash
            // Text2".
            string textKey = isDelivery
                ? (isCash ? "delivery Cash Text" : "delivery Online Text")
                : (isCash ? "pickUp Cash Text" : "pickUp Online Text");
            string timeStyle = isDelivery && isCash ? "padding-left:4px;" : "padding-left:4px";

            builder.OpenElement(429, "div");
            builder.AddAttribute(430, "style", "width:100%; padding:10px 15px; text-align:left;");
            builder.AddAttribute(431, CssScope);
            builder.OpenElement(432, "span");
            builder.AddAttribute(433, "style", "font-size:16px;");
            builder.AddAttribute(434, "class", "content");
            builder.AddAttribute(435, CssScope);
            builder.AddContent(436, localizer[textKey + "1"].Value);
            builder.OpenElement(437, "span");
            builder.AddAttribute(438, "style", timeStyle);
            builder.AddAttribute(439, CssScope);
            builder.AddContent(440, deliveryOrPreparationTime);
            builder.CloseElement();
            builder.AddMarkupContent(441, "\n");
            builder.OpenElement(442, "span");
            builder.AddAttribute(443, CssScope);
            builder.AddContent(444, localizer[textKey + "2"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(445, "\n");

            builder.OpenElement(446, "div");
            builder.AddAttribute(447, "class", "modal-footer");
            builder.AddAttribute(448, "style", "border-top:0px; padding:10px 15px; margin:0px; display:flex; flex-direction:row; column-gap:10px");
            builder.AddAttribute(449, CssScope);
            builder.OpenElement(450, "button");
            builder.AddAttribute(451, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigateOrderStatusViewPage));
            builder.AddAttribute(452, "style", "font-size:20px");
            builder.AddAttribute(453, "class", "red-button full-width");
            builder.AddAttribute(454, CssScope);
            builder.AddContent(455, "Ok");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.AddMarkupContent(456, "\n");

            builder.OpenElement(457, "div");
            builder.AddAttribute(458, "style", "width:16px");
            builder.AddAttribute(459, CssScope);
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Two instances of the same info modal: the first shows error text, the second the
        /// cash-limit message; both close through closeInfoModal, which hides both together.
        /// </summary>
        private void RenderInfoModals(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(500, "\n");
            builder.OpenComponent<_infoModal>(501);
            builder.AddAttribute(502, "title", localizer["Information"].Value);
            builder.AddAttribute(503, "content", error?.error);
            builder.AddAttribute(504, "buttonOkContent", "Ok");
            builder.AddAttribute(505, "display", infoModalGlobal);
            builder.AddAttribute(506, "method", (Action)closeInfoModal);
            builder.CloseComponent();

            builder.AddMarkupContent(507, "\n");
            builder.OpenComponent<_infoModal>(508);
            builder.AddAttribute(509, "title", localizer["Information"].Value);
            // Puts the call-center number into the CashCreateOrderLimit resource string through
            // its format placeholder.
            builder.AddAttribute(510, "content", string.Format(localizer["CashCreateOrderLimit"].Value, callCenterPhone?.number));
            builder.AddAttribute(511, "buttonOkContent", "Ok");
            builder.AddAttribute(512, "display", ifCashOrderCreateAble ? "grid" : "none");
            builder.AddAttribute(513, "method", (Action)closeInfoModal);
            builder.CloseComponent();
        }

        /// <summary>
        /// Restores the pending order and total from the StateContainer and prefills the payer
        /// phone from the customer's stored details; any exception is caught and ignored, leaving
        /// whatever fields were already set.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            if (stateContainer == null) return;
            try
            {
                createOrder = new();
                // The freshly created instance on the previous line is replaced at once, so
                // createOrder is null when the container holds none.
                createOrder = stateContainer.createOrder;
                totalAmount = stateContainer.totalAmount;
                // Sends the user back to the cart when there is no total or no order; the rest of
                // the method still runs afterwards.
                if (string.IsNullOrEmpty(totalAmount) || createOrder == null) navigationManager?.NavigateTo("account/cart", forceLoad: false, replace: false);
                customerID = await localStorageService.GetItemAsync<customerID>(localStorageKeys.customerID);
                customerDetails = await costumerService.getCustomerDetails(customerID.customerId, 1);
                // No details for the stored id means the saved customer id is treated as stale:
                // the key removal is started and the current URI is reloaded with forceLoad.
                if (customerDetails == null)
                {
                    localStorageService?.RemoveItemAsync(localStorageKeys.customerID);
                    navigationManager?.NavigateTo(navigationManager?.Uri, forceLoad: true);
                }
                else
                {
                    string? phoneNumber = customerDetails.phone1;
                    // Reformats phone1 into the mask layout by fixed offsets. Example:
                    // "+00123456789" gives "(12) 345 67 89"; a string shorter than 10 characters
                    // throws and ends in the catch.
                    createOrder.paymentPhone = $"({phoneNumber?.Substring(3, 2)}) {phoneNumber?.Substring(5, 3)} {phoneNumber?.Substring(8, 2)} {phoneNumber?.Substring(10)}";
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Runs once after the first render: loads the saved order details, sets the order-type
        /// flags, fetches the menu and reloads customer details.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender && localStorageService != null && costumerService != null)
            {
                customerID = new customerID();
                customerID = await localStorageService.GetItemAsync<customerID>(localStorageKeys.customerID);
                try
                {
                    // "orderDetails" is a JSON string in local storage; nothing in this block runs
                    // when it is missing or empty.
                    string orderDetails = await localStorageService.GetItemAsync<string>("orderDetails");
                    if (!string.IsNullOrEmpty(orderDetails))
                    {
                        orderDetailsView = JsonConvert.DeserializeObject<OrderDetailsViewModal>(orderDetails);
                        // isPickUp needs both _isConfirmed and the pickup order type; isDelivery
                        // depends only on the order type.
                        isPickUp = orderDetailsView._isConfirmed && orderDetailsView?.orderType == (int)OrderType.PickUp ? true : false;
                        isDelivery = orderDetailsView?.orderType == (int)OrderType.Delivery;
                        // Re-renders right away so the delivery time input appears before the
                        // slower service calls below.
                        StateHasChanged();
                        var getCustomerId = await commonMethod.getCustomerId();
                        string? id = getCustomerId.customerId;
                        regionData = await commonMethod.GetUserRegion();
                        // Region falls back to 0 when no saved region data exists.
                        int region = regionData?.RegionId ?? 0;
                        menuModal = await menuService?.GetMenu(orderDetailsView?.longitude,
                            orderDetailsView?.latitude, 1,
                            orderDetailsView?.orderType ?? 0, id, region);

                        id = null;
                    }
                    // Repeats the customer lookup done in OnInitializedAsync, using the id just
                    // read again from local storage, and prefills the phone only when createOrder
                    // exists.
                    if (customerID != null)
                    {
                        customerDetails = await costumerService.getCustomerDetails(customerID.customerId, 1);
                        if (customerDetails == null)
                        {
                            localStorageService?.RemoveItemAsync(localStorageKeys.customerID);
                            navigationManager?.NavigateTo(navigationManager?.Uri, forceLoad: true);
                        }
                        else
                        {
                            string? phoneNumber = customerDetails.phone1;
                            if (createOrder != null)
                                createOrder.paymentPhone = $"({phoneNumber?.Substring(3, 2)}) {phoneNumber?.Substring(5, 3)} {phoneNumber?.Substring(8, 2)} {phoneNumber?.Substring(10)}";
                        }
                    }
                }
                catch (Exception ex) { }
            }
        }


        /// <summary>
        /// Handles both payment radios: parses the chosen value, stores it on the field and on the
        /// request, and on option 3 resets the phone to the customer's own number; a missing or
        /// non-numeric value throws into the empty catch, so nothing changes.
        /// </summary>
        private void changePaymentType(ChangeEventArgs args)
        {
            try
            {
                if (createOrder != null)
                {
                    paymentType = int.Parse(args?.Value?.ToString());
                    createOrder.paymentTypeId = paymentType;
                    if (paymentType == 3)
                    {
                        string? phoneNumber = customerDetails?.phone1;
                        createOrder.paymentPhone = $"({phoneNumber?.Substring(3, 2)}) {phoneNumber?.Substring(5, 3)} {phoneNumber?.Substring(8, 2)} {phoneNumber?.Substring(10)}";
                        StateHasChanged();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Time of day chosen in the delivery input; null when untouched, which leaves
        /// plannedDateTime null on the request.
        /// </summary>
        TimeOnly? plannedDateTime;

        /// <summary>
        /// Callback given to the masked input as confrimAble.
        /// </summary>
        private void checkNumberStatus(bool value)
        {
            numberCheck = value;
        }

        private void backButton()
        {
            navigationManager?.NavigateTo("account/cart", forceLoad: false, replace: false);
        }

        /// <summary>
        /// Hides both info modals at once and re-renders, since they share this single close
        /// handler.
        /// </summary>
        private void closeInfoModal()
        {
            infoModalGlobal = "none";
            ifCashOrderCreateAble = false;
            StateHasChanged();
        }

        /// <summary>
        /// Fills createOrder from customer details, saved order details, the chosen payment type,
        /// the planned time and the user language, and returns the same instance; on any exception
        /// it returns a new empty CreateOrder.
        /// </summary>
        private async Task<CreateOrder> makeOrderModal()
        {
            try
            {
                string? date = null;
                if (plannedDateTime != null)
                {
                    // Combines today's date with the chosen time. Example: 14:30 gives today's
                    // date with 14:30:00 in local time, formatted "yyyy-MM-dd HH:mm:ss".
                    DateTime? dt = (DateTime?)(DateTime.Today.Add(plannedDateTime.Value.ToTimeSpan()));
                    date = dt?.ToString("yyyy-MM-dd HH:mm:ss");
                }

                createOrder.phone1 = customerDetails.phone1;
                createOrder.contactName = customerDetails.firstName;
                createOrder.latitude = orderDetailsView.latitude.ToString();
                createOrder.longitude = orderDetailsView.longitude.ToString();
                createOrder.address = orderDetailsView.address;
                createOrder.addressComment = orderDetailsView.addressComment;
                createOrder.paymentTypeId = paymentType;
                createOrder.plannedDateTime = date;
                CultureModel culture = new CultureModel();
                culture = await commonMethod?.GetUserLanguage();
                // Language id falls back to 1 when no culture is returned.
                createOrder.language = culture?.id ?? 1;
                createOrder.order = createOrder.order ?? new OrderData();
                createOrder.order.customerId = customerID?.customerId;
                // Values already on the order from the StateContainer take priority; saved order
                // details fill only fields that are null.
                createOrder.order.restaurantId = createOrder.order.restaurantId ?? orderDetailsView.restaurantId;
                createOrder.order.regionId = createOrder.order.regionId ?? orderDetailsView.regionId;
                createOrder.order.orderTypeId = createOrder.order.orderTypeId ?? orderDetailsView.orderType;

                // Each view item becomes an OrderDataItems carrying only quantity, price and
                // productId, in the same order.
                if (orderItemView != null)
                {
                    List<OrderDataItems> orderItems = new List<OrderDataItems>();
                    foreach (OrderItemViewModel orderItem in orderItemView)
                    {
                        OrderDataItems item = new OrderDataItems()
                        {
                            quantity = orderItem.quantity,
                            price = orderItem.price,
                            productId = orderItem.productId
                        };
                        orderItems.Add(item);
                    }
                    createOrder.order.orderItems = orderItems;
                }

                createOrder.plannedDateTime = date;
                return createOrder;
            }
            catch (Exception ex)
            {
                // Caller gets an empty request, not an exception.
                return new();
            }
        }

        /// <summary>
        /// Click handler that builds the request, normalizes the phone and time, applies the cash
        /// limit, then posts the order. Being async void, it catches failures itself and shows
        /// their message in the error info modal.
        /// </summary>
        private async void confirmOrder()
        {
            try
            {
                createOrder = await makeOrderModal();
                // Strips the mask characters. Example: "(12) 345 67 89" becomes "123456789".
                createOrder.paymentPhone = createOrder?.paymentPhone?.Replace("+", "").Replace("(", "").Replace(")", "").Replace(" ", "");
                // Overrides the local-time string from makeOrderModal with UTC ISO-8601 with
                // milliseconds and Z, the value that is actually sent.
                if (plannedDateTime != null)
                {
                    DateTime? dt = (DateTime?)(DateTime.Today.Add(plannedDateTime.Value.ToTimeSpan()));
                    string date = dt?.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
                    createOrder.plannedDateTime = date;
                }
                else
                    createOrder.plannedDateTime = null;

                // Cash orders above 300000 in the numeric total are not sent; the limit modal
                // opens instead. Example: 300000 is sent, 300001 is blocked.
                if (createOrder?.paymentTypeId == 0 && stateContainer?.totalAmountdbl > 300000) // cash
                {
                    ifCashOrderCreateAble = true;
                    StateHasChanged();
                }
                else if (commonMethod != null)
                {
                    // The order is posted only when commonMethod reports an existing customer id;
                    // otherwise the click does nothing visible.
                    var checkUserCustomerStatus = await commonMethod.getCustomerId();
                    if (checkUserCustomerStatus.isCustomerIdExist!)
                    {
                        if (costumerService != null && createOrder is not null)
                        {
                            // Defaults a null region to 0 before sending.
                            createOrder.order.regionId=createOrder?.order?.regionId??0;
                            responseCreateOrder = await costumerService.CreateOrder(createOrder);
                            // A returned order number counts as success: the saved order details
                            // and cart are cleared and the success modal is prepared from the
                            // request's type and payment.
                            if (responseCreateOrder?.number is not null)
                            {
                                localStorageService?.RemoveItemAsync(localStorageKeys.orderDetails);
                                localStorageService?.RemoveItemAsync(localStorageKeys.CartItems);
                                isDelivery = createOrder?.order?.orderTypeId == (int)OrderType.Delivery ? true : false;
                                isCash = createOrder?.paymentTypeId == 0 ? true : false;
                                // Flags must be set first, since the time calculation, the modal
                                // texts and the title all read isDelivery and isCash.
                                deliveryOrPreparationTime = CalculateDeliveryOrPreparationTime();
                                orderNumber = responseCreateOrder.number;
                                confirmOrderTitle = generateInfoModalTitle();
                                confirmedOrderInfoModalDisplay = "flex";
                                StateHasChanged();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, from building the request or from the service call, surfaces as
                // the error info modal.
                error = Models.Error.From(ex.Message);
                infoModalGlobal = "grid";
                StateHasChanged();
            }
        }

        /// <summary>
        /// Returns the menu's deliveryDuration in both cases; only the fallback differs, 60 minutes
        /// for delivery and 10 for pickup when no menu or duration is loaded.
        /// </summary>
        private int CalculateDeliveryOrPreparationTime()
        {
            int time = 60;
            if (isDelivery)
            {
                time = menuModal?.deliveryDuration ?? 60;
            }
            else
            {
                time = menuModal?.deliveryDuration ?? 10;
            }

            return time;
        }

        /// <summary>
        /// Takes the localized value of confirmedOrderKeyText as a marker that picks one of three
        /// hard-coded titles containing the order number; any other marker keeps the generic
        /// localized title.
        /// </summary>
        private string generateInfoModalTitle()
        {
            string keyText = localizer["confirmedOrderKeyText"];
            string title = localizer["Your order has been placed"];

            if (keyText.Equals("englishConfirmOrder"))
            {
                title = $"Your order {orderNumber} has been accepted.";
            }
            else if (keyText.Equals("uzbekConfirmOrder"))
            {
                title = $"{orderNumber} buyurtmangiz qabul qilindi.";
            }
            else if (keyText.Equals("russianConfirmOrder"))
            {
                title = $"Ваш заказ {orderNumber} оформлен.";
            }

            return title;
        }

        /// <summary>
        /// Hides the success modal and opens the order-history page for the number the service
        /// returned.
        /// </summary>
        private void NavigateOrderStatusViewPage()
        {
            confirmedOrderInfoModalDisplay = "none";
            navigationManager?.NavigateTo($"/order-history/{responseCreateOrder.number}", forceLoad: false, replace: false);
        }
    }
}
