/*
 * Runs one user task per test through the rendered pages, with the back end reached through the
 * app's services and its local storage kept in Storage.Items. Helpers prepare state before a page
 * renders: stored order details, cart lines, a signed-in customer, or values set on the shared
 * StateContainer. The helpers then click through the same buttons a user would. Backend.Down names
 * a path that should fail, after which the tests expect "Service Unavailable" in the markup. Where
 * a test must show that something did not happen, it sleeps briefly and then checks storage or the
 * order history.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Models;
using Models.Helper;
using Models.MenuModels;
using Models.Order;
using NorsaNex.Services.IService;
using NorsaNex.StateContainers;
using ObneRix.Pages;
using ObneRix.Shared;
using ObneRix.Shared.Layouts;

namespace ObneRix.Tests;

/// <summary>One test a user task, through the pages as Program.cs joins them, against the back-end stand-in.</summary>
public class PageTests : AppTest
{
    /// <summary>
    /// A confirmed delivery to Bunyodkor 1 with a delivery price of 10000. Storing it lets adding a
    /// product go straight to the cart instead of opening the map first.
    /// </summary>
    static readonly OrderDetailsViewModal Chilonzor = new()
    {
        _isConfirmed = true, address = "Узбекистан, Ташкент, Bunyodkor 1", latitude = 41.2860, longitude = 69.2050,
        orderType = 0, deliveryPrice = 10000, regionId = 0, restaurantId = "b-chilonzor"
    };

    public PageTests()
    {
        // Every getScreenSize call gets 1280 by 900, so pages that ask the script for the screen
        // size render without an unset call.
        JSInterop.Setup<Dictionary<string, int>>("getScreenSize").SetResult(new() { ["width"] = 1280, ["height"] = 900 });
    }

    IRenderedComponent<HomePage> RenderHome()
    {
        var home = Render<HomePage>();
        // Waits for at least one price element, which shows that the menu has loaded.
        home.WaitForAssertion(() => Assert.NotEmpty(home.FindAll(".price-div")), TimeSpan.FromSeconds(10));
        return home;
    }

    [Fact]
    public void First_visit_asks_for_the_region_and_Yes_stores_it()
    {
        // Nothing is stored beforehand, so the layout treats this as a first visit and asks
        // whether the detected region is right.
        var layout = Render<MobileLayout>(p => p.Add(x => x.Body, (RenderFragment)(b => { })));
        layout.WaitForAssertion(() => Assert.Contains("Is this your region?", layout.Markup), TimeSpan.FromSeconds(10));
        // Looks for the Yes button only inside the modal asking about the region, since other
        // modals also have buttons.
        layout.WaitForAssertion(() => layout.FindAll(".modal-reg").First(m => m.TextContent.Contains("Is this your region?"))
            .QuerySelectorAll("button").First(b => b.TextContent.Trim() == "Yes").Click(), TimeSpan.FromSeconds(10));

        WaitFor(() => Stored<savedUserRegionData>(localStorageKeys.userRegionData)?.RegionId == 0);
        // Answering Yes also stores the uz-UZ culture.
        Assert.Equal("uz-UZ", Stored<Models.StaticModels.CultureModel>(localStorageKeys.culture).name);
    }

    [Fact]
    public void Search_shows_matching_cards_or_nothing_found()
    {
        var home = RenderHome();
        // Setting auth to "kola" leaves a single card, KOLA 0,5 L.
        home.Render(p => p.Add(x => x.auth, "kola"));
        home.WaitForAssertion(() => Assert.Equal(new[] { "KOLA 0,5 L" }, home.FindAll(".product-name").Select(e => e.TextContent.Trim())), TimeSpan.FromSeconds(10));

        home.Render(p => p.Add(x => x.auth, "nothing like it"));
        home.WaitForAssertion(() => Assert.Contains("Nothing was found for your request :(", home.Markup), TimeSpan.FromSeconds(10));

        // Setting auth back to null brings back the full menu and hides the not-found message.
        home.Render(p => p.Add(x => x.auth, (string)null));
        home.WaitForAssertion(() =>
        {
            Assert.DoesNotContain("Nothing was found for your request :(", home.Markup);
            Assert.Contains("KLASSIK LAVASH", home.Markup);
        }, TimeSpan.FromSeconds(10));
    }

    [Fact]
    public void Product_details_show_the_product_handed_on_by_the_state_container()
    {
        // The product is set on the container before rendering, because _productDetails reads it
        // from there and has no parameter for it.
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
        // With Chilonzor stored, the first Add puts one line straight into the cart. The "+"
        // button then raises that line's quantity from 1 to 2.
        Click(home, ".price-div");
        WaitFor(() => Stored<List<OrderItemViewModel>>(localStorageKeys.CartItems)?.Count == 1);

        Click(home, ".actions-buttons", e => e.TextContent == "+");
        WaitFor(() => Stored<List<OrderItemViewModel>>(localStorageKeys.CartItems)[0].quantity == 2);
    }

    [Fact]
    public void Add_with_no_location_opens_the_map_first_and_keeps_the_item()
    {
        var home = RenderHome();
        // With no order details stored, Add opens the closable map and parks the item under
        // tempCartItem instead of the cart.
        Click(home, ".price-div");
        WaitFor(() => JSInterop.Invocations["openMapCloseable"].Count == 1);
        Assert.Equal("p-classic-wrap", Stored<OrderItemViewModel>(localStorageKeys.tempCartItem).productId);
        Assert.False(Storage.Items.ContainsKey(localStorageKeys.CartItems));
    }

    [Fact]
    public void Add_on_product_details_with_no_location_puts_the_item_in_the_cart_once_the_location_is_confirmed()
    {
        Services.GetRequiredService<StateContainer>().SetProductDetails(new Product { id = "p-cola", name = "Cola", price = 9000 });
        var details = Render<_productDetails>();
        Click(details, ".red-button");
        WaitFor(() => JSInterop.Invocations["openMapCloseable"].Count == 1);

        // Once the location is stored, rendering home moves the parked item into the cart as its
        // only line.
        Store(localStorageKeys.orderDetails, Chilonzor);
        RenderHome();
        WaitFor(() => Stored<List<OrderItemViewModel>>(localStorageKeys.CartItems)?.SingleOrDefault()?.productId == "p-cola");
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
        // The lang route parameter "ru" stores the ru-RU culture and then navigates to the site
        // root.
        Render<HomePage>(p => p.Add(x => x.lang, "ru"));
        WaitFor(() => Stored<Models.StaticModels.CultureModel>(localStorageKeys.culture)?.name == "ru-RU");
        WaitFor(() => Services.GetRequiredService<NavigationManager>().Uri == "http://localhost/");
    }

    [Fact]
    public void Region_change_stores_the_region_and_clears_cart_and_order_details()
    {
        Store(localStorageKeys.orderDetails, Chilonzor);
        Store(localStorageKeys.CartItems, new[] { new OrderItemViewModel { productId = "p-cola", quantity = 1 } });
        // The region is stored as raw JSON in the shape savedUserRegionData is read from.
        Storage.Items[localStorageKeys.userRegionData] = "{\"RegionId\":0,\"RegionName\":\"Toshkent\"}";
        var layout = Render<MobileLayout>(p => p.Add(x => x.Body, (RenderFragment)(b => { })));
        layout.WaitForAssertion(() => Assert.Equal("Toshkent", layout.Find(".regionIdetfierText").TextContent), TimeSpan.FromSeconds(10));
        // Changing from region 0 to region 1 stores the new region and removes both the order
        // details and the cart, because they belonged to the old region.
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
        // The exit button first asks for confirmation. Only Yes removes the stored customer.
        Click(details, "button", b => b.TextContent.Trim() == "Yes");
        WaitFor(() => !Storage.Items.ContainsKey(localStorageKeys.customerID));
    }

    [Fact]
    public void Mobile_menu_sends_items_that_need_sign_in_to_auth_and_others_to_their_page()
    {
        // The flag and the two callbacks are passed so the menu renders as open. The callbacks do
        // nothing here.
        var menu = Render<NavMenuMobile>(p => p.Add(x => x.dislplay, true).Add(x => x.DisplayAction, _ => { }).Add(x => x.changeBottomNavBar, _ => { }));
        var navigation = Services.GetRequiredService<NavigationManager>();
        // Favorites needs a signed-in customer, so while signed out it leads to /auth. Branches
        // opens its own page.
        Click(menu, "button", b => b.TextContent.Contains("Favorites"));
        WaitFor(() => navigation.Uri.EndsWith("/auth"));
        Click(menu, "button", b => b.TextContent.Contains("Branches"));
        WaitFor(() => navigation.Uri.EndsWith("/branchesMobile"));
    }

    ICostumerService Customers => Services.GetRequiredService<ICostumerService>();

    /// <summary>
    /// Writes cart lines under CartItems, with each line's name set to its product id.
    /// </summary>
    void Cart(params (string id, int quantity, double price)[] lines) =>
        Store(localStorageKeys.CartItems, lines.Select(l => new OrderItemViewModel { productId = l.id, name = l.id, quantity = l.quantity, price = l.price }).ToList());

    [Fact]
    public async Task Cart_shows_its_lines_in_the_stored_language_and_the_total_with_delivery_or_the_empty_cart()
    {
        // Stores the third culture and applies it before rendering, so the cart shows the English
        // name CLASSIC WRAP rather than the id stored as the line's name.
        Store(localStorageKeys.culture, Program.Cultures[2]);
        await Program.UseStoredCulture(Services);
        Store(localStorageKeys.orderDetails, Chilonzor);
        Cart(("p-classic-wrap", 2, 26000));
        var cart = Render<_Cart>();
        cart.WaitForAssertion(() =>
        {
            Assert.Contains("CLASSIC WRAP", cart.Markup);
            Assert.Equal("2", cart.Find(".product-qty").TextContent);
            // The total is 2 × 26000 = 52000 plus Chilonzor's delivery price of 10000, which makes
            // 62 000.
            Assert.Contains("62 000", cart.Find(".red-coninue").TextContent);
        }, TimeSpan.FromSeconds(10));

        // With the stored cart removed, a fresh render must show the empty cart message.
        Storage.Items.Remove(localStorageKeys.CartItems, out _);
        var empty = Render<_Cart>();
        empty.WaitForAssertion(() => Assert.Contains("Your cart is empty :(", empty.Markup), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public void Cart_keeps_its_lines_and_tells_why_when_the_menu_or_an_image_cannot_be_had()
    {
        Store(localStorageKeys.orderDetails, Chilonzor);
        Cart(("p-cola", 2, 9000));
        // Fixes the back end's clock at 05:00, which falls outside the opening hours 10:00-03:00
        // that the cart is expected to show.
        Backend.Clock.Fixed = DateTime.Today.AddHours(5);
        try
        {
            var closed = Render<_Cart>();
            closed.WaitForAssertion(() => Assert.Contains("10:00-03:00", closed.Markup), TimeSpan.FromSeconds(10));
            // While the restaurant is closed the cart and order details stay stored, so nothing is
            // lost.
            Assert.True(Storage.Items.ContainsKey(localStorageKeys.CartItems));
            Assert.True(Storage.Items.ContainsKey(localStorageKeys.orderDetails));
        }
        finally { Backend.Clock.Fixed = DateTime.Today.AddHours(12); }

        // This line has an imagePath, so rendering the cart fetches its image, and that path is
        // the one set to fail.
        Store(localStorageKeys.CartItems, new[] { new OrderItemViewModel { productId = "p-cola", name = "p-cola", quantity = 2, price = 9000, imagePath = "p-cola.png" } });
        Backend.Down = "/images/GetImage";
        var noImage = Render<_Cart>();
        noImage.WaitForAssertion(() => Assert.Contains("Service Unavailable", noImage.Markup), TimeSpan.FromSeconds(10));
    }

    /// <summary>The cart of a signed-in customer with a confirmed address: Checkout, then Confirm in its modal.</summary>
    IRenderedComponent<_Cart> Checkout(params (string id, int quantity, double price)[] lines)
    {
        Store(localStorageKeys.orderDetails, Chilonzor);
        Cart(lines);
        var cart = Render<_Cart>();
        // Checkout is pressed only once the customer details and the menu products have both
        // loaded on the cart.
        WaitFor(() => cart.Instance.customerDetails != null && cart.Instance.menuModal?.products != null);
        Click(cart, ".red-coninue");
        // Confirm in the modal footer sends the order.
        Click(cart, ".modal-footer button", b => b.TextContent.Trim() == "Confirm");
        return cart;
    }

    [Fact]
    public async Task Desktop_checkout_places_the_order_and_tells_its_number()
    {
        var id = await SignIn("998901120002", "Nodira");
        var cart = Checkout(("p-cola", 2, 9000));

        // The list is polled with .Result inside WaitFor until the order appears, and its number
        // is then read for the message check.
        WaitFor(() => Customers.GetOrderHistoryList(id, 3, 0, 5).Result.Count == 1);
        var number = (await Customers.GetOrderHistoryList(id, 3, 0, 5)).Single().order.number;
        cart.WaitForAssertion(() => Assert.Contains($"Your order {number} has been accepted.", cart.Markup), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task Desktop_checkout_refuses_cash_over_the_limit_and_online_without_a_payer_phone()
    {
        var id = await SignIn("998901120003", "Otabek");
        // 10 × 32000 = 320000 before delivery, which is above the 300 000 cash limit.
        var cart = Checkout(("p-beef-wrap", 10, 32000));
        cart.WaitForAssertion(() => Assert.Contains("Cash orders over 300 000 sum are not accepted. Please pay online or call +998 00 555 01 23.", cart.Markup), TimeSpan.FromSeconds(10));

        // Chooses the payment radio with value 3 and types an incomplete payer phone, so Confirm
        // must still not place an order.
        cart.WaitForAssertion(() => cart.Find("input[type=radio][value='3']").Change("3"), TimeSpan.FromSeconds(10));
        cart.WaitForAssertion(() => cart.Find(".mask-input").Input("(90) 12"), TimeSpan.FromSeconds(10));
        Click(cart, ".modal-footer button", b => b.TextContent.Trim() == "Confirm");
        Thread.Sleep(1000);
        // The pause gives any order that was wrongly sent time to arrive before the history is
        // checked as empty.
        Assert.Empty(await Customers.GetOrderHistoryList(id, 3, 0, 5));
    }

    /// <summary>/confirmOrder as the cart hands it on (hamburgers and the total to pay), then its Confirm.</summary>
    IRenderedComponent<ObneRix.Pages.MobileViewPages.ConfirmOrder> ConfirmOnMobile(int hamburgers, double total)
    {
        Store(localStorageKeys.orderDetails, Chilonzor);
        var state = Services.GetRequiredService<StateContainer>();
        // Puts one line of p-hamburger at 24000 each into the container as the cart would. With 1
        // hamburger the total is 24000 + 10000 delivery = 34000.
        state.SetOrderProducts(new CreateOrder { order = new OrderData { orderItems = new() { new OrderDataItems { productId = "p-hamburger", quantity = hamburgers, price = 24000 } } } });
        state.SetTotalAmountToPay(total.ToString());
        state.SetDeliverTotal(total);
        var confirm = Render<ObneRix.Pages.MobileViewPages.ConfirmOrder>();
        // The time input shows that the page has rendered.
        confirm.WaitForAssertion(() => Assert.NotNull(confirm.Find(".input-time")), TimeSpan.FromSeconds(10));
        // A signed-in customer's details must load before Confirm. A guest has no customerID to
        // wait for.
        if (Storage.Items.ContainsKey(localStorageKeys.customerID)) WaitFor(() => confirm.Instance.customerDetails?.id != null);
        Click(confirm, ".red-coninue");
        return confirm;
    }

    [Fact]
    public async Task Mobile_confirm_places_the_order_and_opens_its_status_page()
    {
        var id = await SignIn("998901120004", "Sardor");
        var confirm = ConfirmOnMobile(1, 34000);

        WaitFor(() => Customers.GetOrderHistoryList(id, 3, 0, 5).Result.Count == 1);
        var number = (await Customers.GetOrderHistoryList(id, 3, 0, 5)).Single().order.number;
        // Waits until the accepted message carries this order's number and then closes the message
        // with its × button.
        Click(confirm, "span", e => e.TextContent == "×" && confirm.Markup.Contains($"Your order {number} has been accepted."));
        // Closing the message leads to the status page of the new order.
        WaitFor(() => Services.GetRequiredService<NavigationManager>().Uri.EndsWith($"/order-history/{number}"));
    }

    [Fact]
    public async Task Mobile_confirm_refuses_cash_over_the_limit_and_tells_why_an_order_failed()
    {
        // 16 × 24000 = 384000 plus 10000 delivery gives 394000, above the 300 000 cash limit. This
        // happens before any sign-in.
        var confirm = ConfirmOnMobile(16, 394000);
        confirm.WaitForAssertion(() => Assert.Contains("Cash orders over 300 000 sum are not accepted", confirm.Markup), TimeSpan.FromSeconds(10));

        await SignIn("998901120009", "Shahlo");
        // Signed in and within the limit, the order fails only because the create path is down.
        Backend.Down = "/delivery/Create";
        var failed = ConfirmOnMobile(1, 34000);
        failed.WaitForAssertion(() => Assert.Contains("Service Unavailable", failed.Markup), TimeSpan.FromSeconds(10));
    }

    IRenderedComponent<ObneRix.Pages.MobileViewPages.AuthPage> SendCode(string name, string phone)
    {
        var auth = Render<ObneRix.Pages.MobileViewPages.AuthPage>();
        // Each field is filled inside WaitForAssertion because the form may not have rendered yet.
        auth.WaitForAssertion(() => auth.Find("input[placeholder='Name']").Input(name), TimeSpan.FromSeconds(10));
        auth.WaitForAssertion(() => auth.Find(".mask-input").Input(phone), TimeSpan.FromSeconds(10));
        Click(auth, "button", b => b.TextContent.Trim() == "Confirm");
        return auth;
    }

    void EnterCode(IRenderedComponent<ObneRix.Pages.MobileViewPages.AuthPage> auth, Func<string, string> code, string phone)
    {
        // Backend.Codes holds the code sent to each phone. The code function turns that code into
        // what gets typed, which is either the same code or a wrong one.
        auth.WaitForAssertion(() => auth.Find("#pinInput").Input(code(Backend.Codes[phone])), TimeSpan.FromSeconds(10));
        // KeyUp follows the input, so the page sees the code as typed before Confirm.
        auth.WaitForAssertion(() => auth.Find("#pinInput").KeyUp(), TimeSpan.FromSeconds(10));
        Click(auth, "button", b => b.TextContent.Trim() == "Confirm");
    }

    [Fact]
    public void Sign_in_by_sms_code_stores_the_new_customer()
    {
        var auth = SendCode("Malika", "(90) 111 22 33");
        // The masked input "(90) 111 22 33" becomes the phone key 998901112233 under which the
        // sent code is looked up.
        EnterCode(auth, sent => sent, "998901112233");
        WaitFor(() => Stored<Models.Costumer.customerID>(localStorageKeys.customerID)?.customerId != null);
    }

    [Fact]
    public void Sign_in_refuses_a_short_name_and_a_wrong_code()
    {
        // A two-letter name must not lead to a code being sent.
        SendCode("Al", "(90) 111 22 44");
        // An incomplete phone must not send a code either. The second check rejects any key
        // starting 998901112 with fewer than 12 characters.
        SendCode("Alisher", "(90) 111 2");
        Thread.Sleep(500);
        Assert.False(Backend.Codes.ContainsKey("998901112244"));
        Assert.False(Backend.Codes.Keys.Any(k => k.StartsWith("998901112") && k.Length < 12));

        var auth = SendCode("Alisher", "(90) 111 22 55");
        // Types 1111 if the sent code is 0000 and 0000 otherwise, so the code entered always
        // differs from the one sent.
        EnterCode(auth, sent => sent == "0000" ? "1111" : "0000", "998901112255");
        auth.WaitForAssertion(() => Assert.Contains("Kod noto'g'ri", auth.Markup), TimeSpan.FromSeconds(10));
        Assert.False(Storage.Items.ContainsKey(localStorageKeys.customerID));
    }

    /// <summary>The desktop sign-in modal of Home or Profile: name, phone, Confirm, then the code and the code step's button.</summary>
    static void SignInOnModal<T>(IRenderedComponent<T> page, string phone, string confirmCode) where T : IComponent
    {
        // ":not([id])" skips the name input that has an id and picks the modal's own name input.
        page.WaitForAssertion(() => page.Find(".modal-background input[placeholder='Name']:not([id])").Input("Malika"), TimeSpan.FromSeconds(10));
        // Rebuilds the masked phone from the key. For 998901112277 this gives "(90) 111 22 77".
        page.WaitForAssertion(() => page.FindAll(".modal-background .mask-input").Last().Input($"({phone[3..5]}) {phone[5..8]} {phone[8..10]} {phone[10..]}"), TimeSpan.FromSeconds(10));
        Click(page, ".modal-footer button", b => b.TextContent.Trim() == "Confirm");
        page.WaitForAssertion(() => page.Find("#pinInput").Input(Backend.Codes[phone]), TimeSpan.FromSeconds(10));
        page.WaitForAssertion(() => page.Find("#pinInput").KeyUp(), TimeSpan.FromSeconds(10));
        // The code step's button is labelled differently on each form: "Login" on home and
        // "Confirm" on profile.
        Click(page, ".modal-footer button", b => b.TextContent.Trim() == confirmCode);
    }

    [Fact]
    public void Sign_in_tells_why_a_code_could_not_be_confirmed_on_every_form()
    {
        var auth = SendCode("Malika", "(90) 111 22 66");
        Backend.Down = "/sms/Confirm";
        EnterCode(auth, sent => sent, "998901112266");
        auth.WaitForAssertion(() => Assert.Contains("Service Unavailable", auth.Markup), TimeSpan.FromSeconds(10));

        Backend.Down = null;
        var home = RenderHome();
        // While signed out, the heart opens the sign-in modal on home.
        Click(home, ".heart-icon");
        Backend.Down = "/sms/Confirm";
        SignInOnModal(home, "998901112277", "Login");
        home.WaitForAssertion(() => Assert.Contains("Service Unavailable", home.Markup), TimeSpan.FromSeconds(10));

        Backend.Down = null;
        // Profile is rendered with activeComponent "profile" so that its sign-in modal is shown.
        var profile = Render<Profile>(p => p.Add(x => x.activeComponent, "profile"));
        Backend.Down = "/sms/Confirm";
        SignInOnModal(profile, "998901112288", "Confirm");
        profile.WaitForAssertion(() => Assert.Contains("Service Unavailable", profile.Markup), TimeSpan.FromSeconds(10));
        // None of the three failed confirmations may store a customer.
        Assert.False(Storage.Items.ContainsKey(localStorageKeys.customerID));
    }

    [Fact]
    public async Task A_hearted_product_is_listed_in_favourites()
    {
        var id = await SignIn("998901120005", "Zarina");
        // The favourites read below query region 0, so that region is stored before home renders.
        Storage.Items[localStorageKeys.userRegionData] = "{\"RegionId\":0,\"RegionName\":\"Toshkent\"}";
        var home = RenderHome();
        Click(home, ".heart-icon");
        var menu = Services.GetRequiredService<IMenuService>();
        // Polls the region menu for this customer until some product is marked favourite.
        WaitFor(() => menu.GetRegionMenu(0, 1, id).Result.products.Any(p => p._isFavorite));
        var favorites = Render<_Favorites>();
        favorites.WaitForAssertion(() => Assert.Contains("KLASSIK LAVASH", favorites.Markup), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task A_favourite_unmarked_in_its_overlay_can_still_be_added_to_the_cart()
    {
        var id = await SignIn("998901120010", "Kamola");
        // Marks the product as favourite through the service, so the favourites page starts with
        // one item.
        await Customers.AddRemoveFavorite(new Models.Costumer.AddRemoveFavoriteModal { customerId = id, productId = "p-classic-wrap", isFavorite = true });
        Storage.Items[localStorageKeys.userRegionData] = "{\"RegionId\":0,\"RegionName\":\"Toshkent\"}";
        Store(localStorageKeys.orderDetails, Chilonzor);
        var favorites = Render<_Favorites>();
        Click(favorites, ".product-name");
        // Among the overlay's clickable spans, the one holding a heart image unmarks the
        // favourite.
        Click(favorites, ".modal-map span.cursor-pointer", e => e.QuerySelector("img[src*=heart]") != null);
        // Waits until the unmarking has reached the back end before Add is pressed.
        WaitFor(() => !Services.GetRequiredService<IMenuService>().GetRegionMenu(0, 1, id).Result.products.Any(p => p._isFavorite));
        // Although the product is no longer a favourite, the overlay's Add must still put it in
        // the cart.
        Click(favorites, ".modal-map .red-button");
        WaitFor(() => Stored<List<OrderItemViewModel>>(localStorageKeys.CartItems)?.SingleOrDefault()?.productId == "p-classic-wrap");
    }

    [Fact]
    public void A_heart_while_logged_out_asks_to_sign_in_first()
    {
        var home = RenderHome();
        Click(home, ".heart-icon");
        home.WaitForAssertion(() => Assert.Contains("Your phone number", home.Markup), TimeSpan.FromSeconds(10));
        // The hearted product's id is kept on the state container, ready for after sign-in.
        Assert.Equal("p-classic-wrap", Services.GetRequiredService<StateContainer>().tempProductIdToAddFavList);
    }

    static void EditProfile(IRenderedComponent<_ProfileDetails> details, string name)
    {
        details.WaitForAssertion(() => details.Find("#userNameInProfile").Input(name), TimeSpan.FromSeconds(10));
        Click(details, "button", b => b.TextContent.Trim() == "Update");
    }

    [Fact]
    public async Task Profile_edit_refuses_a_short_name_then_saves_the_corrected_one_with_the_old_phone()
    {
        var id = await SignIn("998901120006", "Umid");
        var details = Render<_ProfileDetails>();
        Click(details, "button", b => b.TextContent.Trim() == "Edit data");
        // A two-letter name is refused. After a second the stored first name is still the old one.
        EditProfile(details, "Um");
        Thread.Sleep(1000);
        Assert.Equal("Umid", (await Customers.getCustomerDetails(id, 3)).firstName);

        EditProfile(details, "Umidjon");
        WaitFor(() => Customers.getCustomerDetails(id, 3).Result.firstName == "Umidjon");
        // The phone1 value is unchanged. It starts with 998, so a code key starting 998998 would
        // mean that prefix had been added twice.
        Assert.Equal("998901120006", (await Customers.getCustomerDetails(id, 3)).phone1);
        Assert.DoesNotContain(Backend.Codes.Keys, k => k.StartsWith("998998"));

        // Edit data is pressed again because the earlier Update closed the editing form.
        Backend.Down = "/customers/Update";
        Click(details, "button", b => b.TextContent.Trim() == "Edit data");
        EditProfile(details, "Umid Aka");
        details.WaitForAssertion(() => Assert.Contains("Service Unavailable", details.Markup), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task Saved_addresses_list_the_addresses_of_orders_or_say_there_are_none()
    {
        // This first render happens while signed out, before SignIn.
        var empty = Render<_Addresses>();
        await SignIn("998901120007", "Lola");
        var none = Render<_Addresses>();
        // A signed-in customer with no orders gets the no-addresses message.
        none.WaitForAssertion(() => Assert.Contains("Sorry, you don't have any saved addresses yet.", none.Markup), TimeSpan.FromSeconds(10));

        var id = Stored<Models.Costumer.customerID>(localStorageKeys.customerID).customerId;
        // The customer id is read back from storage, and an order is placed so its address becomes
        // a saved address.
        await PlaceOrder(id, "Узбекистан, Ташкент, Navoiy 5");
        var addresses = Render<_Addresses>();
        addresses.WaitForAssertion(() => Assert.Contains("Узбекистан, Ташкент, Navoiy 5", addresses.Markup), TimeSpan.FromSeconds(10));

        Backend.Down = "/customers/Get";
        var failed = Render<_Addresses>();
        failed.WaitForAssertion(() => Assert.Contains("Service Unavailable", failed.Markup), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task Order_history_lists_orders_and_shows_one_with_its_items_and_sums()
    {
        var guest = Render<_OrderHistory>();
        // A guest with no orders sees the empty-history message.
        guest.WaitForAssertion(() => Assert.Contains("Alas, you haven't ordered anything yet.", guest.Markup), TimeSpan.FromSeconds(10));
        var id = await SignIn("998901120008", "Bekzod");
        // Orders two cheeseburgers. PlaceOrder returns the order number that both the list and the
        // details page must show.
        var number = await PlaceOrder(id, "Узбекистан, Ташкент, Chorsu 3", "p-cheeseburger", 2);

        var list = Render<_OrderHistory>();
        list.WaitForAssertion(() => Assert.Contains(number.ToString(), list.Markup), TimeSpan.FromSeconds(10));

        var details = Render<ObneRix.Pages.MobileViewPages.HistoryOfOrders>(p => p.Add(x => x.orderNumber, number.ToString()));
        details.WaitForAssertion(() =>
        {
            Assert.Contains("Узбекистан, Ташкент, Chorsu 3", details.Markup);
            // The details page shows the order's address and the sum 64 000.
            Assert.Contains("64 000", details.Markup);
        }, TimeSpan.FromSeconds(10));

        Backend.Down = "/delivery/List";
        var failed = Render<_OrderHistory>();
        failed.WaitForAssertion(() => Assert.Contains("Service Unavailable", failed.Markup), TimeSpan.FromSeconds(10));
        // Rendered without an order number, the mobile history page also reports the failing list
        // path.
        var failedOnMobile = Render<ObneRix.Pages.MobileViewPages.HistoryOfOrders>();
        failedOnMobile.WaitForAssertion(() => Assert.Contains("Service Unavailable", failedOnMobile.Markup), TimeSpan.FromSeconds(10));
    }
}
