/*
 * Configures and starts the Blazor WebAssembly client. It mounts App and HeadOutlet, registers
 * services through AddServices, builds the host, and applies the stored culture before RunAsync.
 * UseStoredCulture runs after Build because it resolves local storage and the HTTP request service
 * from the built provider. It runs before RunAsync so the first render already uses the chosen
 * culture. The static Cultures list is registered as a singleton instance, so injected consumers
 * share it with UseStoredCulture.
 */
using Blazored.LocalStorage;
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.Options;
using Models;
using Models.Helper;
using Models.LoginModel;
using Models.StaticModels;
using Newtonsoft.Json;
using NorsaNex.Services;
using NorsaNex.Services.IService;
using NorsaNex.StateContainers;
using ObneRix;
using ObneRix.Services;
using System.Globalization;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");
Program.AddServices(builder.Services, builder.Configuration);

var host = builder.Build();
await Program.UseStoredCulture(host.Services);
await host.RunAsync();

public partial class Program
{
    /// <summary>
    /// Order matters: Cultures[0] (Uzbek) is the fallback in UseStoredCulture, and each id is what
    /// ChangeLanguage receives.
    /// </summary>
    public static readonly List<CultureModel> Cultures = new()
    {
        new CultureModel { id = 1, name = "uz-UZ", displayName = "O'zbekcha", imgPath = "/assets/images/uzbek.svg" },
        new CultureModel { id = 2, name = "ru-RU", displayName = "Русский", imgPath = "/assets/images/russian.svg" },
        new CultureModel { id = 3, name = "en-US", displayName = "English", imgPath = "/assets/images/english.svg" },
    };

    /// <summary>The stored culture (Uzbek if none) for the texts and for the API's language.</summary>
    public static async Task UseStoredCulture(IServiceProvider services)
    {
        var storedCulture = await services.GetRequiredService<ILocalStorageService>().GetItemAsync<string>(localStorageKeys.culture);
        // The stored item is a JSON CultureModel of which only id is used; with nothing stored,
        // "{}" is parsed and its default id matches no entry, so Cultures[0] is chosen. For
        // example, a stored {"id":2} selects ru-RU.
        var cultureModel = Cultures.FirstOrDefault(x => x.id == JsonConvert.DeserializeObject<CultureModel>(storedCulture ?? "{}")?.id) ?? Cultures[0];
        var culture = new CultureInfo(cultureModel.name);
        // Both defaults are set so formatting and localized resource lookups use the same culture.
        CultureInfo.DefaultThreadCurrentCulture = culture;
        CultureInfo.DefaultThreadCurrentUICulture = culture;
        // The API gets the numeric id (1, 2 or 3), not the culture name.
        services.GetRequiredService<IHttpRequestsService>().ChangeLanguage(cultureModel.id);
    }

    public static void AddServices(IServiceCollection services, IConfiguration configuration)
    {
        services.AddBlazoredLocalStorage();
        services.AddScoped<ISessionStorageService, SessionStorageService>();
        services.AddLocalization();
        // A missing LoginModel section still registers an empty LoginModel; the Config line has no
        // such fallback.
        services.AddSingleton(configuration.GetSection(nameof(LoginModel)).Get<LoginModel>() ?? new LoginModel());
        services.AddSingleton(configuration.GetSection(nameof(Config)).Get<Config>());
        services.Configure<callCenterPhoneNumber>(configuration.GetSection(nameof(callCenterPhoneNumber)));
        // Re-registers the bound options value so components can inject callCenterPhoneNumber
        // directly instead of IOptions.
        services.AddSingleton(sp => sp.GetRequiredService<IOptions<callCenterPhoneNumber>>().Value);
        services.AddSingleton(Cultures);
        services.AddScoped<IHttpRequestsService, HttpRequestsService>();
        services.AddScoped<IMenuService, MenuService>();
        services.AddScoped<ICostumerService, CostumerService>();
        services.AddScoped<CommonMethodService>();
        services.AddSingleton<StateContainer>();
        services.AddScoped<CookieService>();
    }
}
