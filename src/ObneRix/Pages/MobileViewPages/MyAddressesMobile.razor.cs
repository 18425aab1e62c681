/*
 * Loads the signed-in customer's saved delivery addresses for the mobile addresses page.
 * OnInitialized turns the loading flag on and hands a localized title to the parent through the
 * title callback. OnInitializedAsync then reads the stored customer id, fetches that customer's
 * details and clears the flag, so the markup shows either the address list or the empty notice. If
 * a stored id returns no details, the id is removed and the page reloads.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Models;
using Models.Costumer;
using NorsaNex.Services.IService;
using ObneRix.Resources;
using ObneRix.Shared.Layouts;

namespace ObneRix.Pages.MobileViewPages
{
    [Layout(typeof(MobileLayoutNoBottomNavBar))]

    [Route("/my-addresses")]
    public partial class MyAddressesMobile
    {
        [Inject] private ILocalStorageService localStorageService { get; set; }
        [Inject] private ICostumerService costumerService { get; set; }
        [Inject] private IStringLocalizer<Resource> localizer { get; set; }

        [Inject] private NavigationManager navigationManager { get; set; }
        [Parameter] public Action<string> title { get; set; }


        private bool _loading = false;
        private Models.Error error;

        /// <summary>
        /// Starts as an empty object rather than null, so until details arrive the markup finds no
        /// addressList and falls to the empty notice.
        /// </summary>
        private CustomerDetails customerDetails { get; set; } = new();

        protected override void OnInitialized()
        {
            _loading = true;
            title?.Invoke(localizer["Your addresses"]);
            base.OnInitialized();
        }
        protected override async Task OnInitializedAsync()
        {
            customerID _customerId = new();
            try
            {
                if (localStorageService != null && costumerService != null)
                {

                    _customerId = await localStorageService.GetItemAsync<customerID>(localStorageKeys.customerID);

                    _loading = true;
                    // With no stored id no request is made, and customerDetails stays empty, which
                    // shows the empty notice.
                    if (_customerId?.customerId != null)
                    {
                        var _customoerDetails = await costumerService.getCustomerDetails(_customerId?.customerId, 1);
                        customerDetails = _customoerDetails;

                        if (customerDetails == null)
                        {
                            localStorageService?.RemoveItemAsync(localStorageKeys.customerID);
                            // forceLoad true makes the browser reload the current address instead
                            // of routing inside the running app.
                            navigationManager?.NavigateTo(navigationManager.Uri, true);
                        }
                    }
                    StateHasChanged();
                }
            }
            catch (Exception ex)
            {
                error = Models.Error.From(ex.Message);
            }
            // Placed after the try/catch so it also runs when a call throws; Blazor re-renders
            // once OnInitializedAsync completes, which replaces the loading gif.
            _loading = false;
        }
    }
}
