/*
 * Renders two map and region widgets: a static block of zoom-in and zoom-out buttons, and a modal
 * that first asks the user whether a given region is theirs. Yes runs the parent's YesOnClick and
 * hides the modal, while No loads the region list for the user's language and switches the modal
 * into a picker. Picking a list item only records the choice; the picker's Yes button then writes
 * regionData to local storage under localStorageKeys.userRegionData and reloads the current page.
 * NoClicked, regionData and userLang carry state between these steps, and nothing sets NoClicked
 * back to false.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Models.Helper;
using Models.Regions;
using Models.StaticModels;
using NorsaNex.Services.IService;
using NorsaNex.Services;
using Microsoft.Extensions.Localization;
using ObneRix.Resources;
using Models;
using System;
using Blazored.LocalStorage;

namespace ObneRix.Shared.ComonPages
{
    /// <summary>
    /// Markup only, with no click handlers; the two buttons and the divider are identified solely
    /// by their ids.
    /// </summary>
    public class _zoomContollerButtons : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div id=\"custom-zoom-container\" class=\"card-shadow\"><div id=\"zoom-in-button\" class=\"zoom-button\">+</div>\n    <div id=\"divider\"></div>\n    <div id=\"zoom-out-button\" class=\"zoom-button\">-</div></div>");
        }
    }

    /// <summary>
    /// Visivblity only toggles CSS display between flex and none, so the modal's markup stays in
    /// the DOM while it is hidden.
    /// </summary>
    public class _bigModal : ComponentBase
    {
        /// <summary>
        /// False shows the question view with No and Yes buttons; NoButtonClickMethod sets it true,
        /// which switches the modal to the region picker.
        /// </summary>
        private bool NoClicked;
        /// <summary>
        /// Filled by ChangeRegion. ConirmRegion replaces any name or id that is still null with
        /// defaults before storing it.
        /// </summary>
        private savedUserRegionData regionData = new savedUserRegionData();
        /// <summary>
        /// Replaced by the result of GetUserLanguage in NoButtonClickMethod and may become null,
        /// which ConirmRegion checks for.
        /// </summary>
        private CultureModel userLang = new CultureModel();

        [Inject]
        private ILocalStorageService? localStorageService { get; set; }
        [Inject]
        private NavigationManager navigationManager { get; set; }
        [Inject]
        public CommonMethodService commonMethodService { get; set; }
        [Inject]
        private IMenuService menuService { get; set; }
        [Inject]
        private IStringLocalizer<Resource> localizer { get; set; }
        [Parameter]
        public string Title { get; set; }
        [Parameter]
        public bool Visivblity { get; set; }
        [Parameter]
        public string? regionName { get; set; }
        [Parameter]
        public Action? NoOnClick { get; set; }
        /// <summary>
        /// Called by the question view's Yes button before the modal hides itself.
        /// </summary>
        [Parameter]
        public Action? YesOnClick { get; set; }

        /// <summary>
        /// Regions in the user's language; the list stays empty until No is clicked, so the
        /// picker's radio inputs and list items render nothing before then.
        /// </summary>
        public List<RegionsList> userLanguageRegion { get; set; } = new List<RegionsList>();

        /// <summary>
        /// The outer div's visibility follows Visivblity, and the body then branches on NoClicked.
        /// Inside the foreach loops the same sequence numbers repeat for every region, and no keys
        /// are set.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "modal-background space-padding");
            builder.AddAttribute(2, "id", "authModal");
            builder.AddAttribute(3, "style", "display:" + (Visivblity ? "flex" : "none") + "; z-index:10");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "modal-reg");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "modal-header");
            builder.OpenElement(8, "span");
            builder.AddAttribute(9, "style", "font-weight:700; font-size:24px;");
            builder.AddContent(10, Title);
            builder.CloseElement();
            builder.CloseElement();

            // Picker view: a details/summary dropdown whose summary shows the current regionName,
            // with the selectable list beneath it.
            if (NoClicked)
            {
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "modal-body");
                builder.AddAttribute(13, "style", "padding-bottom:120px; padding: 15px; z-index: 23;");
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "style", "display:flex; flex-direction:column; row-gap:15px; padding-bottom:150px");
                builder.OpenElement(16, "span");
                builder.AddAttribute(17, "class", "fon-size-16px-red-400");
                builder.AddContent(18, localizer["Your region is"]);
                builder.CloseElement();

                builder.OpenElement(19, "details");
                builder.AddAttribute(20, "class", "custom-select card-shadow");
                builder.AddAttribute(21, "style", "z-index: 23; color: black; box-shadow: 0px 0px 20px rgba(0, 0, 0, 0.1); border-radius: 8px;");
                builder.OpenElement(22, "summary");
                builder.AddAttribute(23, "style", "height: 50px; display: flex; align-items: center");
                builder.AddAttribute(24, "class", "radios");
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "style", "display:flex; flex-direction:row; column-gap:15px; padding: 0px 10px;");
                builder.OpenElement(27, "span");
                builder.AddAttribute(28, "class", "lang-title");
                builder.AddContent(29, regionName);
                builder.CloseElement();
                builder.CloseElement();
                // Adds one radio input per region, all sharing the name item so the browser keeps
                // at most one checked; each takes its id and title from the region.
                foreach (var region in userLanguageRegion)
                {
                    builder.OpenElement(30, "input");
                    builder.AddAttribute(31, "class", "lang-option");
                    builder.AddAttribute(32, "type", "radio");
                    builder.AddAttribute(33, "name", "item");
                    builder.AddAttribute(34, "id", region.id);
                    builder.AddAttribute(35, "title", region.name);
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.OpenElement(36, "ul");
                builder.AddAttribute(37, "class", "list no-scrollbar card-shadow");
                // Each list item calls ChangeRegion with the region captured for it. The entry
                // whose name equals regionName gets a red tint, so after a click and the re-render
                // that follows, the highlight moves to the chosen region.
                foreach (var item in userLanguageRegion)
                {
                    builder.OpenElement(38, "li");
                    builder.AddAttribute(39, "onclick", EventCallback.Factory.Create(this, () => ChangeRegion(item)));
                    builder.AddAttribute(40, "style", "padding:0px 10px; " + (regionName == item.name ? "background-color:#E52D2B1A; color:#E52D2B;" : ""));
                    builder.OpenElement(41, "div");
                    builder.AddAttribute(42, "style", "display:flex; flex-direction:row; column-gap:15px; padding:8px 0px;");
                    builder.OpenElement(43, "span");
                    builder.AddAttribute(44, "class", "labal-lang lang-option-label");
                    builder.AddAttribute(45, "style", "padding:0px 10px; " + (regionName == item.name ? "color:#E52D2B" : "") + ";");
                    builder.AddAttribute(46, "for", item.id);
                    builder.AddContent(47, item.name);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(48, "div");
                builder.AddAttribute(49, "class", "modal-footer");
                builder.OpenElement(50, "button");
                // Confirms whatever ChangeRegion recorded, or the defaults when nothing was
                // picked.
                builder.AddAttribute(51, "onclick", EventCallback.Factory.Create(this, () => ConirmRegion()));
                builder.AddAttribute(52, "style", "background-color:#E52D2B");
                builder.AddAttribute(53, "class", "red-button full-width");
                builder.AddContent(54, localizer["Yes"]);
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // Question view: shows regionName both as text and in a disabled input, followed
                // by No and Yes buttons.
                builder.OpenElement(55, "div");
                builder.AddAttribute(56, "class", "modal-body");
                builder.AddAttribute(57, "style", "padding-bottom:120px;");
                builder.OpenElement(58, "div");
                builder.AddAttribute(59, "style", "display:flex; flex-direction:column; row-gap:15px;");
                builder.OpenElement(60, "div");
                builder.AddAttribute(61, "style", "display:flex;");
                builder.OpenElement(62, "span");
                builder.AddAttribute(63, "class", "fon-size-16px-red-400");
                builder.AddAttribute(64, "style", "padding-right:5px;");
                builder.AddContent(65, localizer["Your region is"]);
                builder.CloseElement();
                builder.OpenElement(66, "div");
                builder.AddAttribute(67, "style", "display:flex;");
                builder.AddAttribute(68, "class", "fon-size-16px-red-400");
                builder.OpenElement(69, "span");
                builder.AddContent(70, regionName);
                builder.CloseElement();
                builder.AddContent(71, " ");
                builder.OpenElement(72, "span");
                builder.AddContent(73, localizer["isYourRegionQeastion"]);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(74, "div");
                builder.OpenElement(75, "input");
                // Attributes added without a value render as present boolean attributes.
                builder.AddAttribute(76, "disabled");
                builder.AddAttribute(77, "autofocus");
                builder.AddAttribute(78, "class", "card-shadow input-text");
                builder.AddAttribute(79, "type", "text");
                builder.AddAttribute(80, "style", "color:black");
                builder.AddAttribute(81, "value", regionName);
                builder.AddAttribute(82, "maxlength", "30");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(83, "div");
                builder.AddAttribute(84, "class", "modal-footer");
                builder.OpenElement(85, "button");
                builder.AddAttribute(86, "onclick", EventCallback.Factory.Create(this, () => NoButtonClickMethod()));
                builder.AddAttribute(87, "style", "background-color:#9F9F9F");
                builder.AddAttribute(88, "class", "red-button full-width");
                builder.AddContent(89, localizer["No"]);
                builder.CloseElement();
                builder.OpenElement(90, "button");
                builder.AddAttribute(91, "onclick", EventCallback.Factory.Create(this, () => YesButtonOnClickMethod()));
                builder.AddAttribute(92, "style", "background-color:#E52D2B");
                builder.AddAttribute(93, "class", "red-button full-width");
                builder.AddContent(94, localizer["Yes"]);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Runs the parent callback first, then sets Visivblity false; the modal hides in the
        /// re-render that the event callback triggers after this handler returns.
        /// </summary>
        public void YesButtonOnClickMethod()
        {
            YesOnClick?.Invoke();
            Visivblity = false;
        }
        /// <summary>
        /// Chooses the list argument from the culture name: uz-UZ passes 1, en-US passes 3, and
        /// ru-RU, any other culture or a null language pass 2. Because this handler is async void,
        /// the render triggered by the click happens at its first await, before the list arrives,
        /// so StateHasChanged is called explicitly once NoClicked is set.
        /// </summary>
        public async void NoButtonClickMethod()
        {
            userLang = await commonMethodService.GetUserLanguage();
            if (userLang != null)
            {
                if (userLang.name == "ru-RU")
                {
                    userLanguageRegion = await menuService.GetRegionsListInChosenLanguage(2);
                }
                else if (userLang.name == "uz-UZ")
                {
                    userLanguageRegion = await menuService.GetRegionsListInChosenLanguage(1);
                }
                else if (userLang.name == "en-US")
                {
                    userLanguageRegion = await menuService.GetRegionsListInChosenLanguage(3);
                }
                else
                {
                    userLanguageRegion = await menuService.GetRegionsListInChosenLanguage(2);
                }
            }
            else
            {
                userLanguageRegion = await menuService.GetRegionsListInChosenLanguage(2);
            }
            NoClicked = true;
            StateHasChanged();
        }
        /// <summary>
        /// Records the pick in two places: regionName drives the summary text and the highlight,
        /// and regionData is what later gets stored. Nothing is saved until ConirmRegion runs.
        /// </summary>
        public void ChangeRegion(RegionsList region)
        { 
            regionName = region.name;
            regionData.RegionName = region.name;
            regionData.RegionId = region.id;
        }
        /// <summary>
        /// Example: a uz-UZ user who presses Yes without picking a region stores the name Toshkent
        /// and id 0, while a picked region keeps its own name and id. NavigateTo with forceLoad
        /// true then reloads the current address from the server instead of routing inside the
        /// running app.
        /// </summary>
        public async Task ConirmRegion()
        {
            if(regionData != null)
            {
                string tashkentName = "Ташкент";
                if(userLang != null)
                {
                   // Fallback name per culture: uz-UZ and en-US each get their own spelling, and
                   // any other culture, including a null name, keeps the Cyrillic default.
                   tashkentName = userLang.name == "uz-UZ" ? "Toshkent" : userLang.name == "en-US" ? "Tashkent" : "Ташкент";
                }
                regionData.RegionName = regionData.RegionName ?? tashkentName;
                regionData.RegionId = regionData.RegionId ?? 0;
                await localStorageService.SetItemAsync(localStorageKeys.userRegionData, regionData);
                Visivblity = false;
                navigationManager?.NavigateTo(navigationManager.Uri, true);
            }
        }
    }
}
