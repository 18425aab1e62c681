/*
 * Renders the mobile "About" page at /aboutMobile inside a layout without a bottom navigation bar:
 * a localized heading, then a white panel holding an image and one paragraph that joins three
 * localized text blocks and the head office address with double line breaks. Every element carries
 * the same bare scope attribute.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using ObneRix.Resources;
using ObneRix.Shared.Layouts;

namespace ObneRix.Pages.MobileViewPages;

[Layout(typeof(MobileLayoutNoBottomNavBar))]
[Route("/aboutMobile")]
public class AboutUsMobile : ComponentBase
{
   private const string CssScope = "b-5vki6s7jvr";
   /// <summary>
   /// Raw markup repeats the scope attribute so the line breaks match the same scoped styles; it
   /// must go through AddMarkupContent, because AddContent would escape it as text.
   /// </summary>
   private const string ParagraphBreak = "\n            <br b-5vki6s7jvr><br b-5vki6s7jvr>\n            ";

   [Inject] IStringLocalizer<Resource> localizer { get; set; }

   /// <summary>
   /// Sequence numbers are fixed literals so render diffing can match frames; each call needs its
   /// own number.
   /// </summary>
   protected override void BuildRenderTree(RenderTreeBuilder builder)
   {
      builder.OpenElement(0, "div");
      builder.AddAttribute(1, "class", "about-main-div");
      builder.AddAttribute(2, CssScope);

      builder.OpenElement(3, "h2");
      builder.AddAttribute(4, "style", "\n        font-style: normal;\n        font-weight: 700;\n        font-size: 32px;\n        line-height: 22px; padding-bottom:10px;");
      builder.AddAttribute(5, CssScope);
      // AddContent HTML-encodes the localized value, so resource text renders as plain text.
      builder.AddContent(6, localizer["About Company"].Value);
      builder.CloseElement();
      builder.AddMarkupContent(7, "\n    ");

      builder.OpenElement(8, "div");
      builder.AddAttribute(9, "style", "background-color:white; width:100%; height:100%;");
      builder.AddAttribute(10, CssScope);
      builder.AddMarkupContent(11, "<span b-5vki6s7jvr><img alt=\"Norsanex\" style=\"width: 100%; border-radius:10px; height: auto; object-fit: cover; \" src=\"/assets/images/about.jpg\" b-5vki6s7jvr></span>\n        ");

      builder.OpenElement(12, "p");
      builder.AddAttribute(13, "style", "padding:20px 0px;");
      builder.AddAttribute(14, CssScope);
      builder.AddContent(15, localizer["AboutCompany1Paragraph"].Value);
      builder.AddMarkupContent(16, ParagraphBreak);
      builder.AddContent(17, localizer["AboutCompany2Paragraph"].Value);
      builder.AddMarkupContent(18, ParagraphBreak);
      builder.AddContent(19, localizer["AboutCompany3Paragraph"].Value);
      builder.AddMarkupContent(20, ParagraphBreak);
      builder.AddContent(21, localizer["HeadOfficeAddress"].Value);
      builder.AddMarkupContent(22, "\n            <br b-5vki6s7jvr><br b-5vki6s7jvr>");
      builder.CloseElement();

      // Closes the inner panel, then the outer div; every OpenElement needs a matching
      // CloseElement.
      builder.CloseElement();
      builder.CloseElement();
   }
}
