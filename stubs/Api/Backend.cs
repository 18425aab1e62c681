// Stand-in for the chain's REST back end (the contract is in the README): it answers every endpoint
// the app calls from memory, seeded from seed.json, and serves the maps stand-in (/ymaps.js) and placeholder images.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace BackendStub;

/// <summary>The one clock the stand-in reads (Tashkent time); tests set <see cref="Fixed"/>.</summary>
public class Clock
{
    public DateTime? Fixed { get; set; }
    public DateTime Now => Fixed ?? DateTime.UtcNow.AddHours(5);
}

public record Localized(string uz, string ru, string en)
{
    public string In(int language) => language == 2 ? ru : language == 3 ? en : uz;
}
public record Region(int id, Localized name, double latitude, double longitude);
public record Branch(string id, int regionId, string name, string displayName, string address, double latitude, double longitude, string startOfWorkingHour, string endOfWorkingHour);
public record Category(string id, int order, Localized name);
public record SeedProduct(string id, string categoryId, int order, double price, Localized name, Localized description);
public record Seed(List<Region> regions, List<Branch> branches, List<Category> categories, List<SeedProduct> products, Dictionary<string, Localized> texts);

public class Customer
{
    public string id = Guid.NewGuid().ToString();
    public string phone1 = "";
    public string? firstName;
    public DateTime? birthDate;
    public int? regionId;
    public List<(string address, string latitude, string longitude)> addresses = new();
}

public record OrderLine(string productId, int quantity, double price);
public record Order(int number, string orderId, string customerId, List<OrderLine> items, double sumOfItems, double priceOfDelivery, string address, int orderTypeId, DateTime createdAt);

public class Store
{
    public readonly Seed seed;
    public readonly Clock clock;
    public readonly ConcurrentDictionary<string, bool> tokens = new();
    public readonly ConcurrentDictionary<string, string> codes = new();
    public readonly List<Customer> customers = new();
    public readonly ConcurrentDictionary<string, HashSet<string>> favorites = new();
    public readonly List<Order> orders = new();
    public int nextNumber = 1001;

    public Store(Seed seed, Clock clock) { this.seed = seed; this.clock = clock; }

    public string Text(string key, int language, params object[] args) => string.Format(seed.texts[key].In(language), args);

    public static double Distance(double lat1, double lon1, double lat2, double lon2)
    {
        double dLat = (lat2 - lat1) * Math.PI / 180, dLon = (lon2 - lon1) * Math.PI / 180;
        double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Pow(Math.Sin(dLon / 2), 2);
        return 6371 * 2 * Math.Asin(Math.Sqrt(a));
    }

    public Branch? Nearest(double? lat, double? lon, int regionId) =>
        lat is > 0 && lon is > 0
            ? seed.branches.OrderBy(b => Distance(lat.Value, lon.Value, b.latitude, b.longitude)).First()
            : seed.branches.FirstOrDefault(b => b.regionId == regionId) ?? seed.branches.First();

    public bool IsOpen(Branch branch)
    {
        var now = TimeOnly.FromDateTime(clock.Now);
        var start = TimeOnly.Parse(branch.startOfWorkingHour);
        var end = TimeOnly.Parse(branch.endOfWorkingHour);
        return start <= end ? now >= start && now < end : now >= start || now < end;
    }

    public int Status(Order order)
    {
        var minutes = (clock.Now - order.createdAt).TotalMinutes;
        return minutes < 1 ? 0 : minutes < 10 ? 2 : minutes < 25 ? 200 : 300;
    }

    public static string Sum(double value) => value.ToString("N0", new NumberFormatInfo { NumberGroupSeparator = " " });
}

public static class Backend
{
    public const double DeliveryPrice = 10000;
    public const double DeliveryZoneKm = 30;

    public static WebApplication Create(string[] args, Clock clock)
    {
        var builder = WebApplication.CreateBuilder(args);
        var dir = AppContext.BaseDirectory;
        var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(dir, "seed.json")))!;
        var store = new Store(seed, clock);
        builder.Services.AddSingleton(store);
        builder.Services.AddCors(o => o.AddDefaultPolicy(p => p.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod()));
        var app = builder.Build();
        var placeholder = File.ReadAllBytes(Path.Combine(dir, "placeholder.png"));
        app.UseCors();

        app.Use(async (context, next) =>
        {
            var path = context.Request.Path.Value ?? "";
            var open = HttpMethods.IsOptions(context.Request.Method) || path.StartsWith("/account/token", StringComparison.OrdinalIgnoreCase)
                || path.StartsWith("/images/", StringComparison.OrdinalIgnoreCase) && !path.Equals("/images/GetImage", StringComparison.OrdinalIgnoreCase)
                || path.Equals("/ymaps.js", StringComparison.OrdinalIgnoreCase);
            var auth = context.Request.Headers.Authorization.ToString();
            if (open || auth.StartsWith("Bearer ") && store.tokens.ContainsKey(auth[7..]))
                await next();
            else
                context.Response.StatusCode = 401;
        });

        app.MapGet("/ymaps.js", () => Results.File(Path.Combine(dir, "ymaps.js"), "text/javascript"));
        app.MapGet("/images/{name}", (string name) => Results.File(placeholder, "image/png"));

        app.MapPost("/account/token", () =>
        {
            var token = Guid.NewGuid().ToString("N");
            store.tokens[token] = true;
            return Results.Ok(new { token });
        });

        app.MapGet("/regions/List", (HttpRequest r) =>
            seed.regions.Select(x => new { x.id, name = x.name.In(Language(r)) }));

        app.MapGet("/restaurants/List", () => seed.branches);

        app.MapGet("/regionmenu", (HttpRequest r) =>
        {
            var menu = Menu(store, r);
            return new { menu.products, menu.categories };
        });

        app.MapGet("/menu", (HttpRequest r) =>
        {
            int language = Language(r);
            int regionId = (int)(Number(r, "RegionId") ?? 0);
            double? lat = Number(r, "Latitude"), lon = Number(r, "Longitude");
            bool pickUp = Number(r, "OrderTypeId") == 200;
            var branch = store.Nearest(lat, lon, regionId);
            if (!pickUp && lat is > 0 && Store.Distance(lat.Value, lon!.Value, branch!.latitude, branch.longitude) > DeliveryZoneKm)
                return Error(400, store.Text("noBranch", language));
            if (!store.IsOpen(branch!))
                return Error(400, store.Text("closed", language, branch!.startOfWorkingHour, branch.endOfWorkingHour));
            var menu = Menu(store, r);
            return Results.Ok(new
            {
                menu.products,
                menu.categories,
                priceOfDelivery = pickUp ? 0 : DeliveryPrice,
                deliveryDuration = pickUp ? 15 : 45,
                restaurantId = branch!.id
            });
        });

        app.MapGet("/product/FavoriteProducts", (string? customerId) =>
            store.favorites.TryGetValue(customerId ?? "", out var set) ? set.ToList() : new List<string>());

        app.MapPost("/product/Favorite", (JsonObject body) =>
        {
            var set = store.favorites.GetOrAdd(Str(body, "customerId") ?? "", _ => new HashSet<string>());
            lock (set)
            {
                if (body["isFavorite"]?.GetValue<bool>() == true) set.Add(Str(body, "productId") ?? "");
                else set.Remove(Str(body, "productId") ?? "");
            }
            return Results.Ok(new { });
        });

        app.MapPost("/sms/Send", (JsonObject body) =>
        {
            var phone = Str(body, "phone") ?? "";
            var code = Random.Shared.Next(0, 10000).ToString("D4");
            store.codes[phone] = code;
            Console.WriteLine($"SMS code for {phone}: {code}");
            lock (store.customers)
                return Results.Ok(new { customerId = store.customers.FirstOrDefault(c => c.phone1 == phone)?.id });
        });

        app.MapPost("/sms/Confirm", (JsonObject body) =>
        {
            var phone = Str(body, "phone") ?? "";
            if (store.codes.TryGetValue(phone, out var code) && code == Str(body, "confirmCode"))
            {
                store.codes.TryRemove(phone, out _);
                return Results.Ok(new { });
            }
            return Error(400, store.Text("wrongCode", Lang(body)));
        });

        app.MapPost("/customers/Create", (JsonObject body) =>
        {
            var phone = Str(body, "phone1") ?? "";
            lock (store.customers)
            {
                var customer = store.customers.FirstOrDefault(c => c.phone1 == phone);
                if (customer == null)
                {
                    customer = new Customer { phone1 = phone, firstName = Str(body, "firstName"), regionId = (int?)Num(body, "regionId") };
                    store.customers.Add(customer);
                }
                return Results.Ok(new { customerId = customer.id });
            }
        });

        app.MapPost("/customers/Update", (JsonObject body) =>
        {
            lock (store.customers)
            {
                var customer = store.customers.FirstOrDefault(c => c.id == Str(body, "id"));
                if (customer == null) return Error(404, store.Text("unknownCustomer", Lang(body)));
                var phone = Str(body, "phone1");
                if (!string.IsNullOrEmpty(phone) && store.customers.Any(c => c.phone1 == phone && c != customer))
                    return Error(400, store.Text("phoneTaken", Lang(body)));
                customer.phone1 = string.IsNullOrEmpty(phone) ? customer.phone1 : phone;
                customer.firstName = Str(body, "firstName") ?? customer.firstName;
                customer.regionId = (int?)Num(body, "regionId") ?? customer.regionId;
                if (DateTime.TryParse(Str(body, "birthDate"), CultureInfo.InvariantCulture, out var birthDate)) customer.birthDate = birthDate;
                return Results.Ok(new { });
            }
        });

        app.MapGet("/customers/Get", (HttpRequest r) =>
        {
            Customer? c;
            lock (store.customers) c = store.customers.FirstOrDefault(x => x.id == r.Query["Id"].ToString());
            if (c == null) return Results.Text("", "application/json");
            return Results.Ok(new
            {
                c.id,
                c.firstName,
                c.phone1,
                birthDate = c.birthDate?.ToString("yyyy-MM-ddTHH:mm:ss"),
                c.regionId,
                addressList = c.addresses.Select(a => new { a.address, a.latitude, a.longitude })
            });
        });

        app.MapPost("/delivery/Create", (JsonObject body) =>
        {
            int language = Lang(body);
            var order = body["order"] as JsonObject;
            Customer? customer;
            lock (store.customers) customer = store.customers.FirstOrDefault(c => c.id == Str(order, "customerId"));
            var items = (order?["orderItems"] as JsonArray ?? new JsonArray()).Select(i => (
                product: seed.products.FirstOrDefault(p => p.id == Str(i as JsonObject, "productId")),
                quantity: (int)(Num(i as JsonObject, "quantity") ?? 0))).ToList();
            if (customer == null || items.Count == 0 || items.Any(i => i.product == null || i.quantity < 1))
                return Error(400, store.Text("badOrder", language));
            bool pickUp = Num(order, "orderTypeId") == 200;
            double? lat = Parse(Str(body, "latitude")), lon = Parse(Str(body, "longitude"));
            var branch = seed.branches.FirstOrDefault(b => b.id == Str(order, "restaurantId")) ?? store.Nearest(lat, lon, (int)(Num(order, "regionId") ?? 0))!;
            var address = pickUp ? branch.address : Str(body, "address") ?? "";
            lock (store.orders)
            {
                var created = new Order(store.nextNumber++, Guid.NewGuid().ToString(), customer.id,
                    items.Select(i => new OrderLine(i.product!.id, i.quantity, i.product.price)).ToList(),
                    items.Sum(i => i.product!.price * i.quantity), pickUp ? 0 : DeliveryPrice, address, pickUp ? 200 : 0, store.clock.Now);
                store.orders.Add(created);
                lock (store.customers)
                    if (!pickUp && !customer.addresses.Any(a => a.address == address))
                        customer.addresses.Add((address, Str(body, "latitude") ?? "", Str(body, "longitude") ?? ""));
                return Results.Ok(new { created.number });
            }
        });

        app.MapGet("/delivery/List", (HttpRequest r) =>
        {
            int language = Language(r);
            List<Order> list;
            lock (store.orders)
                list = store.orders.Where(o => o.customerId == r.Query["CustomerId"].ToString()).OrderByDescending(o => o.number)
                    .Skip((int)(Number(r, "Skip") ?? 0)).Take((int)(Number(r, "Take") ?? 10)).ToList();
            return Results.Ok(list.Select(o => new
            {
                o.address,
                statusName = store.Text("status" + store.Status(o), language),
                order = new { o.number, sumOfItemsString = Store.Sum(o.sumOfItems), orderItems = Lines(store, o, language) }
            }));
        });

        app.MapGet("/delivery/GetByNumber", (HttpRequest r) =>
        {
            int language = Language(r);
            Order? o;
            lock (store.orders) o = store.orders.FirstOrDefault(x => x.number == Number(r, "Number"));
            if (o == null) return Error(404, store.Text("unknownOrder", language));
            int status = store.Status(o);
            return Results.Ok(new
            {
                statusCode = status,
                statusName = store.Text("status" + status, language),
                orderDateStr = o.createdAt.ToString("dd.MM.yyyy"),
                orderTimeStr = o.createdAt.ToString("HH:mm"),
                o.address,
                o.priceOfDelivery,
                priceOfDeliveryStr = Store.Sum(o.priceOfDelivery),
                order = new
                {
                    o.orderId,
                    o.number,
                    o.sumOfItems,
                    sumOfItemsPriceStr = Store.Sum(o.sumOfItems),
                    sumOfItemsString = Store.Sum(o.sumOfItems),
                    orderItems = Lines(store, o, language)
                }
            });
        });

        app.MapGet("/images/GetImage", () => Results.Ok(new { imageBytes = Convert.ToBase64String(placeholder) }));

        return app;
    }

    static (List<object> products, List<object> categories) Menu(Store store, HttpRequest r)
    {
        int language = Language(r);
        var host = $"{r.Scheme}://{r.Host}";
        var categories = store.seed.categories.Select(c => new
        {
            c.id, parentId = (string?)null, name = c.name.In(language), nameUpper = c.name.In(language).ToUpper(),
            bigImageUrl = $"{host}/images/{c.id}.png", c.order
        }).ToList<object>();
        var products = store.seed.products.Select(p => new
        {
            p.id, name = p.name.In(language), nameUpper = p.name.In(language).ToUpper(), description = p.description.In(language),
            p.price, priceStr = Store.Sum(p.price), imageUrl = $"{host}/images/{p.id}.png", bigImageUrl = $"{host}/images/{p.id}.png",
            p.order, category = new { id = p.categoryId }, subCategory = (object?)null
        }).ToList<object>();
        return (products, categories);
    }

    static IEnumerable<object> Lines(Store store, Order o, int language) => o.items.Select(i => new
    {
        i.productId,
        productName = store.seed.products.First(p => p.id == i.productId).name.In(language),
        i.price,
        priceStr = Store.Sum(i.price),
        i.quantity,
        quantityStr = "x" + i.quantity,
        imageUrl = i.productId + ".png"
    });

    static IResult Error(int status, string text) => Results.Json(new { error = text }, statusCode: status);

    static double? Parse(string? text) =>
        double.TryParse(text?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : null;

    static double? Number(HttpRequest r, string key) =>
        Parse(r.Query.FirstOrDefault(q => q.Key.Equals(key, StringComparison.OrdinalIgnoreCase)).Value.ToString());

    static int Language(HttpRequest r) => (int)(Number(r, "Language") ?? 1);

    static string? Str(JsonObject? o, string key) => o?[key] is JsonValue v ? v.ToString() : null;

    static double? Num(JsonObject? o, string key) => Parse(Str(o, key));

    static int Lang(JsonObject body) => (int)(Num(body, "language") ?? 1);
}
