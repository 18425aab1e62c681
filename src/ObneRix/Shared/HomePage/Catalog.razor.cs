/*
 * Renders catalogue header pieces: a heading, an icon followed by the caller's Title, and an empty
 * category-wrapper container. It also defines a clickable category item that shows a shadow when
 * active and reports its Value to the parent on click, leaving the parent to decide which item is
 * active.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace ObneRix.Shared.HomePage
{
    /// <summary>
    /// Renders one empty div whose class gains card-shadow when Active is true; it holds no
    /// selection state of its own.
    /// </summary>
    public class CatologItem : ComponentBase
    {
        [Parameter]
        public bool Active { get; set; }

        [Parameter]
        public EventCallback<string> OnClick { get; set; }

        [Parameter]
        public string Value { get; set; } = "";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "categrory-item cursor-pointer " + (Active ? "card-shadow" : ""));
            // The mouse event is ignored and only Value is passed on; invoking an OnClick that was
            // never set completes without doing anything.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => OnClick.InvokeAsync(Value)));
            builder.CloseElement();
        }
    }

    public class Catalog : ComponentBase
    {
        [Parameter]
        public string Title { get; set; } = "";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The heading is fixed markup and is not passed through the localizer.
            builder.AddMarkupContent(0, "<h3>Catalog</h3>\n");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "main-wrapper-menu-left");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col category-comp-div");
            builder.AddAttribute(5, "aria-hidden", "true");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "style", "display:flex; justify-content:start; column-gap:10px");
            builder.AddMarkupContent(8, "<span><img src=\"/assets/images/categoryIcon.svg\"></span>");
            builder.OpenElement(9, "span");
            builder.AddAttribute(10, "style", "padding-top:3px;");
            builder.AddContent(11, Title);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(12, "<div class=\"category-wrapper\"></div>");
            builder.CloseElement();
        }
    }
}
