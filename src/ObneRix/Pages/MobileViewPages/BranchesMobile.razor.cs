/*
 * Renders the mobile branches page from a hand-built render tree: a header with List and Map tabs,
 * then a body that shows a loading image, a map container or one card per restaurant.
 * OnInitializedAsync fills restaurantsList from the menu service while the loading flag keeps the
 * spinner up. The tab handlers flip isMapOpen, which decides which body is drawn. Opening the map
 * first renders the empty map container, then fetches the saved user region and passes the
 * restaurant list and region name to the initBranchesMap script.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Models.Helper;
using Models.Restoraunts;
using Microsoft.JSInterop;
using ObneRix.Resources;
using ObneRix.Shared.Layouts;
using NorsaNex.Services;
using NorsaNex.Services.IService;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;


namespace ObneRix.Pages.MobileViewPages
{
    [Layout(typeof(MobileLayoutNoBottomNavBar))]
    [Route("/branchesMobile")]
    public class BranchesMobile : ComponentBase
    {
        /// <summary>
        /// Every element this component emits carries this attribute, and the literal markup
        /// strings repeat the same name, so the page's scoped styles match them all; changing it
        /// here alone would leave those markup strings out of step.
        /// </summary>
        private const string CssScope = "b-h6puhgtbz8";

        /// <summary>
        /// True from the start of OnInitializedAsync until the list request ends, whether it
        /// succeeded or threw; while set, the body shows only the loading image, ahead of both the
        /// map and the list.
        /// </summary>
        bool loading = false;
        /// <summary>
        /// Chooses between the map body and the list body, and also decides which tab button gets
        /// the red active colours.
        /// </summary>
        bool isMapOpen = false;
        /// <summary>
        /// Replaced by openMap each time the map opens; a null result from the service is passed on
        /// to the map script as a null region name.
        /// </summary>
        public savedUserRegionData regionData = new savedUserRegionData();
        [Inject] IMenuService menuService { get; set; }
        [Inject] private IStringLocalizer<Resource> localizer { get; set; }
        [Inject] IJSRuntime jSRuntime { get; set; }
        [Inject] CommonMethodService commonMethodService { get; set; }

        /// <summary>
        /// Stays null until GetRestaurants returns, and stays null if that call throws or
        /// menuService is missing, in which case the list body is skipped and main-container stays
        /// empty.
        /// </summary>
        public List<ResponseRestaurantsList> restaurantsList { get; set; }

        /// <summary>
        /// Draws the tabs, a fixed 15px spacer and main-container, whose content is picked in
        /// order: loading image first, then the map div, then the branch grid; a null list with
        /// neither flag set yields an empty container.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Regions give RenderTabs and RenderBranch their own sequence-number space, which is
            // why both can start at 0 without clashing with the numbers used here.
            builder.OpenRegion(0);
            RenderTabs(builder);
            builder.CloseRegion();
            builder.AddMarkupContent(1, "\n<div style=\"height:15px;\" b-h6puhgtbz8></div>\n");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "main-container");
            builder.AddAttribute(4, CssScope);
            if (loading)
            {
                builder.AddMarkupContent(5, "<div style=\"width: 100%; display: flex; justify-content: center; align-items: center; grid-column-start:1; grid-column-end:3;\" b-h6puhgtbz8><img src=\"/assets/gifs/loading_anim.gif\" style=\"object-fit:contain;\" b-h6puhgtbz8></div>");
            }
            else if (isMapOpen)
            {
                // Only rendered while isMapOpen is set and loading is clear, so switching back to
                // the list removes this div and anything drawn into it.
                builder.AddMarkupContent(6, "<div style=\"width:100%; height:100vh;\" id=\"branchesMapDiv\" b-h6puhgtbz8></div>");
            }
            else if (restaurantsList != null)
            {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "style", "display:grid; grid-template-columns:repeat(12,1fr); gap:20px 24px;");
                builder.AddAttribute(9, CssScope);
                // Each branch gets its own region at the same sequence 10; with no keys, the diff
                // matches cards by position, so a reordered list updates existing cards in place.
                foreach (var restaurant in restaurantsList)
                {
                    builder.OpenRegion(10);
                    RenderBranch(builder, restaurant);
                    builder.CloseRegion();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            Shared._infoModal.ShowError(builder, 11, localizer["Information"].Value, error);
        }

        private void RenderTabs(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "buttons-container");
            builder.AddAttribute(2, "style", "z-index:2");
            builder.AddAttribute(3, CssScope);
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "style", "display:grid; grid-template-columns:repeat(12,1fr); column-gap:24px; align-items:center;");
            builder.AddAttribute(6, CssScope);
            builder.OpenElement(7, "h1");
            builder.AddAttribute(8, "style", "grid-column-start: 1; grid-column-end: 4; font-weight:700;");
            builder.AddAttribute(9, CssScope);
            builder.AddContent(10, localizer["Branches"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(11, "\n        ");
            builder.OpenElement(12, "button");
            // Handlers created through EventCallback re-render the component after they finish,
            // which is how openBranches takes effect without calling StateHasChanged.
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, openBranches));
            // The active tab is red with white text and the other is light grey with black text;
            // the Map button uses the opposite test, so exactly one tab looks active.
            builder.AddAttribute(14, "style", "background-color: " + (isMapOpen ? "#F0F0F0; color:black" : "#E52D2B; color:white") + ";");
            builder.AddAttribute(15, "class", "red-button-branch");
            builder.AddAttribute(16, CssScope);
            builder.AddContent(17, localizer["List"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(18, "\n\n        ");
            builder.OpenElement(19, "button");
            builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, openMap));
            builder.AddAttribute(21, "style", "background-color: " + (isMapOpen ? "#E52D2B; color:white" : "#F0F0F0; color:black") + ";");
            builder.AddAttribute(22, "class", "white-button-branch");
            builder.AddAttribute(23, CssScope);
            builder.AddContent(24, localizer["Map"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderBranch(RenderTreeBuilder builder, ResponseRestaurantsList restaurant)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "inactive-map-street-or-branch");
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "style", "height:max-content; font-family: LightHelvet;");
            builder.AddAttribute(5, CssScope);
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "style", "display:flex; flex-direction:row; justify-content:space-between;");
            builder.AddAttribute(8, CssScope);
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "style", "display:flex; padding:5px; flex-direction:row; column-gap: 12px; align-items: center; padding:13px;");
            builder.AddAttribute(11, CssScope);
            builder.AddMarkupContent(12, "<span style=\"padding-bottom:7px;\" b-h6puhgtbz8><img class=\"address-icon\" src=\"assets/images/location_icon.svg\" b-h6puhgtbz8></span>\n                                        ");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "style", "flex-direction:column");
            builder.AddAttribute(15, CssScope);
            builder.OpenElement(16, "span");
            builder.AddAttribute(17, "class", "black-16px");
            builder.AddAttribute(18, CssScope);
            builder.AddContent(19, restaurant.name);
            builder.CloseElement();
            builder.AddMarkupContent(20, "<br b-h6puhgtbz8>\n                                            ");
            builder.OpenElement(21, "span");
            builder.AddAttribute(22, "style", "font-weight:400; font-size:13px; color:#9F9F9F; width:max-content; font-family: 'LightHelvet';");
            builder.AddAttribute(23, CssScope);
            builder.AddContent(24, restaurant.address);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(25, "\n                                    ");
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "style", "padding:13px; color:#0085FF; font-size: 13px;");
            builder.AddAttribute(28, CssScope);
            // Every occurrence of hour in the localized sentence is replaced with the closing
            // time, e.g. "Closes at hour" with endOfWorkingHour "22:00" becomes "Closes at 22:00";
            // a null closing time removes the word instead.
            builder.AddContent(29, localizer["The restaurant closes at"].Value.Replace("hour", restaurant.endOfWorkingHour));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(30, "\n                                ");
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "branches-bottom");
            builder.AddAttribute(33, CssScope);
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "style", "display: flex; flex-direction: column;");
            builder.AddAttribute(36, CssScope);
            builder.OpenElement(37, "span");
            builder.AddAttribute(38, "class", "px13greyText-light");
            builder.AddAttribute(39, CssScope);
            builder.AddContent(40, localizer["Schedule"].Value);
            builder.AddContent(41, ":");
            builder.CloseElement();
            builder.AddMarkupContent(42, "\n                                        ");
            builder.OpenElement(43, "span");
            builder.AddAttribute(44, "class", "black-16px");
            builder.AddAttribute(45, CssScope);
            // All branches share the single Mon-Sun label, so each card shows one start and end
            // time for the whole week, e.g. 09:00-22:00.
            builder.AddContent(46, localizer["Mon-Sun"].Value);
            builder.AddContent(47, ": ");
            builder.AddContent(48, restaurant.startOfWorkingHour);
            builder.AddContent(49, "-");
            builder.AddContent(50, restaurant.endOfWorkingHour);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(51, "\n                                    ");
            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "style", "text-align: right; display: flex; width: fit-content; flex-direction: column; align-items: flex-end;");
            builder.AddAttribute(54, CssScope);
            builder.OpenElement(55, "span");
            builder.AddAttribute(56, "class", "px13greyText-light");
            builder.AddAttribute(57, CssScope);
            builder.AddContent(58, localizer["Phone:"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(59, "\n                                        ");
            // The phone number is fixed markup, identical on every card, and is not read from the
            // restaurant.
            builder.AddMarkupContent(60, "<span class=\"black-16px\" b-h6puhgtbz8> +99800 000 00 00</span>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // Set before the first await so the render Blazor performs when initialization yields
            // shows the loading image.
            loading = true;
            try
            {
                // With no menu service the request is skipped and the list stays null.
                if (menuService != null)
                {
                    restaurantsList = await menuService.GetRestaurants();
                    StateHasChanged();
                }
            }
            catch (Exception e)
            {
                error = Models.Error.From(e.Message);
            }
            // Reached whether the request succeeded or threw, so the spinner is cleared in both
            // cases; the following StateHasChanged draws the list or the empty container.
            loading = false;
            StateHasChanged();
        }
        public string address;
        Models.Error error;
        public string lang;
        public string currentUrl;

        /// <summary>
        /// Only clears the flag; the map div is removed by the re-render that follows the click,
        /// and the restaurants are not reloaded.
        /// </summary>
        private void openBranches()
        {
            isMapOpen = false;
        }
        /// <summary>
        /// Shows the map container first, then loads the region and hands the data to the
        /// initBranchesMap script; if any step throws, isMapOpen stays set, so the empty map
        /// container remains on screen, under the error.
        /// </summary>
        private async Task openMap()
        {
            try
            {
                isMapOpen = true;
                // Renders immediately so branchesMapDiv becomes part of the page before the script
                // is invoked; the 200 ms pause gives that render time to reach the DOM.
                StateHasChanged();
                await Task.Delay(200);
                regionData = await commonMethodService.GetUserRegion();
                // The list is serialized as it stands, so after a failed initial load the script
                // receives null.
                await jSRuntime.InvokeVoidAsync("initBranchesMap", restaurantsList, regionData?.RegionName);
            }
            catch (Exception e)
            {
                error = Models.Error.From(e.Message);
            }
        }
    }
}
