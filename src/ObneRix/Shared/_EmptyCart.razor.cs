/*
 * Renders the empty-cart screen, which has a localized message, an image and a "Start order"
 * button. Clicking the button runs openHome, which writes "menu" as the active component to
 * browser local storage and then reloads the site at its root.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Models;

namespace ObneRix.Shared;

public class _EmptyCart : ComponentBase
{
    private const string Scope = "b-1dvk86w02o";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Each call site uses a fixed literal as its sequence number, which Blazor's diffing
        // relies on to match elements between renders.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "display: grid; height: max-content; grid-template-columns: repeat(9,1fr); column-gap: 25px; position:relative; height:auto");
        builder.AddAttribute(2, "class", "full-width");
        builder.AddAttribute(3, Scope);

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "style", "grid-column-start:3; grid-column-end:8; display:flex; flex-direction:column; align-items:center;");
        builder.AddAttribute(6, Scope);

        builder.OpenElement(7, "span");
        builder.AddAttribute(8, "class", "text-empty-cart");
        builder.AddAttribute(9, "style", "font-weight:400; font-family:'LightHelvet';");
        builder.AddAttribute(10, Scope);
        builder.AddContent(11, localizer["Your cart is empty :("]);
        builder.CloseElement();

        builder.AddMarkupContent(12, "\n        ");
        // Raw markup bypasses the builder, so the scope attribute has to be interpolated into the
        // string by hand.
        builder.AddMarkupContent(13, $"<div {Scope}><img class=\"empty-cart-img\" src=\"/assets/images/empty_cart.png\" {Scope}></div>");
        builder.CloseElement();

        builder.AddMarkupContent(14, "\n    ");

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "empty-cart-button");
        builder.AddAttribute(17, Scope);

        builder.OpenElement(18, "button");
        builder.AddAttribute(19, "class", "red-button full-width");
        // Passing this as the receiver makes the component re-render after the handler completes.
        builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => openHome()));
        builder.AddAttribute(21, Scope);
        builder.AddContent(22, localizer["Start order"]);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    [Inject]
    private ILocalStorageService localStorageService { get; set; }

    [Inject]
    private NavigationManager navigationManager { get; set; }

    [Inject]
    private IStringLocalizer<Resources.Resource> localizer { get; set; }

    public async Task openHome()
    {
        // This write is awaited before navigating because the forced reload on the next line tears
        // down the running app, so the write must finish first.
        await localStorageService.SetItemAsync<string>(localStorageKeys.ActiveComponent, "menu");
        navigationManager?.NavigateTo("/", true);
    }
}
