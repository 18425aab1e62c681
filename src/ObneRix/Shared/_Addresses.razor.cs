/*
 * Lists the signed-in customer's saved addresses. Initialization first shows a loading image and
 * sends a localized title to the parent. It then reads the stored customer id, loads the
 * customer's details through the customer service and renders one card per address, or the
 * empty-addresses component when there are none. If the service returns no details for the stored
 * id, the id is removed and the page is reloaded.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Models;
using Models.Costumer;
using NorsaNex.Services.IService;
using ObneRix.Resources;

namespace ObneRix.Shared;

public class _Addresses : ComponentBase
{
    [Inject]
    private ILocalStorageService localStorageService { get; set; }
    [Inject]
    private ICostumerService costumerService { get; set; }
    [Inject]
    private IStringLocalizer<Resource> localizer { get; set; }
    [Inject]
    private NavigationManager navigationManager { get; set; }
    /// <summary>
    /// Receives the localized title for the parent page; may be null.
    /// </summary>
    [Parameter]
    public Action<string>? title { get; set; }
    private CustomerDetails customerDetails { get; set; } = new CustomerDetails();
    private bool _loading { get; set; }
    private Error error;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "main-wrapper-menu-right-product ");
        builder.AddAttribute(2, "b-qyq0nlff0s");
        // Three states: loading, at least one address, or neither; a null details object or a null
        // list counts as none.
        if (_loading)
        {
            builder.AddMarkupContent(3, "<div style=\"width: 100%;\n                    display: flex;\n                    justify-content: center;\n                    align-items: center;\n                    grid-column-start: 1;\n                    grid-column-end: 10;\" b-qyq0nlff0s><img src=\"/assets/gifs/loading_anim.gif\" style=\"object-fit:contain;\" b-qyq0nlff0s></div>");
        }
        else if (customerDetails?.addressList?.Count > 0)
        {
            foreach (AddressList address in customerDetails.addressList)
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "addresses-wrapper card-shadow");
                builder.AddAttribute(6, "b-qyq0nlff0s");
                builder.OpenElement(7, "span");
                builder.AddAttribute(8, "style", "font-size:16px; font-family:'LightHelvet'; font-weight:700; text-align:left;");
                builder.AddAttribute(9, "b-qyq0nlff0s");
                builder.AddContent(10, address.address);
                builder.CloseElement();
                builder.CloseElement();
            }
        }
        else
        {
            builder.OpenComponent<_EmptyAddresses>(11);
            builder.CloseComponent();
        }
        _infoModal.ShowError(builder, 12, localizer["Information"], error);
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        _loading = true;
        // The title is sent before the data loads, so the parent can show it while the loading
        // image is up.
        title?.Invoke(localizer["Your addresses"]);
        base.OnInitialized();
    }
    protected override async Task OnInitializedAsync()
    {
        customerID customerID = new customerID();
        try
        {
            if (localStorageService != null && costumerService != null)
            {
                customerID =
                    await localStorageService.GetItemAsync<customerID>(localStorageKeys.customerID);
                _loading = true;
                // Without a stored id nothing is fetched and the list stays empty, so the
                // empty-addresses view shows.
                if (customerID?.customerId != null)
                {
                    CustomerDetails customerDetails = await costumerService
                    .getCustomerDetails(customerID?.customerId, 1);
                    this.customerDetails = customerDetails;
                    // When a stored id returns no details, that id is dropped and the current
                    // address is reloaded with forceLoad, restarting the app.
                    if (this.customerDetails == null)
                    {
                        localStorageService?.RemoveItemAsync(localStorageKeys.customerID);
                        navigationManager?.NavigateTo(navigationManager.Uri, forceLoad: true);
                    }
                }


                StateHasChanged();
            }
        }
        catch (Exception ax) { error = Error.From(ax.Message); }
        // Reached after the try block whether it finished or threw, so the loading image is
        // replaced in every case.
        _loading = false;
    }
}
