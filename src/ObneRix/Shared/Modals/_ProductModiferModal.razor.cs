/*
 * Renders a modal for picking lavash fillings: a header with the logo and a close button, a fixed
 * product picture and price, four filling rows with minus and plus buttons around a count, and a
 * localized confirm button. Whether it shows depends on the Visiblity parameter, which the close
 * button sets to false. All four rows read and change the one counter field, so they always show
 * the same number and colors. Each click handler is bound through EventCallback with this
 * component as receiver, so Blazor re-renders after the handler runs and the new count and colors
 * appear.
 */
namespace ObneRix.Shared.Modals
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.Extensions.Localization;
    using Microsoft.JSInterop;
    using NorsaNex.Services.IService;
    using ObneRix.Resources;

    public class _ProductModiferModal : ComponentBase
    {
        /// <summary>
        /// Scoped-CSS attribute put on every element so the component's isolated styles match. The
        /// literal markup strings below write the same attribute name inline, so changing this
        /// value means changing them too.
        /// </summary>
        private const string CssScope = "b-kffry21siq";

        [Inject]
        private IJSRuntime jSRuntime { get; set; }
        [Inject]
        private IMenuService menuService { get; set; }
        [Inject]
        private IStringLocalizer<Resource> localizer { get; set; }
        /// <summary>
        /// Set by the parent. True renders the outer div as display:flex and false as display:none,
        /// so the modal stays in the DOM either way.
        /// </summary>
        [Parameter]
        public bool Visiblity { get; set; }
        /// <summary>
        /// Count of the chosen filling, shared by every row. It never goes below zero because
        /// RemoveModifer clamps it.
        /// </summary>
        int counter = 0;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            string display = Visiblity ? "flex" : "none";

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "modal-background space-padding");
            builder.AddAttribute(2, "id", "authModal");
            // z-index 10 lifts the backdrop above the page content, and display is taken from
            // Visiblity.
            builder.AddAttribute(3, "style", $"display:{display}; z-index:10;");
            builder.AddAttribute(4, CssScope);

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "modal-reg");
            builder.AddAttribute(7, CssScope);

            // Header with logo, title and close button
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "modal-header");
            builder.AddAttribute(10, CssScope);
            builder.AddMarkupContent(11, "<div class=\"modal-header-left\" b-kffry21siq><div style=\"width: 80px; height: 32px; overflow: hidden; display: flex; justify-content: center; align-items: center;\" b-kffry21siq><img src=\"/assets/images/new/logo_3.0.jpg\" style=\"object-fit: cover; width: inherit;\" b-kffry21siq></div>\n                <span class=\"product-title-header\" b-kffry21siq>Pizza Moteserala</span></div>\n            ");
            builder.OpenElement(12, "span");
            // Clicking the × runs CloseModal, and the re-render that follows hides the modal.
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModal));
            builder.AddAttribute(14, "style", "font-size:32px;");
            builder.AddAttribute(15, "class", "cursor-pointer");
            builder.AddAttribute(16, "aria-hidden", "true");
            builder.AddAttribute(17, CssScope);
            builder.AddContent(18, "×");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(19, "\n\n        ");

            // Body with product picture and modifier list
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "modal-body");
            builder.AddAttribute(22, CssScope);
            builder.AddMarkupContent(23, "<div class=\"modal-left-side-steps scrollbar-style\" b-kffry21siq><span class=\"modifer-price mobile-product-price\" b-kffry21siq>\n                    26 000 <span class=\"modifer-price-black\" b-kffry21siq> сум</span></span>\n                <img class=\"product-image\" src=\"/assets/images/pizza.png\" b-kffry21siq>\n                <span class=\"product-price\" b-kffry21siq>\n                    26 000<span class=\"product-price-sum \" b-kffry21siq> сум</span></span></div>\n\n            ");

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "modal-right-side-products");
            builder.AddAttribute(26, CssScope);
            builder.AddMarkupContent(27, "<span class=\"helper-text\" b-kffry21siq>\n                    Выберите наполнение лаваша\n                </span>\n\n                ");

            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "modifers-column");
            builder.AddAttribute(30, CssScope);
            // Sequence numbers inside this loop repeat on each of the four passes and no keys are
            // set, so the renderer matches the rows by their order.
            for (int i = 0; i < 4; i++)
            {
                // Colors flip once the count leaves zero. With counter 0 both buttons are white
                // with a red sign; after one plus click counter is 1 and they turn red with a
                // white sign.
                bool isEmpty = counter <= 0;
                string buttonBackground = isEmpty ? "white" : "#E52D2B";
                // The inner-circle value carries a second declaration after the color, so
                // appending it to "background-color:" also sets the border.
                string innerCircle = isEmpty ? "white; border:1px solid #E52D2B" : "#E52D2B; border:1px solid white";
                string signColor = isEmpty ? "#E52D2B" : "white";

                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "modfier-row");
                builder.AddAttribute(33, CssScope);
                builder.AddMarkupContent(34, "<div class=\"modifer-row-left-side make-it-center\" b-kffry21siq><img class=\"modifer-img\" src=\"/assets/images/xolapeyne.jpg\" b-kffry21siq>\n                                <div class=\"modifer-row-left-side-text\" b-kffry21siq><span class=\"modifer-title\" b-kffry21siq>\n                                        Двойное мясо\n                                    </span>\n                                    <span class=\"modifer-price\" b-kffry21siq>\n                                        + 3 000 <span class=\"modifer-price-black\" b-kffry21siq> сум</span></span></div></div>\n                            ");

                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "modifer-row-right-side make-it-center");
                builder.AddAttribute(37, CssScope);

                // Minus button
                builder.OpenElement(38, "div");
                // Every row's minus button calls the same handler, so any of them lowers the
                // shared counter.
                builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveModifer));
                builder.AddAttribute(40, "class", "cursor-pointer card-shadow main-circle-button");
                builder.AddAttribute(41, "style", "background-color:" + buttonBackground);
                builder.AddAttribute(42, CssScope);
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "inner-circle-minus");
                builder.AddAttribute(45, "style", "background-color:" + innerCircle);
                builder.AddAttribute(46, CssScope);
                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "class", "inner-circle-minus-label");
                builder.AddAttribute(49, "style", "background-color:" + signColor);
                builder.AddAttribute(50, CssScope);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(51, "\n                                ");
                builder.OpenElement(52, "span");
                builder.AddAttribute(53, "class", "modifer-count");
                builder.AddAttribute(54, CssScope);
                // Shows the shared counter, so every row shows the same number.
                builder.AddContent(55, counter);
                builder.CloseElement();
                builder.AddMarkupContent(56, "\n                                ");

                // Plus button
                builder.OpenElement(57, "div");
                // Every row's plus button raises the same shared counter.
                builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddModifer));
                builder.AddAttribute(59, "class", "cursor-pointer card-shadow main-circle-button");
                builder.AddAttribute(60, "style", "background-color:" + buttonBackground);
                builder.AddAttribute(61, CssScope);
                builder.OpenElement(62, "div");
                builder.AddAttribute(63, "class", "inner-circle-minus");
                builder.AddAttribute(64, "style", "position:relative; background-color:" + innerCircle);
                builder.AddAttribute(65, CssScope);
                builder.OpenElement(66, "div");
                builder.AddAttribute(67, "class", "inner-circle-plus-horizontal");
                builder.AddAttribute(68, "style", "background-color:" + signColor);
                builder.AddAttribute(69, CssScope);
                builder.CloseElement();
                builder.AddMarkupContent(70, "\n                                        ");
                builder.OpenElement(71, "div");
                builder.AddAttribute(72, "class", "inner-circle-plus-vertical");
                builder.AddAttribute(73, "style", "background-color:" + signColor);
                builder.AddAttribute(74, CssScope);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(75, "\n                ");

            // Footer with confirm button
            builder.OpenElement(76, "div");
            builder.AddAttribute(77, "class", "modal-footer-one-item");
            builder.AddAttribute(78, CssScope);
            builder.OpenElement(79, "div");
            builder.AddAttribute(80, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
            builder.AddAttribute(81, "class", "red-button full-width");
            builder.AddAttribute(82, CssScope);
            // LocalizedString converts to its text. A key missing from the resources yields the
            // key name itself, here "Add".
            builder.AddContent(83, localizer["Add"]);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void CloseModal()
        {
            // Only this component's copy of the parameter changes. It stays false until the parent
            // passes Visiblity again.
            Visiblity = false;
        }

        private void Confirm()
        {
        }
        private void AddModifer()
        {
            // No upper bound, so repeated clicks keep raising the count.
            counter++;
        }

        private void RemoveModifer()
        {
            // Clamps at zero: counter 2 becomes 1, while counter 0 stays 0 instead of going to -1.
            counter = counter > 0 ? counter - 1 : 0;
        }
    }
}
