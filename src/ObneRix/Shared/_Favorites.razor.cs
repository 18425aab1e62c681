/*
 * Shows the customer's favourite products for the saved region, with cart controls on each card
 * and a details overlay. Loading starts after the first render. GetCartItemsFromLocalStorage reads
 * the cart JSON, then GetOrderDetailsFromLocalStorage loads the region menu and keeps only
 * products flagged as favourites. If order details are saved, it also loads the branch menu and
 * marks favourites missing from it as not orderable. Every cart edit changes orderItemViewModels
 * in place and writes the whole list back to local storage as one JSON string, with image bytes
 * left out. The loading and _isEmpty flags choose between the spinner, the product grid and the
 * empty-list component.
 */

namespace ObneRix.Shared
{
    using Blazored.LocalStorage;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Routing;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.AspNetCore.Components.Web.Virtualization;
    using Microsoft.AspNetCore.Components.WebAssembly.Http;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.Localization;
    using Microsoft.JSInterop;
    using Models;
    using Models.Costumer;
    using Models.Helper;
    using Models.MenuModels;
    using Models.Order;
    using Models.StaticModels;
    using Newtonsoft.Json;
    using NorsaNex.Services;
    using NorsaNex.Services.IService;
    using NorsaNex.StateContainers;
    using ObneRix.Resources;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Json;
    using System.Threading.Tasks;
    /// <summary>
    /// Reports its heading through the title callback and keeps all page state in the fields below,
    /// so every handler reads and writes the same lists.
    /// </summary>
    public class _Favorites : ComponentBase
    {
    #nullable enable

    private bool _isRendered;
    /// <summary>
    /// Holds the id passed to the most recent AddToFavorite call.
    /// </summary>
    private string? _productIDtoAddRemoveFav;
    /// <summary>
    /// productTitle through productID, together with notOrderable, describe the product in the
    /// details overlay. openProductDetails fills them on wide screens. Closing the overlay only
    /// hides it, so they keep the last product's values.
    /// </summary>
    private string? productTitle;
    private string? productName;
    private string? productDescription;
    private string? productImg;
    private string? productID;
    private Error? error;
    /// <summary>
    /// Set true in OnInitializedAsync and cleared only in the finally block of
    /// GetOrderDetailsFromLocalStorage or when the last favourite is removed. The spinner shows
    /// only while this is true and products is an empty list.
    /// </summary>
    private bool loading;
    /// <summary>
    /// Copy of the overlay product's notOrderable flag, used by the overlay's add button in place
    /// of a lookup in products.
    /// </summary>
    private bool notOrderable;
    /// <summary>
    /// Starts true, so once loading ends the empty-list component shows unless favourites were
    /// found. It is recomputed from products.Count whenever loading finishes or a favourite is
    /// removed.
    /// </summary>
    private bool _isEmpty = false;

    /// <summary>
    /// Branch menu from GetMenu. It is only filled when order details are saved, and
    /// removeCategoryWhichNoProduct reads its categories and products.
    /// </summary>
    private ResponseGetMenuModel? menuModel { get; set; }
    /// <summary>
    /// Favourite products from the region menu. Entries are removed here when unfavourited, so this
    /// list only shrinks after loading.
    /// </summary>
    private List<Product>? products { get; set; }
    /// <summary>
    /// Cart lines. Every lookup uses FirstOrDefault by productId, so only the first line for a
    /// product is ever read or changed.
    /// </summary>
    private List<OrderItemViewModel> orderItemViewModels { get; set; }
    private List<Category>? categories { get; set; } = new();
    /// <summary>
    /// One request object reused for every favourite toggle. Its fields are overwritten before each
    /// service call.
    /// </summary>
    private AddRemoveFavoriteModal? addRemoveFavorite { get; set; } = new();
    private BaseRegionMenuModel? regionMenuModel { get; set; } = new();
    private Models.Costumer.customerID customerID = new();
    /// <summary>
    /// Deserialised from the orderDetails storage key. It supplies the longitude, latitude, order
    /// type and region id passed to GetMenu.
    /// </summary>
    private OrderDetailsViewModal orderDetailsView { get; set; }
    /// <summary>
    /// Used directly as the CSS display value of the overlay: "none" hides it and "grid" shows it.
    /// </summary>
    private string? _productDetails = "none";
    [Inject] ILocalStorageService? localStorageService { get; set; }
    [Inject] ICostumerService? costumerService { get; set; }
    [Inject] IMenuService? menuService { get; set; }
    [Inject] IStringLocalizer<Resource>? localizer { get; set; }
    [Inject] IJSRuntime? jSRuntime { get; set; }
    [Inject] StateContainer? stateContainer { get; set; }
    [Inject] NavigationManager? navigationManager { get; set; }
    [Inject] CommonMethodService? commonMethodService { get; set; }
    /// <summary>
    /// Receives the localised page heading once during initialisation.
    /// </summary>
    [Parameter] public Action<string>? title { get; set; }
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // With products still the empty list set in OnInitializedAsync and loading true, only the
        // spinner renders. If products is null, Count is null and the comparison is false, so the
        // else branches decide instead.
        if (loading && products?.Count == 0)
        {
            builder.AddMarkupContent(0, "<div style=\"width: 100%;\n            display: flex;\n            justify-content: center;\n            align-items: center;\n            grid-column-start: 1;\n            grid-column-end: 10;\"><img src=\"/assets/gifs/loading_anim.gif\" style=\"object-fit:contain;\"></div>");
        }
        else if (!_isEmpty)
        {
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "main-wrapper-menu-right-product");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "main-div-cart full-width");
            if (products is not null)
            {
                // Cards are grouped by category id. Products here always have a category, because
                // GetOrderDetailsFromLocalStorage filters out the ones without.
                foreach (var item in products.OrderBy(x => x?.category?.id))
                {
                    builder.OpenElement(7, "div");
                    builder.AddAttribute(8, "class", "product-container");
                    builder.OpenElement(10, "div");
                    builder.AddAttribute(11, "class", "heart-icon cursor-pointer");
                    // Every listed product is a favourite, so a click here unmarks it, and
                    // AddToFavorite then removes the card from products.
                    builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => AddToFavorite(item.id)));
                    if (item._isFavorite)
                    {
                        builder.AddMarkupContent(14, "<img src=\"/assets/images/heart_checked.svg\">");
                    }
                    else
                    {
                        builder.AddMarkupContent(15, "<img src=\"/assets/images/heart_unchecked.svg\">");
                    }
                    builder.CloseElement();
                    builder.AddMarkupContent(16, "\n                        ");
                    builder.OpenElement(17, "div");
                    builder.AddAttribute(18, "class", "img-div-product");
                    builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => openProductDetails(item)));
                    builder.OpenElement(21, "img");
                    builder.AddAttribute(22, "class", "img-product");
                    builder.AddAttribute(23, "src", item.imageUrl);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(25, "\n                        ");
                    builder.OpenElement(26, "div");
                    builder.AddAttribute(27, "class", "price-and-pruduct-name");
                    builder.OpenElement(29, "span");
                    builder.AddAttribute(30, "class", "product-name");
                    builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => openProductDetails(item)));
                    builder.AddContent(33, item.nameUpper);
                    builder.CloseElement();
                    builder.AddMarkupContent(34, "\n                            ");
                    builder.OpenElement(35, "span");
                    builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => openProductDetails(item)));
                    builder.AddAttribute(37, "class", "product-price");
                    builder.AddAttribute(38, "style", "color:#E52D2B;");
                    builder.AddContent(40, item.priceStr);
                    builder.AddContent(41, " ");
                    builder.OpenElement(42, "span");
                    builder.AddAttribute(43, "style", "color:black; font-weight:400");
                    builder.AddContent(45, localizer?["sum"].Value);
                    builder.CloseElement();
                    builder.CloseElement();
                    // A card shows the minus/quantity/plus controls only when a cart line for the
                    // product has quantity above zero. Otherwise it shows an inert label if the
                    // branch cannot sell the product, or else the clickable Add button.
                    if (orderItemViewModels?.FirstOrDefault(x => x.productId == item.id) is not null && orderItemViewModels?.FirstOrDefault(x => x?.productId == item?.id)?.quantity > 0)
                    {
                        builder.OpenElement(46, "div");
                        builder.AddAttribute(47, "class", "col");
                        builder.OpenElement(49, "div");
                        builder.AddAttribute(50, "class", "actions-add-remove-item");
                        builder.OpenElement(52, "div");
                        builder.AddAttribute(53, "class", "actions-buttons cursor-pointer");
                        builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => RemoveOneItemFromCart(item)));
                        builder.AddMarkupContent(56, "<span>-</span>");
                        builder.CloseElement();
                        builder.AddMarkupContent(57, "\n                                        ");
                        builder.OpenElement(58, "span");
                        builder.AddContent(60, orderItemViewModels?.FirstOrDefault(x => x?.productId == item?.id)?.quantity);
                        builder.CloseElement();
                        builder.AddMarkupContent(61, "\n                                        ");
                        builder.OpenElement(62, "div");
                        builder.AddAttribute(63, "class", "actions-buttons cursor-pointer");
                        builder.AddAttribute(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => AddOneItemFromCart(item)));
                        builder.AddMarkupContent(66, "<span>+</span>");
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    else if (item.notOrderable)
                    {
                        // Same localised Add text as the button, but with no click handler, so
                        // nothing can be added.
                        builder.OpenElement(67, "div");
                        builder.AddAttribute(68, "class", "notOrderAble");
                        builder.AddContent(70, localizer?["Add"].Value);
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(71, "div");
                        builder.AddAttribute(72, "class", "price-div cursor-pointer");
                        builder.AddAttribute(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => AddToCart(item)));
                        builder.AddContent(75, localizer?["Add"].Value);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.OpenComponent<_EmptyFavList>(76);
            builder.CloseComponent();
        }
        // The overlay markup is always rendered and only its display style changes. It therefore
        // holds the last opened product, or empty fields before any is opened.
        builder.OpenElement(77, "div");
        builder.AddAttribute(78, "class", "modal-background space-padding ");
        builder.AddAttribute(79, "style", "display: " + _productDetails);
        builder.OpenElement(81, "div");
        builder.AddAttribute(82, "class", "modal-map");
        builder.AddMarkupContent(84, "<div></div>\n        ");
        builder.OpenElement(85, "div");
        builder.AddAttribute(86, "class", "modal-header");
        builder.OpenElement(88, "span");
        builder.AddAttribute(89, "style", "font-weight:700; font-size:24px;");
        builder.AddContent(91, productTitle);
        builder.CloseElement();
        builder.AddMarkupContent(92, "\n            ");
        builder.OpenElement(93, "span");
        builder.AddAttribute(94, "style", "font-size:32px;");
        builder.AddAttribute(95, "class", "cursor-pointer");
        // Only hides the overlay. The product fields and cart state stay unchanged.
        builder.AddAttribute(96, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseProductDetailsModal));
        builder.AddAttribute(97, "aria-hidden", "true");
        builder.AddContent(99, "×");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(100, "\n        ");
        builder.OpenElement(101, "div");
        builder.AddAttribute(102, "class", "modal-map-content full-width");
        builder.OpenElement(104, "div");
        builder.AddAttribute(105, "style", "width:100%; ");
        builder.OpenElement(107, "img");
        builder.AddAttribute(108, "style", "width:100%; height:100%; object-fit:cover;");
        builder.AddAttribute(109, "src", productImg);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(111, "\n            ");
        builder.OpenElement(112, "div");
        builder.AddAttribute(113, "style", "width:100%;  display:flex; flex-direction:column; position:relative;");
        builder.OpenElement(115, "div");
        builder.AddAttribute(116, "style", "display:flex; flex-direction:row; row-gap:36px; justify-content:space-between;");
        builder.OpenElement(118, "span");
        builder.AddAttribute(119, "style", "font-size:24px; font-weight:700;");
        builder.AddContent(121, productName);
        builder.CloseElement();
        builder.AddMarkupContent(122, "\n                    ");
        builder.OpenElement(123, "span");
        builder.AddAttribute(124, "class", "cursor-pointer");
        // Toggles the overlay product's favourite flag. Once unfavourited, the product leaves
        // products, so the lookup below finds nothing and the heart renders unchecked.
        builder.AddAttribute(125, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => AddToFavorite(productID!)));
        if (productID is not null && products?.FirstOrDefault(x => x?.id == productID)?._isFavorite == true)
        {
            builder.AddMarkupContent(127, "<img src=\"/assets/images/heart_checked.svg\">");
        }
        else
        {
            builder.AddMarkupContent(128, "<img src=\"/assets/images/heart_unchecked.svg\">");
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(129, "\n                ");
        builder.OpenElement(130, "span");
        builder.AddAttribute(131, "style", "font-size:24px; color:#9F9F9F; font-weight:400");
        builder.AddContent(133, productDescription);
        builder.CloseElement();
        // Same three-way choice as on the cards, but keyed by productID and using the overlay's
        // copied notOrderable flag.
        if (productID is not null && orderItemViewModels?.FirstOrDefault(x => x.productId == productID) is not null && orderItemViewModels?.FirstOrDefault(x => x?.productId == productID)?.quantity > 0)
        {
            builder.OpenElement(134, "div");
            builder.AddAttribute(135, "class", "col full-width");
            builder.AddAttribute(136, "style", "align-self:flex-end; position:absolute; bottom:0;");
            builder.OpenElement(138, "div");
            builder.AddAttribute(139, "class", "actions-add-remove-item");
            builder.OpenElement(141, "div");
            builder.AddAttribute(142, "class", "actions-buttons cursor-pointer");
            builder.AddAttribute(143, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => RemoveOneItemFromCartUsingModal(productID)));
            builder.AddMarkupContent(145, "<span>-</span>");
            builder.CloseElement();
            builder.AddMarkupContent(146, "\n                            ");
            builder.OpenElement(147, "span");
            builder.AddContent(149, orderItemViewModels?.FirstOrDefault(x => x?.productId == productID)?.quantity);
            builder.CloseElement();
            builder.AddMarkupContent(150, "\n                            ");
            builder.OpenElement(151, "div");
            builder.AddAttribute(152, "class", "actions-buttons cursor-pointer");
            builder.AddAttribute(153, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => AddOneItemFromCartUsingModal(productID)));
            builder.AddMarkupContent(155, "<span>+</span>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        else if (!string.IsNullOrEmpty(productID))
        {
            // Reached only when some product has been opened, because the empty-id case renders no
            // button at all.
            if (notOrderable)
            {
                builder.OpenElement(156, "div");
                builder.AddAttribute(157, "class", "notOrderAble");
                builder.AddContent(159, localizer?["Add"].Value);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(160, "div");
                builder.AddAttribute(161, "class", "red-button full-width");
                builder.AddAttribute(162, "style", "align-self:flex-end; position:absolute; bottom:0; height:50px;");
                builder.AddAttribute(163, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => AddToCartUsingModal(productID)));
                builder.AddContent(165, localizer?["Add"].Value);
                builder.CloseElement();
            }
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        _infoModal.ShowError(builder, 166, localizer["Information"], error);
    }
    protected override async Task OnInitializedAsync()
    {
        // Fresh empty lists make the first render show the spinner, since loading is set true
        // below and products.Count is zero.
        products = new();
        menuModel = new();
        orderItemViewModels = new();

        // The localised string is converted to its text value and passed to the host before any
        // data loads.
        title?.Invoke((localizer?["Favorites"])!);
        _isEmpty = true;
        loading = true;
        if (_isRendered)
        {
            await GetCartItemsFromLocalStorage();
        }
    }
    /// <summary>
    /// All storage and service loading runs after the first render, so the spinner frame shows
    /// first.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            await GetCartItemsFromLocalStorage();
        }
    }
    /// <summary>
    /// Reads the customer id from storage on every click. Nothing is sent when it or a required
    /// service is missing, and any exception is swallowed, so the final re-render always runs.
    /// </summary>
    public async void AddToFavorite(string id)
    {
        _productIDtoAddRemoveFav = id;
        try
        {
            if (localStorageService is not null)
            {
                customerID = await localStorageService.GetItemAsync<customerID>(localStorageKeys.customerID);
                if (customerID?.customerId is not null && addRemoveFavorite is not null && products is not null && costumerService is not null)
                {
                    addRemoveFavorite.customerId = customerID.customerId;
                    addRemoveFavorite.productId = id;
                    // Flips the stored flag. If no product has this id, FirstOrDefault returns
                    // null and the dereference throws, and the catch below means no request is
                    // sent.
                    addRemoveFavorite.isFavorite = !products.FirstOrDefault(x => x?.id == id)._isFavorite;
                    products.FirstOrDefault(x => x?.id == id)._isFavorite = addRemoveFavorite.isFavorite;
                    await costumerService.AddRemoveFavorite(addRemoveFavorite);

                    // Drops every product that is no longer a favourite, so unmarking removes the
                    // card at once.
                    products.RemoveAll(r => !r._isFavorite);
                    if (!products.Any(a => a._isFavorite))
                    {
                        // With no favourites left the count is 0 here, so _isEmpty becomes true
                        // and loading false, and the empty-list component replaces the grid.
                        _isEmpty = products?.Count > 0 ? false : true;
                        loading = false;
                        StateHasChanged();
                    }
                    StateHasChanged();
                }
            }
        }
        catch (Exception?)
        {
        }

        // Re-renders also after a caught exception or when the guards above were not met.
        StateHasChanged();
    }
    private async Task openProductDetails(Product product)
    {
        if (jSRuntime is not null)
        {
            // Relies on a page-level "getScreenSize" JS function returning a dictionary with
            // "width" and "height" keys. A missing key throws KeyNotFoundException.
            var result = await jSRuntime.InvokeAsync<Dictionary<string, int>>("getScreenSize");
            var width = result["width"];
            var height = result["height"];
            // 767 is the breakpoint. A width of 767 hands the product to the state container and
            // navigates to the full-page view, while 768 opens the overlay here.
            if (width <= 767)
            {
                stateContainer?.SetProductDetails(product);
                navigationManager?.NavigateTo("productDetails/account/favorites");
            }
            else
            {
                _productDetails = "grid";
                // Recomputes the non-empty top-level categories from menuModel on every open. When
                // menuModel was not loaded this returns null, and productTitle keeps its previous
                // value.
                categories = removeCategoryWhichNoProduct();
                if (categories is not null)
                {
                    // The overlay title is the product category's upper-case name, or null when
                    // that category is not among the non-empty ones.
                    productTitle = categories.FirstOrDefault(x => x.id == product?.category?.id)?.nameUpper;
                }
                productName = product!.nameUpper;
                productDescription = product.description;
                productImg = product.imageUrl;
                productID = product.id;
                notOrderable = product.notOrderable;
                StateHasChanged();
            }
        }
        StateHasChanged();
    }
    /// <summary>
    /// Quantity 3 becomes 2, while quantity 1 (or a missing line) removes every line for the
    /// product. After the change the whole cart is written back to storage.
    /// </summary>
    public void RemoveOneItemFromCart(Product products)
    {
        {
            if (products is not null)
            {
                if (orderItemViewModels?.FirstOrDefault(x => x.productId == products.id) is not null && orderItemViewModels?.FirstOrDefault(x => x?.productId == products?.id)?.quantity > 1)
                {
                    if (orderItemViewModels is not null && orderItemViewModels is not null && products is not null && !string.IsNullOrEmpty(products.id))
                    {
                        orderItemViewModels.FirstOrDefault(a => a?.productId == products?.id)!.quantity--;
                    }
                }
                else
                {
                    orderItemViewModels?.RemoveAll(a => a.productId == products?.id);
                }
            }
            else
            {
                // With a null product, this removes the lines whose productId is null.
                orderItemViewModels?.RemoveAll(a => a.productId == products?.id);
            }
            // When any line carries image bytes, each line is copied with its bytes and then has
            // them cleared. The cleared list is serialised, so the stored JSON holds no image
            // bytes, and the copies replace the list so the bytes stay in memory.
            if (orderItemViewModels.Any(x => x.imageByte is not null))
            {
                List<OrderItemViewModel>? tempSaveOrderItem = new();
                foreach (var item in orderItemViewModels)
                {
                    var duplicateItagOrderr = new OrderItemViewModel()
                    {
                        imageByte = item.imageByte,
                        imagePath = item.imagePath,
                        imageUrl = item.imageUrl,
                        name = item.name,
                        price = item.price,
                        productId = item.productId,
                        quantity = item.quantity,
                        totalProducts = item.totalProducts,
                    };
                    tempSaveOrderItem.Add(duplicateItagOrderr);
                    item.imageByte = null;
                }
                var orderItemViewModelString = JsonConvert.SerializeObject(orderItemViewModels);
                // Stores the JSON text as a string value, which GetCartItemsFromLocalStorage reads
                // back as a string and deserialises. The method is synchronous, so the write is
                // started and not awaited.
                localStorageService?.SetItemAsync(localStorageKeys.CartItems, orderItemViewModelString);
                orderItemViewModels.Clear();
                orderItemViewModels = new();
                orderItemViewModels.AddRange(tempSaveOrderItem);
                StateHasChanged();
            }
            else
            {
                // No explicit re-render is needed here, because the click's EventCallback
                // re-renders this component after the handler returns.
                var orderItemViewModelString = JsonConvert.SerializeObject(orderItemViewModels);
                localStorageService?.SetItemAsync(localStorageKeys.CartItems, orderItemViewModelString);
            }
        }
    }
    /// <summary>
    /// Overlay version of RemoveOneItemFromCart, keyed by product id: quantity above 1 is
    /// decremented and anything else removes the product's lines.
    /// </summary>
    public void RemoveOneItemFromCartUsingModal(string? productID)
    {
        {
            if (productID is not null)
            {
                if (orderItemViewModels?.FirstOrDefault(x => x.productId == productID) is not null && orderItemViewModels?.FirstOrDefault(x => x?.productId == productID)?.quantity > 1)
                {
                    if (orderItemViewModels is not null)
                    {
                        orderItemViewModels.FirstOrDefault(a => a?.productId == productID)!.quantity--;
                    }
                }
                else
                {
                    orderItemViewModels?.RemoveAll(a => a.productId == productID);
                }
            }
            else
            {
                // A null id removes the lines whose productId is null.
                orderItemViewModels?.RemoveAll(a => a.productId == productID);
            }
            // Same image-byte stripping as in RemoveOneItemFromCart before the cart is saved.
            if (orderItemViewModels.Any(x => x.imageByte is not null))
            {
                List<OrderItemViewModel>? tempSaveOrderItem = new();
                foreach (var item in orderItemViewModels)
                {
                    var duplicateItagOrderr = new OrderItemViewModel()
                    {
                        imageByte = item.imageByte,
                        imagePath = item.imagePath,
                        imageUrl = item.imageUrl,
                        name = item.name,
                        price = item.price,
                        productId = item.productId,
                        quantity = item.quantity,
                        totalProducts = item.totalProducts,
                    };
                    tempSaveOrderItem.Add(duplicateItagOrderr);
                    item.imageByte = null;
                }
                var orderItemViewModelString = JsonConvert.SerializeObject(orderItemViewModels);
                localStorageService?.SetItemAsync(localStorageKeys.CartItems, orderItemViewModelString);
                orderItemViewModels.Clear();
                orderItemViewModels = new();
                orderItemViewModels.AddRange(tempSaveOrderItem);
                StateHasChanged();
            }
            else
            {
                var orderItemViewModelString = JsonConvert.SerializeObject(orderItemViewModels);
                localStorageService?.SetItemAsync(localStorageKeys.CartItems, orderItemViewModelString);
            }
        }
    }
    /// <summary>
    /// Increments the first line for the product. If no line exists, the null-forgiving dereference
    /// throws and the catch skips saving. The plus button only renders when a line with quantity
    /// above zero exists.
    /// </summary>
    public void AddOneItemFromCart(Product products)
    {
        try
        {
            if (orderItemViewModels is not null && products is not null && products.id is not null)
            {
                orderItemViewModels.FirstOrDefault(a => a?.productId == products?.id)!.quantity++;
            }
            // Same image-byte stripping and save as in the other cart handlers.
            if (orderItemViewModels.Any(x => x.imageByte is not null))
            {
                List<OrderItemViewModel>? tempSaveOrderItem = new();
                foreach (var item in orderItemViewModels)
                {
                    var duplicateItagOrderr = new OrderItemViewModel()
                    {
                        imageByte = item.imageByte,
                        imagePath = item.imagePath,
                        imageUrl = item.imageUrl,
                        name = item.name,
                        price = item.price,
                        productId = item.productId,
                        quantity = item.quantity,
                        totalProducts = item.totalProducts,
                    };
                    tempSaveOrderItem.Add(duplicateItagOrderr);
                    item.imageByte = null;
                }
                var orderItemViewModelString = JsonConvert.SerializeObject(orderItemViewModels);
                localStorageService?.SetItemAsync(localStorageKeys.CartItems, orderItemViewModelString);
                orderItemViewModels.Clear();
                orderItemViewModels = new();
                orderItemViewModels.AddRange(tempSaveOrderItem);
                StateHasChanged();
            }
            else
            {
                var orderItemViewModelString = JsonConvert.SerializeObject(orderItemViewModels);
                localStorageService?.SetItemAsync(localStorageKeys.CartItems, orderItemViewModelString);
            }
        }
        catch (Exception?)
        {
        }
    }
    /// <summary>
    /// Overlay version of AddOneItemFromCart, keyed by product id. A missing line throws and the
    /// catch skips saving.
    /// </summary>
    public void AddOneItemFromCartUsingModal(string? productID)
    {
        try
        {
            if (orderItemViewModels is not null && productID is not null)
            {
                orderItemViewModels.FirstOrDefault(a => a?.productId == productID)!.quantity++;
            }
            // Same image-byte stripping and save as in the other cart handlers.
            if (orderItemViewModels.Any(x => x.imageByte is not null))
            {
                List<OrderItemViewModel>? tempSaveOrderItem = new();
                foreach (var item in orderItemViewModels)
                {
                    var duplicateItagOrderr = new OrderItemViewModel()
                    {
                        imageByte = item.imageByte,
                        imagePath = item.imagePath,
                        imageUrl = item.imageUrl,
                        name = item.name,
                        price = item.price,
                        productId = item.productId,
                        quantity = item.quantity,
                        totalProducts = item.totalProducts,
                    };
                    tempSaveOrderItem.Add(duplicateItagOrderr);
                    item.imageByte = null;
                }
                var orderItemViewModelString = JsonConvert.SerializeObject(orderItemViewModels);
                localStorageService?.SetItemAsync(localStorageKeys.CartItems, orderItemViewModelString);
                orderItemViewModels.Clear();
                orderItemViewModels = new();
                orderItemViewModels.AddRange(tempSaveOrderItem);
                StateHasChanged();
            }
            else
            {
                var orderItemViewModelString = JsonConvert.SerializeObject(orderItemViewModels);
                localStorageService?.SetItemAsync(localStorageKeys.CartItems, orderItemViewModelString);
            }
        }
        catch (Exception?)
        {
        }
    }
    /// <summary>
    /// Adds one unit of a product as a new cart line. When no order details are saved, it opens the
    /// map instead and parks the line in the state container.
    /// </summary>
    public async Task AddToCart(Product products)
    {
        // Used only when the map is opened, as the pending item kept by the state container.
        var duplicateOrderr = new OrderItemViewModel()
        {
            productId = products.id,
            price = products.price,
            quantity = 1,
            imageUrl = products.imageUrl,
            name = products.name,
        };
        if (localStorageService is not null)
        {
            // An empty or missing orderDetails value means no delivery or pickup location has been
            // chosen yet.
            string? checkFirstOrder = await localStorageService.GetItemAsync<string?>(localStorageKeys.orderDetails);
            if (string.IsNullOrEmpty(checkFirstOrder) && jSRuntime is not null)
            {
                // Calls the page-level "openMapCloseable" JS function with false. The cart itself
                // is left unchanged in this branch.
                await jSRuntime.InvokeVoidAsync("openMapCloseable", false);
                await localStorageService.SetItemAsStringAsync(localStorageKeys.tempCartItem, JsonConvert.SerializeObject(duplicateOrderr));
                stateContainer?.SetTempCartItem(duplicateOrderr);
            }
            else
            {
                // An empty list makes the FirstOrDefault check null and a non-empty list passes
                // the Count check, so a quantity-1 line is appended whenever order details exist.
                if (orderItemViewModels?.Count > 0 || orderItemViewModels?.FirstOrDefault(x => x.productId != products.id) is null)
                {
                    var orderItemView = new OrderItemViewModel()
                    {
                        productId = products.id,
                        price = products.price,
                        quantity = 1,
                        imageUrl = products.imageUrl,
                        name = products.name,
                    };
                    orderItemViewModels?.Add(orderItemView);
                    // Same image-byte stripping and save as in the other cart handlers.
                    if (orderItemViewModels.Any(x => x.imageByte is not null))
                    {
                        List<OrderItemViewModel>? tempSaveOrderItem = new();
                        foreach (var item in orderItemViewModels)
                        {
                            var duplicateItagOrderr = new OrderItemViewModel()
                            {
                                imageByte = item.imageByte,
                                imagePath = item.imagePath,
                                imageUrl = item.imageUrl,
                                name = item.name,
                                price = item.price,
                                productId = item.productId,
                                quantity = item.quantity,
                                totalProducts = item.totalProducts,
                            };
                            tempSaveOrderItem.Add(duplicateItagOrderr);
                            item.imageByte = null;
                        }
                        var orderItemViewModelString = JsonConvert.SerializeObject(orderItemViewModels);
                        localStorageService?.SetItemAsync(localStorageKeys.CartItems, orderItemViewModelString);
                        orderItemViewModels.Clear();
                        orderItemViewModels = new();
                        orderItemViewModels.AddRange(tempSaveOrderItem);
                        StateHasChanged();
                    }
                    else
                    {
                        var orderItemViewModelString = JsonConvert.SerializeObject(orderItemViewModels);
                        localStorageService?.SetItemAsync(localStorageKeys.CartItems, orderItemViewModelString);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Overlay version of the add button. It appends a quantity-1 line without checking for saved
    /// order details.
    /// </summary>
    public void AddToCartUsingModal(string productID)
    {
        if (orderItemViewModels?.Count > 0 || orderItemViewModels?.FirstOrDefault(x => x.productId != productID) is null)
        {
            // Looks the product up in the favourites list, or in the region menu once the overlay
            // has unmarked it and it has left that list.
            var product = products?.FirstOrDefault(x => x.id == productID) ?? regionMenuModel?.products?.FirstOrDefault(x => x.id == productID);
            var orderItemView = new OrderItemViewModel()
            {
                productId = product?.id,
                price = product?.price,
                quantity = 1,
                imageUrl = product?.imageUrl,
                name = product?.name,
            };
            orderItemViewModels?.Add(orderItemView);
            // Same image-byte stripping and save as in the other cart handlers.
            if (orderItemViewModels.Any(x => x.imageByte is not null))
            {
                List<OrderItemViewModel>? tempSaveOrderItem = new();
                foreach (var item in orderItemViewModels)
                {
                    var duplicateItagOrderr = new OrderItemViewModel()
                    {
                        imageByte = item.imageByte,
                        imagePath = item.imagePath,
                        imageUrl = item.imageUrl,
                        name = item.name,
                        price = item.price,
                        productId = item.productId,
                        quantity = item.quantity,
                        totalProducts = item.totalProducts,
                    };
                    tempSaveOrderItem.Add(duplicateItagOrderr);
                    item.imageByte = null;
                }
                var orderItemViewModelString = JsonConvert.SerializeObject(orderItemViewModels);
                localStorageService?.SetItemAsync(localStorageKeys.CartItems, orderItemViewModelString);
                orderItemViewModels.Clear();
                orderItemViewModels = new();
                orderItemViewModels.AddRange(tempSaveOrderItem);
                StateHasChanged();
            }
            else
            {
                var orderItemViewModelString = JsonConvert.SerializeObject(orderItemViewModels);
                localStorageService?.SetItemAsync(localStorageKeys.CartItems, orderItemViewModelString);
            }
        }
    }
    private void CloseProductDetailsModal()
    {
        // Hides the overlay but leaves the product fields and the overlay's notOrderable copy as
        // they were.
        _productDetails = "none";
    }
    /// <summary>
    /// Replaces the cart with the stored list, then starts the product loading. If reading or
    /// parsing throws, the products load all the same.
    /// </summary>
    public async Task GetCartItemsFromLocalStorage()
    {
        if (localStorageService is not null && orderItemViewModels is not null)
        {
            try
            {
                var orderItemViewModelString = await localStorageService.GetItemAsync<string>("CartItems");
                // An empty or missing value keeps the current list, which is the empty list from
                // OnInitializedAsync on first load.
                if (!string.IsNullOrEmpty(orderItemViewModelString))
                {
                    // Stored text of "null" deserialises to null, which leaves orderItemViewModels
                    // null.
                    orderItemViewModels = JsonConvert.DeserializeObject<List<OrderItemViewModel>>(orderItemViewModelString);
                    StateHasChanged();
                }
                await GetOrderDetailsFromLocalStorage();
            }
            catch (Exception?)
            {
                await GetOrderDetailsFromLocalStorage();
            }
        }
    }
    /// <summary>
    /// Loads favourites and branch availability. Whatever happens, the finally block ends the
    /// loading state and sets _isEmpty.
    /// </summary>
    public async Task GetOrderDetailsFromLocalStorage()
    {
        orderDetailsView = new();
        if (localStorageService is null || orderDetailsView is null)
        {
            return;
        }

        try
        {
            #region GET FROM LOCAL STORAGE
            customerID = new();
            customerID = await localStorageService.GetItemAsync<customerID>("customerID");


            savedUserRegionData _saveduserRegionData = new();

            #endregion

            #region BASE REGION MENU MODEL
            if (commonMethodService is not null)
            {
                // The user's saved region decides which menu the favourites come from. Without a
                // region id, products stays the empty list.
                _saveduserRegionData = await commonMethodService.GetUserRegion();
                // get base menu model 

                if (_saveduserRegionData.RegionId is not null && menuService is not null)
                {
                    customerID = await localStorageService.GetItemAsync<customerID>("customerID");
                    // Passes the region id, the literal 1 and the customer id. The customer id
                    // lets the service flag each product's _isFavorite.
                    regionMenuModel = await menuService.GetRegionMenu(_saveduserRegionData.RegionId, 1, customerID?.customerId);
                    if (regionMenuModel is not null)
                    {
                        // Keeps only favourite products with a category. A null product list in
                        // the response leaves products null, which the finally block treats as
                        // empty.
                        products = regionMenuModel.products?.Where(x => x.category is not null)?.Where(x => x._isFavorite)?.ToList();

                        #region FROM LOCAL STORAGE ABSOLUTELY REGION MENU MODEL

                        // Without saved order details, no branch menu is loaded, so notOrderable
                        // keeps the value from the region menu and names are not replaced.
                        var orderDetails = await localStorageService.GetItemAsync<string>(localStorageKeys.orderDetails);
                        if (!string.IsNullOrEmpty(orderDetails))
                        {
                            orderDetailsView = JsonConvert.DeserializeObject<OrderDetailsViewModal>(orderDetails);
                            var localSavedCulture = await localStorageService.GetItemAsync<string>(localStorageKeys.culture);
                            CultureModel culture = new();
                            // Any stored culture text containing "null" is ignored. The culture id
                            // then falls back to 1 when passed to GetMenu.
                            if (localSavedCulture is not null && !localSavedCulture.Contains("null") && localSavedCulture != "null" && localSavedCulture != "'null'")
                            {
                                culture = JsonConvert.DeserializeObject<CultureModel>(localSavedCulture);
                            }
                            // Loads the branch menu for the saved location, order type and region,
                            // with a region id of 0 when none is saved.
                            menuModel = await menuService.GetMenu(longitude: orderDetailsView?.longitude, latitude: orderDetailsView?.latitude, culture?.id ?? 1, orderType: orderDetailsView?.orderType ?? 0, customerID?.customerId, regionId: orderDetailsView?.regionId ?? 0);
                            if (menuModel?.products is not null && products is not null)
                            {
                                foreach (var item in products)
                                {
                                    // A favourite missing from the branch menu cannot be ordered.
                                    // For example, if favourite "A" is not among
                                    // menuModel.products, its card shows the inert label in place
                                    // of the Add button.
                                    item.notOrderable = menuModel.products.Any(a => a.id == item.id) ? false : true;
                                    // Replaces the name with the branch menu's name, or null when
                                    // the product is absent. Cards show nameUpper, while cart
                                    // lines copy name.
                                    item.name = menuModel?.products?.FirstOrDefault(f => f?.id == item?.id)?.name;
                                }
                            }
                        }

                        #endregion
                    }
                }
            }

            #endregion
            StateHasChanged();
        }
        catch (Exception ex)
        {
            error = Error.From(ex.Message);
        }
        finally
        {
            // Runs after success or a swallowed failure. For example, 0 favourites, or a null
            // list, gives _isEmpty true and the empty-list component.
            _isEmpty = products?.Count > 0 ? false : true;
            loading = false;
            StateHasChanged();
        }
    }
    /// <summary>
    /// Returns the top-level categories of menuModel that have at least one menu product, and also
    /// stores the result in the categories field. It returns null when menuModel or its lists are
    /// missing.
    /// </summary>
    private List<Category>? removeCategoryWhichNoProduct()
    {
        List<string?>? tempCategory = new List<string?>();
        if (menuModel is not null && menuModel.categories is not null && menuModel.products is not null)
        {
            // Top-level means an empty parentId. Those keys are all equal and OrderBy is stable,
            // so the menu's category order is kept.
            categories = menuModel.categories.Where(x => string.IsNullOrEmpty(x.parentId)).OrderBy(a => a.parentId)?.ToList();
            tempCategory = categories?.Where(x => x?.id is not null).Select(a => a?.id)?.ToList();
            if (tempCategory is not null)
            {
                foreach (var category in tempCategory)
                {
                    // Counts products in the whole branch menu, not just favourites, so a category
                    // stays if any menu product belongs to it.
                    var categoryProducts = menuModel?.products?.Where(x => x.category?.id == category)?.ToList();
                    if (categoryProducts?.Count == 0)
                    {
                        var uselessCategories = categories?.Where(x => x.id == category)?.ToList();
                        if (uselessCategories is not null)
                        {
                            foreach (var item in uselessCategories)
                            {
                                // Sets noElement on the Category objects inside
                                // menuModel.categories themselves, so the mark remains on those
                                // objects for later calls.
                                categories!.First(x => x.id == item.id).noElement = true;
                            }
                        }
                    }
                }
                // The filter drops every category marked above and leaves only those with
                // products.
                categories = categories.Where(x => !x.noElement)?.ToList();
                return categories!;
            }
        }
        return null!;
    }
    }
}

