/*
 * Runs the cart page of a profile area. After the first render it reads the cart and the saved
 * order details from browser local storage, drops items that the menu for the saved location and
 * order type no longer offers, and loads the stored customer to prefill the payment phone. The
 * plus, minus and clear handlers change the in-memory item list, write it back to local storage
 * without image data, and recompute the product and total sums, which also go to the shared state
 * container. confirmDelivery builds the order and then opens the register modal, triggers the map,
 * moves to a separate confirm page on narrow screens, or opens the confirm modal. confirmOrder
 * builds the order again and submits it; on success it clears the stored cart and shows the
 * confirmation modal. The modal fields switch between CSS display values such as "none", "grid"
 * and "flex".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Blazored.LocalStorage;
using NorsaNex.StateContainers;
using NorsaNex.Services;
using NorsaNex.Services.IService;
using Models;
using Models.Order;
using Models.Costumer;
using Models.Media;
using Models.Helper;
using Models.MenuModels;
using Models.StaticModels;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using ObneRix.Resources;

namespace ObneRix.Shared
{
    [Route("/profileCart")]
    public partial class _Cart
    {
        #region Injections
        /// <summary>
        /// Local storage holds the cart, the order details and the customer id under the keys in
        /// localStorageKeys; every method here reads or writes it.
        /// </summary>
        [Inject] public ILocalStorageService localStorageService { get; set; }
        [Inject] public IMenuService menuService { get; set; }
        [Inject] public ICostumerService costumerService { get; set; }
        [Inject] public IJSRuntime jSRuntime { get; set; }
        [Inject] public NavigationManager navigationManager { get; set; }
        [Inject] IStringLocalizer<Resource> localizer { get; set; }
        [Inject] public StateContainer stateContainer { get; set; }
        [Inject] public CommonMethodService commonMethodService { get; set; }
        [Inject] public callCenterPhoneNumber callCenterPhone { get; set; }
        #endregion

        /// <summary>
        /// Callback the parent supplies to show a page heading; it receives the localized "Cart"
        /// text on initialization.
        /// </summary>
        [Parameter] public Action<string> title { get; set; }
        [CascadingParameter] public NorsaNex.Pages.Profile ProfileParentComponent { get; set; }
        /// <summary>
        /// Invoked with true when a user without a stored customer id tries to confirm delivery.
        /// </summary>
        [Parameter] public Action<bool> OpenRegisterModal { get; set; }

        /// <summary>
        /// Items shown in the cart. After any edit the instance is replaced with copies that keep
        /// their base64 images, while the stored JSON is written without them.
        /// </summary>
        public List<OrderItemViewModel> orderItemView { get; set; }
        public OrderDetailsViewModal orderDetailsView { get; set; } // get from local storage  - order Details
        public CreateOrder createOrder { get; set; }
        /// <summary>
        /// Result of the last submitted order; its number picks the order-history route once the
        /// order succeeds.
        /// </summary>
        public CreateOrderResponse responseCreateOrder { get; set; } = new CreateOrderResponse();
        public CustomerDetails customerDetails { get; set; }
        public customerID customerID { get; set; }
        /// <summary>
        /// Menu loaded for the saved location and order type; cart items whose productId is not
        /// among its products are dropped, and its deliveryDuration feeds the time shown after an
        /// order.
        /// </summary>
        public ResponseGetMenuModel menuModal { get; set; } = new ResponseGetMenuModel();
        public savedUserRegionData regionData { get; set; }
        private OrderHistoryDetails historyDetails { get; set; } = new OrderHistoryDetails();
        /// <summary>
        /// Time of day chosen for a planned order; it is combined with today's date when the order
        /// is built.
        /// </summary>
        TimeOnly? plannedDateTime;
        public string? totalAmount;
        /// <summary>
        /// Display value for the modal shown after an order is accepted; it becomes "flex" on
        /// success and goes back to "none" when the user moves to order history.
        /// </summary>
        public string? confirmedOrderInfoModalDisplay = "none";
        public string confirmOrderTitle;
        public string registerModal;
        private int paymentType;
        private int? deliveryOrPreparationTime;
        private int? orderNumber;
        /// <summary>
        /// Display value of the desktop confirm modal; confirmDelivery sets it to "grid" and
        /// CloseModal or a successful order set it back to "none".
        /// </summary>
        public string deliveryConfirmModal = "none";
        /// <summary>
        /// Display value of the general error modal; every caught error that sets error also sets
        /// this to "grid".
        /// </summary>
        public string infoModalGlobal = "none";
        public string ModalTitle;
        public string? productsAmount;
        public Error? error;
        /// <summary>
        /// True when the cart has nothing to show: no stored items, none left after menu filtering,
        /// or the last one removed.
        /// </summary>
        private bool _isEmpty = false;
        /// <summary>
        /// Guards confirmOrder for payment type 3: that type is submitted only when this is true,
        /// and confirmDelivery sets it when the payment phone has the 14-character display form.
        /// </summary>
        private bool numberCheck = false;
        private bool _checkNumberStatus = false;
        /// <summary>
        /// Starts true on initialization and is cleared by the first calculateTotalPrice call,
        /// which happens whenever the cart load finishes, whether it succeeds or fails.
        /// </summary>
        private bool loading = false;
        private bool orderConfirmAble = false;
        private bool isDelivery;
        private bool isCash;
        /// <summary>
        /// True only when the saved order details are confirmed and their order type is PickUp.
        /// </summary>
        private bool isPickUp;
        private bool _tempCustomerIdHas = false;
        /// <summary>
        /// Set when a cash order goes over the 300000 limit in confirmOrder instead of being
        /// submitted; closeInfoModal resets it.
        /// </summary>
        private bool ifCashOrderCreateAble = false;

        /// <summary>
        /// Sets up empty collections so the handlers and calculateTotalPrice have non-null lists to
        /// work on before the storage data arrives. The customer id taken from the state container
        /// here is replaced after the first render by the value in local storage.
        /// </summary>
        protected override async void OnInitialized()
        {
            title?.Invoke(localizer["Cart"]);
            orderItemView = new List<OrderItemViewModel>();
            orderDetailsView = new OrderDetailsViewModal();
            createOrder = new CreateOrder();
            loading = true;
            customerID = stateContainer?.tempCustomerID;
        }

        /// <summary>
        /// All storage and service loading happens only on the first render, because local storage
        /// is reached through JS interop, which is available once the component has rendered.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                if (localStorageService != null && costumerService!=null)
                {
                    if (commonMethodService != null)
                    {
                        // The region is loaded first because GetOrderDetailsFromLocalStorage,
                        // called inside GetCartItemsFromLocalStorage, uses its RegionId for the
                        // menu request, with 0 when it is missing.
                        regionData = await commonMethodService.GetUserRegion();
                    }
                    await GetCartItemsFromLocalStorage();
                    customerID = new customerID();
                    customerID = await localStorageService.GetItemAsync<customerID>(localStorageKeys.customerID);
                    try
                    {
                        if(customerID!=null)
                        {
                            customerDetails = await costumerService.getCustomerDetails(customerID.customerId, 1);
                            // A stored id that the service no longer recognises is removed, and
                            // the current URL is force-reloaded so the page starts again as an
                            // anonymous visitor.
                            if(customerDetails == null)
                            {
                                localStorageService?.RemoveItemAsync(localStorageKeys.customerID);
                                navigationManager?.NavigateTo(navigationManager.Uri, forceLoad: true);
                            }
                            else
                            {
                                createOrder.paymentPhone = customerDetails.phone1;
                                // Reformats the stored phone into the display mask by slicing
                                // fixed positions. For example "123456789012" gives "(45) 678 90
                                // 12", which is 14 characters; confirmDelivery checks that length,
                                // and confirmOrder strips the mask again. A shorter phone throws
                                // and is swallowed by the empty catch below.
                                createOrder.paymentPhone = $"({createOrder?.paymentPhone?.Substring(3, 2)}) {createOrder?.paymentPhone?.Substring(5, 3)} {createOrder?.paymentPhone?.Substring(8, 2)} {createOrder?.paymentPhone?.Substring(10)}";
                            }
                        }
                    }
                    catch (Exception)
                    {
                        
                    }
                }
            }
        }
        /// <summary>
        /// Loads the stored cart JSON, fetches each item's image as base64 through the customer
        /// service, and then lets GetOrderDetailsFromLocalStorage filter and rename the items
        /// against the menu before the totals are computed. A missing key, an empty string or an
        /// empty list all mark the cart as empty.
        /// </summary>
        public async Task GetCartItemsFromLocalStorage()
        {
            if (localStorageService != null && orderItemView != null)
            {
                try
                {
                    string? cartItems = null;
                    if (await localStorageService.ContainKeyAsync(localStorageKeys.CartItems))
                    {
                        cartItems = await localStorageService.GetItemAsync<string>(localStorageKeys.CartItems);
                    }
                    if (!String.IsNullOrEmpty(cartItems))
                    {
                        orderItemView = JsonConvert.DeserializeObject<List<OrderItemViewModel>>(cartItems);
                        if (orderItemView?.Count > 0)
                        {
                            _isEmpty = false;
                            foreach (var item in orderItemView)
                            {
                                if (!String.IsNullOrEmpty(item.imagePath))
                                {
                                    if (costumerService != null)
                                    {
                                        ResponseGetImg x = await costumerService.GetImg(item.imagePath);
                                        // The image bytes are kept only in memory as a data URI;
                                        // every save path below nulls imageByte on the stored copy
                                        // so local storage does not carry the images.
                                        item.imageByte = "data:image/jpg;base64," + x.imageBytes;
                                    }
                                }
                            }
                        }
                        else _isEmpty = true;
                    }
                    else _isEmpty = true;
                    // order Details
                    await GetOrderDetailsFromLocalStorage();
                    calculateTotalPrice();
                    StateHasChanged();
                }
                catch (Exception ex)
                {
                    error = Models.Error.From(ex.Message);
                    infoModalGlobal = "grid";
                    calculateTotalPrice();
                    StateHasChanged();
                }
            }
        }
        /// <summary>
        /// Reads the saved order details, requests the menu for that location, order type and
        /// region, keeps only the cart items the menu still offers, and copies the menu's nameUpper
        /// onto them. It then saves the filtered cart back to local storage.
        /// </summary>
        public async Task GetOrderDetailsFromLocalStorage()
        {
            try
            {
                if (localStorageService != null && orderDetailsView!=null)
                {
                    var orderDetails = await localStorageService.GetItemAsync<string>(localStorageKeys.orderDetails);
                    if (!String.IsNullOrEmpty(orderDetails))
                    {
                        orderDetailsView = JsonConvert.DeserializeObject<OrderDetailsViewModal>(orderDetails);
                        if (orderDetailsView!=null && commonMethodService!=null)
                        {
                            // Pick-up is shown only for confirmed details; unconfirmed details of
                            // the PickUp type still give false.
                            isPickUp = orderDetailsView._isConfirmed && orderDetailsView?.orderType == (int)OrderType.PickUp ? true : false;
                            // The customerId of the returned tuple is passed to GetMenu as its
                            // customerId argument.
                            var tuppleForLanguage = await commonMethodService.getCustomerId();
                            var userLanguage = tuppleForLanguage.customerId;
                            var regionIdForMenuRequest = regionData?.RegionId ?? 0;
                            if (menuService != null)
                            {
                                menuModal = await menuService.GetMenu(orderDetailsView?.longitude, orderDetailsView?.latitude, 1,
                                    orderDetailsView?.orderType ?? 0, customerId: userLanguage, regionId: regionIdForMenuRequest);
                            }
                            if(menuModal != null)
                            {
                                if (orderItemView?.Count > 0)
                                {
                                    // Items whose productId is not in the menu are removed, so a
                                    // cart built for another location or order type shrinks to
                                    // what is available there; if nothing matches, the cart is
                                    // flagged empty.
                                    orderItemView = orderItemView.Where(x => menuModal.products.Any(menu => menu.id == x.productId)).ToList();
                                    if (orderItemView.Count==0)
                                    {
                                        _isEmpty = true;
                                    }
                                    else
                                    {
                                        foreach (var item in orderItemView)
                                        {
                                            var product = menuModal?.products?.FirstOrDefault(x => x.id == item.productId);
                                            if (!String.IsNullOrEmpty(product?.nameUpper))
                                            {
                                                item.name = product.nameUpper;
                                            }
                                        }
                                    }

                                    // Same save pattern as the cart handlers: copy each item with
                                    // its image, null the image on the original, store the
                                    // originals as JSON, and then show the copies, so the stored
                                    // cart has no base64 data while the page keeps the images.
                                    if (orderItemView.Any(x => x.imageByte != null))
                                    {
                                        List<OrderItemViewModel> tempItemViewModels = new List<OrderItemViewModel>();
                                        foreach (var item in orderItemView)
                                        {
                                            OrderItemViewModel orderItem = new OrderItemViewModel()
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
                                            tempItemViewModels.Add(orderItem);
                                            item.imageByte = null;
                                        }
                                        var jsonTemp = JsonConvert.SerializeObject(orderItemView);
                                        localStorageService?.SetItemAsync(localStorageKeys.CartItems, jsonTemp);
                                        orderItemView.Clear();
                                        orderItemView = new List<OrderItemViewModel>();
                                        orderItemView.AddRange(tempItemViewModels);
                                        StateHasChanged();
                                    }
                                    else
                                    {
                                        var jsonTemp = JsonConvert.SerializeObject(orderItemView);
                                        localStorageService?.SetItemAsync(localStorageKeys.CartItems, jsonTemp);
                                    }
                                }
                            }
                        }
                    }
                    StateHasChanged();
                }
            }
            catch (JsonException)
            {
                localStorageService?.RemoveItemAsync(localStorageKeys.orderDetails);
                localStorageService?.RemoveItemAsync(localStorageKeys.CartItems);
            }
            catch (Exception ex)
            {
                error = Models.Error.From(ex.Message);
                infoModalGlobal = "grid";
            }
        }
        /// <summary>
        /// Returns the stored customer's details from the service, or a new empty CustomerDetails
        /// when local storage is unavailable or any step fails, for example when no id is stored.
        /// It also overwrites the customerID field.
        /// </summary>
        public async Task<CustomerDetails> returnCustomerDetails()
        {
            try
            {
                customerID = new customerID();
                CustomerDetails customerDetails = new CustomerDetails();
                if (localStorageService != null)
                {
                    customerID = await localStorageService.GetItemAsync<customerID>(localStorageKeys.customerID);
                    customerDetails = await costumerService.getCustomerDetails(customerID.customerId, 1);
                    return customerDetails;
                }
                else return new CustomerDetails();
            }
            catch (Exception)
            {
                return new CustomerDetails();

            }
        }
        private void CloseModal()
        {
            deliveryConfirmModal = "none";
        }
        /// <summary>
        /// Takes the payment type from a change event; a value that does not parse leaves the
        /// previous type unchanged. Type 0 is treated as cash and type 3 needs the phone check in
        /// confirmOrder.
        /// </summary>
        private void changePaymentType(ChangeEventArgs value)
        {
            try
            {
                paymentType = int.Parse(value?.Value?.ToString());
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Sums price times quantity over all items and adds the delivery price from the order
        /// details. For example, items of 10000×2 and 5000×1 with delivery 7000 give productsAmount
        /// "25 000" and totalAmount "32 000": whole numbers with a space as the group separator. A
        /// null delivery price makes the nullable sum null, which formats as an empty string.
        /// </summary>
        public void calculateTotalPrice()
        {
            double? price = 0;
            double? deliveryPrice = 0;
            if (orderItemView != null && orderDetailsView != null)
            {
                deliveryPrice = orderDetailsView.deliveryPrice;
                foreach (OrderItemViewModel item in orderItemView)
                {
                    price += item.price * item.quantity;
                }
                price += deliveryPrice;

                NumberFormatInfo format = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
                format.NumberGroupSeparator = " ";
                productsAmount = String.Format(format, "{0:N0}", (price - deliveryPrice)); // amount of all products
                totalAmount = String.Format(format, "{0:N0}", price);
            }
            // The state container gets the total even when the lists are null, in which case it is
            // 0.
            stateContainer?.SetDeliverTotal(price);
            loading = false;
        }
        void checkNumberStatus(bool val)
        {
            numberCheck = val;
        }
        /// <summary>
        /// Lowers the quantity by one when the matching item has more than one; otherwise, for
        /// example at quantity 1, it removes every entry with that productId. It then saves the
        /// cart without images and flags the cart empty when nothing remains.
        /// </summary>
        public void RemoveOneItemFromCart(OrderItemViewModel products)
        {
            bool removeItem = true;
            if (products != null)
            {
                if (orderItemView?.FirstOrDefault(x => x.productId == products.productId) != null)
                {
                    if (orderItemView?.FirstOrDefault(x => x?.productId == products?.productId)?.quantity > 1)
                    {
                        removeItem = false;
                        if (orderItemView != null && products != null && !String.IsNullOrEmpty(products.productId) && products.productId != null && products.quantity!=null )
                        {
                            orderItemView.FirstOrDefault(a => a?.productId == products?.productId).quantity = (orderItemView.FirstOrDefault(a => a?.productId == products?.productId)?.quantity -1);
                            calculateTotalPrice();
                        }
                    }
                }
            }
            if (removeItem)
            {
                // Quantity is set to 0 before removal so that any other reference to the same item
                // object also sees it as gone.
                orderItemView.FirstOrDefault(a => a?.productId == products?.productId).quantity = 0;
                orderItemView.RemoveAll(a => a.productId == products?.productId);
                calculateTotalPrice();
            }
            if (orderItemView.Any(x => x.imageByte != null))
            {
                List<OrderItemViewModel> tempItemViewModels = new List<OrderItemViewModel>();
                foreach (var item in orderItemView)
                {
                    OrderItemViewModel orderItem = new OrderItemViewModel()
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
                    tempItemViewModels.Add(orderItem);
                    item.imageByte = null;
                }
                var jsonTemp = JsonConvert.SerializeObject(orderItemView);
                localStorageService?.SetItemAsync(localStorageKeys.CartItems, jsonTemp);
                orderItemView.Clear();
                orderItemView = new List<OrderItemViewModel>();
                orderItemView.AddRange(tempItemViewModels);
                StateHasChanged();
            }
            else
            {
                var jsonTemp = JsonConvert.SerializeObject(orderItemView);
                localStorageService?.SetItemAsync(localStorageKeys.CartItems, jsonTemp);
            }
            if(orderItemView?.Count == 0)
            {
                _isEmpty = true;
            }
            StateHasChanged();
        }
        /// <summary>
        /// Raises the matching item's quantity by one, saves the cart without images, and
        /// recomputes totals. Any exception, for example when no item matches, is caught and
        /// nothing is reported.
        /// </summary>
        public void AddOneItemFromCart(OrderItemViewModel products)
        {
            try
            {
                orderItemView.FirstOrDefault(a => a.productId == products.productId).quantity = orderItemView.FirstOrDefault(a => a?.productId == products?.productId)?.quantity+1;
                if (orderItemView.Any(x => x.imageByte != null))
                {
                    List<OrderItemViewModel> tempItemViewModels = new List<OrderItemViewModel>();
                    foreach (var item in orderItemView)
                    {
                        OrderItemViewModel orderItem = new OrderItemViewModel()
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
                        tempItemViewModels.Add(orderItem);
                        item.imageByte = null;
                    }
                    var jsonTemp = JsonConvert.SerializeObject(orderItemView);
                    localStorageService?.SetItemAsync(localStorageKeys.CartItems, jsonTemp);
                    orderItemView.Clear();
                    orderItemView = new List<OrderItemViewModel>();
                    orderItemView.AddRange(tempItemViewModels);
                    StateHasChanged();
                }
                else
                {
                    var jsonTemp = JsonConvert.SerializeObject(orderItemView);
                    localStorageService?.SetItemAsync(localStorageKeys.CartItems, jsonTemp);
                }
                calculateTotalPrice();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Removes every entry with the given productId whatever its quantity, then saves,
        /// recomputes and flags the cart empty if nothing is left.
        /// </summary>
        public void ClearItemFromCart(OrderItemViewModel products)
        {
            orderItemView?.RemoveAll(a => a.productId == products?.productId);
            if (orderItemView.Any(x => x.imageByte != null))
            {
                List<OrderItemViewModel> tempItemViewModels = new List<OrderItemViewModel>();
                foreach (var item in orderItemView)
                {
                    OrderItemViewModel orderItem = new OrderItemViewModel()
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
                    tempItemViewModels.Add(orderItem);
                    item.imageByte = null;
                }
                var jsonTemp = JsonConvert.SerializeObject(orderItemView);
                localStorageService?.SetItemAsync(localStorageKeys.CartItems, jsonTemp);
                orderItemView.Clear();
                orderItemView = new List<OrderItemViewModel>();
                orderItemView.AddRange(tempItemViewModels);
                StateHasChanged();
            }
            else
            {
                var jsonTemp = JsonConvert.SerializeObject(orderItemView);
                localStorageService?.SetItemAsync(localStorageKeys.CartItems, jsonTemp);
            }
            calculateTotalPrice();
            if (orderItemView?.Count == 0)
            {
                _isEmpty = true;
            }
            StateHasChanged();
        }
        public void openHome()
        {
            navigationManager?.NavigateTo("/", false);
        }

        /// <summary>
        /// Builds the order and puts it and the total into the state container before any checks,
        /// so the separate confirmOrder page can read them. Without a stored customer id it opens
        /// the register modal; without a confirmed location it opens the map through JS. Only when
        /// both are present does it choose between navigation and the modal by screen width.
        /// </summary>
        public async void confirmDelivery()
        {
            try
            {
                bool authorized = false;
                customerID = new customerID();
                customerID = await localStorageService.GetItemAsync<customerID>(localStorageKeys.customerID);
                createOrder = await makeOrderModal();
                stateContainer?.SetOrderProducts(createOrder);
                stateContainer?.SetTotalAmountToPay(totalAmount);
                authorized = customerID != null;
                if(!authorized)
                {
                    OpenRegisterModal?.Invoke(true);
                }
                var isLocationConfirmed = orderDetailsView?._isConfirmed ?? false;
                if (!isLocationConfirmed && jSRuntime != null)
                {
                    await jSRuntime.InvokeVoidAsync("invokeMobileLayoutMap");
                }
                if (isLocationConfirmed && authorized && jSRuntime != null)
                {
                    var dictionaryResult = await jSRuntime.InvokeAsync<Dictionary<string, int>>("getScreenSize");
                    int width = dictionaryResult["width"];
                    int height = dictionaryResult["height"];

                    // Widths of 767 and below count as mobile and go to the confirmOrder page;
                    // wider screens open the confirm modal in place.
                    if (width <= 767) // min desktop
                    {
                        navigationManager?.NavigateTo("confirmOrder",false);
                    }
                    else
                    {
                        // The phone counts as checked only when it still has the 14-character mask
                        // form produced after the first render.
                        if (createOrder?.paymentPhone?.Length == 14) numberCheck = true;
                        if(authorized)
                        {
                            deliveryConfirmModal = "grid";
                        }
                    }
                    orderDetailsView = new OrderDetailsViewModal();
                    // Details are reloaded after confirmation so the cart and menu reflect any
                    // location change made in the meantime.
                    await GetOrderDetailsFromLocalStorage();
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Fills the createOrder field (not a new object) from the customer, the saved order
        /// details, the chosen payment type, the planned time and the cart items, and returns that
        /// field. Any exception returns a new empty CreateOrder instead.
        /// </summary>
        private async Task<CreateOrder?> makeOrderModal()
        {
            CreateOrder temp = new CreateOrder();
            try
            {
                string? pTime = null;


                // deliver time
                DateTime? combinedDateTime = new DateTime();
                if (plannedDateTime.HasValue)
                {
                    combinedDateTime = DateTime.Today.Add(plannedDateTime.Value.ToTimeSpan());
                    // The planned time is formatted here as local "yyyy-MM-dd HH:mm:ss";
                    // confirmOrder overwrites it with a UTC ISO value before submitting.
                    pTime = combinedDateTime.Value.ToString("yyyy-MM-dd HH:mm:ss");
                }
                createOrder.phone1 = customerDetails?.phone1;
                createOrder.contactName = customerDetails?.firstName;
                createOrder.latitude = orderDetailsView.latitude.ToString();
                createOrder.longitude = orderDetailsView.longitude.ToString();
                createOrder.address = orderDetailsView.address;
                createOrder.paymentTypeId = this.paymentType;
                createOrder.plannedDateTime = pTime;
                createOrder.addressComment = orderDetailsView?.addressComment?.ToString();

                CultureModel? languageObject = new CultureModel();
                languageObject = await commonMethodService.GetUserLanguage();
                if (languageObject != null)
                {
                    createOrder.language = languageObject?.id;
                }
                else
                {
                    // Language id 1 is used when no user language is available.
                    createOrder.language = 1;
                }

                createOrder.order = new OrderData();
                createOrder.order.orderItems = new List<OrderDataItems>();
           
                createOrder.order.customerId = customerID?.customerId;
                createOrder.order.restaurantId = orderDetailsView.restaurantId;
                createOrder.order.regionId = orderDetailsView.regionId;
                createOrder.order.orderTypeId = orderDetailsView.orderType;
                if (orderItemView != null)
                {
                    List<OrderDataItems> data = new List<OrderDataItems>();
                    // Only quantity, price and productId of each cart item go into the order;
                    // names and images stay in the view model.
                    foreach (OrderItemViewModel item in orderItemView)
                    {
                        OrderDataItems itemProp = new OrderDataItems()
                        {
                            quantity = item.quantity,
                            price = item.price,
                            productId = item.productId,
                        };
                        data.Add(itemProp);
                    }

                    createOrder.order.orderItems = data;
                }
                createOrder.plannedDateTime = pTime;

                return createOrder;
            }

            catch (Exception ex)
            {
                return new CreateOrder();
            }
        }
        /// <summary>
        /// For payment type 3 it returns without doing anything unless the phone was checked.
        /// Otherwise it rebuilds the order, strips the phone mask to digits, and converts the
        /// planned time to UTC. A cash order over 300000 is held back by setting the flag, and any
        /// other order is submitted only when a customer id exists.
        /// </summary>
        private async void confirmOrder()
        {
            if (paymentType == 3 && !numberCheck) return;
            try
            {
                createOrder = await makeOrderModal();
                // Undoes the display mask: "(45) 678 90 12" becomes "456789012".
                createOrder.paymentPhone = createOrder?.paymentPhone?.Replace("+", "").Replace("(", "").Replace(")", "").Replace(" ", "");
                // Today's date plus the chosen time, converted to UTC with a trailing Z, for
                // example "2000-01-01T09:30:00.000Z" in shape; no planned time gives null.
                createOrder.plannedDateTime = plannedDateTime != null ? DateTime.Today.Add(plannedDateTime.Value.ToTimeSpan()).ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ") : null;

                // The limit is checked against totalAmountdbl in the state container, which is not
                // the totalAmount string of this component.
                if (createOrder?.paymentTypeId == 0 && stateContainer?.totalAmountdbl > 300000) // cash
                {
                    ifCashOrderCreateAble = true;
                    StateHasChanged();
                }
                else if ((await commonMethodService.getCustomerId()).isCustomerIdExist)
                {
                    createOrder.order.regionId = createOrder?.order?.regionId ?? 0;
                    responseCreateOrder = await costumerService.CreateOrder(createOrder);
                    // Success is recognised only by a non-null order number; a response without
                    // one leaves the cart and modals unchanged.
                    if (responseCreateOrder?.number is not null)
                    {
                        // The stored details and cart are removed only after the server returned a
                        // number, so a failed submission keeps the cart.
                        await localStorageService.RemoveItemAsync(localStorageKeys.orderDetails);
                        await localStorageService.RemoveItemAsync(localStorageKeys.CartItems);
                        isDelivery = createOrder?.order?.orderTypeId == (int)OrderType.Delivery;
                        isCash = createOrder?.paymentTypeId == 0;
                        // Computed after isDelivery and isCash are set so it uses the type of this
                        // order.
                        deliveryOrPreparationTime = CalculateDeliveryOrPreparationTime();
                        orderNumber = responseCreateOrder.number;
                        confirmOrderTitle = generateInfoModalTitle();
                        deliveryConfirmModal = "none";
                        confirmedOrderInfoModalDisplay = "flex";
                        StateHasChanged();
                    }
                }
            }
            catch (Exception ex)
            {
                error = Models.Error.From(ex.Message);
                infoModalGlobal = "grid";
                StateHasChanged();
            }
        }
        private void closeInfoModal()
        {
            infoModalGlobal = "none";
            ifCashOrderCreateAble = false;
            StateHasChanged();
        }
        /// <summary>
        /// Both branches read menuModal.deliveryDuration; the order type changes only the fallback
        /// when the duration is missing: 60 for delivery and 10 otherwise.
        /// </summary>
        private int CalculateDeliveryOrPreparationTime()
        {
            int time = 60;
            time = isDelivery ? menuModal?.deliveryDuration ?? 60
                : menuModal?.deliveryDuration ?? 10;
            return time;
        }
        /// <summary>
        /// The localized value of "confirmedOrderKeyText" works as a marker for the active resource
        /// language and chooses a message with the order number inserted; an unknown marker falls
        /// back to the localized generic text, which has no number.
        /// </summary>
        private string generateInfoModalTitle()
        {
            string title = localizer["confirmedOrderKeyText"];
            string messageToShow = localizer["Your order has been placed"];
            if (title.Equals("englishConfirmOrder"))
            {
                messageToShow = $"Your order {orderNumber} has been accepted.";
            }
            else if (title.Equals("uzbekConfirmOrder"))
            {
                messageToShow = $"{orderNumber} buyurtmangiz qabul qilindi.";
            }
            else if (title.Equals("russianConfirmOrder"))
            {
                messageToShow = $"Ваш заказ {orderNumber} оформлен.";
            }
            return messageToShow;
        }
        /// <summary>
        /// Hides the confirmation modal and opens the history entry of the order just created,
        /// using the number from the create response.
        /// </summary>
        private void NavigateOrderStatusViewPage() 
        {
            confirmedOrderInfoModalDisplay = "none";
            navigationManager?.NavigateTo($"account/orderHistory/{responseCreateOrder?.number}",false);
        }
    }
}
