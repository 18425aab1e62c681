/*
 * Code-behind for the /about page, rendered inside MobileLayout, with an injected string localizer
 * for Resource texts.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using ObneRix.Resources;
using ObneRix.Shared.Layouts;

namespace ObneRix.Pages;
[Layout(typeof(MobileLayout))]
[Route("/about")]
public partial class AboutUS
{
    [Inject]
    private IStringLocalizer<Resource> localizer { get; set; }
}
