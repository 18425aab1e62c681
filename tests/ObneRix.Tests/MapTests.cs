/*
 * Drives the map flows of the desktop layout and the mobile pages. Each test calls the component
 * methods that the map script would call, clicks Confirm, and reads the order details the app
 * writes to local storage. Every test starts with a fixed screen size and a stored region with id
 * 0 named Toshkent. After Backend.Down is set to a path, the tests expect "Service Unavailable" in
 * the markup, and setting it back to null lets later steps succeed. Tests that check that nothing
 * was stored sleep for a second first, because there is no event to wait for.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Models.Order;
using Models.Restoraunts;
using Newtonsoft.Json;
using ObneRix.Pages;
using ObneRix.Pages.MobileViewPages;
using ObneRix.Shared;
using ObneRix.Shared.Layouts;

namespace ObneRix.Tests;

/// <summary>The map jobs through the .NET side: the page, the callback the script calls, Confirm, the stored order details.</summary>
public class MapTests : AppTest
{
    /// <summary>
    /// A one-element JSON array in the shape the map search hands to SearchPlacesCallback: a point
    /// in Toshkent whose address the delivery tests expect to find stored.
    /// </summary>
    const string Place = "[{\"id\":\"5d1f0c9e-1a2b-4c3d-8e4f-001122334455\",\"name\":\"Bunyodkor 1\",\"address\":\"Узбекистан, Ташкент, Bunyodkor 1\",\"latitude\":41.2860,\"longitude\":69.2050}]";
    /// <summary>
    /// A branch in region 1, whose coordinates the other-region test also copies into Place, so
    /// that the searched point lands where this branch stands.
    /// </summary>
    static readonly ResponseRestaurantsList Registon = new() { id = "b-registon", name = "Registon", address = "Samarqand, Registon ko'chasi 5", latitude = 39.6550, longitude = 66.9757, regionId = 1 };

    public MapTests()
    {
        // Answers every getScreenSize script call with 1280 by 900, so components that ask for the
        // screen size get a fixed answer instead of failing on an unset call.
        JSInterop.Setup<Dictionary<string, int>>("getScreenSize").SetResult(new() { ["width"] = 1280, ["height"] = 900 });
        // Stores region 0 beforehand, so the layout does not open with the first-visit region
        // question.
        Storage.Items[Models.localStorageKeys.userRegionData] = "{\"RegionId\":0,\"RegionName\":\"Toshkent\"}";
    }

    OrderDetailsViewModal Confirmed()
    {
        // Polls until the stored order details exist and are marked confirmed. It reads them a
        // second time because WaitFor takes only a condition.
        WaitFor(() => Stored<OrderDetailsViewModal>(Models.localStorageKeys.orderDetails)?._isConfirmed == true);
        return Stored<OrderDetailsViewModal>(Models.localStorageKeys.orderDetails);
    }

    IRenderedComponent<MobileLayout> OpenDesktopMap()
    {
        // MobileLayout needs a Body, so an empty fragment is passed. ShowModal then opens the
        // desktop map, and the helper returns once the page has called initYandex.
        var cut = Render<MobileLayout>(p => p.Add(x => x.Body, (RenderFragment)(b => { })));
        cut.InvokeAsync(() => cut.Instance.ShowModal());
        WaitFor(() => JSInterop.Invocations["initYandex"].Count > 0);
        return cut;
    }

    [Fact]
    public void Desktop_delivery_address_picked_on_the_map_is_confirmed_after_a_pickup()
    {
        // Starts from a confirmed pickup (orderType 200 at b-chilonzor). The test then waits for
        // orderType to turn 0, which shows that the delivery choice replaced the pickup rather
        // than being ignored.
        Store(Models.localStorageKeys.orderDetails, new OrderDetailsViewModal { _isConfirmed = true, orderType = 200, restaurantId = "b-chilonzor", regionId = 0 });
        var cut = OpenDesktopMap();
        // The second argument selects the desktop path of SearchPlacesCallback.
        cut.InvokeAsync(() => cut.Instance.SearchPlacesCallback(Place, true));
        Click(cut, "#confirmGeoLocationButton");

        WaitFor(() => Stored<OrderDetailsViewModal>(Models.localStorageKeys.orderDetails).orderType == 0);
        var details = Stored<OrderDetailsViewModal>(Models.localStorageKeys.orderDetails);
        Assert.Equal("Узбекистан, Ташкент, Bunyodkor 1", details.address);
        // restaurantId stays b-chilonzor after the switch, and the expected delivery price and
        // duration come back with the address.
        Assert.Equal("b-chilonzor", details.restaurantId);
        Assert.Equal(10000, details.deliveryPrice);
        Assert.Equal(45, details.deliveryDuration);
    }

    [Fact]
    public void Desktop_delivery_address_in_another_region_offers_to_change_region()
    {
        var cut = OpenDesktopMap();
        // Swaps the city name and both coordinates in Place for Samarqand's, while the stored
        // region is still Toshkent.
        cut.InvokeAsync(() => cut.Instance.SearchPlacesCallback(Place.Replace("Ташкент", "Самарканд").Replace("41.2860", "39.6550").Replace("69.2050", "66.9757"), true));
        Click(cut, "#confirmGeoLocationButton");

        cut.WaitForAssertion(() => Assert.Contains("This address is in Samarqand, but your region is Toshkent", cut.Markup), TimeSpan.FromSeconds(10));
        // Instead of confirming, the app must offer a region change, so no order details may be
        // written.
        Assert.False(Storage.Items.ContainsKey(Models.localStorageKeys.orderDetails));
    }

    [Fact]
    public void Desktop_map_opens_again_after_an_open_that_failed()
    {
        var cut = Render<MobileLayout>(p => p.Add(x => x.Body, (RenderFragment)(b => { })));
        cut.WaitForAssertion(() => Assert.Equal("Toshkent", cut.Find(".regionIdetfierText").TextContent), TimeSpan.FromSeconds(10));
        // Refused is read before the failing open so that the wait below sees a new refusal, not
        // an earlier one.
        var refused = Backend.Refused;
        Backend.Down = "/restaurants";
        cut.InvokeAsync(() => cut.Instance.ShowModal());
        // The open has failed once the refused count rises past the value recorded before
        // ShowModal.
        WaitFor(() => Backend.Refused > refused);

        Backend.Down = null;
        // Each poll calls ShowModal again until initYandex has been called, so the map must open
        // on a later try after the failed one.
        WaitFor(() =>
        {
            cut.InvokeAsync(() => cut.Instance.ShowModal());
            return JSInterop.Invocations["initYandex"].Count > 0;
        });
    }

    [Fact]
    public void Desktop_map_tells_why_a_delivery_address_or_a_branch_could_not_be_confirmed()
    {
        var delivery = OpenDesktopMap();
        delivery.InvokeAsync(() => delivery.Instance.SearchPlacesCallback(Place, true));
        // Only the menu path fails, so the address search works and the failure comes at Confirm.
        Backend.Down = "/menu";
        Click(delivery, "#confirmGeoLocationButton");
        delivery.WaitForAssertion(() => Assert.Contains("Service Unavailable", delivery.Markup), TimeSpan.FromSeconds(10));

        Backend.Down = null;
        var pickup = OpenDesktopMap();
        // The second button in .language-div switches the desktop map to pickup. It sits inside
        // WaitForAssertion because the buttons may not be rendered yet.
        pickup.WaitForAssertion(() => pickup.FindAll(".language-div .button")[1].Click(), TimeSpan.FromSeconds(10));
        // The branch list must be loaded before a branch is chosen.
        pickup.WaitForState(() => pickup.Instance.restaurantsList != null, TimeSpan.FromSeconds(10));
        pickup.InvokeAsync(() => pickup.Instance.getSelectedBranch(Registon));
        Backend.Down = "/menu";
        // Picks the Confirm location button by its red style as well as its text, which tells it
        // apart from other buttons with the same label.
        Click(pickup, "button", b => b.GetAttribute("style")?.Contains("#E52D2B") == true && b.TextContent == "Confirm location");
        pickup.WaitForAssertion(() => Assert.Contains("Service Unavailable", pickup.Markup), TimeSpan.FromSeconds(10));
        // Neither failure may leave order details behind.
        Assert.False(Storage.Items.ContainsKey(Models.localStorageKeys.orderDetails));
    }

    [Fact]
    public void Desktop_pickup_branch_picked_on_the_map_is_confirmed()
    {
        var cut = OpenDesktopMap();
        cut.WaitForAssertion(() => cut.FindAll(".language-div .button")[1].Click(), TimeSpan.FromSeconds(10));
        cut.WaitForState(() => cut.Instance.restaurantsList != null, TimeSpan.FromSeconds(10));
        cut.InvokeAsync(() => cut.Instance.getSelectedBranch(Registon));
        Click(cut, "button", b => b.GetAttribute("style")?.Contains("#E52D2B") == true && b.TextContent == "Confirm location");

        var details = Confirmed();
        Assert.Equal(200, details.orderType);
        Assert.Equal("b-registon", details.restaurantId);
        // A pickup has no delivery charge, so the stored price is 0.
        Assert.Equal(0, details.deliveryPrice);
    }

    [Fact]
    public void Mobile_delivery_address_found_on_ordertype_is_confirmed()
    {
        var cut = Render<OrderTypeChoosePage>();
        // The mobile SearchPlacesCallback takes only the JSON, so no desktop flag is passed.
        cut.InvokeAsync(() => cut.Instance.SearchPlacesCallback(Place));
        // Clicking the found address card selects it before confirmDeliveryPoint is called.
        Click(cut, ".middle-ordertype .card-shadow");
        cut.InvokeAsync(() => cut.Instance.confirmDeliveryPoint());

        var details = Confirmed();
        Assert.Equal(0, details.orderType);
        Assert.Equal("Узбекистан, Ташкент, Bunyodkor 1", details.address);
        Assert.Equal(10000, details.deliveryPrice);
    }

    /// <summary>/mobileMap: the point the script hands on, then entrance, floor and apartment, the comment, and Confirm.</summary>
    IRenderedComponent<_mapInMobile> ConfirmOnMobileMap(string details, string comment, bool point = true)
    {
        var cut = Render<_mapInMobile>();
        // Hands over the point as the map script would: the address text, latitude, longitude and
        // city. When point is false this step is skipped, to check that Confirm does nothing
        // without a point.
        if (point) cut.InvokeAsync(() => cut.Instance.getDeliverCords("Узбекистан, Ташкент, 41.28600, 69.20500", 41.2860, 69.2050, "Ташкент"));
        const string inputs = "#locationConfirmModal input:not([disabled])";
        // The number of enabled inputs is read once. The last input receives the comment and all
        // the earlier ones receive the details value; with three details inputs and a comment,
        // count is 4 and indexes 0 to 2 get "12".
        var count = cut.FindAll(inputs).Count;
        for (var i = 0; i < count; i++)
            cut.WaitForAssertion(() => cut.FindAll(inputs)[i].Input(i < count - 1 ? details : comment), TimeSpan.FromSeconds(10));
        // The last button in the confirm modal is the one pressed.
        cut.WaitForAssertion(() => cut.FindAll("#locationConfirmModal button").Last().Click(), TimeSpan.FromSeconds(10));
        return cut;
    }

    [Fact]
    public void Mobile_map_address_is_confirmed_after_the_details_are_filled()
    {
        // "Ring the bell" is long enough, so the address should be confirmed.
        ConfirmOnMobileMap("12", "Ring the bell");

        var details = Confirmed();
        Assert.Equal(0, details.orderType);
        // The stored address is the text passed to getDeliverCords, coordinates included.
        Assert.Equal("Узбекистан, Ташкент, 41.28600, 69.20500", details.address);
        Assert.Equal(10000, details.deliveryPrice);
    }

    [Fact]
    public void Mobile_map_address_needs_every_detail_and_a_comment_of_five_characters()
    {
        // "Ring" has four characters, one short of the five the test name requires.
        ConfirmOnMobileMap("12", "Ring");

        Thread.Sleep(1000);
        Assert.False(Storage.Items.ContainsKey(Models.localStorageKeys.orderDetails));
    }

    [Fact]
    public void Mobile_maps_confirm_nothing_before_a_point_or_a_branch_is_chosen()
    {
        ConfirmOnMobileMap("12", "Ring the bell", point: false);
        var branches = Render<_mapInMobileRestourants>();
        // Pressing the pickup modal's button before any branch is chosen.
        Click(branches, "#takeAwayConfirmModal button");

        Thread.Sleep(1000);
        Assert.False(Storage.Items.ContainsKey(Models.localStorageKeys.orderDetails));
    }

    [Fact]
    public async Task Mobile_maps_tell_why_an_address_could_not_be_confirmed_and_drop_a_choice_that_a_new_search_removed()
    {
        Backend.Down = "/menu";
        // With the menu path down, confirming on the mobile map must show the error rather than
        // store anything.
        var map = ConfirmOnMobileMap("12", "Ring the bell");
        map.WaitForAssertion(() => Assert.Contains("Service Unavailable", map.Markup), TimeSpan.FromSeconds(10));
        var ordertype = Render<OrderTypeChoosePage>();
        ordertype.InvokeAsync(() => ordertype.Instance.SearchPlacesCallback(Place));
        Click(ordertype, ".middle-ordertype .card-shadow");
        await ordertype.InvokeAsync(() => ordertype.Instance.confirmDeliveryPoint());
        ordertype.WaitForAssertion(() => Assert.Contains("Service Unavailable", ordertype.Markup), TimeSpan.FromSeconds(10));

        Backend.Down = null;
        // The second part needs a signed-in customer with one past order, so that
        // OrderTypeChoosePage lists Navoiy 5 as a saved address card.
        var id = await SignIn("998901130001", "Dilshod");
        await PlaceOrder(id, "Узбекистан, Ташкент, Navoiy 5");
        var saved = Render<OrderTypeChoosePage>();
        Click(saved, ".middle-ordertype .card-shadow", e => e.TextContent.Contains("Navoiy 5"));
        // A new search after the saved card was chosen. Confirming afterwards must not act on the
        // old choice.
        await saved.InvokeAsync(() => saved.Instance.SearchPlacesCallback(Place));
        await saved.InvokeAsync(() => saved.Instance.confirmDeliveryPoint());
        // Neither that style nor order details may appear after confirmDeliveryPoint.
        Assert.DoesNotContain("display: grid", saved.Markup);
        Assert.False(Storage.Items.ContainsKey(Models.localStorageKeys.orderDetails));
    }

    [Fact]
    public void Mobile_pickup_branch_picked_on_the_map_is_confirmed()
    {
        var cut = Render<_mapInMobileRestourants>();
        cut.InvokeAsync(() => cut.Instance.getSelectedBranch(Registon));
        Click(cut, "#takeAwayConfirmModal button");

        // Choosing the branch and pressing the pickup modal's button stores a confirmed pickup at
        // that branch.
        var details = Confirmed();
        Assert.Equal(200, details.orderType);
        Assert.Equal("b-registon", details.restaurantId);
    }

    [Fact]
    public void Branches_map_gets_every_branch()
    {
        var cut = Render<Branches>();
        cut.WaitForAssertion(() => Assert.Contains("Yunusobod", cut.Markup), TimeSpan.FromSeconds(10));
        Click(cut, ".white-button-branch");
        // Clicking the white button opens the branches map. Its first script argument is the
        // branch list, and the test expects six entries in it.
        WaitFor(() => JSInterop.Invocations["initBranchesMap"].Count == 1);
        Assert.Equal(6, ((IEnumerable<ResponseRestaurantsList>)JSInterop.Invocations["initBranchesMap"].Single().Arguments[0]).Count());
    }
}
