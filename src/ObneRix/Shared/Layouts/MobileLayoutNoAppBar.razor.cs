/*
 * Lays out a page as a full-height container with the routed page body on top and a four-tab
 * bottom navigation bar below. Which tab is highlighted depends on ActiveComponent, which is
 * compared with the keys menu, favorites, cart and profile. After the first render the component
 * reads the last chosen key from local storage, defaulting to menu, and re-renders. Each tab's
 * click handler writes its own key to the same storage entry and then navigates inside the app to
 * its route, so the key outlasts page changes and reloads.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Models;
using ObneRix.Resources;

namespace ObneRix.Shared.Layouts
{
    /// <summary>
    /// Used as a layout, so routed pages arrive through Body and render inside the flexible area
    /// above the nav bar.
    /// </summary>
    public class MobileLayoutNoAppBar : LayoutComponentBase
    {
        [Inject]
        private NavigationManager? navigationManager { get; set; }

        [Inject]
        private ILocalStorageService localStorageService { get; set; }

        [Inject]
        private IStringLocalizer<Resource> localizer { get; set; }

        /// <summary>
        /// Tab key to highlight; it is overwritten from local storage after the first render, so a
        /// value passed in shows only until then.
        /// </summary>
        [Parameter]
        public string ActiveComponent { get; set; }

        /// <summary>
        /// Sequence numbers are fixed constants tied to source position, which Blazor's diff relies
        /// on to match frames between renders; keep them unique and increasing when adding
        /// elements.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "main-container");
            // Empty spacer rendered before the page body.
            builder.AddMarkupContent(2, "<div style=\"padding-left: 0px; padding-right: 0px; height: max-content;\"></div>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "style", "padding-left: 0px; height:100%; padding-right: 0px; flex: 1; position:relative;");
            // Routed page content fills the remaining height (flex: 1) above the navigation bar.
            builder.AddContent(5, Body);
            builder.CloseElement();

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "style", "z-index:1");
            builder.AddAttribute(8, "class", "full-width");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "buttom-nav-bar-mobile");

            // Each tab is an icon plus a label, and both switch class when ActiveComponent equals
            // this tab's key; that key must match the string the tab's Open method stores, or the
            // highlight never appears.
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "buttom-nav-bar-mobile-item cursor-pointer");
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create(this, OpenHome));
            builder.OpenElement(14, "img");
            builder.AddAttribute(15, "class", ActiveComponent == "menu" ? "active-svg" : "");
            builder.AddAttribute(16, "src", "/assets/images/menu_icon.svg");
            builder.CloseElement();
            builder.OpenElement(17, "span");
            builder.AddAttribute(18, "class", (ActiveComponent == "menu" ? "acitive-string" : "in-active-string") + " select-restrict");
            builder.AddAttribute(19, "style", "user-select: none; touch-action: none;");
            // Label text comes from the localizer's resource keys, so it follows the current
            // culture.
            builder.AddContent(20, localizer["Menu"]);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "buttom-nav-bar-mobile-item cursor-pointer");
            builder.AddAttribute(23, "onclick", EventCallback.Factory.Create(this, OpenFavorites));
            builder.OpenElement(24, "img");
            builder.AddAttribute(25, "class", ActiveComponent == "favorites" ? "active-svg" : "");
            builder.AddAttribute(26, "src", "/assets/images/favaorites_icon.svg");
            builder.CloseElement();
            builder.OpenElement(27, "span");
            builder.AddAttribute(28, "class", (ActiveComponent == "favorites" ? "acitive-string" : "in-active-string") + " select-restrict");
            builder.AddAttribute(29, "style", "user-select: none; touch-action: none;");
            builder.AddContent(30, localizer["Favorites"]);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "buttom-nav-bar-mobile-item cursor-pointer");
            builder.AddAttribute(33, "onclick", EventCallback.Factory.Create(this, OpenCart));
            builder.OpenElement(34, "img");
            builder.AddAttribute(35, "class", ActiveComponent == "cart" ? "active-svg" : "");
            builder.AddAttribute(36, "src", "/assets/images/cart_icon_tav.svg");
            builder.CloseElement();
            builder.OpenElement(37, "span");
            builder.AddAttribute(38, "class", (ActiveComponent == "cart" ? "acitive-string" : "in-active-string") + " select-restrict");
            builder.AddAttribute(39, "style", "user-select: none; touch-action: none;");
            builder.AddContent(40, localizer["Cart"]);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "buttom-nav-bar-mobile-item cursor-pointer");
            builder.AddAttribute(43, "onclick", EventCallback.Factory.Create(this, OpenProfile));
            builder.OpenElement(44, "img");
            builder.AddAttribute(45, "class", ActiveComponent == "profile" ? "active-svg" : "");
            builder.AddAttribute(46, "src", "/assets/images/profile_icon.svg");
            builder.CloseElement();
            builder.OpenElement(47, "span");
            builder.AddAttribute(48, "class", (ActiveComponent == "profile" ? "acitive-string" : "in-active-string") + " select-restrict");
            builder.AddAttribute(49, "style", "user-select: none; touch-action: none;");
            builder.AddContent(50, localizer["Profile"]);
            builder.CloseElement();
            builder.CloseElement();

            // Closes, in order, the nav bar, its z-index wrapper and the main container.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Runs once, after the first paint. A null read, meaning nothing has been stored yet,
        /// falls back to menu. StateHasChanged is needed because assigning a property after
        /// rendering does not trigger a new render by itself.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                var data = await localStorageService.GetItemAsync<string>(localStorageKeys.ActiveComponent);
                ActiveComponent = data ?? "menu";
                StateHasChanged();
            }
        }

        /// <summary>
        /// Stores the key before navigating. NavigateTo with forceLoad false and replace false
        /// routes inside the running app and adds a history entry; the ?. call skips navigation
        /// when navigationManager is null, but the key is still stored.
        /// </summary>
        private void OpenHome()
        {
            localStorageService.SetItemAsync(localStorageKeys.ActiveComponent, "menu");
            navigationManager?.NavigateTo("/Home", false, false);
        }

        private void OpenFavorites()
        {
            localStorageService.SetItemAsync(localStorageKeys.ActiveComponent, "favorites");
            navigationManager?.NavigateTo("/account/favorites", false, false);
        }
        private void OpenCart()
        {
            localStorageService.SetItemAsync(localStorageKeys.ActiveComponent, "cart");
            navigationManager?.NavigateTo("/account/cart", false, false);
        }
        private void OpenProfile()
        {
            localStorageService.SetItemAsync(localStorageKeys.ActiveComponent, "profile");
            navigationManager?.NavigateTo("/account/profile", false, false);
        }
    }
}
