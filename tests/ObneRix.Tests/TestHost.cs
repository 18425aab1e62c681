using Blazored.LocalStorage;
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Concurrent;
using System.Globalization;
using System.Text.Json;

namespace ObneRix.Tests;

/// <summary>The back-end stand-in, started once on a loopback port with its clock at noon.</summary>
public static class Backend
{
    public static readonly BackendStub.Clock Clock = new() { Fixed = DateTime.Today.AddHours(12) };
    static readonly Lazy<WebApplication> app = new(() =>
    {
        var app = BackendStub.Backend.Create(new[] { "--urls", "http://127.0.0.1:0" }, Clock);
        app.Use(async (context, next) =>
        {
            if (Down != null && context.Request.Path.Value.StartsWith(Down))
            {
                Interlocked.Increment(ref refused);
                context.Response.StatusCode = 503;
                await context.Response.WriteAsync("Service Unavailable");
            }
            else await next();
        });
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    });
    public static string Url => app.Value.Urls.First() + "/";
    /// <summary>While set, the requests whose path starts with it get a plain-text 503, as from a gateway whose back end is down.</summary>
    public static string Down;
    static int refused;
    public static int Refused => refused;
    /// <summary>The SMS codes the stand-in made, by phone (it prints them on its console).</summary>
    public static ConcurrentDictionary<string, string> Codes => app.Value.Services.GetRequiredService<BackendStub.Store>().codes;
}

/// <summary>Local storage kept in memory, read and written the way Blazored's service does it.</summary>
public class MemoryStorage : ILocalStorageService
{
    public readonly ConcurrentDictionary<string, string> Items = new();
#pragma warning disable CS0067
    public event EventHandler<ChangingEventArgs> Changing;
    public event EventHandler<ChangedEventArgs> Changed;
#pragma warning restore CS0067
    public ValueTask ClearAsync(CancellationToken cancellationToken = default) { Items.Clear(); return default; }
    public ValueTask<bool> ContainKeyAsync(string key, CancellationToken cancellationToken = default) => new(Items.ContainsKey(key));
    public ValueTask<string> GetItemAsStringAsync(string key, CancellationToken cancellationToken = default) => new(Items.TryGetValue(key, out var value) ? value : null);
    public async ValueTask<T> GetItemAsync<T>(string key, CancellationToken cancellationToken = default)
    {
        var text = await GetItemAsStringAsync(key);
        if (string.IsNullOrWhiteSpace(text)) return default;
        try { return JsonSerializer.Deserialize<T>(text); }
        catch (JsonException) when (typeof(T) == typeof(string)) { return (T)(object)text; }
    }
    public ValueTask<string> KeyAsync(int index, CancellationToken cancellationToken = default) => new(Items.Keys.ElementAt(index));
    public ValueTask<IEnumerable<string>> KeysAsync(CancellationToken cancellationToken = default) => new(Items.Keys);
    public ValueTask<int> LengthAsync(CancellationToken cancellationToken = default) => new(Items.Count);
    public ValueTask RemoveItemAsync(string key, CancellationToken cancellationToken = default) { Items.TryRemove(key, out _); return default; }
    public async ValueTask RemoveItemsAsync(IEnumerable<string> keys, CancellationToken cancellationToken = default) { foreach (var key in keys) await RemoveItemAsync(key); }
    public ValueTask SetItemAsStringAsync(string key, string data, CancellationToken cancellationToken = default) { Items[key] = data; return default; }
    public ValueTask SetItemAsync<T>(string key, T data, CancellationToken cancellationToken = default) => SetItemAsStringAsync(key, JsonSerializer.Serialize(data));
}

/// <summary>A bunit context with the app's services as Program.cs registers them, pointed at the stand-in.</summary>
public class AppTest : BunitContext
{
    public readonly MemoryStorage Storage = new();

    public AppTest()
    {
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US");
        Backend.Down = null;
        JSInterop.Mode = JSRuntimeMode.Loose;
        var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Config:url"] = Backend.Url,
            ["callCenterPhoneNumber:number"] = "+998 00 555 01 23",
        }).Build();
        Services.AddSingleton<IConfiguration>(config);
        Program.AddServices(Services, config);
        Services.AddSingleton<ILocalStorageService>(Storage);
    }

    /// <summary>Stores a value the way the pages do: serialized with Newtonsoft, then kept as a string.</summary>
    public void Store(string key, object value) => Storage.Items[key] = JsonSerializer.Serialize(Newtonsoft.Json.JsonConvert.SerializeObject(value));

    public T Stored<T>(string key) => Storage.Items.TryGetValue(key, out var json)
        ? Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json.StartsWith("\"") ? JsonSerializer.Deserialize<string>(json) : json) : default;

    /// <summary>Waits for a condition that no render announces (a write to storage, a call to the script).</summary>
    public static void WaitFor(Func<bool> condition, int seconds = 10)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        while (!condition())
        {
            Assert.True(DateTime.Now < end, "timed out");
            Thread.Sleep(50);
        }
    }

    /// <summary>Clicks once the page has settled: its async handlers may re-render it between finding and clicking.</summary>
    public static void Click<T>(IRenderedComponent<T> cut, string selector, Func<AngleSharp.Dom.IElement, bool> which = null) where T : Microsoft.AspNetCore.Components.IComponent =>
        cut.WaitForAssertion(() => cut.FindAll(selector).First(which ?? (_ => true)).Click(), TimeSpan.FromSeconds(10));

    /// <summary>Signs a new phone in through the services, the way the pages do, and stores the customer id.</summary>
    public async Task<string> SignIn(string phone, string name)
    {
        var customers = Services.GetRequiredService<NorsaNex.Services.IService.ICostumerService>();
        await customers.SendSMS(new Models.Costumer.sendSMSModal { phone = phone, language = 3 });
        await customers.confirmSMS(new Models.Costumer.ConfirmSMS { phone = phone, confirmCode = Backend.Codes[phone], language = 3 });
        var id = (await customers.CreateCustomer(new Models.Costumer.CustomerCreateModal { phone1 = phone, firstName = name, regionId = 0, language = 3 })).customerId;
        Storage.Items[Models.localStorageKeys.customerID] = JsonSerializer.Serialize(new Models.Costumer.customerID { customerId = id });
        return id;
    }

    /// <summary>Places a delivery order through the service, whose address the back end then keeps among the customer's addresses.</summary>
    public async Task<int?> PlaceOrder(string customerId, string address, string productId = "p-cola", int quantity = 1) =>
        (await Services.GetRequiredService<NorsaNex.Services.IService.ICostumerService>().CreateOrder(new Models.Order.CreateOrder
        {
            address = address, latitude = "41,3", longitude = "69,2", language = 3,
            order = new Models.Order.OrderData { customerId = customerId, orderTypeId = 0, orderItems = new() { new Models.Order.OrderDataItems { productId = productId, quantity = quantity } } }
        })).number;
}
