/*
 * Shows a four-box PIN entry backed by a hidden numeric input that holds the typed code. Each
 * keyup trims the code to four characters, copies its digits into the boxes, tells the parent
 * through callbacks whether the code is complete and passes a full code to CheckCode. Clicks on
 * the boxes, the first render and every blur return focus to the input. CodeIsAccess and ClearCode
 * start a shake of the first box that, for a full code, ends by clearing it.
 */
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Globalization;
using System.Threading;

namespace ObneRix.Shared;


public class PinCodeWriter : ComponentBase
{
	/// <summary>
	/// Margin offset written by the shake animation; only the first box's style includes it.
	/// </summary>
	private string pinCodeStyle = "";
	private string point = "•";
	/// <summary>
	/// Text of each box, set by NameChanged from the matching character of Code or from the
	/// placeholder in point.
	/// </summary>
	private string pin1 = "•";
	private string pin2 = "•";
	private string pin3 = "•";
	private string pin4 = "•";
	public class TempModel
	{
		public string Code2 { get; set; }
	}
	private TempModel temp = new TempModel();

	[Parameter]
	public Action<string> CheckCode { get; set; }
	[Parameter]
	public Action<bool> confrimAble { get; set; }

	[Parameter]
	public Action<bool> inputCleared { get; set; }

	[Parameter]
	public string Code { get; set; }
	[Parameter]
	public string ClassPrefix { get; set; }
	[Parameter]
	public string BorderShadow { get; set; }
	private bool showErrorPin = false;
	private bool disableValue=false;
	/// <summary>
	/// Set on first render so focusPin calls JavaScript only once the input is on the page.
	/// </summary>
	private bool _rendered = false;

	[Inject] private IJSRuntime JS { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "style", "display:flex; flex-direction:column; row-gap:10px");
		builder.AddAttribute(2, "b-zuk6fgdwvm");
		builder.OpenElement(3, "div");
		builder.AddAttribute(4, "class", "otp-main-div");
		builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, focusPin));
		builder.AddAttribute(6, "b-zuk6fgdwvm");

		builder.OpenElement(7, "div");
		builder.AddAttribute(8, "class", "otp-code");
		builder.AddAttribute(9, "style", pinCodeStyle + " box-shadow:" + BorderShadow);
		builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, focusPin));
		builder.AddAttribute(11, "b-zuk6fgdwvm");
		builder.AddContent(12, pin1);
		builder.CloseElement();
		builder.AddMarkupContent(13, "\n        ");

		builder.OpenElement(14, "div");
		builder.AddAttribute(15, "class", "otp-code");
		builder.AddAttribute(16, "style", "box-shadow:" + BorderShadow);
		builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, focusPin));
		builder.AddAttribute(18, "b-zuk6fgdwvm");
		builder.AddContent(19, pin2);
		builder.CloseElement();
		builder.AddMarkupContent(20, "\n        ");

		builder.OpenElement(21, "div");
		builder.AddAttribute(22, "class", "otp-code");
		builder.AddAttribute(23, "style", "box-shadow:" + BorderShadow);
		builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, focusPin));
		builder.AddAttribute(25, "b-zuk6fgdwvm");
		builder.AddContent(26, pin3);
		builder.CloseElement();
		builder.AddMarkupContent(27, "\n        ");

		builder.OpenElement(28, "div");
		builder.AddAttribute(29, "class", "otp-code");
		builder.AddAttribute(30, "style", "box-shadow:" + BorderShadow);
		builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, focusPin));
		builder.AddAttribute(32, "b-zuk6fgdwvm");
		builder.AddContent(33, pin4);
		builder.CloseElement();
		builder.CloseElement();

		if (showErrorPin)
		{
			builder.AddMarkupContent(34, "<div class=\"lbl-13-normal-color\" b-zuk6fgdwvm></div>");
		}

		builder.OpenElement(35, "input");
		builder.AddAttribute(36, "id", "pinInput");
		builder.AddAttribute(37, "type", "number");
		// Refocuses the input whenever it loses focus, so typing always reaches it.
		builder.AddAttribute(38, "onblur", "this.focus()");
		builder.AddAttribute(39, "style", "border: 0; color: white; outline: 0; cursor:default; height:0px");
		builder.AddAttribute(40, "maxlength", "4");
		builder.AddAttribute(41, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, KeyboardEventHandler));
		// Together with the binder below this is two-way binding: oninput writes the typed text to
		// Code before the keyup handler reads it.
		builder.AddAttribute(42, "value", BindConverter.FormatValue(Code, CultureInfo.InvariantCulture));
		builder.AddAttribute(43, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => { Code = value; }, Code, CultureInfo.InvariantCulture));
		builder.SetUpdatesAttributeName("value");
		builder.AddAttribute(44, "b-zuk6fgdwvm");
		builder.CloseElement();
		builder.CloseElement();
	}

	/// <summary>
	/// Calls the page's focusPin JavaScript function; before the first render it does nothing.
	/// </summary>
	public async void focusPin()
	{
        if (_rendered)
        {
            await JS.InvokeAsync<string>("focusPin");
        }
		
	}
	protected override async Task OnAfterRenderAsync(bool firstRender)
    {
   
        if (firstRender)
        {
            _rendered = true;
			focusPin();
        }
    }

	 void NameChanged(string value = "")
	{
		
		// Each box shows the character at its index or the placeholder; for Code "12" the boxes
		// read 1, 2, •, •.
		if (string.IsNullOrEmpty(Code) || Code.Length <= 0) pin1 = point; else pin1 = Code[0].ToString();
		if (string.IsNullOrEmpty(Code) || Code.Length <= 1) pin2 = point; else pin2 = Code[1].ToString();
		if (string.IsNullOrEmpty(Code) || Code.Length <= 2) pin3 = point; else pin3 = Code[2].ToString();
		if (string.IsNullOrEmpty(Code) || Code.Length <= 3) pin4 = point; else pin4 = Code[3].ToString();
		// With a null Code the lifted comparison is false, so inputCleared is not raised.
		if (Code?.Length <= 3)
		{
			BorderShadow = "0px 0px 10px rgba(0, 0, 0, 0.1); color:black";
			inputCleared?.Invoke(false);
		}
		// Only an exactly four-character code goes to CheckCode and enables confirmation; any
		// other length disables it.
		if (Code?.Length==4)
		{
			CheckCode?.Invoke(Code);
			confrimAble?.Invoke(true);
		}else
		{
			confrimAble?.Invoke(false);
		}

		StateHasChanged();
	}
	public void ClearCode()
	{
		startAnimation();
	}

	/// <summary>
	/// Returns true for a four-character code; otherwise shakes the boxes and returns false.
	/// </summary>
	public bool CodeIsAccess()
	{
		if(string.IsNullOrEmpty(Code) || Code.Length !=4)
		{
			startAnimation();
			return false;
		}else
		{
			disableValue = true;
			return true;
		}
	}

	/// <summary>
	/// Runs animationError on a new thread, which hands the whole animation to the component's
	/// dispatcher through InvokeAsync.
	/// </summary>
	private void startAnimation()
	{
		Thread testThread = new Thread(animationError);
		testThread.Start();
	}
	private void animationError()
	{
       
        try
		{
		InvokeAsync(() =>
			{
				int marginLeft = 0;
				// Six passes move the first box in 3px steps, even passes left and odd passes
				// right. Passes 0 and 5 stop after 10 steps and the rest take 20, so the margin
				// goes 0, -30, +30, -30, +30, -30 and ends back at 0.
				for (int j = 0; j < 6; j++)
				{
					for (int i = 0; i < 20; i++)
					{
						if ((j == 0 && i == 10)||(j==5 && i==10))
						{
							break;
						}
						else
						{
							if (j % 2 == 0)
							{
								marginLeft = marginLeft-3;
							}
							else
							{
								marginLeft = marginLeft+3;
							}
						}
						pinCodeStyle = $"margin-left: {marginLeft}px;";
						InvokeAsync(() =>
							{
								StateHasChanged();
							}
						);
						Thread.Sleep(1);
					}
				}
				// After the shake the offset is dropped, and a full code is emptied and redrawn
				// through NameChanged, which also reports confirmation as unavailable.
				pinCodeStyle = "";
				if (!string.IsNullOrEmpty(Code) && Code.Length == 4)
				{
					disableValue = false;
					Code = "";
					NameChanged();
				}
				StateHasChanged();
			}
		);	
        }catch (Exception e) { }
	}

	private void KeyboardEventHandler(KeyboardEventArgs args)
	{
        // maxlength does not limit a number input, so text beyond four characters is cut here
        // before the boxes are refreshed.
        if (Code != null && Code.Length > 4) { Code = Code.Substring(0, 4); }
		NameChanged();
		

	}

}
