/*
 * Renders a customer's order history as a table, as a details view for one chosen order, or as an
 * empty-state component. On initialization it reads the saved customer id from browser local
 * storage and asks the customer service for up to five orders, with a loading flag that shows a
 * spinner until the request ends. Each row's click goes through openOrderdblClick, which measures
 * the time since the previous click; a second click within 500 ms stores the order number, sets
 * _showDetails, and tells the parent through the title and _isDetailsVisible callbacks. The
 * parent's _isCloseDetails, together with _showDetails, decides whether the table or the details
 * component renders.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Models;
using Models.Costumer;
using Models.Helper;
using Newtonsoft.Json;
using ObneRix.Resources;
using NorsaNex.Services;
using NorsaNex.Services.IService;

namespace ObneRix.Shared;

public class _OrderHistory : ComponentBase
{
    [Inject] ICostumerService costumerService { get; set; }
    [Inject] ILocalStorageService localStorageService { get; set; }
    [Inject] CommonMethodService commonMethodService {get;set;}
    /// <summary>
    /// The table keeps rendering while this is true, even after a double click, so the details view
    /// needs the parent to pass false; OnInitializedAsync sets it to true.
    /// </summary>
    [Parameter] public  bool _isCloseDetails { get; set; }
    [Parameter] public Action<string> title { get; set; }
    [Parameter] public Action<bool> _isDetailsVisible { get; set; }
    [Inject] IStringLocalizer<Resource> localizer {get;set;}
    List<OrderHistory> orderHistory { get; set; } = new();
    List<OrderItemHistory> orderItems { get; set; } = new();
    customerID customerID = new();
    /// <summary>
    /// Starts at the DateTime default, so the gap measured on the first click is huge and that
    /// click never counts as a double click.
    /// </summary>
    DateTime lastClickTime;
    /// <summary>
    /// Largest gap in milliseconds between two row clicks for them to count as a double click.
    /// </summary>
    const double  DoubleTapMaxDuration = 500;
    bool loading;
    Error error;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The spinner shows only while loading with nothing fetched yet; once loading is cleared
        // with no orders, the empty-state branch renders instead.
        if (loading && orderHistory?.Count == 0)
        {
            builder.AddMarkupContent(0, "<div style=\"width: 100%; display: flex; justify-content: center; align-items: center;\"><img class=\"full-xy\" src=\"/assets/gifs/loading_anim.gif\" style=\"object-fit:contain;\"></div>");
            return;
        }

        if (orderHistory != null && orderHistory.Count > 0)
        {
            // The table renders unless an order was chosen and the parent has also set
            // _isCloseDetails to false.
            if (!_showDetails || !_isCloseDetails)
            {
                builder.OpenElement(1, "table");
                builder.AddAttribute(2, "class", "full-width");
                builder.AddAttribute(3, "style", "height:fit-content;");

                builder.OpenElement(5, "tr");
                builder.AddAttribute(6, "style", "border-bottom:1px solid #EBEBEB; font-weight:700");
                builder.OpenElement(8, "th");
                builder.AddAttribute(9, "style", "padding:24px; text-align:left;");
                builder.AddContent(11, localizer["Order number"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(12, "\n                ");
                builder.OpenElement(13, "th");
                builder.AddAttribute(14, "style", "text-align:left;");
                builder.AddContent(16, localizer["ProductNames"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(17, "\n                ");
                builder.OpenElement(18, "th");
                builder.AddContent(20, localizer["Summa"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(21, "\n                ");
                builder.OpenElement(22, "th");
                builder.AddContent(24, localizer["Status"].Value);
                builder.CloseElement();
                builder.CloseElement();

                foreach (var item in orderHistory)
                {
                    builder.OpenElement(25, "tr");
                    builder.AddAttribute(26, "style", "border-bottom:1px solid #EBEBEB;");
                    // The foreach variable is scoped to each iteration, so each row's lambda
                    // passes its own order number.
                    builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => openOrderdblClick(item?.order?.number)));

                    builder.OpenElement(29, "td");
                    builder.AddAttribute(30, "style", "text-align:left; padding-left:24px;");
                    builder.AddContent(32, item?.order?.number);
                    builder.CloseElement();
                    builder.AddMarkupContent(33, "\n                    ");

                    builder.OpenElement(34, "td");
                    builder.AddAttribute(35, "style", "text-align:left;");
                    if (item?.order?.orderItems != null)
                    {
                        foreach (var orderItem in item.order.orderItems)
                        {
                            builder.OpenElement(37, "div");
                            builder.AddAttribute(38, "style", "display:flex; flex-direction:column; justify-content:center;");
                            builder.OpenElement(40, "span");
                            builder.AddAttribute(41, "style", "width:fit-content;");
                            builder.AddContent(43, orderItem.productName);
                            // A quantity of 1 or less shows only the product name; for a quantity
                            // of 3 the nested span adds quantityStr after the name.
                            if (orderItem.quantity > 1)
                            {
                                builder.OpenElement(44, "span");
                                builder.AddContent(46, orderItem.quantityStr);
                                builder.CloseElement();
                            }
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                    }
                    builder.CloseElement();
                    builder.AddMarkupContent(47, "\n                    ");

                    builder.OpenElement(48, "td");
                    builder.AddContent(50, item?.order?.sumOfItemsString);
                    builder.CloseElement();
                    builder.AddMarkupContent(51, "\n                    ");

                    builder.OpenElement(52, "td");
                    builder.AddContent(54, item?.statusName);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                return;
            }

            // Reached only when _showDetails is true and _isCloseDetails is false; it receives the
            // number stored by the double click.
            builder.OpenComponent<_OrderHistoryDetails>(55);
            builder.AddAttribute(56, "orderNumber", orderNumber);
            builder.CloseComponent();
            return;
        }

        // Reached when orderHistory is null or empty, including after a failed fetch, in which
        // case error holds the exception message for the error display.
        builder.OpenComponent<_EmptyOrderHistory>(57);
        builder.CloseComponent();
        _infoModal.ShowError(builder, 58, localizer["Information"], error);
    }

    protected override async Task OnInitializedAsync()
    {
        orderHistory = new List<OrderHistory>();
        _isCloseDetails = true;
        loading = true;
        title?.Invoke(localizer["History of orders"]);
        customerID = new customerID();
        try
        {
            // If either service is missing, no request is made and the empty state shows once
            // loading is cleared.
            if ( localStorageService != null && costumerService != null)
            {
                customerID = await localStorageService.GetItemAsync<customerID>(localStorageKeys.customerID);
                if (customerID?.customerId is not null)
                {
                    // Asks for the first page starting at skip 0 with take 5, so at most five
                    // orders are requested; a null result is treated like an empty list when
                    // rendering.
                    var data = await costumerService.GetOrderHistoryList(customerID.customerId,1,skip:0,take:5);
                    orderHistory = data;
                    loading = false;
                }
            }
        }
        catch (Exception ex)
        {
            // Only the message is kept; orderHistory stays the empty list created above, so the
            // empty state renders with this error.
            error = Error.From(ex.Message);
        }
        // Cleared on every path, including when no customer id is stored or the call throws.
        loading = false;
    }

    bool _showDetails;
    string orderNumber;


    void openOrderDetails(string orderNumber)
    {
    }

    public void openOrderdblClick(string orderNumber, bool dblClicked = false)
    {
        DateTime currentTime = DateTime.Now ;
        TimeSpan timeSinceLastClick = currentTime - lastClickTime;
        lastClickTime = currentTime;
        // Clicks at 0 ms and 400 ms give a 400 ms gap, which is at most 500, so the second opens
        // details; a third at 1000 ms measures 600 ms from the second and does not. Passing
        // dblClicked true opens details regardless of timing.
        if (timeSinceLastClick.TotalMilliseconds <= DoubleTapMaxDuration | dblClicked)
        {
            // Double click detected, open modal
            title?.Invoke($"{localizer["Order №"]}{orderNumber}");
            this.orderNumber = orderNumber;
            _showDetails = true;
            // Passes false to the parent so it can hide its own details content while this view
            // shows the order.
            _isDetailsVisible?.Invoke(false);
            // Requests a re-render so the table gives way to the details component, as long as
            // _isCloseDetails is false.
            StateHasChanged();
        }
    }
}
