using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Models;
using Models.Helper;
using Models.MenuModels;
using Models.Order;
using NorsaNex.StateContainers;
using ObneRix.Pages;
using ObneRix.Shared;
using ObneRix.Shared.Layouts;

namespace ObneRix.Tests;

/// <summary>One test a job of jobs.md, through the pages as Program.cs joins them, against the back-end stand-in.</summary>
public class JobTests : AppTest
{
    static readonly OrderDetailsViewModal Chilonzor = new()
    {
        _isConfirmed = true, address = "Узбекистан, Ташкент, Bunyodkor 1", latitude = 41.2860, longitude = 69.2050,
        orderType = 0, deliveryPrice = 10000, regionId = 0, restaurantId = "b-chilonzor"
    };

    public JobTests()
    {
        JSInterop.Setup<Dictionary<string, int>>("getScreenSize").SetResult(new() { ["width"] = 1280, ["height"] = 900 });
    }

    IRenderedComponent<HomePage> RenderHome()
    {
        var home = Render<HomePage>();
        home.WaitForAssertion(() => Assert.NotEmpty(home.FindAll(".price-div")), TimeSpan.FromSeconds(10));
        return home;
    }

    /// <summary>Clicks once the page has settled: its async handlers may re-render it between finding and clicking.</summary>
    static void Click<T>(IRenderedComponent<T> cut, string selector, Func<AngleSharp.Dom.IElement, bool> which = null) where T : IComponent =>
        cut.WaitForAssertion(() => cut.FindAll(selector).First(which ?? (_ => true)).Click(), TimeSpan.FromSeconds(10));

    [Fact]
    public void First_visit_asks_for_the_region_and_Yes_stores_it()
    {
        var layout = Render<MobileLayout>(p => p.Add(x => x.Body, (RenderFragment)(b => { })));
        layout.WaitForAssertion(() => Assert.Contains("Is this your region?", layout.Markup), TimeSpan.FromSeconds(10));
        layout.FindAll(".modal-reg").First(m => m.TextContent.Contains("Is this your region?"))
            .QuerySelectorAll("button").First(b => b.TextContent.Trim() == "Yes").Click();

        var region = Stored<savedUserRegionData>(localStorageKeys.userRegionData);
        Assert.Equal(0, region.RegionId);
    }

    [Fact]
    public void Search_shows_matching_cards_or_nothing_found()
    {
        var home = RenderHome();
        home.Render(p => p.Add(x => x.auth, "kola"));
        home.WaitForAssertion(() => Assert.Equal(new[] { "KOLA 0,5 L" }, home.FindAll(".product-name").Select(e => e.TextContent.Trim())));

        home.Render(p => p.Add(x => x.auth, "nothing like it"));
        home.WaitForAssertion(() => Assert.Contains("Nothing was found for your request :(", home.Markup));
    }

    [Fact]
    public void Product_details_show_the_product_handed_on_by_the_state_container()
    {
        Services.GetRequiredService<StateContainer>().SetProductDetails(new Product
        {
            id = "p-cola", name = "Cola", nameUpper = "COLA", description = "Cold fizzy drink", price = 9000, priceStr = "9 000"
        });
        var details = Render<_productDetails>();
        Assert.Contains("Cola", details.Markup);
        Assert.Contains("Cold fizzy drink", details.Markup);
        Assert.Contains("9 000", details.Markup);
    }

    [Fact]
    public void Add_puts_the_product_in_the_cart_and_plus_raises_its_count()
    {
        Store(localStorageKeys.orderDetails, Chilonzor);
        var home = RenderHome();
        Click(home, ".price-div");
        WaitFor(() => Stored<List<OrderItemViewModel>>(localStorageKeys.CartItems)?.Count == 1);

        Click(home, ".actions-buttons", e => e.TextContent == "+");
        WaitFor(() => Stored<List<OrderItemViewModel>>(localStorageKeys.CartItems)[0].quantity == 2);
    }

    [Fact]
    public void Add_with_no_location_opens_the_map_first_and_keeps_the_item()
    {
        var home = RenderHome();
        Click(home, ".price-div");
        WaitFor(() => JSInterop.Invocations["openMapCloseable"].Count == 1);
        Assert.Equal("p-classic-wrap", Stored<OrderItemViewModel>(localStorageKeys.tempCartItem).productId);
        Assert.False(Storage.Items.ContainsKey(localStorageKeys.CartItems));
    }

    [Fact]
    public void Contacts_show_phones_and_telegram()
    {
        var contacts = Render<Contacts>();
        Assert.Contains("tel:+998005550123", contacts.Markup);
        Assert.Contains("https://t.me/norsanex_bot", contacts.Markup);
    }

    [Fact]
    public void About_shows_its_paragraphs()
    {
        var about = Render<AboutUS>();
        Assert.Contains("Hilltop Wraps makes fresh wraps", about.Markup);
    }

    [Fact]
    public void Language_route_stores_the_culture_and_reloads()
    {
        Render<HomePage>(p => p.Add(x => x.lang, "ru"));
        WaitFor(() => Stored<Models.StaticModels.CultureModel>(localStorageKeys.culture)?.name == "ru-RU");
        WaitFor(() => Services.GetRequiredService<NavigationManager>().Uri == "http://localhost/");
    }

    [Fact]
    public void Region_change_stores_the_region_and_clears_cart_and_order_details()
    {
        Store(localStorageKeys.orderDetails, Chilonzor);
        Store(localStorageKeys.CartItems, new[] { new OrderItemViewModel { productId = "p-cola", quantity = 1 } });
        Storage.Items[localStorageKeys.userRegionData] = "{\"RegionId\":0,\"RegionName\":\"Toshkent\"}";
        var layout = Render<MobileLayout>(p => p.Add(x => x.Body, (RenderFragment)(b => { })));
        layout.WaitForAssertion(() => Assert.Equal("Toshkent", layout.Find(".regionIdetfierText").TextContent));
        layout.InvokeAsync(() => layout.Instance.RequestRegionChange(new Models.Regions.RegionsList { id = 1, name = "Samarqand" }));

        WaitFor(() => Stored<savedUserRegionData>(localStorageKeys.userRegionData).RegionId == 1);
        Assert.False(Storage.Items.ContainsKey(localStorageKeys.orderDetails));
        Assert.False(Storage.Items.ContainsKey(localStorageKeys.CartItems));
    }

    [Fact]
    public async Task Log_out_asks_then_forgets_the_customer()
    {
        await SignIn("998901120001", "Jasur");
        var details = Render<_ProfileDetails>();
        Click(details, ".exit-button");
        Click(details, "button", b => b.TextContent.Trim() == "Yes");
        WaitFor(() => !Storage.Items.ContainsKey(localStorageKeys.customerID));
    }

    [Fact]
    public void Mobile_menu_sends_items_that_need_sign_in_to_auth_and_others_to_their_page()
    {
        var menu = Render<NavMenuMobile>(p => p.Add(x => x.dislplay, true).Add(x => x.DisplayAction, _ => { }).Add(x => x.changeBottomNavBar, _ => { }));
        var navigation = Services.GetRequiredService<NavigationManager>();
        Click(menu, "button", b => b.TextContent.Contains("Favorites"));
        WaitFor(() => navigation.Uri.EndsWith("/auth"));
        Click(menu, "button", b => b.TextContent.Contains("Branches"));
        WaitFor(() => navigation.Uri.EndsWith("/branchesMobile"));
    }
}
