using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace ObneRix.Shared.Components
{
    public class MyLoading : ComponentBase
    {
        [Parameter]
        public bool Loading { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (Loading)
            {
                builder.AddMarkupContent(0, "<div style=\"width: 100%; display: flex; justify-content: center; align-items: center; grid-column-start: 1; grid-column-end: 13;\"><img src=\"/assets/gifs/loading_anim.gif\" style=\"object-fit:contain;\"></div>");
            }
        }
    }
}
