/*
 * Backs the slide-out mobile menu. OnInitialized builds the fixed list of page entries, and
 * OnInitializedAsync loads the saved region and language through CommonMethodService, then fetches
 * region names in that language. The language and region pickers are dropdowns that close each
 * other, and a pick is passed on to CommonMethodService. OpenPage closes the menu through the
 * parent's DisplayAction, records the active bottom-bar item, then navigates, sending users with
 * no customer id to /auth for entries that need sign-in.
 */
using Blazored.LocalStorage;
using System.Threading;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Models;
using Models.Regions;
using Models.StaticModels;
using ObneRix.Resources;
using ObneRix.Shared.Layouts;
using Models.Helper;
using NorsaNex.Services;
using NorsaNex.Services.IService;
using System.Threading.Tasks;

namespace ObneRix.Shared
{
    [Layout(typeof(EmptyLayout))]

    [Route("/navMenu")]
    public partial class NavMenuMobile
    {
        [Parameter] public bool dislplay { get; set; }
        /// <summary>
        /// Chooses how OpenPage records the active item: false calls changeBottomNavBar, true
        /// writes the item name to local storage.
        /// </summary>
        [Parameter] public bool fromNoBottomNavbarComponent { get; set; }
        /// <summary>
        /// Called with false by navMenuClose so the parent hides the menu; it is invoked with no
        /// null check, so the parent must supply it.
        /// </summary>
        [Parameter] public Action<bool> DisplayAction { get; set; }
        /// <summary>
        /// Invoked with no null check whenever fromNoBottomNavbarComponent is false and the chosen
        /// item has shouldChangeBottomIcons.
        /// </summary>
        [Parameter] public Action<string> changeBottomNavBar { get; set; }


        public bool languageDisplay = false;
        public bool regionDisplay = false;

        [Inject] private List<CultureModel> cultureModel { get; set; }
        [Inject] private NavigationManager navigationManager { get; set; }
        [Inject] private CommonMethodService commonMethods { get; set; }
        [Inject] private ILocalStorageService localStorage { get; set; }
        [Inject] private IMenuService menuService { get; set; }
        [Inject] private IStringLocalizer<Resource> localizer { get; set; }
        /// <summary>
        /// RegionId picks out the highlighted region and sorts it to the top of the region
        /// dropdown.
        /// </summary>
        public savedUserRegionData regionData = new();

        private List<RegionsList> regionsList = new();

        private List<MobileNavBarItems> navBarItems = new List<MobileNavBarItems>();

        private List<CultureModel> cultureModelDisplay = new();
        /// <summary>
        /// Taken from the thread culture when the component is created; the markup matches it to
        /// CultureModel.name and tests StartsWith "en" or "ru", with any other value showing the
        /// Uzbek label.
        /// </summary>
        private string selectedCulture = Thread.CurrentThread.CurrentCulture.Name;
        private string selectedCultureDisplayName = Thread.CurrentThread.CurrentCulture.DisplayName;

        /// <summary>
        /// name is the key given to changeBottomNavBar or stored as the active component, so
        /// several entries share "profile"; authRequired and shouldChangeBottomIcons default to
        /// false.
        /// </summary>
        public class MobileNavBarItems
        {
            public string icon { get; set; }
            public string title { get; set; }
            public string name { get; set; }
            public bool authRequired { get; set; }
            public bool shouldChangeBottomIcons { get; set; }
            public string pageUrl { get; set; }
        }
        protected override void OnInitialized()
        {
            // Titles are localized once, here, and the order of these Add calls is the order the
            // buttons appear.
            navBarItems.Add(new MobileNavBarItems { icon = "/assets/images/profile_icon.svg", title = localizer["Profile"], pageUrl = "/account/profile", authRequired = true, shouldChangeBottomIcons = true, name = "profile" });
            navBarItems.Add(new MobileNavBarItems { icon = "/assets/images/menu_icon.svg", title = localizer["Menu"], pageUrl = "/Home", shouldChangeBottomIcons = true, name = "menu" });
            navBarItems.Add(new MobileNavBarItems { icon = "/assets/images/cart_icon_tav.svg", title = localizer["Cart"], pageUrl = "/account/cart", shouldChangeBottomIcons = true, name = "cart" });
            navBarItems.Add(new MobileNavBarItems { icon = "/assets/images/favaorites_icon.svg", title = localizer["Favorites"], pageUrl = "/account/favorites", authRequired = true, shouldChangeBottomIcons = true, name = "favorites" });
            navBarItems.Add(new MobileNavBarItems { icon = "/assets/images/history_icon.svg", title = localizer["History of orders"], pageUrl = "/order-history", authRequired = true, shouldChangeBottomIcons = true, name = "profile" });
            navBarItems.Add(new MobileNavBarItems { icon = "/assets/images/location_icon_profile.svg", title = localizer["My addresses"], pageUrl = "/my-addresses", authRequired = true, shouldChangeBottomIcons = true, name = "profile" });
            navBarItems.Add(new MobileNavBarItems { icon = "/assets/images/branchesIcon.svg", title = localizer["Branches"], pageUrl = "/branchesMobile" });
            navBarItems.Add(new MobileNavBarItems { icon = "/assets/images/aboutUsIcon.svg", title = localizer["About us"], pageUrl = "/aboutMobile" });
            navBarItems.Add(new MobileNavBarItems { icon = "/assets/images/phoneIcon.svg", title = localizer["Contacts"], pageUrl = "contactsMobile" });
        }
        protected override async Task OnInitializedAsync()
        {
            regionData = await commonMethods.GetUserRegion();
            var _selectedCulture = await commonMethods.GetUserLanguage();

            // Falls back to language id 2 when GetUserLanguage returns null.
            regionsList = await menuService.GetRegionsListInChosenLanguage(_selectedCulture?.id ?? 2);
            // OrderBy on a bool puts the selected culture last, since false sorts before true:
            // with en, ru, uz and ru selected this gives en, uz, ru, and the markup's
            // OrderByDescending then shows ru, en, uz.
            cultureModelDisplay = cultureModel.OrderBy(o => o.name == selectedCulture).ToList();


        }

        public void RequestRegionChange(RegionsList regions)
        {
            commonMethods.requestRegionChange(regions);

        }
        public void RequestCultureChange(string culture)
        {
            commonMethods.RequestCultureChange(culture);
        }

        private void OpenLanguage()
        {
            // Toggling one dropdown always closes the other, so at most one is open.
            languageDisplay = !languageDisplay;
            regionDisplay = false;
            StateHasChanged();
        }
        private void openRegion()
        {
            regionDisplay = !regionDisplay;
            languageDisplay = false;
            StateHasChanged();
        }

        private async Task OpenPage(MobileNavBarItems navBarItems)
        {
            // Closes the menu before any await, so it hides even when getCustomerId is still
            // pending.
            navMenuClose();
            if (!fromNoBottomNavbarComponent)
            {
                if (navBarItems.shouldChangeBottomIcons)
                {

                    changeBottomNavBar((navBarItems.name));
                }
            }
            else
            {
                if (localStorage != null)
                {
                    // Stores the item name under the ActiveComponent key in place of calling
                    // changeBottomNavBar.
                    localStorage?.SetItemAsync(localStorageKeys.ActiveComponent, navBarItems.name);
                }

            }

            if (navBarItems.authRequired)
            {
                // Only entries with authRequired wait for this lookup; other entries navigate at
                // once.
                var (hasCustomerId, isGuest) = await commonMethods.getCustomerId();

                if (!hasCustomerId)
                {
                    // forceLoad and replace are both false, so this routes inside the app and adds
                    // a history entry; the requested page is not visited.
                    navigationManager.NavigateTo("/auth", false, false);
                    return;
                }
                navigationManager.NavigateTo(navBarItems.pageUrl, false, false);
            }
            else
                navigationManager.NavigateTo(navBarItems.pageUrl, false, false);

        }
        /// <summary>
        /// Resets both dropdowns so the menu opens collapsed the next time.
        /// </summary>
        private void navMenuClose()
        {
            languageDisplay = false;
            regionDisplay = false;
            dislplay = false;
            DisplayAction(false);
            StateHasChanged();
        }
    }
}
