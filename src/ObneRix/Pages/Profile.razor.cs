/*
 * Code-behind for the account page, which switches between account sections and runs phone sign-in
 * by SMS code. Route parameters and the screen width decide the visible section and whether the
 * order history opens an order. Wide screens sign in through an in-page modal. Narrow screens
 * navigate to the auth page instead. sendSMS must run before confirmCode: it fills confirmSMS with
 * the phone and, when known, the customer id. confirmCode then updates or creates the customer,
 * stores the id in local storage and unlocks navigation through _isNavigateAble.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Extensions.Localization;
using Models;
using Models.Costumer;
using Newtonsoft.Json;
using NorsaNex.Services.IService;
using NorsaNex.Pages;
using ObneRix.Resources;
using ObneRix.Services;
using ObneRix.Shared;
using Models.Helper;
using NorsaNex.StateContainers;
using Models.Order;
using NorsaNex.Services;
using Models.StaticModels;
using ObneRix.Shared.Layouts;

namespace ObneRix.Pages
{
    [Layout(typeof(MobileLayout))]
    [Route("/account")]
	[Route("/account/{activeComponent}")]
	[Route("/account/{activeComponent}/{orderNumber:int}")]
	public partial class Profile : ComponentBase
    {
        /// <summary>
        /// orderHistory, _cart and profileDetails may be null, so every call on them goes through
        /// ?. or a null check.
        /// </summary>
        List<profileTempItems> profileTempItems;
        _OrderHistory orderHistory;
        _Cart _cart;
        _ProfileDetails profileDetails;

        [Inject] private IStringLocalizer<Resource> localizer { get; set; }
        [Inject] public ILocalStorageService localStorageService { get; set; }
        [Inject] public ICostumerService costumerService { get; set; }
        [Inject] public IJSRuntime jSRuntime { get; set; }
        [Inject] public NavigationManager navigationManager { get; set; }

		
		/// <summary>
		/// The signed-in customer's id, filled from local storage on start and replaced after a
		/// successful confirmCode.
		/// </summary>
		Models.Costumer.customerID customerID = new Models.Costumer.customerID();

        [Inject] public CommonMethodService commonMethods { get; set; }
        [Inject] public NorsaNex.StateContainers.StateContainer stateContainer { get; set; }
        private Models.Costumer.createUserModal createUserModal { get; set; } = new Models.Costumer.createUserModal();
        public Models.Costumer.sendSMSModal sendSMSModal = new();
        public sendSMSModalResponse sendSMSResponse = new();

        public ConfirmSMS confirmSMS = new();
        CultureModel culture = new();
        public CustomerCreateModal customerCreateModal = new();
        
        public CustomerUpdateModal customerUpdateModal = new();

        public ErrorBaseModal errorBaseModal = new();

        public OrderDetailsViewModal orderDetailsView { get; set; } = new();

        /// <summary>
        /// ActiveComponent is the section actually shown, while tempActive holds the last requested
        /// one. confirmCode copies tempActive into ActiveComponent once sign-in succeeds, so the
        /// section the user asked for opens after login.
        /// </summary>
        string ActiveComponent = "cart";
        string tempActive = "cart";
        /// <summary>
        /// Both modal fields hold CSS display values: "grid" shows the modal and "none" hides it.
        /// </summary>
        string registerModal = "none";
        string logOutModal = "none";
        string Title = "cart";
        string? ModalTitle;
        string otpCode;
        /// <summary>
        /// Inline style for the code input, switched to a red shadow and text colour after a failed
        /// confirmation and back to neutral when the input is cleared.
        /// </summary>
        string borderShadow = "0px 0px 10px rgba(0, 0, 0, 0.1);";

        string? _confirmCodeError;
        string modalContent;
        string modalDisplay;

        TempActive tempActiveModal = new();
        private int screenWidth;
        /// <summary>
        /// Seconds left before the code may be resent; StartTimer counts it down from 60 to 0.
        /// </summary>
        private int timer = 60;

        bool _confirmAbleCode = false;
        bool _isEditProfileOpen = false;
        bool _confirmCodeFailed = false;
        /// <summary>
        /// Gates SetActiveComponent: only when true does the page switch sections and update the
        /// URL, otherwise the login modal opens.
        /// </summary>
        bool _isNavigateAble = false;

        bool _nameConfirmAble = false;
        bool _phoneConfirmAble = false;
        bool _isCodeSent = false;

        updateCustomerSendSMSMethod optionalUpdateCustomer = new();

        /// <summary>
        /// On the first render only, reads the stored customer id as a typed value and the user
        /// language. It then re-renders so the culture id is in place for later SMS requests.
        /// </summary>
        protected override async void OnAfterRender(bool firstRender)
		{
			if (firstRender)
			{
                customerID = new Models.Costumer.customerID();
                if (localStorageService != null)
                {
                    var custoemrId = await localStorageService.GetItemAsync<Models.Costumer.customerID>(localStorageKeys.customerID);
                    customerID = custoemrId;
                }
                if(commonMethods != null)
                {
                    culture = await commonMethods.GetUserLanguage();
                }
                StateHasChanged();
            }
		}
        
        [Parameter]
		public string? activeComponent { get; set; }
        [Parameter]
        public int? orderNumber { get; set; }


        /// <summary>
        /// Runs on every route change. Any exception, such as a failed getScreenSize call or a
        /// missing "width" key, is swallowed and leaves the current state unchanged.
        /// </summary>
        protected override async void OnParametersSet()
        {
            try
            {
                var screenSize = await jSRuntime.InvokeAsync<Dictionary<string, int>>("getScreenSize");
                screenWidth = screenSize["width"];
                var screenHeight = screenSize["height"];

                // On narrow screens the order is opened before the section switches. On wider
                // screens the section switches first, and the order opens only after an 800 ms
                // wait and a re-render.
                if (screenWidth <= 767)
                {
                    if (!string.IsNullOrEmpty(activeComponent))
                    {
                        if (orderNumber.HasValue)
                        {
                            orderHistory?.openOrderdblClick(orderNumber.ToString(), false);
                        }
                        SetActiveComponent(activeComponent);
                        StateHasChanged();
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(activeComponent))
                    {
                        SetActiveComponent(activeComponent);
                        await Task.Delay(800);
                        StateHasChanged();
                        if (activeComponent == "orderHistory")
                        {

                            // For a null orderNumber, ToString returns an empty string, so this
                            // branch runs only when the route carried a number.
                            if (!string.IsNullOrEmpty(orderNumber.ToString()))
                            {
                                orderHistory?.openOrderdblClick(orderNumber.ToString(), true);
                            }
                        }
                    }
                    StateHasChanged();
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Loads the customer id before the first render, so _isNavigateAble is already set when a
        /// route parameter selects a section. A null route parameter keeps the default "cart".
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await getCustomerId();
            modalContent = localizer["Are you sure you want to log out"];
            ActiveComponent = activeComponent == null ? ActiveComponent : activeComponent;
        }
		
        /// <summary>
        /// While a profile edit is open and the details component exists, the edit is cancelled
        /// instead of leaving the page. In every other case "menu" is stored as the active section
        /// and the app reloads at the root, because forceLoad is true.
        /// </summary>
        public async void openMenu()
        {
            if (_isEditProfileOpen)
            {
                if (profileDetails != null)
                {
                    profileDetails.cancelEdit();

                    _isEditProfileOpen = false;
                }
                else
                {
					localStorageService?.SetItemAsync<string>(localStorageKeys.ActiveComponent, "menu");
					navigationManager?.NavigateTo("/", true);
				}
            }
            else
            {
				localStorageService?.SetItemAsync<string>(localStorageKeys.ActiveComponent, "menu");
				navigationManager?.NavigateTo("/", true);
			}
        }

        public void logOutModalOpen()
        {
			logOutModal = "grid";
		}

		private void closeModal()
		{
			logOutModal = "none";
		}
        public void logOut()
        {
            commonMethods?.logOut();
        }
        /// <summary>
        /// historyDetails is reset so a new section never opens on a stale order detail view.
        /// Without sign-in, tempActive still records the request and wide screens show the login
        /// modal.
        /// </summary>
        public void SetActiveComponent(string component)
        {
            tempActive = component;
            historyDetails = false;

            if (_isNavigateAble)
            {
                ActiveComponent = component;
                // The section name is saved as JSON under the literal key "activeComponent". The
                // relative navigation adds a history entry because replace is false.
                var activeTempComponent = JsonConvert.SerializeObject(new TempActive() { componentName = ActiveComponent });
                localStorageService?.SetItemAsync<string>("activeComponent", activeTempComponent);

                navigationManager?.NavigateTo($"account/{component}", false, false);
            }
            else
            {
                if (screenWidth >= 767)
                {
                    registerModal = "grid";
					ModalTitle = localizer["Login"];

				}
            }
        }

        /// <summary>
        /// Wide screens open the modal and send the code straight away with the update data. The
        /// data is kept afterwards so reSendCode and confirmCode can see it. Narrow screens hand
        /// the data to the state container and navigate to /auth.
        /// </summary>
        public async Task openModalRegistration(updateCustomerSendSMSMethod optionalUpdateCustomer)
        {
            if (screenWidth >= 767)
            {
                registerModal = "grid";
                ModalTitle = localizer["Login"];
                StateHasChanged();

                await sendSMS(optionalUpdateCustomer);

                this.optionalUpdateCustomer = optionalUpdateCustomer;
            }
            else
            {
                stateContainer?.SetUpdateCustomerSendSMSMethod(optionalUpdateCustomer);
                navigationManager?.NavigateTo("/auth", false, false);
            }
        }

        private bool _authRequestedFromCart = false;

        /// <summary>
        /// isFromCart is remembered so that after confirmCode succeeds, the cart continues to
        /// delivery instead of reloading the page.
        /// </summary>
        public void openRegisterModal(bool isFromCart = false)
        {
            _authRequestedFromCart = isFromCart;
            if (screenWidth >= 767)
            {
                if (createUserModal != null)
                {
                    registerModal = "grid";
                }
                ModalTitle = localizer["Login"];
                StateHasChanged();
            }
            else
            {
                if (_authRequestedFromCart)
                {
                    navigationManager?.NavigateTo("/auth/account/cart", false, false);
                }
                else
                {
                    navigationManager?.NavigateTo("/auth", false, false);
                }
            }
        }

        private void getTitle(string title)
        {
            Title = title;
            StateHasChanged();
        }

        private void getEditProfileStatus(bool isEditOpen)
        {
            _isEditProfileOpen = isEditOpen;
            StateHasChanged();
        }

        private void getDetailsVisiblity(bool title)
        {
            historyDetails = true;
            StateHasChanged();
        }

        /// <summary>
        /// Disposes the countdown and resets the timer, the code and form state and the border. The
        /// next opening of the modal then starts from an empty form.
        /// </summary>
        private void CLoseRegistrationModal()
        {
            _timer?.Dispose();

            timer = 60;
            _isCodeSent = false;
            createUserModal.phone = default!;
            _phoneConfirmAble = false;

            _confirmCodeError = "";
            var _inputMask = new _InputMask();
            createUserModal.phone = null;
            createUserModal.name = null;
            _phoneConfirmAble = false;
            _nameConfirmAble = false;
            borderShadow = "0px 0px 10px rgba(0, 0, 0, 0.1); color: black";



            registerModal = "none;";


        }

        public void checkNameStatus(ChangeEventArgs e)
        {
            createUserModal.name = e?.Value?.ToString();

            // The name counts as confirmable only at 3 to 20 characters: "Al" fails, "Ali" passes,
            // and a 21-character name fails.
            if (createUserModal?.name?.Length >= 3 && createUserModal?.name?.Length <= 20)
            {
                _nameConfirmAble = true;
            }
            else
            {
                _nameConfirmAble = false;
            }
        }


        private void CheckOTP(string otpCode) => this.otpCode = otpCode;
        private void checkConfirmStatus(bool status) { _confirmAbleCode = status; StateHasChanged(); }

        /// <summary>
        /// A false status means the code input was cleared, so the red error styling is replaced
        /// with the neutral one.
        /// </summary>
        private void getInputCleareStatus(bool status)
        {
            _confirmCodeFailed = status;
            if (!_confirmCodeFailed)
            {
                borderShadow = "box-shadow: 0px 0px 10px rgba(0, 0, 0, 0.1); color:black";
            }

            StateHasChanged();
        }

        public void checkNumberStatus(bool status)
        {
            _phoneConfirmAble = status;
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||. The request therefore goes out either when the form
        /// holds a name of at least 3 characters and a 14-character phone, or when update data was
        /// passed with paramsPassed set.
        /// </summary>
        public async Task sendSMS(updateCustomerSendSMSMethod optionalUpdateCustomer = null)
        {
            if (createUserModal != null && createUserModal.name?.Length >= 3 && createUserModal.phone?.Length == 14 || optionalUpdateCustomer != null && optionalUpdateCustomer.paramsPassed)
            {
                try
                {
                    if (optionalUpdateCustomer != null && optionalUpdateCustomer.paramsPassed)
                    {
                        sendSMSModal.phone = $"998{optionalUpdateCustomer?.phoneNumber}";
                    }
                    else
                    {
                        // The phone is kept as typed in sendSMSModal only briefly. Spaces,
                        // brackets and plus signs are then stripped and "998" is prepended. For
                        // example, " (12) 345" becomes "12345" and then "99812345", which is sent.
                        sendSMSModal.phone = createUserModal?.phone;

                        createUserModal.phone = createUserModal?.phone?.Replace(" ", "").Replace("(", "").Replace(")", "").Replace("+", "");

                        createUserModal.phone = $"998{createUserModal.phone}";

                        sendSMSModal.phone = createUserModal.phone;
                    }

                    // Culture id 1 is used when no language has been loaded yet.
                    sendSMSModal.language = culture?.id ?? 1;

                    if (costumerService != null)
                    {
                        sendSMSResponse = await costumerService.SendSMS(sendSMSModal);
                        if (optionalUpdateCustomer != null && optionalUpdateCustomer.paramsPassed)
                        {
                            // For an update, the SMS response is replaced with one carrying the
                            // known customer id and hasID set. confirmCode then takes the update
                            // path instead of creating a new customer.
                            sendSMSResponse = new()
                            {
                                customerId = optionalUpdateCustomer.customerId,
                                hasID = true
                            };


                            customerUpdateModal.birthDate = optionalUpdateCustomer?.birthDate;
                            createUserModal.phone = $"998{optionalUpdateCustomer?.phoneNumber}";
                            createUserModal.name = optionalUpdateCustomer?.customerName;
                        }

                        ModalTitle = localizer["Registration"];
                        PinCodeWriter pinCodeWriter = new ();
                        pinCodeWriter.focusPin();




                        if (sendSMSResponse != null)
                        {
                            if (sendSMSResponse.hasID)
                            {
                                confirmSMS.customerId = sendSMSResponse.customerId;
                            }


                            // The confirmation request reuses the exact phone that received the
                            // code. StartTimer begins the 60-second resend countdown.
                            confirmSMS.phone = sendSMSModal.phone;
                            _isCodeSent = true;
                            StartTimer();

                           

                        }
                    }

                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Copies the saved region and language into the create, update and confirmation models. A
        /// missing region becomes the default value and a missing language becomes 1. Nothing is
        /// set when commonMethods is null.
        /// </summary>
        private async Task GetSetCustomerRegionAndLanguage()
        {


            savedUserRegionData savedUserRegionData = new();

            CultureModel cultureFromLocalStorage = new();
            if (commonMethods != null)
            {
                savedUserRegionData = await commonMethods.GetUserRegion();

                customerCreateModal.regionId = savedUserRegionData.RegionId ?? default;

                customerUpdateModal.regionId = savedUserRegionData.RegionId ?? default;

                cultureFromLocalStorage = await commonMethods.GetUserLanguage();

                customerCreateModal.language = cultureFromLocalStorage?.id ?? 1;

                customerUpdateModal.language = cultureFromLocalStorage?.id ?? 1;

                confirmSMS.language = cultureFromLocalStorage?.id ?? 1;
            }
        }

        /// <summary>
        /// Reads the stored id as a raw JSON string and deserializes it. A missing key leaves
        /// _isNavigateAble unchanged, and a parse error sets it to false.
        /// </summary>
        private async Task getCustomerId()
        {
            customerID = new Models.Costumer.customerID();
            if (localStorageService is not null)
            {
                if (orderDetailsView is not null)
                {
                    try
                    {
                        var localStorageCustomerID = await localStorageService.GetItemAsync<string>(localStorageKeys.customerID);

                        if (!string.IsNullOrEmpty(localStorageCustomerID))
                        {
                            customerID = JsonConvert.DeserializeObject<Models.Costumer.customerID>(localStorageCustomerID);
                            if (customerID is not null)
                            {
                                _isNavigateAble = true;

                            }
                            else
                            {
                                _isNavigateAble = false;

                            }
                        }


                    }
                    catch (Exception)
                    {

                        _isNavigateAble = false;
                    }

                }
            }
            else
            {
                _isNavigateAble = false;

            }
        }

        /// <summary>
        /// Region and language are loaded first, so either branch below sends them. The steps run
        /// only when the child input has reported a complete code.
        /// </summary>
        private async Task confirmCode()
        {
            await GetSetCustomerRegionAndLanguage();

            if (_confirmAbleCode)
            {
                try
                {
                    new CultureModel();
                    confirmSMS.confirmCode = otpCode;

                    var confirmSmsResponse = await costumerService?.confirmSMS(confirmSMS);

                    if (costumerService != null)
                    {
                        // A customer id from the SMS response means the customer already exists,
                        // so the entered name and phone are applied by update. Without an id, a
                        // new customer is created and the returned id is used.
                        if (confirmSMS.customerId != null)
                        {
                            customerUpdateModal.phone1 = createUserModal.phone;
                            customerUpdateModal.firstName = createUserModal.name;

                            customerUpdateModal.id = confirmSMS.customerId;

                            var updateCustomerResponse = await costumerService.UpdateCustomer(customerUpdateModal);

                            var customerResult = new Models.Costumer.customerID();

                            customerResult.customerId = customerUpdateModal.id;
                            customerID = customerResult;

                            if (localStorageService != null)
                            {
                                await localStorageService.SetItemAsync(localStorageKeys.customerID, customerResult);
                            }


                            if (profileDetails != null)
                            {
                                await profileDetails.getCustomerDetails();

                                optionalUpdateCustomer = new();
                            }
                        }
                        else
                        {
                            customerCreateModal.phone1 = createUserModal.phone;
                            customerCreateModal.firstName = createUserModal.name;
                            customerCreateModal.language = confirmSMS.language;
                            customerCreateModal.firstName = createUserModal.name;

                            var customerCreateResponse = await costumerService.CreateCustomer(customerCreateModal);



                            customerID = customerCreateResponse;

                            if (localStorageService != null)
                            {
                                await localStorageService.SetItemAsync(localStorageKeys.customerID, customerID);
                            }
                        }

                        // After either branch, navigation is unlocked and the requested section
                        // becomes visible. The modal closes and the id is shared through the state
                        // container.
                        _isNavigateAble = true;
                        ActiveComponent = tempActive;

                        registerModal = "none";
                        StateHasChanged();
                        stateContainer?.SetTempCustomerID(customerID);

                        if (_authRequestedFromCart)
                        {
                            _cart.confirmDelivery();
                        }
                        else
                        {
                            // Navigating to the current URI without a forced load refreshes the
                            // route, so OnParametersSet runs again as a signed-in user.
                            navigationManager?.NavigateTo(navigationManager.Uri, false, false);
                        }

                    }
                }
                catch (Exception ex)
                {
                    // The exception message is parsed into an error text for display, and the
                    // input is marked as failed with red styling.
                    errorBaseModal = new ErrorBaseModal { error = Error.From(ex?.Message)?.error };
                    _confirmCodeError = errorBaseModal?.error;
                    _confirmCodeFailed = true;

                    borderShadow = "0px 0px 10px rgba(229, 45, 43, 0.5); color: #E52D2B";
                    StateHasChanged();
                }
                finally
                {
                    // The entered code is cleared whether confirmation succeeded or failed, so
                    // each attempt needs a new code.
                    otpCode = null;
                }
            }
        }

		
		Timer? _timer;

        /// <summary>
        /// Any previous timer is disposed first, so only one countdown runs. The callback fires on
        /// a timer thread every second after an initial 1-second wait. It decrements until 0 and
        /// then keeps firing without changing anything. InvokeAsync moves each re-render onto the
        /// component's dispatcher.
        /// </summary>
        private void StartTimer()
        {
            _timer?.Dispose();
            _timer = new Timer(_ =>
            {
                if (timer > 0)
                {
                    timer--;
                    InvokeAsync(() => StateHasChanged());
                }
            }, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        }
        /// <summary>
        /// The countdown resets to 60 before the request and resends the last sendSMSModal
        /// unchanged. In update mode the known customer id is restored into the response.
        /// </summary>
        private async Task reSendCode()
        {
            timer = 60;
            if (sendSMSModal != null && costumerService != null)
            {
                try
                {
                    sendSMSResponse = await costumerService.SendSMS(sendSMSModal);

                    if (optionalUpdateCustomer != null && optionalUpdateCustomer.paramsPassed)
                    {
                        sendSMSResponse.hasID = true;

                        sendSMSResponse.customerId = optionalUpdateCustomer.customerId;
                    }


                    if (sendSMSResponse != null)
                    {
                        if (sendSMSResponse.hasID)
                        {
                            confirmSMS.customerId = sendSMSResponse.customerId;
                        }
						_isCodeSent = true;

						StartTimer();

					}
                }
                catch (Exception)
                {
                }
            }
        }

        bool historyDetails = false;
        /// <summary>
        /// Leaves the order detail view and restores the order history title.
        /// </summary>
        private void CloseHistoryDetails()
        {
            Title = localizer["History of orders"];
            historyDetails = false;
            StateHasChanged();
        }
    }

}
