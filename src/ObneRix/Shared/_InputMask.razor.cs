/*
 * Edits a phone number string through InputBase, showing a fixed +998 prefix before a tel input.
 * After the first render, a data-mask attribute, if given, goes to the script function mask, and a
 * non-empty setValue becomes the current value and is reported as confirmable. Each edit passes
 * through TryParseValueFromString, which never rejects text and tells confrimAble whether it is
 * exactly 14 characters long.
 */
using Blazored.LocalStorage;
using ObneRix.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Threading.Tasks;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components.Forms;

namespace ObneRix.Shared;

public partial class _InputMask:InputBase<string> 
{
    [Inject]
    IJSRuntime jSRuntime { get; set; }
    [Parameter]
    public string Placeholder { get; set; }
    [Parameter]
    public string setValue { get; set; }
    /// <summary>
    /// Created once in OnInitialized and used as the input's id, so setFocus and mask can find this
    /// instance's element.
    /// </summary>
    Guid guid { get; set; }
    [Parameter]
    public Action<bool> confrimAble { get; set; }
    [Parameter]
    public string height { get; set; }

    
    protected override void OnInitialized()
    {
        guid = Guid.NewGuid();
    }

    void setValueOnFouces() 
    {
         
    }
    void focusInput() 
    {
        jSRuntime?.InvokeVoidAsync("setFocus", guid.ToString());   
    }
    [Inject] IJSRuntime JSRuntime { get; set; }
    void removeValue() 
    {
        // When the field loses focus, text of five characters or fewer is cleared, while null text
        // stays as it is because the comparison is false.
        if (CurrentValue?.Length<=5)
        {
            CurrentValue = null;
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            string MaskValue = AdditionalAttributes != null && AdditionalAttributes.TryGetValue("data-mask", out var maskAttribute) ? maskAttribute?.ToString() : null;
            if (!string.IsNullOrEmpty(MaskValue))
                await JSRuntime.InvokeVoidAsync("mask", guid.ToString(), MaskValue);

            if(!string.IsNullOrEmpty(setValue))
            {
                CurrentValue = setValue;
                confrimAble?.Invoke(true);
            }
        }
    }
    protected override bool TryParseValueFromString(string value, out string result, out string validationErrorMessage)
    {
        // Counts the text exactly as it arrives from the input, with any characters the mask
        // inserted.
        if (value.Length==14)
        {
            confrimAble?.Invoke(true);
        }
        else
        {
            confrimAble?.Invoke(false);
        }
        result = value;
        validationErrorMessage = null;
        return true;
    }
}
