/*
 * Renders a mobile contacts page as a Blazor component whose markup is built by hand in
 * BuildRenderTree rather than from a template. The page shows a localized heading, a contact
 * image, a QR image with a Telegram link, and a call-center and bot section. All visible labels
 * come from the injected localizer, so they follow the current culture on each render. Every
 * element carries the Scope attribute so that scoped CSS rules apply to it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using ObneRix.Resources;
using ObneRix.Shared.Layouts;

namespace ObneRix.Pages.MobileViewPages
{
    [Layout(typeof(MobileLayoutNoBottomNavBar)), Route("/contactsMobile")]
    public class ContactsMobile : ComponentBase
    {
        /// <summary>
        /// The same attribute name is also written directly into the raw markup strings below, so
        /// changing it here alone would leave those elements unstyled.
        /// </summary>
        private const string Scope = "b-bnvmhivf1w";

        [Inject] private IStringLocalizer<Resource> localizer { get; set; }

        /// <summary>
        /// Public and mutable; whatever it holds at render time becomes the Telegram link text.
        /// </summary>
        public string Norsanex_TM = "@Norsanex_TM";

        /// <summary>
        /// Each sequence number is a fixed literal that only increases, which lets Blazor's diffing
        /// match frames between renders. A new frame needs a fresh, higher number rather than a
        /// computed or reused one.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "contacts-main-div");
            builder.AddAttribute(2, Scope);

            builder.OpenElement(3, "h2");
            builder.AddAttribute(4, "style", "\n        font-style: normal;\n        font-weight: 700;\n        font-size: 32px;\n        line-height: 22px; padding-bottom:10px;");
            builder.AddAttribute(5, Scope);
            // AddContent HTML-encodes the localized text. With the standard resource-based
            // localizer, a missing key shows the key text itself.
            builder.AddContent(6, localizer["Contacts"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(7, "\n    ");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "style", "background-color:white; width:100%; height:100%;");
            builder.AddAttribute(10, Scope);

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "contacts-img");
            builder.AddAttribute(13, Scope);
            // AddMarkupContent inserts the string as raw HTML without encoding, so only fixed
            // literals belong here.
            builder.AddMarkupContent(14, "<div style=\"height:fit-content\" b-bnvmhivf1w><img class=\"img-cantatct\" alt=\"contact-img\" src=\"/assets/images/contacts_img.jpg\" b-bnvmhivf1w></div>\n            ");

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "qr-contact");
            builder.AddAttribute(17, Scope);
            builder.AddMarkupContent(18, "<img class=\"qr-code\" alt=\"qr-code\" src=\"/assets/images/qr_fenmevio_contact.png\" b-bnvmhivf1w>\n                ");

            builder.OpenElement(19, "p");
            builder.AddAttribute(20, "style", "padding:10px 0px 0px 0px;");
            builder.AddAttribute(21, Scope);
            builder.AddContent(22, localizer["Leave comment or"].Value);
            builder.AddMarkupContent(23, "<br b-bnvmhivf1w>");
            builder.AddContent(24, localizer["Ask questions on Telegram"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(25, "\n                ");

            builder.OpenElement(26, "a");
            builder.AddAttribute(27, "style", "color:white");
            builder.AddAttribute(28, "target", "_blank");
            builder.AddAttribute(29, "href", "https://t.me/Norsanex_TM");
            builder.AddAttribute(30, Scope);
            builder.AddContent(31, Norsanex_TM);
            builder.CloseElement();

            // These two closes end the qr-contact div and then the contacts-img div, in that
            // order.
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(32, "\n\n        ");

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "contacts");
            builder.AddAttribute(35, Scope);

            builder.OpenElement(36, "strong");
            builder.AddAttribute(37, "style", "font-size:22px");
            builder.AddAttribute(38, Scope);
            builder.AddContent(39, localizer["Call center"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(40, "\n            <br b-bnvmhivf1w>\n            ");
            builder.AddMarkupContent(41, "<a href=\"tel:+998001234567\" style=\"color:black;\" b-bnvmhivf1w>\n                +998 00 123 45 67\n            </a>\n            <br b-bnvmhivf1w>\n            <br b-bnvmhivf1w>\n            ");

            builder.OpenElement(42, "strong");
            builder.AddAttribute(43, "style", "font-size:22px");
            builder.AddAttribute(44, Scope);
            builder.AddContent(45, localizer["Telegram bot"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(46, "\n            <br b-bnvmhivf1w>\n            ");
            builder.AddMarkupContent(47, "<a href=\"https://t.me/norsanex_bot\" target=\"_blank\" style=\"color:black;\" rel=\"noreferrer\" b-bnvmhivf1w>t.me/norsanex_bot</a>");

            // These close the contacts div, the white background div and the outer
            // contacts-main-div, in reverse order of opening. Each OpenElement needs its own
            // CloseElement.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
