/*
 * Shows one product taken from the shared state container, with its image, name, price and
 * description. It lets the user change that product's entry in a cart kept as a JSON list in
 * browser local storage, mark the product as a favorite, or go back. OnInitializedAsync picks up
 * the product before the first render. After the first render, OnAfterRenderAsync loads the cart,
 * the stored customer id and the order details, and the cart handlers and AddToFavorite depend on
 * all three. Add, Remove and AddToCartUsingModal each change the in-memory list and then write it
 * back under the cart key.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Models;
using Models.Costumer;
using Models.MenuModels;
using Models.Order;
using Newtonsoft.Json;
using NorsaNex.Services;
using NorsaNex.Services.IService;
using NorsaNex.StateContainers;
using ObneRix.Shared.Layouts;
using ObneRix.Resources;

namespace ObneRix.Shared
{
    /// <summary>
    /// Reached either with no parameters or with two path segments, which backToMenu uses to build
    /// the return address.
    /// </summary>
    [Route("/productDetails")]
    [Route("/productDetails/{redirectUrl}/{redirectUrl2}")]
    [Layout(typeof(MobileLayoutNoAppBar))]
    public class _productDetails : ComponentBase
    {
        [Inject]  ILocalStorageService localStorageService { get; set; }
        [Inject] ICostumerService costumerService { get; set; }
        [Inject] IJSRuntime jSRuntime { get; set; }
        [Inject] StateContainer stateContainer { get; set; }
        [Inject] NavigationManager navigationManager { get; set; }
        [Inject] public CommonMethodService commonMethodService { get; set; }
        [CascadingParameter] MobileLayout mobileLayout { get; set; }
        [Inject]  IStringLocalizer<Resource> localizer { get; set; }
        [Parameter] public string? redirectUrl { get; set; }
        [Parameter] public string? redirectUrl2 { get; set; }
        /// <summary>
        /// Never read in this component; the heart icon follows products._isFavorite instead.
        /// </summary>
        bool _isFavorite { get; set; }
        bool loading { get; set; }
        bool isAuthorized { get; set; }
        private List<OrderItemViewModel> orderItemViewModels { get; set; }
        /// <summary>
        /// Replaced after the first render by whatever local storage holds, which may be null;
        /// isAuthorized is derived from that result.
        /// </summary>
        customerID customerID { get; set; } = new customerID();
        /// <summary>
        /// One instance is reused for every favorite toggle, and its fields are overwritten on each
        /// call.
        /// </summary>
        AddRemoveFavoriteModal addRemoveFavorite { get; set; } = new AddRemoveFavoriteModal();
        /// <summary>
        /// Stays null until OnAfterRenderAsync finishes, and AddToCartUsingModal treats null as an
        /// unconfirmed order.
        /// </summary>
        OrderDetailsViewModal orderDetailsView { get; set; }
        [Parameter]
        public Product products { get; set; }

        /// <summary>
        /// The attribute is added to every rendered element so that the component's scoped style
        /// rules match them; the inline markup strings carry the same attribute literally.
        /// </summary>
        const string cssScope = "b-5eeiqc9fny";

        #region Markup
        /// <summary>
        /// Builds the markup by hand; each sequence number is tied to one call site, so numbers
        /// must stay fixed when editing, or the renderer's diffing will mismatch elements.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // When loading is set, only the animation is emitted and no other markup follows.
            if (loading)
            {
                builder.AddMarkupContent(0, "<div style=\"width: 100%; display: flex; justify-content: center; align-items: center;\" b-5eeiqc9fny><img class=\"full-xy\" src=\"/assets/gifs/loading_anim.gif\" style=\"object-fit:contain;\" b-5eeiqc9fny></div>");
                return;
            }
            // With no product in the state container the page renders nothing at all.
            if (products == null)
            {
                return;
            }

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "main-wrapper full-height");
            builder.AddAttribute(3, cssScope);

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "style", "position:fixed; top:0; padding:25px 20px; width:100%; display:flex; justify-content:space-between;");
            builder.AddAttribute(6, cssScope);

            builder.OpenElement(7, "img");
            builder.AddAttribute(8, "style", "height:34px;");
            builder.AddAttribute(9, "src", "/assets/images/back_button_product_details.svg");
            builder.AddAttribute(10, "class", "cursor-pointer");
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, backToMenu));
            builder.AddAttribute(12, cssScope);
            builder.CloseElement();

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "heart-icon cursor-pointer");
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddToFavorite));
            builder.AddAttribute(17, cssScope);
            if (products != null)
            {
                // The icon reflects the product's own flag, which AddToFavorite flips before it
                // calls the service, so the heart changes on the next render.
                if (products._isFavorite)
                {
                    builder.AddMarkupContent(18, "<img src=\"/assets/images/heart_checked.svg\" b-5eeiqc9fny>");
                }
                else
                {
                    builder.AddMarkupContent(19, "<img src=\"/assets/images/heart_unchecked.svg\" b-5eeiqc9fny>");
                }
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "product-img");
            builder.AddAttribute(23, cssScope);
            builder.OpenElement(24, "img");
            builder.AddAttribute(25, "style", "height: 100%; width: inherit; object-fit: contain;");
            builder.AddAttribute(26, "src", products?.imageUrl);
            builder.AddAttribute(27, cssScope);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "product-details card-shadow");
            builder.AddAttribute(31, cssScope);

            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "style", "display:flex; justify-content:space-between; padding-bottom:10px;");
            builder.AddAttribute(34, cssScope);
            builder.OpenElement(35, "span");
            builder.AddAttribute(36, "style", "font-weight:700; font-size:16px;");
            builder.AddAttribute(37, cssScope);
            builder.AddContent(38, products?.name);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(40, "span");
            builder.AddAttribute(41, "style", "font-size:16px; font-weight:600; color:#E52D2B; padding-bottom:20px;");
            builder.AddAttribute(42, cssScope);
            builder.AddContent(43, products?.priceStr);
            builder.AddContent(44, " ");
            // A fixed currency suffix is rendered as raw markup after the formatted price string.
            builder.AddMarkupContent(45, "<span style=\"color:black; font-weight:100\" b-5eeiqc9fny> сум</span>");
            builder.CloseElement();

            builder.OpenElement(47, "span");
            builder.AddAttribute(48, "style", "font-size:16px; color:#9F9F9F; font-weight:400; padding-bottom:60px;");
            builder.AddAttribute(49, cssScope);
            builder.AddContent(50, products?.description);
            builder.CloseElement();

            // The + and − controls replace the Add button only when the cart has an entry for this
            // product with quantity above zero; a null quantity counts as not in the cart.
            if (orderItemViewModels?.FirstOrDefault(x => x.productId == products?.id) != null
                && orderItemViewModels?.FirstOrDefault(x => x?.productId == products?.id)?.quantity > 0)
            {
                builder.OpenElement(51, "div");
                builder.AddAttribute(52, "class", "col full-width");
                builder.AddAttribute(53, "style", "height:50px");
                builder.AddAttribute(54, cssScope);

                builder.OpenElement(55, "div");
                builder.AddAttribute(56, "class", "actions-add-remove-item");
                builder.AddAttribute(57, cssScope);

                builder.OpenElement(58, "div");
                builder.AddAttribute(59, "class", "actions-buttons cursor-pointer");
                builder.AddAttribute(60, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Remove));
                builder.AddAttribute(61, cssScope);
                builder.AddMarkupContent(62, "<span b-5eeiqc9fny>-</span>");
                builder.CloseElement();

                builder.OpenElement(64, "span");
                builder.AddAttribute(65, cssScope);
                // Shows the quantity of the first cart entry matching this product id.
                builder.AddContent(66, orderItemViewModels?.FirstOrDefault(x => x?.productId == products?.id)?.quantity);
                builder.CloseElement();

                builder.OpenElement(68, "div");
                builder.AddAttribute(69, "class", "actions-buttons cursor-pointer");
                builder.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Add));
                builder.AddAttribute(71, cssScope);
                builder.AddMarkupContent(72, "<span b-5eeiqc9fny>+</span>");
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // The fallback button, labelled through the localizer, starts the first add for
                // this product.
                builder.OpenElement(73, "div");
                builder.AddAttribute(74, "class", "red-button full-width card-shadow");
                builder.AddAttribute(75, "style", "height:50px; border-radius:5px; background-color:white; color:black;");
                builder.AddAttribute(76, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddToCartUsingModal));
                builder.AddAttribute(77, cssScope);
                builder.AddContent(78, localizer["Add"].Value);
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }
        #endregion

        #region Common Methods
        /// <summary>
        /// Runs before the first render, so the product is already set when BuildRenderTree first
        /// runs; the cart list starts empty until local storage is read.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            orderItemViewModels = new List<OrderItemViewModel>();
            products = new Product();
            loading = true;
            // If the state container or its product is null, products becomes null and the page
            // stays blank.
            products = stateContainer?.product ?? null;
            loading = false;
            StateHasChanged();
        }
        /// <summary>
        /// Local storage and JS interop need the browser, so they are reached only after the first
        /// render and only once.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender && commonMethodService != null && localStorageService != null)
            {
                // Loading the cart triggers its own re-render, which switches the Add button to
                // the quantity controls if this product is already in the cart.
                await GetCartItemsFromLocalStorage();
                customerID = await localStorageService.GetItemAsync<customerID>(localStorageKeys.customerID);
                orderDetailsView = await commonMethodService.GetOrderDetailsUsingCommon();
                // A stored customer id of any value counts as signed in; AddToFavorite checks this
                // flag.
                isAuthorized = customerID != null ? true : false;
            }
        }
        /// <summary>
        /// Replaces the in-memory cart with the stored list. An empty or missing value leaves the
        /// current list unchanged, and any exception is caught, so a bad stored value also leaves
        /// the list unchanged.
        /// </summary>
        public async Task GetCartItemsFromLocalStorage()
        {
            if (localStorageService != null && orderItemViewModels != null)
            {
                try
                {
                    localStorageService.ContainKeyAsync("CartItems");
                    string deserilizedOrders = await localStorageService.GetItemAsync<string>("CartItems");
                    if (!string.IsNullOrEmpty(deserilizedOrders))
                    {
                        orderItemViewModels = JsonConvert.DeserializeObject<List<OrderItemViewModel>>(deserilizedOrders);
                        StateHasChanged();
                    }
                }
                catch (Exception ex)
                {
                }

            }
        }
        #endregion
        /// <summary>
        /// Adds this product with quantity 1 when the order is confirmed. Otherwise it opens the
        /// map through JS interop and parks the item as a temporary cart item.
        /// </summary>
        private async void AddToCartUsingModal()
        {
            // The new entry copies the product's id, price, image address and name, and starts at
            // quantity 1.
            OrderItemViewModel duplicateOrder = new OrderItemViewModel
            {
                productId = products.id,
                price = products.price,
                quantity = 1,
                imageUrl = products.imageUrl,
                name = products.name,
            };
            // If orderDetailsView is null or not confirmed, control goes to the map branch below,
            // even for a signed-in user.
            if (orderDetailsView != null && orderDetailsView._isConfirmed)
            {
                if (products != null && orderItemViewModels != null)
                {
                    if (orderItemViewModels?.Count > 0 || orderItemViewModels?.FirstOrDefault(x => x.productId != products?.id) == null)
                    {

                        // A new entry is appended instead of merging with an existing one; the
                        // render check then reads the first entry that matches the id.
                        orderItemViewModels?.Add(duplicateOrder);

                        // When any entry holds image bytes, the bytes are kept out of the stored
                        // JSON but kept in memory. Each entry is first copied with its bytes, the
                        // originals are cleared and serialized, and the list is then rebuilt from
                        // the copies.
                        if (orderItemViewModels.Any(x => x.imageByte != null))
                        {
                            List<OrderItemViewModel> tempItemViewModels = new List<OrderItemViewModel>();
                            foreach (var item in orderItemViewModels)
                            {
                                OrderItemViewModel temp = new OrderItemViewModel
                                {
                                    imageByte = item.imageByte,
                                    imagePath = item.imagePath,
                                    imageUrl = item.imageUrl,
                                    name = item.name,
                                    price = item.price,
                                    productId = item.productId,
                                    quantity = item.quantity,
                                    totalProducts = item.totalProducts
                                };
                                tempItemViewModels.Add(temp);
                                // This clears the original object after the copy has taken its
                                // bytes, so the JSON written just below has null image bytes.
                                item.imageByte = null;
                            }
                            var serilizedData = JsonConvert.SerializeObject(orderItemViewModels);
                            localStorageService?.SetItemAsync(localStorageKeys.CartItems, serilizedData);
                            orderItemViewModels.Clear();
                            orderItemViewModels = new List<OrderItemViewModel>();
                            // After this the in-memory list holds only the copies, so later
                            // handlers still see the image bytes.
                            orderItemViewModels.AddRange(tempItemViewModels);
                            StateHasChanged();
                        }
                        else
                        {
                            var serilizedData = JsonConvert.SerializeObject(orderItemViewModels);
                            localStorageService?.SetItemAsync(localStorageKeys.CartItems, serilizedData);
                        }
                    }
                }
            }
            else
            {
                // The temporary item is saved both in local storage and in the state container, so
                // other code can finish the add once the map step is done.
                await jSRuntime.InvokeVoidAsync("openMapCloseable");
                await localStorageService.SetItemAsStringAsync(localStorageKeys.tempCartItem, JsonConvert.SerializeObject(duplicateOrder));
                stateContainer?.SetTempCartItem(duplicateOrder);
            }
        }
        /// <summary>
        /// Lowers the quantity by one when it is above 1, and otherwise removes the product. For
        /// example, 3 becomes 2, while 1 drops the entry and the page shows the Add button again.
        /// </summary>
        private void Remove()
        {
            if (products != null && orderItemViewModels?.FirstOrDefault(x => x.productId == products.id)
                is OrderItemViewModel orderItemViewModel
                && orderItemViewModels?.FirstOrDefault(x => x?.productId == products?.id)?.quantity > 1)
            {
                if (orderItemViewModels != null && orderItemViewModels != null && products != null && !string.IsNullOrEmpty(products.id))
                {
                    var orderViewModel = orderItemViewModels.FirstOrDefault(a => a?.productId == products?.id);
                    // Quantity is a nullable int; a null stays null rather than being decremented.
                    orderViewModel.quantity = (orderViewModel.quantity is int quantity) ? quantity - 1 : null;
                }
            }
            else
            {
                // Removes every entry with this product id, not only the first one.
                orderItemViewModels?.RemoveAll(a => a.productId == products?.id);
            }

            // Uses the same store-without-bytes, keep-bytes-in-memory sequence as
            // AddToCartUsingModal.
            if (orderItemViewModels.Any(x => x.imageByte != null))
            {
                List<OrderItemViewModel> tempItemViewModels = new List<OrderItemViewModel>();
                foreach (var item in orderItemViewModels)
                {
                    OrderItemViewModel temp = new OrderItemViewModel
                    {
                        imageByte = item.imageByte,
                        imagePath = item.imagePath,
                        imageUrl = item.imageUrl,
                        name = item.name,
                        price = item.price,
                        productId = item.productId,
                        quantity = item.quantity,
                        totalProducts = item.totalProducts
                    };
                    tempItemViewModels.Add(temp);
                    item.imageByte = null;
                }
                var serilizedData = JsonConvert.SerializeObject(orderItemViewModels);
                localStorageService?.SetItemAsync(localStorageKeys.CartItems, serilizedData);
                orderItemViewModels.Clear();
                orderItemViewModels = new List<OrderItemViewModel>();
                orderItemViewModels.AddRange(tempItemViewModels);
                StateHasChanged();
            }
            else
            {
                var serilizedData = JsonConvert.SerializeObject(orderItemViewModels);
                localStorageService?.SetItemAsync(localStorageKeys.CartItems, serilizedData);
            }

        }
        /// <summary>
        /// Wired only to the + control, which renders only when a matching entry with positive
        /// quantity exists. If no entry is found, the exception is caught and nothing is saved.
        /// </summary>
        private void Add()
        {
            try
            {
                if (orderItemViewModels != null && products != null && products.id != null)
                {
                    var orderViewModel = orderItemViewModels.FirstOrDefault(a => a?.productId == products?.id);
                    // Only the first matching entry is incremented, for example 2 becomes 3; a
                    // null quantity stays null.
                    orderViewModel.quantity = (orderViewModel.quantity is int quantity) ? quantity + 1 : null;
                }
                // Persists with the same byte-stripping sequence as the other cart handlers.
                if (orderItemViewModels.Any(x => x.imageByte != null))
                {
                    List<OrderItemViewModel> tempItemViewModels = new List<OrderItemViewModel>();
                    foreach (var item in orderItemViewModels)
                    {
                        OrderItemViewModel temp = new OrderItemViewModel
                        {
                            imageByte = item.imageByte,
                            imagePath = item.imagePath,
                            imageUrl = item.imageUrl,
                            name = item.name,
                            price = item.price,
                            productId = item.productId,
                            quantity = item.quantity,
                            totalProducts = item.totalProducts
                        };
                        tempItemViewModels.Add(temp);
                        item.imageByte = null;
                    }
                    var serilizedData = JsonConvert.SerializeObject(orderItemViewModels);
                    localStorageService?.SetItemAsync(localStorageKeys.CartItems, serilizedData);
                    orderItemViewModels.Clear();
                    orderItemViewModels = new List<OrderItemViewModel>();
                    orderItemViewModels.AddRange(tempItemViewModels);
                    StateHasChanged();
                }
                else
                {
                    var serilizedData = JsonConvert.SerializeObject(orderItemViewModels);
                    localStorageService?.SetItemAsync(localStorageKeys.CartItems, serilizedData);
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Without route parameters the page goes to /Home. Otherwise both segments are appended to
        /// the base address; for example, "menu" and "5" give BaseUri + "menu/5".
        /// </summary>
        void backToMenu()
        {
            if (redirectUrl == null)
            {
                navigationManager?.NavigateTo("/Home");
                return;
            }
            navigationManager?.NavigateTo(navigationManager.BaseUri + $"{redirectUrl}/{redirectUrl2}");
        }
        /// <summary>
        /// Toggles the favorite flag at once and then calls the service; if the call throws, the
        /// flag is flipped back.
        /// </summary>
        public async void AddToFavorite()
        {
            // isAuthorized becomes true only after the first render, so a click before that, or
            // with no stored customer id, sends the user to the auth page.
            if (localStorageService != null && isAuthorized == true)
            {
                if (customerID?.customerId != null)
                {
                    addRemoveFavorite.customerId = customerID.customerId;
                    addRemoveFavorite.productId = products?.id;
                    if (products != null)
                    {
                        // The request carries the new state, which is the opposite of the current
                        // flag, and the product is updated before the server answers.
                        addRemoveFavorite.isFavorite = !products._isFavorite;
                        products._isFavorite = addRemoveFavorite.isFavorite;
                    }
                    try
                    {
                        if (costumerService != null)
                        {
                            await costumerService.AddRemoveFavorite(addRemoveFavorite);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Rollback: the flag goes back to its state before the click, taken from
                        // the request just sent.
                        if (products != null) products._isFavorite = !addRemoveFavorite.isFavorite;
                    }
                    // Re-renders after the await, since the heart icon and the rollback both
                    // depend on the product's flag.
                    StateHasChanged();
                }
            }
            else
            {
                navigationManager?.NavigateTo("auth");
            }
        }
    }
}
