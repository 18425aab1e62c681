using Microsoft.Extensions.DependencyInjection;
using Models.Costumer;
using Models.Order;
using NorsaNex.Services.IService;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObneRix.Tests;

/// <summary>NorsaNex's services, as Program.cs registers them, against the back-end stand-in.</summary>
public class ServiceTests : AppTest
{
    /// <summary>
    /// Each access resolves the service from the container again rather than caching it in a field.
    /// </summary>
    IMenuService Menu => Services.GetRequiredService<IMenuService>();
    ICostumerService Customers => Services.GetRequiredService<ICostumerService>();
    IHttpRequestsService Http => Services.GetRequiredService<IHttpRequestsService>();

    [Fact]
    public async Task Regions_come_in_the_language_asked_for()
    {
        // After ChangeLanguage(2), the region with id 0 is expected in Cyrillic.
        // GetRegionsListInChosenLanguage(3) must return the same region in English.
        Http.ChangeLanguage(2);
        var regions = await Menu.GetRegionsList(1);
        Assert.Equal("Ташкент", regions.Single(r => r.id == 0).name);
        var english = await Menu.GetRegionsListInChosenLanguage(3);
        Assert.Equal("Tashkent", english.Single(r => r.id == 0).name);
    }

    [Fact]
    public async Task Menu_by_region_and_by_point_share_products_and_the_point_gets_its_branch()
    {
        var regionMenu = await Menu.GetRegionMenu(null, 1, null);
        var pointMenu = await Menu.GetMenu(69.2050, 41.2860, 1, (int)OrderType.Delivery, null, 0);
        // The region menu and a point's menu must list the same product ids in the same order;
        // only the branch and the delivery price differ.
        Assert.Equal(regionMenu.products.Select(p => p.id), pointMenu.products.Select(p => p.id));
        Assert.Equal("b-chilonzor", pointMenu.restaurantId);
        Assert.True(pointMenu.priceOfDelivery > 0);

        // For a pick-up order at a second point the branch changes and no delivery price is
        // charged.
        var pickUp = await Menu.GetMenu(66.9757, 39.6550, 1, (int)OrderType.PickUp, null, 1);
        Assert.Equal("b-registon", pickUp.restaurantId);
        Assert.Equal(0, pickUp.priceOfDelivery);
    }

    [Fact]
    public async Task Menu_errors_reach_the_page_as_the_error_body()
    {
        Http.ChangeLanguage(3);
        // A point outside every delivery area throws, and the message is the back end's JSON error
        // in English.
        var far = await Assert.ThrowsAsync<Exception>(() => Menu.GetMenu(60.0, 45.0, 3, (int)OrderType.Delivery, null, 0));
        Assert.Equal("We do not deliver to this address", Newtonsoft.Json.JsonConvert.DeserializeObject<Models.Error>(far.Message).error);

        // Five in the morning falls outside the 10:00-03:00 delivery window named in the message,
        // so the same point that works at noon is refused.
        Backend.Clock.Fixed = DateTime.Today.AddHours(5);
        try
        {
            var closed = await Assert.ThrowsAsync<Exception>(() => Menu.GetMenu(69.2050, 41.2860, 3, (int)OrderType.Delivery, null, 0));
            Assert.Contains("Working hours for our delivery service: 10:00-03:00", closed.Message);
        }
        finally { Backend.Clock.Fixed = DateTime.Today.AddHours(12); }
    }

    [Fact]
    public async Task A_new_phone_signs_in_and_signs_in_again_as_the_same_customer()
    {
        var id = await SignIn("998901110001", "Aziza");

        // A second SendSMS for a known phone reports hasID and the existing customer id instead of
        // starting a new customer.
        var again = await Customers.SendSMS(new sendSMSModal { phone = "998901110001", language = 3 });
        Assert.True(again.hasID);
        Assert.Equal(id, again.customerId);
        await Customers.confirmSMS(new ConfirmSMS { phone = "998901110001", confirmCode = Backend.Codes["998901110001"], customerId = id, language = 3 });
        await Customers.UpdateCustomer(new CustomerUpdateModal { id = id, phone1 = "998901110001", firstName = "Aziza B", regionId = 0, language = 3 });

        var details = await Customers.getCustomerDetails(id, 3);
        Assert.Equal("Aziza B", details.firstName);
        Assert.Equal("998901110001", details.phone1);
        // An unknown customer id yields null rather than an exception.
        Assert.Null(await Customers.getCustomerDetails("nobody", 3));
    }

    [Fact]
    public async Task A_wrong_code_is_refused_with_an_error_the_page_can_read()
    {
        await Customers.SendSMS(new sendSMSModal { phone = "998901110002", language = 3 });
        var wrong = Backend.Codes["998901110002"] == "0000" ? "1111" : "0000";
        var ex = await Assert.ThrowsAsync<Exception>(() => Customers.confirmSMS(new ConfirmSMS { phone = "998901110002", confirmCode = wrong, language = 3 }));
        // This error body is parsed with System.Text.Json into ErrorBaseModal, while the menu test
        // parsed it with Newtonsoft. Both readings must work.
        Assert.Equal("The code is wrong", System.Text.Json.JsonSerializer.Deserialize<ErrorBaseModal>(ex.Message).error);
    }

    [Fact]
    public async Task Favourites_are_set_and_unset_and_marked_in_the_menu()
    {
        var id = await SignIn("998901110003", "Bobur");
        await Customers.AddRemoveFavorite(new AddRemoveFavoriteModal { customerId = id, productId = "p-cola", isFavorite = true });
        await Customers.AddRemoveFavorite(new AddRemoveFavoriteModal { customerId = id, productId = "p-ayran", isFavorite = true });
        // Order matters: ayran is set and then unset, so only cola should stay marked as a
        // favourite.
        await Customers.AddRemoveFavorite(new AddRemoveFavoriteModal { customerId = id, productId = "p-ayran", isFavorite = false });

        var menu = await Menu.GetRegionMenu(0, 1, id);
        Assert.Equal(new[] { "p-cola" }, menu.products.Where(p => p._isFavorite).Select(p => p.id));
    }

    [Fact]
    public async Task An_order_is_created_listed_with_its_items_and_its_status_moves_on()
    {
        var id = await SignIn("998901110004", "Dilnoza");
        // Latitude and longitude go as strings with a decimal comma. The item price of 1 sent here
        // is not what the back end sums.
        var created = await Customers.CreateOrder(new CreateOrder
        {
            phone1 = "998901110004", contactName = "Dilnoza", latitude = "41,2860", longitude = "69,2050", address = "Узбекистан, Ташкент, Bunyodkor 1",
            paymentTypeId = 0, language = 3,
            order = new OrderData
            {
                customerId = id, regionId = 0, orderTypeId = 0,
                orderItems = new() { new OrderDataItems { productId = "p-classic-wrap", quantity = 2, price = 1 } }
            }
        });

        var list = await Customers.GetOrderHistoryList(id, 3, 0, 5);
        var row = Assert.Single(list);
        Assert.Equal(created.number.ToString(), row.order.number);
        // Two wraps are listed at 52 000, so the back end prices the items itself.
        Assert.Equal("52 000", row.order.sumOfItemsString);
        Assert.Equal("p-classic-wrap", Assert.Single(row.order.orderItems).productId);

        var details = await Customers.GetOrderHistoryDetails(created.number, 3);
        Assert.Equal(OrderStatus.NewOrder, details.statusCode);
        // The items at 52 000 plus the delivery price must make 62 000.
        Assert.Equal(62000, details.priceOfDelivery + details.order.sumOfItems);
        Assert.StartsWith("data:image/jpg;base64,", details.order.orderItems[0].imageBytes);
        // The order's address is added to the customer's address list as its only entry.
        Assert.Equal("Узбекистан, Ташкент, Bunyodkor 1", Assert.Single((await Customers.getCustomerDetails(id, 3)).addressList).address);

        Backend.Clock.Fixed = DateTime.Today.AddHours(12).AddMinutes(30);
        try { Assert.Equal(OrderStatus.deliveredFinish, (await Customers.GetOrderHistoryDetails(created.number, 3)).statusCode); }
        finally { Backend.Clock.Fixed = DateTime.Today.AddHours(12); }
    }

    [Fact]
    public async Task An_order_for_an_unknown_customer_is_refused()
    {
        var ex = await Assert.ThrowsAsync<Exception>(() => Customers.CreateOrder(new CreateOrder
        {
            language = 3,
            order = new OrderData { customerId = "nobody", orderItems = new() { new OrderDataItems { productId = "p-cola", quantity = 1 } } }
        }));
        Assert.Contains("The order is not valid", ex.Message);
    }

    [Fact]
    public async Task Images_come_as_base64_for_any_path()
    {
        var image = await Customers.GetImg("any/path.png");
        Assert.NotEmpty(Convert.FromBase64String(image.imageBytes));
    }

    [Fact]
    public async Task A_stale_token_is_refreshed_after_a_401()
    {
        // An invalid token is planted. The call can only succeed if the service gets a new token
        // after the 401 and retries, which also overwrites the stored token.
        Storage.Items[Models.localStorageKeys.token] = "stale";
        Assert.NotEmpty(await Menu.GetRestaurants());
        Assert.NotEqual("stale", Storage.Items[Models.localStorageKeys.token]);
    }
}
