/*
 * Minimal layout that renders the routed page's Body inside one div stretched to the full width
 * and height of its parent, with no navigation.
 */
namespace ObneRix.Shared.Layouts
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;

    public class EmptyLayout : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "width:100%; height:100%");
            builder.AddContent(2, Body);
            builder.CloseElement();
        }
    }
}
