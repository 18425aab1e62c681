/*
 * Renders the "no saved addresses" placeholder by calling RenderTreeBuilder directly rather than
 * through Razor markup. It shows one localized message in two spans that differ only in class,
 * followed by an illustration.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace ObneRix.Shared;

public class _EmptyAddresses : ComponentBase
{
    /// <summary>
    /// Added as a valueless attribute to each element, including those inside raw markup, so that
    /// selectors scoped to this component by Blazor CSS isolation match.
    /// </summary>
    private const string Scope = "b-u8g4p88c9s";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Looked up once per render and reused for both spans. If no resource is found, the
        // localizer returns the key text itself.
        string message = localizer["Sorry, you don't have any saved addresses yet."];

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "height:100%; grid-column-start:1; grid-column-end:13;");
        builder.AddAttribute(2, "class", "full-width main-empty-favlist-wrapper");
        builder.AddAttribute(3, Scope);

        builder.OpenElement(4, "span");
        builder.AddAttribute(5, "class", "mobile-empty-text");
        builder.AddAttribute(6, "style", "font-weight:400; font-family:'LightHelvet';");
        builder.AddAttribute(7, Scope);
        builder.AddContent(8, message);
        builder.CloseElement();

        builder.AddMarkupContent(9, "\n    ");

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "style", "grid-column-start:3; grid-column-end:8; display:flex; flex-direction:column; align-items:center;");
        builder.AddAttribute(12, Scope);

        builder.OpenElement(13, "span");
        builder.AddAttribute(14, "class", "text-empty-cart");
        builder.AddAttribute(15, "style", "font-weight:400; font-family:'LightHelvet';");
        builder.AddAttribute(16, Scope);
        builder.AddContent(17, message);
        builder.CloseElement();

        builder.AddMarkupContent(18, "\n        ");
        builder.AddMarkupContent(19, $"<div {Scope}><img class=\"empty-cart-img\" src=\"/assets/images/empty_addresses.svg\" {Scope}></div>");

        builder.CloseElement();
        builder.CloseElement();
    }

    [Inject]
    private IStringLocalizer<Resources.Resource> localizer { get; set; }
}
