/*
 * Renders a modal pop-up that promotes ordering through a Telegram bot, with an image, localized
 * text and a link button, and the Visivblity parameter shows or hides it. Clicking the dimmed
 * background or the × icon calls HidePopUp, which hides the modal and reports false to the parent
 * through MakeModalInvisible. Clicks inside the modal box call NoEvent instead. NoEvent sets
 * notHide for about 300 ms, so the same click bubbling up to the background does not close the
 * modal. On initialization the component reads a pop-up record from local storage.
 */
using System;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Models;

namespace ObneRix.Shared
{
    public class _telegramModel : ComponentBase
    {
        [Inject]
        private ISessionStorageService session { get; set; }
        [Inject]
        private ILocalStorageService localStorage { get; set; }
        [Inject]
        private NavigationManager navigation { get; set; }
        [Inject]
        private IStringLocalizer<ObneRix.Resources.Resource> localizer { get; set; }

        [Parameter]
        public bool Visivblity { get; set; }
        /// <summary>
        /// Called with false when the modal closes, so the parent can update the value it passes as
        /// Visivblity. Otherwise a later parent render would pass true again and reopen the modal.
        /// HidePopUp calls it without a null check, so the parent must supply it.
        /// </summary>
        [Parameter]
        public Action<bool> MakeModalInvisible { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "modal-background-telegram space-padding");
            builder.AddAttribute(2, "id", "authModal");
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => HidePopUp()));
            // Visibility is handled purely in CSS: the markup is always built, and the background
            // gets display:none when Visivblity is false.
            builder.AddAttribute(4, "style", "display:" + (Visivblity ? "flex" : "none") + "; z-index: 23;");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "modal-telegram");
            builder.AddAttribute(7, "style", "z-index:40");
            // Marks clicks inside the box so that the background's HidePopUp, reached by the same
            // bubbling click, is skipped. See NoEvent.
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => NoEvent()));

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "modal-header-telegram ");
            builder.OpenElement(11, "span");
            builder.AddAttribute(12, "style", "font-size:32px;");
            builder.AddAttribute(13, "class", "cursor-pointer");
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => HidePopUp()));
            builder.AddAttribute(15, "aria-hidden", "true");
            builder.AddContent(16, "×");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "modal-body-telegram");
            builder.AddAttribute(19, "style", "padding: 15px; ");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "style", "display:flex; flex-direction:column; row-gap:15px;");
            builder.AddMarkupContent(22, "<div style=\"border-radius:8px; overflow:hidden\"><img class=\"telegramPopUpImg\" src=\"/assets/images/telegram_popUp.jpg\"></div>\n                ");

            builder.OpenElement(23, "span");
            builder.AddAttribute(24, "class", "text-popUp");
            // Text comes from the Resource localizer, and a missing key falls back to the key
            // string itself.
            builder.AddContent(25, localizer["Order faster via telegram bot!"].Value);
            builder.CloseElement();

            builder.OpenElement(26, "a");
            builder.AddAttribute(27, "href", "https://t.me/example_order_bot");
            builder.AddAttribute(28, "class", "cursor-pointer");
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "red-button");
            builder.AddAttribute(31, "style", "z-index: 50");
            builder.AddContent(32, localizer["Order now"].Value);
            builder.CloseElement();
            builder.CloseElement();

            // Closes, in order, the body's inner column, the body, the modal box and the
            // background. The header and link were already closed.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(33, "<style></style>");
        }

        protected override async Task OnInitializedAsync()
        {
            var alreadyShowed = await localStorage.GetItemAsync<telegramPopUpModal>(localStorageKeys.telegramPopUpShowed);
        }

        public void HidePopUp()
        {
            // Does nothing while notHide is set, that is, during the 300 ms after a click inside
            // the modal box.
            if (!notHide)
            {
                Visivblity = false;
                MakeModalInvisible(false);
                StateHasChanged();
            }

        }
        /// <summary>
        /// Flag shared by NoEvent, makeNotHideFalse and HidePopUp. It is true only in the window
        /// after an inner click.
        /// </summary>
        bool notHide = false;
        private async Task NoEvent()
        {
            notHide = true;
            // Awaiting makeNotHideFalse means the flag is reset after its delay, not immediately.
            await InvokeAsync(makeNotHideFalse);

        }
        private async Task makeNotHideFalse()
        {
            // During these 300 ms, background clicks are ignored. A second inner click in that
            // time starts another delay, and whichever delay finishes first clears the flag.
            await Task.Delay(300);
            notHide = false;
        }
    }
}
