/*
 * Sets the browser tab title to "NorsaNex" through PageTitle, then places a white container 92vh
 * tall holding a NavMenu element and the page Body in a "page main-page" div. Every element
 * carries the scoped-CSS attribute, so this layout's isolated styles apply.
 */
namespace ObneRix.Shared.Layouts
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;

    public class MainLayout : LayoutComponentBase
    {
        private const string CssScope = "b-8cvnkw2kpw";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // PageTitle takes its text from ChildContent, so the title is supplied as a render
            // fragment.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(2, "NorsaNex");
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(3, "\n\n");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "style", "background-color:#FFFFFF;  width:100%; height:92vh;");
            builder.AddAttribute(6, CssScope);

            builder.OpenElement(7, "NavMenu");
            builder.AddAttribute(8, CssScope);
            builder.CloseElement();

            builder.AddMarkupContent(9, "           \n    \n    ");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "page main-page");
            builder.AddAttribute(12, CssScope);
            // Body is the routed page that this layout wraps.
            builder.AddContent(13, Body);
            builder.CloseElement();

            builder.CloseElement();
        }
    }

}
