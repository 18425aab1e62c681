/*
 * Shows a modal whose visibility comes from the display parameter, used as a CSS display value.
 * Each button handler sets display to "none" to hide the dialog and then runs the caller's
 * callback, if one was given.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ObneRix.Services;
using System;
using System.Runtime.CompilerServices;

namespace ObneRix.Shared;

public partial class _infoModal
{
    [Parameter]
    public string display { get; set; }
    [Parameter]
    public string title { get; set; }
    [Parameter]
    public string content { get; set; }
    [Parameter]
    public string buttonOkContent { get; set; }
    [Parameter]
    public bool isCancelVisible { get; set; } = false;
    [Parameter]
    public string cancelButtonContent { get; set; }
    [Parameter]
    public Action method { get; set; }
    [Parameter]
    public Action cancelMethod { get; set; }

    protected override void OnParametersSet()
    {
        StateHasChanged();
    }


    /// <summary>
    /// Places this modal with a failure's text, shown while error is set, for a page that has no
    /// other place to tell of it.
    /// </summary>
    public static void ShowError(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder, int sequence, string title, Models.Error error)
    {
        builder.OpenComponent<_infoModal>(sequence);
        builder.AddAttribute(sequence + 1, "title", title);
        builder.AddAttribute(sequence + 2, "content", error?.error);
        builder.AddAttribute(sequence + 3, "buttonOkContent", "Ok");
        builder.AddAttribute(sequence + 4, "display", error == null ? "none" : "grid");
        builder.CloseComponent();
    }

    private void confirmButton()
    {
        display = "none";
        method?.Invoke();
    }
    private void cancelButton()
    {
        display = "none";
        cancelMethod?.Invoke();
    }
}
