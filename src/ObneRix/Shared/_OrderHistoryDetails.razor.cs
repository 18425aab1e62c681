/*
 * Shows the details of one past order and keeps its status up to date. OnInitializedAsync parses
 * orderNumber and loads the order through the customer service into historyDetails. It then
 * formats the delivery-plus-items total into totalAmount, builds item view models and reads the
 * cart list from local storage. BuildRenderTree shows a loading image while that runs, then the
 * items, status icons, date, time, address and price rows, followed by a modal overlay whose
 * visibility comes from infoModal. After the first render, SendRequestPeriodically fetches the
 * order again every 30 seconds and rerenders until the status is completed or cancelled.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Models.Costumer;
using Models.Order;
using Newtonsoft.Json;
using NorsaNex.Services.IService;
using ObneRix.Resources;
using System.Globalization;

namespace ObneRix.Shared;

    /// <summary>
    /// The markup is built by hand with RenderTreeBuilder. Each call carries a fixed sequence
    /// number that the renderer uses to match frames between renders, so the numbers must stay
    /// unique and keep their place. Any new call needs a number not used elsewhere, and the highest
    /// used is 245, by the error modal from 241.
    /// </summary>
    public class _OrderHistoryDetails : ComponentBase, IDisposable
    {
        /// <summary>
        /// Added as an empty attribute to every element, and written literally into the raw markup
        /// strings, so that scoped CSS selectors match this component's elements. If it changes,
        /// the literal copies inside the AddMarkupContent strings must change with it.
        /// </summary>
        private const string ScopeId = "b-r298kyflb6";

        [Inject]
        ICostumerService? costumerService { get; set; }

        [Inject]
        ILocalStorageService? localStorageService { get; set; }

        /// <summary>
        /// Holds the CSS display value written into the modal overlay's style. "none" keeps the
        /// overlay hidden.
        /// </summary>
        string infoModal = "none";
        private _Toast toast;
        string toastText = "";

        [Inject]
        IStringLocalizer<Resource> localizer { get; set; }

        /// <summary>
        /// Starts as an empty object rather than null, so StatusClass and the polling loop can read
        /// statusCode before any fetch has returned. The fetched result replaces it, and so does
        /// each later poll.
        /// </summary>
        OrderHistoryDetails historyDetails { get; set; } = new OrderHistoryDetails();
        List<OrderItemViewModel> orderItemView { get; set; } = new List<OrderItemViewModel>();

        [Parameter]
        public string orderNumber { get; set; }
        /// <summary>
        /// Parsed from orderNumber in OnInitializedAsync and reused by every poll. It stays null if
        /// parsing never ran or failed.
        /// </summary>
        public int? orderNumberInt { get; set; }
        /// <summary>
        /// Set only in OnInitializedAsync, so later polls update the status and details but leave
        /// the "To pay" figure as first computed. It stays null when either price part is missing,
        /// and the row then shows only the currency label.
        /// </summary>
        string totalAmount;

        bool toastVisible = false;
        bool loading = false;
        bool disposed;
        Models.Error error;
        public List<OrderItemViewModel> orderItemViewModels { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "main-div-cart full-width");
            builder.AddAttribute(2, ScopeId);

            // There are three outcomes here. While loading with no order yet, the loading image
            // shows. After loading with an order, the content shows. Any other state renders the
            // outer div empty: a failed or unparsable load, or the short moment in
            // OnInitializedAsync after the order arrives but before loading is reset.
            if (loading && historyDetails?.order?.orderId == null)
            {
                builder.AddMarkupContent(3, "<div style=\"width: 100%;\n                display: flex;\n                justify-content: center;\n                align-items: center;\n                grid-column-start: 1;\n                grid-column-end: 10;\" b-r298kyflb6><img src=\"/assets/gifs/loading_anim.gif\" style=\"object-fit:contain;\" b-r298kyflb6></div>");
            }
            else if (!loading && historyDetails?.order?.orderId != null)
            {
                RenderOrderItems(builder);
                RenderPaymentInfo(builder);
                builder.AddMarkupContent(198, "\n        <div class=\"padding-bottom\" b-r298kyflb6></div>");
            }

            builder.CloseElement();
            // The modal is rendered outside the main div, at the top level of the component, on
            // every render whatever the loading state. Its own style decides whether it is
            // visible.
            builder.AddMarkupContent(199, "    \n    \n    \n         \n");
            RenderInfoModal(builder);
            _infoModal.ShowError(builder, 241, localizer["Information"].Value, error);
        }

        private void RenderOrderItems(RenderTreeBuilder builder)
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "cart-product-div");
            builder.AddAttribute(6, ScopeId);

            // A null item list renders the container div with no products, so the payment section
            // below still appears.
            if (historyDetails?.order?.orderItems != null)
            {
                foreach (OrderItemHistory item in historyDetails.order.orderItems)
                {
                    builder.OpenElement(7, "div");
                    builder.AddAttribute(8, "class", "full-width product");
                    builder.AddAttribute(9, ScopeId);

                    builder.OpenElement(10, "div");
                    builder.AddAttribute(11, "class", "product-img");
                    builder.AddAttribute(12, ScopeId);
                    builder.OpenElement(13, "img");
                    // The image source comes straight from imageBytes. Whatever string the service
                    // supplies, such as a URL or data URI, is used as is.
                    builder.AddAttribute(14, "src", item.imageBytes);
                    builder.AddAttribute(15, "style", "height:inherit;");
                    builder.AddAttribute(16, ScopeId);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(17, "\n                            ");

                    builder.OpenElement(18, "div");
                    builder.AddAttribute(19, "class", "something-div");
                    builder.AddAttribute(20, ScopeId);
                    builder.OpenElement(21, "span");
                    builder.AddAttribute(22, "style", "font-weight: 700; font-size: 16px; text-align:start");
                    builder.AddAttribute(23, ScopeId);
                    builder.AddContent(24, item.productName);
                    builder.CloseElement();
                    builder.AddMarkupContent(25, "\n                                ");
                    builder.OpenElement(26, "span");
                    builder.AddAttribute(27, "style", "font-weight: 700; font-size: 20px; line-height: 22px; color:#E52D2B; width:fit-content;");
                    builder.AddAttribute(28, ScopeId);
                    // priceStr is the service's preformatted price. The localized "sum" label
                    // after it is the currency word used in every price row.
                    builder.AddContent(29, item.priceStr);
                    builder.AddContent(30, " ");
                    builder.OpenElement(31, "span");
                    builder.AddAttribute(32, "style", "color:black; font-weight:400");
                    builder.AddAttribute(33, ScopeId);
                    builder.AddContent(34, localizer["sum"].Value);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(35, "                  \n                            ");

                    builder.OpenElement(36, "div");
                    builder.AddAttribute(37, "class", "actions-add-remove-item");
                    builder.AddAttribute(38, ScopeId);

                    builder.OpenElement(39, "div");
                    builder.AddAttribute(40, "class", "actions-buttons cursor-pointer");
                    builder.AddAttribute(41, "style", "display:none");
                    // C# gives each foreach iteration its own item variable, so each lambda keeps
                    // the product of its own row rather than the last one. EventCallback.Factory
                    // also triggers a rerender after the handler runs.
                    builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => RemoveOneItem(item)));
                    builder.AddAttribute(43, ScopeId);
                    builder.AddMarkupContent(44, "<span style=\"padding-left:5px;\" b-r298kyflb6>-</span>");
                    builder.CloseElement();
                    builder.AddMarkupContent(45, "                                            \n                                    ");

                    builder.OpenElement(46, "span");
                    builder.AddAttribute(47, ScopeId);
                    // The quantity is shown as the number from the order history, not from the
                    // cart list read from local storage.
                    builder.AddContent(48, item.quantity);
                    builder.CloseElement();
                    builder.AddMarkupContent(49, "\n                                ");

                    builder.OpenElement(50, "div");
                    builder.AddAttribute(51, "class", "actions-buttons-left cursor-pointer");
                    builder.AddAttribute(52, "style", "display:none");
                    builder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => AddOneItem(item)));
                    builder.AddAttribute(54, ScopeId);
                    builder.AddMarkupContent(55, "<span b-r298kyflb6>+</span>");
                    builder.CloseElement();

                    builder.CloseElement();
                    builder.CloseElement();
                }
            }

            builder.CloseElement();
        }

        private void RenderPaymentInfo(RenderTreeBuilder builder)
        {
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "card-shadow payment-info-div");
            builder.AddAttribute(58, ScopeId);

            builder.OpenElement(59, "span");
            builder.AddAttribute(60, "class", "title-info-div");
            builder.AddAttribute(61, ScopeId);
            // statusName is the service's display text for the current status. It is shown above
            // the icon row and updated by each poll.
            builder.AddContent(62, historyDetails?.statusName);
            builder.CloseElement();
            builder.AddMarkupContent(63, "            \n                ");

            builder.OpenElement(64, "div");
            builder.AddAttribute(65, "style", "display:flex; flex-direction:row; justify-content:space-around;");
            builder.AddAttribute(66, ScopeId);

            builder.OpenElement(67, "img");
            // Each icon gets the "active-svg" class once the order's status has reached that
            // icon's minimum stage. StatusClass returns an empty class for every icon when the
            // order is cancelled.
            builder.AddAttribute(68, "class", StatusClass(OrderStatus.NewOrder));
            builder.AddAttribute(69, "src", "/assets/images/newOrderIcon.svg");
            builder.AddAttribute(70, ScopeId);
            builder.CloseElement();
            builder.AddMarkupContent(71, "\n                    ");

            builder.OpenElement(72, "img");
            builder.AddAttribute(73, "class", StatusClass(OrderStatus.OrderAccepted));
            builder.AddAttribute(74, "src", "/assets/images/acceptedOrder.svg");
            builder.AddAttribute(75, ScopeId);
            builder.CloseElement();
            builder.AddMarkupContent(76, "\n                    ");

            builder.OpenElement(77, "img");
            builder.AddAttribute(78, "class", StatusClass(OrderStatus.OrderAccepted));
            builder.AddAttribute(79, "src", "/assets/images/preparingOrder.svg");
            builder.AddAttribute(80, ScopeId);
            builder.CloseElement();
            builder.AddMarkupContent(81, "\n                    ");

            builder.OpenElement(82, "img");
            builder.AddAttribute(83, "class", StatusClass(OrderStatus.OrderOnTheWay));
            builder.AddAttribute(84, "src", "/assets/images/deliveryOrder.svg");
            builder.AddAttribute(85, ScopeId);
            builder.CloseElement();

            // The final icon is not styled through StatusClass. Its image file itself is swapped,
            // and the active version appears only when the status is exactly OrderCompleted.
            if (historyDetails.statusCode == OrderStatus.OrderCompleted)
            {
                builder.AddMarkupContent(86, "<img src=\"/assets/images/activeFinishedOrder.svg\" style=\"padding-bottom:5px;\" b-r298kyflb6>");
            }
            else
            {
                builder.AddMarkupContent(87, "<img src=\"/assets/images/finishedOrder.svg\" style=\"padding-bottom:5px;\" b-r298kyflb6>");
            }

            builder.CloseElement();
            builder.AddMarkupContent(88, "\n                ");

            builder.OpenElement(89, "div");
            builder.AddAttribute(90, "style", "display:flex; justify-content:space-between;");
            builder.AddAttribute(91, ScopeId);
            builder.OpenElement(92, "span");
            builder.AddAttribute(93, "class", "payment-info-text");
            builder.AddAttribute(94, ScopeId);
            builder.AddContent(95, localizer["Date"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(96, "\n                    ");
            builder.OpenElement(97, "div");
            builder.AddAttribute(98, ScopeId);
            builder.OpenElement(99, "span");
            builder.AddAttribute(100, "class", "payment-info-text");
            builder.AddAttribute(101, "style", "font-weight:700; padding:0px; padding-right:15px;");
            builder.AddAttribute(102, ScopeId);
            // The date and time come preformatted from the service. A null historyDetails would
            // render them empty because of the null-conditional access.
            builder.AddContent(103, historyDetails?.orderDateStr);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(104, "\n                ");

            builder.OpenElement(105, "div");
            builder.AddAttribute(106, "style", "display:flex; justify-content:space-between;");
            builder.AddAttribute(107, ScopeId);
            builder.OpenElement(108, "span");
            builder.AddAttribute(109, "class", "payment-info-text");
            builder.AddAttribute(110, ScopeId);
            builder.AddContent(111, localizer["Time"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(112, "\n                    ");
            builder.OpenElement(113, "div");
            builder.AddAttribute(114, ScopeId);
            builder.OpenElement(115, "span");
            builder.AddAttribute(116, "class", "payment-info-text");
            builder.AddAttribute(117, "style", "font-weight:700; padding:0px; padding-right:15px;");
            builder.AddAttribute(118, ScopeId);
            builder.AddContent(119, historyDetails?.orderTimeStr);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(120, "\n            \n                <div class=\"full-width\" style=\"height:1px; background-color:#EBEBEB\" b-r298kyflb6></div>\n            \n                ");

            builder.OpenElement(121, "span");
            builder.AddAttribute(122, "class", "payment-info-text");
            builder.AddAttribute(123, ScopeId);
            builder.AddContent(124, localizer["Address"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(125, "            \n                ");
            builder.OpenElement(126, "span");
            builder.AddAttribute(127, "class", "payment-info-text");
            builder.AddAttribute(128, "style", "text-align:left");
            builder.AddAttribute(129, ScopeId);
            builder.AddContent(130, historyDetails?.address);
            builder.CloseElement();
            builder.AddMarkupContent(131, "                        \n\n                <div class=\"full-width\" style=\"height:1px; background-color:#EBEBEB\" b-r298kyflb6></div>\n            \n                ");

            builder.OpenElement(132, "div");
            builder.AddAttribute(133, "style", "display:flex; justify-content:space-between; padding-top:15px;");
            builder.AddAttribute(134, ScopeId);
            builder.OpenElement(135, "span");
            builder.AddAttribute(136, "class", "payment-info-text");
            builder.AddAttribute(137, ScopeId);
            builder.AddContent(138, localizer["Products"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(139, "\n                    ");
            builder.OpenElement(140, "div");
            builder.AddAttribute(141, ScopeId);
            builder.OpenElement(142, "span");
            builder.AddAttribute(143, "class", "payment-info-text");
            builder.AddAttribute(144, "style", "font-weight:700; padding:0px;");
            builder.AddAttribute(145, ScopeId);
            // The item subtotal and the delivery price are shown as the service's strings. The "To
            // pay" row below uses totalAmount, which is calculated locally from the numeric
            // fields.
            builder.AddContent(146, historyDetails?.order?.sumOfItemsPriceStr);
            builder.AddContent(147, " ");
            builder.OpenElement(148, "span");
            builder.AddAttribute(149, "class", "payment-info-text");
            builder.AddAttribute(150, "style", "padding:0px; padding-right:15px;");
            builder.AddAttribute(151, ScopeId);
            builder.AddContent(152, localizer["sum"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(153, "\n                ");

            builder.OpenElement(154, "div");
            builder.AddAttribute(155, "style", "display:flex; justify-content:space-between;");
            builder.AddAttribute(156, ScopeId);
            builder.OpenElement(157, "span");
            builder.AddAttribute(158, "class", "payment-info-text");
            builder.AddAttribute(159, ScopeId);
            builder.AddContent(160, localizer["Delivery"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(161, "\n                    ");
            builder.OpenElement(162, "div");
            builder.AddAttribute(163, ScopeId);
            builder.OpenElement(164, "span");
            builder.AddAttribute(165, "class", "payment-info-text");
            builder.AddAttribute(166, "style", "font-weight:700; padding:0px;");
            builder.AddAttribute(167, ScopeId);
            builder.AddContent(168, historyDetails?.priceOfDeliveryStr);
            builder.AddContent(169, " ");
            builder.OpenElement(170, "span");
            builder.AddAttribute(171, "class", "payment-info-text");
            builder.AddAttribute(172, "style", "padding:0px; padding-right:15px;");
            builder.AddAttribute(173, ScopeId);
            builder.AddContent(174, localizer["sum"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(175, "\n                ");

            builder.OpenElement(176, "div");
            builder.AddAttribute(177, "style", "display:flex; justify-content:space-between;");
            builder.AddAttribute(178, ScopeId);
            builder.OpenElement(179, "span");
            builder.AddAttribute(180, "class", "payment-info-text");
            builder.AddAttribute(181, ScopeId);
            builder.AddContent(182, localizer["To pay"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(183, "\n                    ");
            builder.OpenElement(184, "div");
            builder.AddAttribute(185, ScopeId);
            builder.OpenElement(186, "span");
            builder.AddAttribute(187, "class", "payment-info-text");
            builder.AddAttribute(188, "style", "font-weight:700; padding:0px;");
            builder.AddAttribute(189, ScopeId);
            // With priceOfDelivery at 15000 and sumOfItems at 110000, this shows "125 000"
            // followed by the localized "sum" label.
            builder.AddContent(190, totalAmount);
            builder.AddContent(191, " ");
            builder.OpenElement(192, "span");
            builder.AddAttribute(193, "class", "payment-info-text");
            builder.AddAttribute(194, "style", "padding:0px; padding-right:15px;");
            builder.AddAttribute(195, ScopeId);
            builder.AddContent(196, localizer["sum"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(197, "\n                <div class=\"full-width\" style=\"height:1px; background-color:#EBEBEB\" b-r298kyflb6></div>");

            builder.CloseElement();
        }

        /// <summary>
        /// The overlay is always in the DOM, and only its inline display style decides whether it
        /// can be seen. The header "×" and the Cancel button both call CloseModal, and the event
        /// callback rerenders the component so the new style takes effect.
        /// </summary>
        private void RenderInfoModal(RenderTreeBuilder builder)
        {
            builder.OpenElement(200, "div");
            builder.AddAttribute(201, "class", "modal-background space-padding ");
            // The style is rebuilt from infoModal on every render. With the default "none" it
            // becomes "display: none;".
            builder.AddAttribute(202, "style", "display: " + infoModal + ";");
            builder.AddAttribute(203, ScopeId);

            builder.OpenElement(204, "div");
            builder.AddAttribute(205, "class", "modal-reg");
            builder.AddAttribute(206, ScopeId);

            builder.OpenElement(207, "div");
            builder.AddAttribute(208, "class", "modal-header");
            builder.AddAttribute(209, ScopeId);
            builder.OpenElement(210, "span");
            builder.AddAttribute(211, "style", "font-weight:700; font-size:18px;");
            builder.AddAttribute(212, ScopeId);
            builder.AddContent(213, localizer["Information"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(214, "\n            ");
            builder.OpenElement(215, "span");
            builder.AddAttribute(216, "style", "font-size:32px;");
            builder.AddAttribute(217, "class", "cursor-pointer");
            builder.AddAttribute(218, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CloseModal()));
            builder.AddAttribute(219, "aria-hidden", "true");
            builder.AddAttribute(220, ScopeId);
            builder.AddContent(221, "×");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(222, "\n        ");

            builder.OpenElement(223, "span");
            builder.AddAttribute(224, "style", "font-size:22px");
            builder.AddAttribute(225, ScopeId);
            builder.AddContent(226, localizer["Your current items in your cart will be deleted"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(227, "\n                        \n        ");

            builder.OpenElement(228, "div");
            builder.AddAttribute(229, "class", "modal-footer");
            builder.AddAttribute(230, "style", "padding:0px; margin:0px; display:flex; flex-direction:row;");
            builder.AddAttribute(231, ScopeId);
            builder.OpenElement(232, "div");
            builder.AddAttribute(233, "style", "padding:0.9rem 0rem");
            builder.AddAttribute(234, ScopeId);
            builder.OpenElement(235, "button");
            // The method group and the lambda used for the header close icon both end in
            // CloseModal. EventCallback.Factory accepts a parameterless handler for a
            // MouseEventArgs callback.
            builder.AddAttribute(236, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModal));
            builder.AddAttribute(237, "style", "background-color:#FFFFFF; cursor: pointer; color:#E52D2B;");
            builder.AddAttribute(238, "class", "red-button card-shadow");
            builder.AddAttribute(239, ScopeId);
            builder.AddContent(240, localizer["Cancel"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Compares statusCode with minimum by the enum's underlying values, so the result depends
        /// on OrderStatus being declared in stage order. A cancelled order is excluded explicitly,
        /// whatever its underlying value, so no icon lights up for it.
        /// </summary>
        private string StatusClass(OrderStatus minimum)
        {
            return historyDetails.statusCode >= minimum && historyDetails.statusCode != OrderStatus.OrderCancelled
                ? "active-svg"
                : "";
        }

        protected override async Task OnInitializedAsync()
        {
            historyDetails = historyDetails;
			// Setting loading before the first await means the first render, which Blazor runs
			// when OnInitializedAsync yields, shows the loading image.
			loading = true;
            try
            {
                // If orderNumber is missing, nothing is fetched and loading is cleared with the
                // empty initial historyDetails. BuildRenderTree then shows an empty page.
                if (orderNumber != null && costumerService != null)
                {
                    // Int32.Parse throws FormatException on non-numeric text and OverflowException
                    // on values beyond int range. Both are caught below and leave historyDetails
                    // empty.
                    orderNumberInt = Int32.Parse(orderNumber);
                    historyDetails = await costumerService.GetOrderHistoryDetails(orderNumberInt, 1);

                    // This uses lifted nullable addition, so total is null when historyDetails,
                    // the order, the delivery price or the items sum is null. For example, 15000 +
                    // null gives null and totalAmount is left unset.
                    double? total = historyDetails?.priceOfDelivery + historyDetails?.order?.sumOfItems;

					if(total != null)
					{
                        // InvariantCulture's NumberFormat is read-only, and setting a property on
                        // it directly throws. A clone is writable, and changing it affects only
                        // this formatting.
                        NumberFormatInfo f = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
                        f.NumberGroupSeparator = " ";
                        // "#,0" rounds to a whole number and groups thousands with the space
                        // separator. For example, 1234567.6 becomes "1 234 568".
                        totalAmount = total.Value.ToString("#,0", f);
                    }

                    SaveItemsInLocalStorage();

					// This read runs after the order is loaded, and its StateHasChanged call
					// rerenders while loading is still true.
					await GetCartItemsFromLocalStorage();
				}
            }
            catch (Exception ex)
            {
                error = Models.Error.From(ex.Message);
            }
			// Reached both after success and after a failure, so the loading image
			// never stays on screen. The framework renders again once this method completes.
			loading = false;
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Polling starts only once, after the first render. That first render can happen while
            // OnInitializedAsync is still waiting, so the first poll may overlap the initial load.
            if (firstRender)
            {
                await SendRequestPeriodically();
            }
        }

        private async Task SendRequestPeriodically()
        {
            // The loop condition is checked against whatever historyDetails holds at that moment.
            // Before the initial load returns, that is the empty starting object, so the loop is
            // entered. It stops after a fetched status is completed or cancelled, or once the
            // component is disposed.
            while (historyDetails.statusCode != OrderStatus.OrderCompleted &&
                historyDetails.statusCode != OrderStatus.OrderCancelled && !disposed)
            {
                try
                {
                    // Each poll replaces the whole historyDetails. Items, status, date and prices
                    // all rerender from the new data, but totalAmount is not recalculated.
                    historyDetails = await costumerService.GetOrderHistoryDetails(orderNumberInt, 1);

                    // StateHasChanged is needed because this code runs outside an event handler or
                    // lifecycle method, so the framework would not rerender by itself.
                    StateHasChanged();
                }
                catch (Exception)
                {

                }

                // The 30000 ms wait also follows failed requests, so errors are retried at the
                // same 30-second pace rather than in a tight loop.
                await Task.Delay(30000);
            }
        }

        public void Dispose() => disposed = true;

        private void SaveItemsInLocalStorage()
        {
            // The list is replaced on every call, so it always mirrors the current order items.
            // When the order has no items it is left empty.
            orderItemViewModels = new List<OrderItemViewModel>();

            if(historyDetails?.order?.orderItems != null)
            { 
                foreach (OrderItemHistory orderItemHistory in historyDetails.order.orderItems)
                {
                    // Each history entry is mapped field by field. imageUrl goes to imagePath, and
                    // the imageBytes used for display is not carried over.
                    var orderItemViewModel = new OrderItemViewModel
                    {
                        productId = orderItemHistory.productId,
                        price = orderItemHistory.price,
                        quantity = orderItemHistory.quantity,
                        name = orderItemHistory.productName,
                        imagePath = orderItemHistory.imageUrl,
                    };

                    orderItemViewModels.Add(orderItemViewModel);
                }

                // Newtonsoft.Json serializes the list to a JSON array of objects with the view
                // model's property names.
                var serializedItem = JsonConvert.SerializeObject(orderItemViewModels);
            }
        }

        private void RemoveOneItem(OrderItemHistory orderItem)
		{
		}


		private void AddOneItem(OrderItemHistory orderItem)
		{
            
		}

		/// <summary>
		/// Reads the "CartItems" entry from browser local storage as a raw JSON string and
		/// deserializes it into orderItemView.
		/// </summary>
		public async Task GetCartItemsFromLocalStorage()
        {
            // The null check on orderItemView matters because deserializing the JSON text "null"
            // would set it to null. Later calls are then skipped.
            if (localStorageService != null && orderItemView != null)
            {
                try
                {
                    var serializedCartItems = await localStorageService.GetItemAsync<string>("CartItems");

                    // A missing or empty entry keeps the current orderItemView, which starts as an
                    // empty list.
                    if (!string.IsNullOrEmpty(serializedCartItems))
                    {
                        orderItemView = JsonConvert.DeserializeObject<List<OrderItemViewModel>>(serializedCartItems);
                    } 

                    // The component rerenders whether or not the cart entry existed. A failed read
                    // or invalid JSON throws before this line, and the exception is swallowed.
                    StateHasChanged();
                }
                catch (Exception)
                {
                }
            }
        }

        void CloseModal()
        {
            // Setting "none" hides the overlay through the inline style built in RenderInfoModal.
            // The event callback that called this method triggers the rerender.
            infoModal = "none";
        }
    }
