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
