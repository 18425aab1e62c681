/*
 * Shows a signed-in customer's order list and, for one chosen order, a details card with status
 * icons, date, time, address and amounts, all drawn by hand in BuildRenderTree. After the first
 * render the list is fetched once for the stored customer; without a customer the page navigates
 * to the auth route. Details load either from the orderNumber route parameter or from a tap on a
 * list row, and both paths set _showDetails, format totalAmount and then await
 * SendRequestPeriodically. That loop keeps replacing historyDetails and re-rendering every 30
 * seconds until the status is delivered or cancelled, another order is opened, or the details or
 * the page are left. The back button leaves the page from the
 * list view, or returns from details to the list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Models.Costumer;
using NorsaNex.Services.IService;
using ObneRix.Resources;
using NorsaNex.Services;
using ObneRix.Shared;
using ObneRix.Shared.Layouts;
using System.Globalization;
using Blazored.LocalStorage;

namespace ObneRix.Pages.MobileViewPages
{
    [Layout(typeof(MobileLayout))]
    [Route("/order-history")]
    [Route("/order-history/{orderNumber}")]
    public class HistoryOfOrders : ComponentBase, IDisposable
    {
        [Inject] ICostumerService costumerService { get; set; }
        [Inject] ILocalStorageService localStorageService { get; set; }
        [Inject] private CommonMethodService commonMethodService { get; set; }
        [Inject] NavigationManager navigationManager { get; set; }
        /// <summary>
        /// Route value from "/order-history/{orderNumber}"; it is null on the plain
        /// "/order-history" route.
        /// </summary>
        [Parameter] public string orderNumber { get; set; }
        /// <summary>
        /// Polls the details of the order already held in historyDetails and re-renders after each
        /// answer. The first request goes out at once, with no delay before it. Each call first
        /// stops the loop already running; called with false, it sends nothing.
        /// </summary>
        private async Task SendRequestPeriodically(bool _shouldRun)
        {
            polling.Cancel();
            polling = new CancellationTokenSource();
            var stop = polling.Token;
            // The check runs before the first request too, so an order that is already finished
            // or cancelled is never polled.
            while (historyDetails.statusCode != OrderStatus.deliveredFinish
            && historyDetails.statusCode != OrderStatus.cancelled && _shouldRun && !stop.IsCancellationRequested)
            {
                try
                {
                    // The number is read from the current historyDetails, so each round asks again
                    // for the same order that was last loaded.
                    historyDetails = await costumerService.GetOrderHistoryDetails(historyDetails?.order?.number, (int)ApplicationType.Web);
                    // Recomputed from the fresh status, so the loop ends right after the answer
                    // that reports delivered or cancelled, and that final state is still rendered.
                    _shouldRun = historyDetails.statusCode != OrderStatus.deliveredFinish &&
                        historyDetails.statusCode != OrderStatus.cancelled;

                    StateHasChanged();
                }
                catch (Exception ex)
                {

                }
                // A 30000 ms wait, that is 30 seconds between requests, failed ones too. It comes
                // after StateHasChanged, so each new status shows first and the wait follows.
                await Task.Delay(30000);
            }
        }

        CancellationTokenSource polling = new CancellationTokenSource();

        public void Dispose() => polling.Cancel();
        /// <summary>
        /// Loads the list only on the first render, once injected services exist. Until then
        /// loading stays true and the page shows the spinner.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                try
                {
                    if (costumerService != null && commonMethodService != null)
                    {
                        this.loading = true;
                        (bool success, string? customerNumber) = await commonMethodService.getCustomerId();
                        if(success&&customerNumber!=null)
                        {
                        orderHistory = await costumerService.GetOrderHistoryList(customerNumber, (int)DeliveryType.Web, (int)OrderStatus.Any, 5);
                        }
                        else
                        {
                            // Without a customer number the page sends the user to the auth route
                            // for this page and does not load any orders.
                            navigationManager?.NavigateTo("Auth/order-history");
                        }
                        // Cleared on both branches. StateHasChanged is needed because the work ran
                        // after rendering, so the framework will not re-render on its own.
                        this.loading = false;
                        StateHasChanged();
                    }
                }
                catch (Exception ex)
                {
                    error = Models.Error.From(ex.Message);
                    this.loading = false;
                    StateHasChanged();
                }
            }
        }
        /// <summary>
        /// Has two jobs. From the list view it navigates to the profile page. From the details view
        /// it hides the card, which shows the list again without a new fetch, since orderHistory is
        /// still held.
        /// </summary>
        public async void backButton()
        {
            if (!_showDetails)
                navigationManager?.NavigateTo("account/profile");
            else
            {
                // Passing false stops the running loop, and this await returns without a
                // request.
                await SendRequestPeriodically(false);
                _showDetails = false;
            }
        }

        /// <summary>
        /// Starts as an empty list, so the Count checks in BuildRenderTree never see null before
        /// the first fetch.
        /// </summary>
        List<OrderHistory> orderHistory { get; set; } = new List<OrderHistory>();

        /// <summary>
        /// Starts as an empty object so the status comparisons in stepClass and the polling loop
        /// have an instance before any details arrive.
        /// </summary>
        OrderHistoryDetails historyDetails { get; set; } = new OrderHistoryDetails();
        /// <summary>
        /// Formatted "To pay" value. It is empty whenever a new sum cannot be computed.
        /// </summary>
        private string totalAmount;
        /// <summary>
        /// Switches BuildRenderTree and backButton between the list view and the details view.
        /// </summary>
        private bool _showDetails = false;

        /// <summary>
        /// Handles the direct route "/order-history/{n}". The method is async void, so the
        /// framework does not await it, and the details load after the parameters are set.
        /// </summary>
        protected override async void OnParametersSet()
        {

            // A value that is not an integer, such as "abc", fails TryParse, and the page keeps
            // the list view.
            if (orderNumber != null && Int32.TryParse(orderNumber, out int id))
            {
                historyDetails = await costumerService.GetOrderHistoryDetails(id, (int)ApplicationType.Web);
                _showDetails = true;
                // Null-conditional access makes the sum nullable. If either operand is null the
                // result is null, and the formatting below is skipped.
                var _totalAmount = historyDetails?.priceOfDelivery + historyDetails?.order?.sumOfItems;
                this.totalAmount = null;
                if (_totalAmount is not null)
                {
                    // Cloned because the invariant NumberFormatInfo is read-only. The copy may
                    // change its group separator without affecting the shared instance.
                    var nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
                    nfi.NumberGroupSeparator = " ";
                    // "#,0" puts a group separator every three digits and shows no decimals. For
                    // example, 15000 delivery plus 120000 items gives 135000, which prints as "135
                    // 000".
                    this.totalAmount = _totalAmount.Value.ToString("#,0", nfi);
                }
                StateHasChanged();
                await SendRequestPeriodically(true);
            }
        }

        /// <summary>
        /// Opens the details for a tapped list row. The order number string is parsed to an int, so
        /// a null or non-numeric number throws. The empty catch then swallows it and the view stays
        /// on the list.
        /// </summary>
        private async void openOrder(OrderHistory orderHistory)
        {
            try
            {
                if (costumerService != null)
                {
                    historyDetails = await costumerService.GetOrderHistoryDetails(Int32.Parse(orderHistory?.order?.number), (int)ApplicationType.Web);
                    _showDetails = true;

                    // Same total calculation and formatting as in OnParametersSet. A change to one
                    // should be made in the other as well.
                    var _totalAmount = historyDetails?.priceOfDelivery + historyDetails?.order?.sumOfItems;
                    this.totalAmount = null;
                    if (_totalAmount is not null)
                    {
                        var nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
                        nfi.NumberGroupSeparator = " ";
                        this.totalAmount = _totalAmount.Value.ToString("#,0", nfi);
                    }
                    // Awaited, so the StateHasChanged below runs only after polling stops, when
                    // the order is delivered or cancelled. Earlier re-renders come from inside the
                    // loop.
                    await SendRequestPeriodically(true);
                }
                StateHasChanged();
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Minimum status codes at which each step icon lights up. Preparing reuses acceptedStep,
        /// so the accepted and preparing icons always switch on together.
        /// </summary>
        private const int newOrderStep = 0;
        private const int acceptedStep = 2;
        private const int deliveryStep = 200;

        /// <summary>
        /// Returns "active-svg" when the current status is at or above the threshold and is not
        /// cancelled. For example, with statusCode 2, the steps for thresholds 0 and 2 are active
        /// and the step for 200 is not. For a cancelled order no icon is active, whatever its code.
        /// </summary>
        private string stepClass(int minimumStatus)
        {
            return (int)historyDetails.statusCode >= minimumStatus && historyDetails.statusCode != OrderStatus.cancelled ? "active-svg" : "";
        }

        /// <summary>
        /// Builds the page directly. Each sequence number is a fixed constant tied to its place in
        /// this method, which lets Blazor's diffing match frames between renders. New elements need
        /// new unique numbers, not reused or computed ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "top-navigator full-width top-nav-bar-mobile-bottom");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "style", "display: flex; column-gap:15px; padding-bottom:4px;");
            builder.OpenElement(4, "img");
            // Wrapped with EventCallback.Factory so that a click runs backButton and the component
            // re-renders afterwards.
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, backButton));
            builder.AddAttribute(6, "style", "padding-left:10px;");
            builder.AddAttribute(7, "src", "/assets/images/back_button_main.svg");
            builder.CloseElement();
            if (!_showDetails)
            {
                builder.OpenElement(8, "span");
                builder.AddContent(9, localizer["History of orders"]);
                builder.CloseElement();
            }
            else if (historyDetails?.order?.number != null)
            {
                builder.OpenElement(10, "span");
                builder.AddContent(11, localizer["Order №"]);
                builder.AddContent(12, " ");
                builder.AddContent(13, historyDetails?.order?.number);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // The spinner shows only while loading and the list is empty. The early return leaves
            // only the header on screen.
            if (loading && orderHistory?.Count == 0)
            {
                builder.AddMarkupContent(14, "<div style=\"width: 100%; display: flex; justify-content: center; align-items: center;\"><img class=\"full-xy\" src=\"/assets/gifs/loading_anim.gif\" style=\"object-fit:contain;\"></div>");
                return;
            }

            // The details card is drawn only inside this branch, so an order opened by route while
            // orderHistory is empty falls through to the empty-history component instead.
            if (orderHistory != null && orderHistory.Count > 0)
            {
                if (!_showDetails)
                {
                    builder.OpenElement(15, "div");
                    builder.AddAttribute(16, "style", "display:flex; flex-direction:column; row-gap:10px; padding:40px 0px;");
                    foreach (var item in orderHistory)
                    {
                        builder.OpenElement(17, "div");
                        // foreach gives each iteration its own item variable, so every row's
                        // lambda opens its own order.
                        builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => openOrder(item)));
                        builder.AddAttribute(19, "class", "active-map-street-or-branch");
                        builder.OpenElement(20, "div");
                        builder.AddAttribute(21, "style", "height:max-content; font-family: LightHelvet;");

                        builder.OpenElement(22, "div");
                        builder.AddAttribute(23, "style", "display:flex; padding:5px; flex-direction:row; column-gap: 12px; align-items: center;");
                        builder.AddMarkupContent(24, "<span style=\"padding-bottom:7px;\"><img class=\"address-icon\" src=\"assets/images/location_icon.svg\"></span>");
                        builder.OpenElement(25, "div");
                        builder.AddAttribute(26, "style", "flex-direction:column");
                        builder.OpenElement(27, "span");
                        builder.AddAttribute(28, "class", "active-text");
                        builder.AddContent(29, item.address);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();

                        builder.OpenElement(30, "div");
                        builder.AddAttribute(31, "class", "branches-bottom");
                        builder.OpenElement(32, "div");
                        builder.AddAttribute(33, "style", "display: flex; flex-direction: column;");
                        builder.OpenElement(34, "span");
                        builder.AddAttribute(35, "class", "px13greyText-light");
                        builder.AddContent(36, localizer["Order number"]);
                        builder.AddContent(37, ":");
                        builder.CloseElement();
                        builder.OpenElement(38, "span");
                        builder.AddAttribute(39, "style", "font-size:10px;");
                        builder.AddMarkupContent(40, "№: ");
                        builder.AddContent(41, item?.order?.number);
                        builder.CloseElement();
                        builder.CloseElement();

                        builder.OpenElement(42, "div");
                        builder.AddAttribute(43, "style", "text-align: right; display: flex; width: fit-content; flex-direction: column; align-items: flex-end;");
                        builder.OpenElement(44, "span");
                        builder.AddAttribute(45, "class", "px13greyText-light");
                        builder.AddContent(46, localizer["Status"]);
                        builder.CloseElement();
                        builder.OpenElement(47, "span");
                        builder.AddAttribute(48, "style", "font-size:10px;");
                        builder.AddContent(49, item?.statusName);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();

                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    // Returns here so the details card below is never drawn in the list view.
                    return;
                }

                builder.OpenElement(50, "div");
                builder.AddAttribute(51, "class", "card-shadow payment-info-div");
                builder.OpenElement(52, "span");
                builder.AddAttribute(53, "style", "text-align:center; color: #E52D2B;");
                builder.AddAttribute(54, "class", "title-info-div");
                // statusName is the text that the service returns for the order, shown as
                // received.
                builder.AddContent(55, historyDetails?.statusName);
                builder.CloseElement();

                builder.OpenElement(56, "div");
                builder.AddAttribute(57, "style", "display:flex; flex-direction:row; justify-content:space-around;");
                builder.OpenElement(58, "img");
                builder.AddAttribute(59, "class", stepClass(newOrderStep));
                builder.AddAttribute(60, "src", "/assets/images/newOrderIcon.svg");
                builder.CloseElement();
                builder.OpenElement(61, "img");
                builder.AddAttribute(62, "class", stepClass(acceptedStep));
                builder.AddAttribute(63, "src", "/assets/images/acceptedOrder.svg");
                builder.CloseElement();
                builder.OpenElement(64, "img");
                builder.AddAttribute(65, "class", stepClass(acceptedStep));
                builder.AddAttribute(66, "src", "/assets/images/preparingOrder.svg");
                builder.CloseElement();
                builder.OpenElement(67, "img");
                builder.AddAttribute(68, "class", stepClass(deliveryStep));
                builder.AddAttribute(69, "src", "/assets/images/deliveryOrder.svg");
                builder.CloseElement();
                // The final icon is chosen by exact equality with deliveredFinish, not by a
                // threshold. It therefore lights up only for a delivered order and never for a
                // cancelled one.
                if (historyDetails.statusCode == OrderStatus.deliveredFinish)
                    builder.AddMarkupContent(70, "<img src=\"/assets/images/activeFinishedOrder.svg\" style=\"padding-bottom:5px;\">");
                else
                    builder.AddMarkupContent(71, "<img src=\"/assets/images/finishedOrder.svg\" style=\"padding-bottom:5px;\">");
                builder.CloseElement();

                builder.OpenElement(72, "div");
                builder.AddAttribute(73, "style", "display:flex; justify-content:space-between;");
                builder.OpenElement(74, "span");
                builder.AddAttribute(75, "class", "payment-info-text");
                builder.AddContent(76, localizer["Date"]);
                builder.CloseElement();
                builder.OpenElement(77, "div");
                builder.OpenElement(78, "span");
                builder.AddAttribute(79, "class", "payment-info-text");
                builder.AddAttribute(80, "style", "font-weight:700; padding:0px; padding-right:15px;");
                builder.AddContent(81, historyDetails?.orderDateStr);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(82, "div");
                builder.AddAttribute(83, "style", "display:flex; justify-content:space-between;");
                builder.OpenElement(84, "span");
                builder.AddAttribute(85, "class", "payment-info-text");
                builder.AddContent(86, localizer["Time"]);
                builder.CloseElement();
                builder.OpenElement(87, "div");
                builder.OpenElement(88, "span");
                builder.AddAttribute(89, "class", "payment-info-text");
                builder.AddAttribute(90, "style", "font-weight:700; padding:0px; padding-right:15px;");
                builder.AddContent(91, historyDetails?.orderTimeStr);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(92, "<div class=\"full-width\" style=\"height:1px; background-color:#EBEBEB\"></div>");

                builder.OpenElement(93, "span");
                builder.AddAttribute(94, "class", "payment-info-text");
                builder.AddContent(95, localizer["Address"]);
                builder.CloseElement();
                builder.OpenElement(96, "span");
                builder.AddAttribute(97, "class", "payment-info-text");
                builder.AddAttribute(98, "style", "text-align:left");
                builder.AddContent(99, historyDetails?.address);
                builder.CloseElement();

                builder.AddMarkupContent(100, "<div class=\"full-width\" style=\"height:1px; background-color:#EBEBEB\"></div>");

                builder.OpenElement(101, "div");
                builder.AddAttribute(102, "style", "display:flex; justify-content:space-between; padding-top:15px;");
                builder.OpenElement(103, "span");
                builder.AddAttribute(104, "class", "payment-info-text");
                builder.AddContent(105, localizer["Products"]);
                builder.CloseElement();
                builder.OpenElement(106, "div");
                builder.OpenElement(107, "span");
                builder.AddAttribute(108, "class", "payment-info-text");
                builder.AddAttribute(109, "style", "font-weight:700; padding:0px;");
                // Product and delivery amounts use the preformatted strings from the service,
                // while "To pay" uses the totalAmount formatted on this page.
                builder.AddContent(110, historyDetails?.order?.sumOfItemsPriceStr);
                builder.AddContent(111, " ");
                builder.OpenElement(112, "span");
                builder.AddAttribute(113, "class", "payment-info-text");
                builder.AddAttribute(114, "style", "padding:0px; padding-right:15px;");
                builder.AddContent(115, localizer["sum"]);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(116, "div");
                builder.AddAttribute(117, "style", "display:flex; justify-content:space-between;");
                builder.OpenElement(118, "span");
                builder.AddAttribute(119, "class", "payment-info-text");
                builder.AddContent(120, localizer["Delivery"]);
                builder.CloseElement();
                builder.OpenElement(121, "div");
                builder.OpenElement(122, "span");
                builder.AddAttribute(123, "class", "payment-info-text");
                builder.AddAttribute(124, "style", "font-weight:700; padding:0px;");
                builder.AddContent(125, historyDetails?.priceOfDeliveryStr);
                builder.AddContent(126, " ");
                builder.OpenElement(127, "span");
                builder.AddAttribute(128, "class", "payment-info-text");
                builder.AddAttribute(129, "style", "padding:0px; padding-right:15px;");
                builder.AddContent(130, localizer["sum"]);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(131, "div");
                builder.AddAttribute(132, "style", "display:flex; justify-content:space-between;");
                builder.OpenElement(133, "span");
                builder.AddAttribute(134, "class", "payment-info-text");
                builder.AddContent(135, localizer["To pay"]);
                builder.CloseElement();
                builder.OpenElement(136, "div");
                builder.OpenElement(137, "span");
                builder.AddAttribute(138, "class", "payment-info-text");
                builder.AddAttribute(139, "style", "font-weight:700; padding:0px;");
                // Holds null until a total has been computed, and then shows nothing before the
                // currency label.
                builder.AddContent(140, totalAmount);
                builder.AddContent(141, " ");
                builder.OpenElement(142, "span");
                builder.AddAttribute(143, "class", "payment-info-text");
                builder.AddAttribute(144, "style", "padding:0px; padding-right:15px;");
                builder.AddContent(145, localizer["sum"]);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                return;
            }

            // Reached when the list is null or empty and loading has finished.
            builder.OpenComponent<_EmptyOrderHistory>(146);
            builder.CloseComponent();
            _infoModal.ShowError(builder, 147, localizer["Information"], error);
        }
        /// <summary>
        /// Resource keys are the English phrases passed to the indexer, such as "History of
        /// orders".
        /// </summary>
        [Inject] IStringLocalizer<Resource> localizer { get; set; }
        /// <summary>
        /// Starts true so the first render shows the spinner until OnAfterRenderAsync finishes.
        /// </summary>
        private bool loading = true;

        private Models.Error error;

    }
}
