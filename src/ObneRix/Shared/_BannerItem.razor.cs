/*
 * Renders one banner slide: an image inside a div that carries the active class when Active is
 * true, plus a style block that fades slides in and out.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace ObneRix.Shared;



public class _BannerItem : ComponentBase
{
	[Parameter]
	public bool Active { get; set; } = false;

	[Parameter]
	public string ImgPath { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		// The active class lifts opacity from 0 to 1, and the one-second transition turns that
		// change into a fade.
		builder.AddAttribute(1, "class", "slide " + (Active ? "active" : ""));
		builder.OpenElement(2, "img");
		builder.AddAttribute(3, "src", ImgPath);
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(4, "\n\n");
		builder.AddMarkupContent(5, "<style>\n    .slide {\n        position: absolute;\n        top: 0;\n        left: 0;\n        width: 100%;\n        height: 100%;\n        opacity: 0;\n        transition: opacity 1s ease-in-out;\n    }\n\n    .slide.active {\n        opacity: 1;\n    }\n</style>");
	}
}
