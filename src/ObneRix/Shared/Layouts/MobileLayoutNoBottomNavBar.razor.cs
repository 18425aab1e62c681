/*
 * Wraps each page under a fixed top bar and puts the page Body in a scrolling area below it. The
 * logo sends the user home, the address span asks JavaScript to open a map modal, and the burger
 * icon opens the NavMenuMobile component. On start it reads saved order details from local
 * storage, and the top bar shows the address and whether the order is delivery or pickup, or
 * placeholders when either is missing. The navMenuMobile flag is shared with NavMenuMobile: this
 * layout sets it to open the menu, and the child reports changes back through the DisplayAction
 * callback.
 */
namespace ObneRix.Shared.Layouts
{
    using Blazored.LocalStorage;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.Extensions.Localization;
    using Microsoft.JSInterop;
    using Models;
    using Models.Order;
    using Newtonsoft.Json;
    using ObneRix.Pages.MobileViewPages;
    using ObneRix.Resources;
    using ObneRix.Shared.Modals;
    using System;
    using System.Threading.Tasks;

    public class MobileLayoutNoBottomNavBar : LayoutComponentBase
    {
        [Inject]
        private IJSRuntime jSRuntime { get; set; }
        [Inject]
        private NavigationManager navigationManager {  get; set; }
        [Inject]
        private ILocalStorageService localStorageService { get; set; }
        [Inject]
        private IStringLocalizer<Resource> localizer { get; set; }
        /// <summary>
        /// Set to "menu" when the logo is clicked.
        /// </summary>
        private string ActiveComponent = "menu";
        /// <summary>
        /// Starts as an empty object, so the first render, which happens before OnInitializedAsync
        /// finishes, shows the placeholders.
        /// </summary>
        private OrderDetailsViewModal orderDetailsViewModal = new OrderDetailsViewModal();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Fixed 150px width with ellipsis, so a long street name is cut short instead of
            // widening the bar.
            const string addressStyle = "font-size:12px; font-family:'LightHelvet'; width: 150px; display: inline-block; overflow: hidden; text-overflow: ellipsis; white-space: nowrap;";
            const string orderTypeStyle = "color:red; font-size:12px;";

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "display:flex; width:100%; height:100%; position:relative; flex-direction:column");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "style", "display:flex; flex-direction:column;");

            // Top bar
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "top-nav-bar-mobile");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "style", "width: 80px; height: 32px; overflow: hidden; display: flex; justify-content: center; align-items: center;");
            builder.OpenElement(8, "img");
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenHome));
            builder.AddAttribute(10, "src", "/assets/images/new/logo_3.0.jpg");
            builder.AddAttribute(11, "style", "object-fit: cover; width: inherit;");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(12, "\n            ");

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "style", "display:flex; column-gap:10px");

            // Address and order type
            builder.OpenElement(15, "span");
            // The lambda drops the mouse event arguments because ShowModal takes none.
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => ShowModal()));
            builder.AddAttribute(17, "style", "display:flex; column-gap:10px; text-align:end;");
            builder.AddAttribute(18, "class", "cursor-pointer");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "style", "display:flex;flex-direction:column;");
            builder.OpenElement(21, "div");
            // The address and order-type spans sit inside this div, which is hidden by its style,
            // so only the location icon shows. The elements with the ids deliveryStreet and
            // deliveryText still stay in the DOM.
            builder.AddAttribute(22, "style", "display:none;");

            // The ?. also covers a null model, which the deserializer returns when the stored JSON
            // is the literal null. An empty address string is not null and renders as an empty
            // span.
            if (orderDetailsViewModal?.address == null)
            {
                builder.OpenElement(23, "span");
                builder.AddAttribute(24, "style", addressStyle);
                builder.AddContent(25, localizer["Delivery or takeaway"]);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(26, "span");
                builder.AddAttribute(27, "id", "deliveryStreet");
                builder.AddAttribute(28, "style", addressStyle + " ");
                builder.AddContent(29, orderDetailsViewModal?.address);
                builder.CloseElement();
            }

            // Three cases: null shows a prompt to choose, 0 shows Delivery, and any other value
            // shows Pickup, for example orderType 1.
            if (orderDetailsViewModal?.orderType == null)
            {
                builder.OpenElement(30, "span");
                builder.AddAttribute(31, "style", orderTypeStyle);
                builder.AddAttribute(32, "class", "light-font-family");
                builder.AddContent(33, localizer["Select the type of reception"]);
                builder.CloseElement();
            }
            else if (orderDetailsViewModal.orderType == (int)OrderType.Delivery)
            {
                builder.OpenElement(34, "span");
                builder.AddAttribute(35, "id", "deliveryText");
                builder.AddAttribute(36, "style", orderTypeStyle);
                builder.AddAttribute(37, "class", "light-font-family");
                builder.AddContent(38, localizer["Delivery"]);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(39, "span");
                builder.AddAttribute(40, "style", orderTypeStyle);
                builder.AddAttribute(41, "class", "light-font-family");
                builder.AddContent(42, localizer["Pickup"]);
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(43, "\n                    <img src=\"assets/images/location_icon.svg\">");
            builder.CloseElement();

            builder.AddMarkupContent(44, "\n                ");

            // Menu button
            builder.OpenElement(45, "img");
            builder.AddAttribute(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, openMobileNav));
            builder.AddAttribute(47, "class", "cursor-pointer");
            builder.AddAttribute(48, "src", "assets/images/burgerIcon.svg");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(49, "\n    ");

            // Page content
            builder.OpenElement(50, "div");
            // flex:1 lets the page fill the height under the top bar, and that area scrolls while
            // the bar stays in place.
            builder.AddAttribute(51, "style", "flex: 1;\n    overflow-y: scroll;");
            builder.AddContent(52, Body);
            builder.CloseElement();

            builder.CloseElement();

            builder.AddMarkupContent(53, "\n\n\n\n");

            // Rendered after the layout column closes, so the menu is a sibling of the whole
            // layout, not part of the top bar.
            builder.OpenComponent<NavMenuMobile>(54);
            builder.AddAttribute(55, "fromNoBottomNavbarComponent", true);
            // The child calls this to report its visibility, which keeps navMenuMobile in step
            // with it.
            builder.AddAttribute(56, "DisplayAction", new Action<bool>(NavBarMobileVisiblity));
            builder.AddAttribute(57, "dislplay", navMenuMobile);
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            // A missing or empty entry leaves the default empty model, so the placeholders remain.
            string orderDetails = await localStorageService.GetItemAsync<string>(localStorageKeys.orderDetails);
            if (!string.IsNullOrEmpty(orderDetails))
            {
                // When this task completes, Blazor re-renders the layout and the saved address and
                // order type appear.
                orderDetailsViewModal = JsonConvert.DeserializeObject<OrderDetailsViewModal>(orderDetails);
            }
        }

        private void OpenHome()
        {
            if (localStorageService != null)
            {
                // Stores "menu" under the ActiveComponent key, matching the field set on the next
                // line.
                localStorageService?.SetItemAsync(localStorageKeys.ActiveComponent, "menu");
            }
            ActiveComponent = "menu";
            // forceLoad false keeps the WebAssembly app running and routes on the client, and
            // replace false adds a history entry.
            navigationManager?.NavigateTo("/", forceLoad: false, replace: false);
        }
        private void ShowModal()
        {
            // Calls the page's global JavaScript function invokeMobileLayoutMap by name, passing
            // "mapModalShow".
            jSRuntime?.InvokeVoidAsync("invokeMobileLayoutMap", "mapModalShow");
        }
        /// <summary>
        /// Visibility of the slide-out menu, passed to NavMenuMobile as its dislplay parameter on
        /// each render.
        /// </summary>
        bool navMenuMobile;

        private void openMobileNav()
        {
            // Setting true and re-rendering passes true into NavMenuMobile, which opens the menu.
            navMenuMobile = true;
            this.StateHasChanged();
        }
        private void NavBarMobileVisiblity(bool visiblity)
        {
            // DisplayAction is a plain Action rather than an EventCallback, so this does not
            // trigger a re-render. It only makes sure the next render passes the child's current
            // state instead of a stale true.
            navMenuMobile = visiblity;
        }
    }
}
