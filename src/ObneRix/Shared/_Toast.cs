/*
 * Renders a stack of identical toast boxes, an empty notifications list and the toast styles. It
 * calls the JavaScript function maketoast after the first render and again on every call to show.
 * Callers set the text and repeat count through show, which also requests a re-render. The boxes
 * are fixed-position, and the show class switches their opacity from 0 to 1 according to
 * toastVisible.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace ObneRix.Shared
{
    public class _Toast : ComponentBase
    {
        [Inject]
        private IJSRuntime jSRuntime { get; set; }

        public bool toastVisible;
        public string toastText;
        /// <summary>
        /// Number of toast boxes to render. When it is null, the lifted comparison i &lt; count is
        /// false, so no boxes are drawn.
        /// </summary>
        public int? count;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // Each iteration reuses sequence numbers 1 to 5. For example, count 3 yields three
            // sibling toast-container divs that all show toastText.
            for (int i = 0; i < count; i++)
            {
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "toast-container card-shadow " + (toastVisible ? "show" : ""));
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "toast-message");
                builder.AddContent(5, toastText);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(6, "<div style=\"display:flex; flex-direction:column; position:absolute; top:20px; right:20px; width:250px; height:150px;\"><ul id=\"notifications\" class=\"notifications\"></ul></div>\n\n");

            builder.AddMarkupContent(7, @"<style>
    .toast-container {
      position: fixed;      
      top: 20px;
      right: 20px;
      opacity: 0;
      z-index:2000;
      border-radius:8px;
      transition: opacity 0.3s ease;
    }

    .toast-container.show {
      opacity: 1;
    }

    .toast-message {
      background-color: white;
      color: red;
      padding: 10px 20px;
      border-radius: 4px;
      box-shadow: 0 2px 5px rgba(0, 0, 0, 0.2);
    }

</style>");
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Runs only once, after the first render, and is skipped when no JS runtime was
            // injected.
            if (firstRender)
            {
                if (jSRuntime != null)
                {
                    await jSRuntime.InvokeVoidAsync("maketoast");

                }
            }
        }

        /// <summary>
        /// Stores the message and repeat count, asks for a re-render, then calls maketoast again.
        /// toastVisible is left as it was.
        /// </summary>
        public async Task show(string toastMessage, int? count)
        {
            toastText = toastMessage;
            this.count = count;
            StateHasChanged();
            await jSRuntime.InvokeVoidAsync("maketoast");
        }
    }
}
