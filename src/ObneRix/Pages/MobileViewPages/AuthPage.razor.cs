/*
 * Runs a two-step phone sign-in page. The user enters a name and phone, and sendSMS builds a
 * normalized number and asks the customer service to send a code. confirmCode then submits the
 * entered code and either updates an existing customer or creates a new one. Child inputs report
 * validity through checkNameStatus, checkNumberStatus, CheckOTP and checkConfirmStatus, and those
 * flags gate the actions. When the state container holds an update request, initialization sends
 * the code at once with that customer's data. A one-second timer counts down the resend window.
 */
using NorsaNex.Services;
using NorsaNex.Services.IService;
using NorsaNex.StateContainers;
using ObneRix.Shared;
using ObneRix.Shared.Layouts;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using Blazored.LocalStorage;
using ObneRix.Resources;
using Models;
using Models.StaticModels;
using System.Text.Json;
using Microsoft.Extensions.Localization;
using Models.Helper;
using Models.Costumer;
using Models.Order;

namespace ObneRix.Pages.MobileViewPages
{
    [Layout(typeof(MobileLayout))]
    [Route("/auth")]
    [Route("/auth/{url}")]
    [Route("/auth/{url}/{url2}")]
    public partial class AuthPage : ComponentBase
    {
        /// <summary>
        /// Set once a send succeeds with a non-null response. backButton clears it instead of
        /// navigating away while it is set.
        /// </summary>
        bool _isCodeSent = false;
        /// <summary>
        /// Set by checkNameStatus when the name is 3 to 20 characters long.
        /// </summary>
        bool _nameConfirmAble = false;
        /// <summary>
        /// Mirrors the validity flag reported by the phone input through checkNumberStatus.
        /// </summary>
        bool _phoneConfirmAble= false;

        [Inject]
        ICostumerService costumerService { get; set; }

        [Inject]
        ILocalStorageService localStorageService { get; set; }

        [Inject]
        NavigationManager navigationManager { get; set; }

        [Inject]
        IStringLocalizer<Resource> localizer { get; set; }

        [Inject]
        CommonMethodService commonMethodService { get; set; }

        [Inject]
        StateContainer stateContainer { get; set; }

        public createUserModal createUserModal = new createUserModal();
        public sendSMSModal sendSMSModal = new sendSMSModal();
        public sendSMSModalResponse sendSMSResponse = new sendSMSModalResponse();
        public ConfirmSMS confirmSMS = new ConfirmSMS();
        public CustomerCreateModal customerCreateModal = new();
        public CustomerUpdateModal customerUpdateModal = new();
        public customerID customerID = new customerID();
        public ErrorBaseModal errorBaseModal = new ErrorBaseModal();
        /// <summary>
        /// Filled from the "orderDetails" local storage entry by getCustomerRegion, only to read
        /// its regionId.
        /// </summary>
        private OrderDetailsViewModal orderDetailsView { get; set; }

        
        /// <summary>
        /// Copied from the state container on init. When present with paramsPassed, the page runs
        /// as a phone-change flow for a known customer rather than a sign-up.
        /// </summary>
        private updateCustomerSendSMSMethod optionalUpdateCustomer = new updateCustomerSendSMSMethod();

        /// <summary>
        /// Route segments for returning after auth. For example, /auth/a/b gives url "a" and url2
        /// "b".
        /// </summary>
        [Parameter]
        public string url { get; set; }

        [Parameter]
        public string url2 { get; set; }

        private string otpCode;
        private CultureModel culture = new CultureModel();

        /// <summary>
        /// Error text shown after a failed confirmation, taken from the exception message through
        /// Error.From.
        /// </summary>
        private string _confirmCodeError;
        /// <summary>
        /// Set by checkConfirmStatus. confirmCode does nothing until it is true.
        /// </summary>
        private bool _confirmAbleCode;
        private bool _confrimCodeFailed;
        /// <summary>
        /// Inline style for the code input. confirmCode's catch switches it to red, and
        /// getInputCleareStatus restores a neutral value.
        /// </summary>
        private string borderShadow = "0px 0px 10px rgba(0, 0, 0, 0.1);";

        protected override async Task OnInitializedAsync()
        {
            // The null-conditional keeps the field null when no state container is injected, so
            // the update flow is skipped.
            optionalUpdateCustomer = stateContainer?.optionalUpdateCustomer;

            if (commonMethodService != null)
            {
                // The language id loaded here becomes sendSMSModal.language later, with 1 used
                // when it is missing.
                culture = await commonMethodService.GetUserLanguage();
            }

            if (optionalUpdateCustomer != null)
            {
                // Sends the code without any form input, so an update request lands directly on
                // the code step.
                await sendSMS(optionalUpdateCustomer);
            }
        }

        /// <summary>
        /// Accepts only a name of at least 3 characters and a 17-character phone. It strips spaces
        /// and copies the phone into sendSMSModal with language 1, without sending anything.
        /// </summary>
        public void createUser()
        {
            if(createUserModal != null)
            {
                if (createUserModal?.name?.Length >= 3 && createUserModal?.phone?.Length == 17)
                {
                    try
                    {
                        createUserModal.phone = createUserModal.phone.Replace(" ", "");
                        sendSMSModal.phone = createUserModal.phone;
                        sendSMSModal.language = 1;
                    }
                    catch (Exception e)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Steps back out of the code entry when a code was sent. Otherwise it leaves the page.
        /// </summary>
        private void backButton()
        {
            if (_isCodeSent == false)
            {
                if (url != null)
                {
                    // Rebuilds the return path from the route segments. url "catalog" with null
                    // url2 gives "catalog/", and the trim makes it "catalog". With url "a" and
                    // url2 "b" it gives "a/b".
                    navigationManager?.NavigateTo(navigationManager.BaseUri + $"{url}/{url2}".TrimEnd('/'), false);
                }
                else
                {
                    // Marks the menu as the active component, then reloads Home with forceLoad
                    // true. The storage write is not awaited before navigating.
                    localStorageService?.SetItemAsync<string>(localStorageKeys.ActiveComponent, "menu");
                    navigationManager?.NavigateTo("Home", true);
                }
            }
            else
            {
                _isCodeSent = false;
            }
        }

        /// <summary>
        /// The parameter shadows the field. OnInitializedAsync passes the field in, while a call
        /// with no argument skips the update branch.
        /// </summary>
        public async Task sendSMS(updateCustomerSendSMSMethod optionalUpdateCustomer = null)
        {
            // Runs first so the create and update models get the regionId from saved order details
            // before anything is sent.
            await getCustomerRegion();

            // && binds tighter than ||, so a non-null update request alone passes this check even
            // with an empty form. For the form path, the raw phone must be exactly 14 characters.
            if (createUserModal != null && createUserModal?.name?.Length >= 3 && createUserModal?.phone?.Length == 14 || optionalUpdateCustomer != null)
            {
                try
                {
                    if (optionalUpdateCustomer != null && optionalUpdateCustomer.paramsPassed)
                    {
                        // In the update flow the stored number gets the 998 prefix directly.
                        sendSMSModal.phone = "998" + optionalUpdateCustomer?.phoneNumber;
                    }
                    else
                    {
                        sendSMSModal.phone = createUserModal?.phone;
                        // Strips spaces, brackets and plus signs, then prefixes 998. For example,
                        // "(11) 222 33 44" (14 characters) becomes "112223344" and then
                        // "998112223344".
                        createUserModal.phone = createUserModal?.phone?.Replace(" ", "").Replace("(", "").Replace(")", "").Replace("+", "");
                        createUserModal.phone = "998" + createUserModal.phone;
                        sendSMSModal.phone = createUserModal.phone;
                    }
                    sendSMSModal.language = culture?.id ?? 1;

                    if (costumerService != null)
                    {
                        sendSMSResponse = await costumerService.SendSMS(sendSMSModal);

                        if (optionalUpdateCustomer != null && optionalUpdateCustomer.paramsPassed)
                        {
                            // In the update flow the service's reply is replaced by one carrying
                            // the known customer id. The form model is filled from the request so
                            // confirmCode updates that customer with its own name and number.
                            sendSMSResponse = new sendSMSModalResponse() { customerId = optionalUpdateCustomer.customerId, hasID = true };
                            customerUpdateModal.birthDate = optionalUpdateCustomer?.birthDate;
                            createUserModal.phone = "998" + optionalUpdateCustomer?.phoneNumber;
                            createUserModal.name = optionalUpdateCustomer?.customerName;
                        }
                        PinCodeWriter pinCodeWriter = new PinCodeWriter();
                        pinCodeWriter.focusPin();

                        if (sendSMSResponse != null)
                        {
                            // A returned id sends confirmCode down the update branch. Without one
                            // it creates a new customer.
                            if (sendSMSResponse.hasID == true)
                            {
                                confirmSMS.customerId = sendSMSResponse.customerId;
                            }
                            confirmSMS.phone = sendSMSModal.phone;
                            _isCodeSent = true;
                            // Restarts the countdown, which only runs after a non-null response.
                            StartTimer();
                        }
                    }
                    StateHasChanged();

                }
                catch (Exception e)
                {

                }
            }
        }

        /// <summary>
        /// Overwrites the regionId set earlier by getCustomerRegion with the user's saved region,
        /// or 0 when none is saved. It also copies the language id, defaulting to 1, into all three
        /// request models.
        /// </summary>
        private async Task GetSetCustomerRegionAndLanguage()
        {
            savedUserRegionData savedRegionData = new savedUserRegionData();
            CultureModel cultureModel = new CultureModel();

            if (commonMethodService != null)
            {
                savedRegionData = await commonMethodService.GetUserRegion();

                customerCreateModal.regionId = savedRegionData.RegionId ?? 0;
                customerUpdateModal.regionId = savedRegionData.RegionId ?? 0;

                cultureModel = await commonMethodService.GetUserLanguage();
                confirmSMS.language = cultureModel?.id ?? 1;
                customerCreateModal.language = cultureModel?.id ?? 1;
                customerUpdateModal.language = cultureModel?.id ?? 1;
            }
        }

        private async Task confirmCode()
        {
            if (_confirmAbleCode == true)
            {
                try
                {
                    // Runs right before confirming, so the saved region and language take
                    // precedence over the order-details region.
                    await GetSetCustomerRegionAndLanguage();

                    confirmSMS.confirmCode = otpCode;

                    await costumerService?.confirmSMS(confirmSMS);
                    if (costumerService != null)
                    {
                        // A customer id is present only when the send response had hasID or the
                        // update flow supplied one.
                        if (confirmSMS.customerId != null)
                        {
                            customerUpdateModal.phone1 = createUserModal.phone;
                            customerUpdateModal.firstName = createUserModal.name;
                            customerUpdateModal.id = confirmSMS.customerId;

                            await costumerService.UpdateCustomer(customerUpdateModal);
                            customerID CustomerId = new Models.Costumer.customerID();
                            CustomerId.customerId = customerUpdateModal.id;
                            if (localStorageService != null)
                            {
                                // Stores the id wrapped in a customerID object, the same shape the
                                // create branch stores.
                                await localStorageService.SetItemAsync(localStorageKeys.customerID, CustomerId);
                            }

                            if (optionalUpdateCustomer != null && optionalUpdateCustomer.paramsPassed)
                            {
                                navigationManager?.NavigateTo("account/profile", false);
                                // Setting url here also makes the later else branch navigate to
                                // BaseUri plus "account/profile".
                                url = "account/profile";
                            }
                        }
                        else
                        {
                            customerCreateModal.phone1 = createUserModal.phone;
                            customerCreateModal.firstName = createUserModal.name;
                            customerCreateModal.firstName = createUserModal.name;
                            // The service returns the new customer id, which is kept in the field
                            // and saved to local storage.
                            customerID = await costumerService.CreateCustomer(customerCreateModal);
                            if (localStorageService != null)
                            {
                                await localStorageService.SetItemAsync(localStorageKeys.customerID, customerID);
                            }
                        }

                        // After success it goes to Home when there was no return url, to
                        // confirmOrder when url2 mentions cart, and otherwise back to the given
                        // url.
                        if (url == null)
                        {
                            localStorageService?.SetItemAsync<string>(localStorageKeys.ActiveComponent, "menu");
                            navigationManager?.NavigateTo("Home", true);
                        }
                        else if(url2 != null && url2.Contains("cart"))
                        {
                            navigationManager?.NavigateTo("confirmOrder", false);
                        }
                        else
                        {
                            navigationManager?.NavigateTo(navigationManager.BaseUri + url, false);
                        }
                        StateHasChanged();
                    }
                }
                catch (Exception e)
                {
                    // Any failure in confirm, update, create or storage lands here. The exception
                    // message is parsed into the displayed error, and the input is styled red.
                    errorBaseModal = new ErrorBaseModal { error = Error.From(e?.Message)?.error };

                    _confirmCodeError = errorBaseModal?.error;
                    _confrimCodeFailed = true;
                    borderShadow = "0px 0px 10px rgba(229, 45, 43, 0.5); color: #E52D2B";

                    StateHasChanged();
                }
            }
        }

        private async Task getCustomerRegion()
        {
            // Starts from a fresh model each time, so a missing or empty storage entry leaves the
            // regionIds unchanged.
            orderDetailsView = new OrderDetailsViewModal();
            if (localStorageService != null && orderDetailsView != null)
            {
                try
                {
                    var savedModelJson = await localStorageService.GetItemAsync<string>("orderDetails");

                    if (!string.IsNullOrEmpty(savedModelJson))
                    {
                        // The entry is stored as a JSON string and parsed with Newtonsoft.Json.
                        orderDetailsView = JsonConvert.DeserializeObject<OrderDetailsViewModal>(savedModelJson);

                        if (orderDetailsView != null)
                        {
                            customerCreateModal.regionId = orderDetailsView.regionId;
                            customerUpdateModal.regionId = orderDetailsView.regionId;
                        }
                    }
                    StateHasChanged();
                }
                catch (Exception e)
                {

                }

            }
        }

        /// <summary>
        /// Resets the countdown to 60 before sending again and reuses the sendSMSModal built by the
        /// last sendSMS.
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
                        // Creates a response if the service returned null, so the update flow
                        // still gets the known customer id.
                        sendSMSResponse ??= new sendSMSModalResponse();
                        sendSMSResponse.hasID = true;
                        sendSMSResponse.customerId = optionalUpdateCustomer.customerId;
                    }
                    if (sendSMSResponse != null)
                    {
                        if (sendSMSResponse.hasID == true)
                        {
                            confirmSMS.customerId = sendSMSResponse.customerId;
                        }

                        _isCodeSent = true;
                        StartTimer();
                    }
                }
                catch (Exception e)
                {

                }
            }
        }

        public void checkNameStatus(ChangeEventArgs e)
        {
            createUserModal.name = e?.Value?.ToString();

            // For example, "Al" disables confirmation and "Ali" enables it. A null value gives
            // null lengths, which fail both comparisons.
            if (createUserModal?.name?.Length >= 3 && createUserModal?.name?.Length <= 20)
            {
                _nameConfirmAble = true;
            }
            else
            {
                _nameConfirmAble = false;
            }
        }

        public void checkNumberStatus(bool status)
        {
            _phoneConfirmAble = status;
        }

        //Confirm SMS

        void CheckOTP(string otpCode)
        {
            // Keeps the latest code from the input. confirmCode copies it into
            // confirmSMS.confirmCode.
            this.otpCode = otpCode;
        }

        private void checkConfirmStatus(bool status)
        {
            _confirmAbleCode = status;
            // Re-renders at once so the confirm button follows the input's validity.
            StateHasChanged();
        }

        private void getInputCleareStatus(bool status)
        {
            _confrimCodeFailed = status;

            // Only a false status resets the style. A true status leaves the red error styling in
            // place.
            if (_confrimCodeFailed == false)
            {
                borderShadow = "box-shadow: 0px 0px 10px rgba(0, 0, 0, 0.1); color:black";
            }
        }

        //Timer

        private System.Threading.Timer _timer;
        /// <summary>
        /// Seconds left before a resend. Each tick lowers it until it reaches 0, and reSendCode
        /// sets it back to 60.
        /// </summary>
        private int timer = 60;
        private void StartTimer()
        {
            // Disposes any earlier timer so only one countdown ticks after a resend.
            _timer?.Dispose();

            _timer = new System.Threading.Timer(state =>
            {
                if (timer > 0)
                {
                    timer--;
                    // The timer callback runs on a thread-pool thread, so the re-render is
                    // marshalled through InvokeAsync onto the component's dispatcher.
                    InvokeAsync(() =>
                    {
                        StateHasChanged();
                    });
                }
            }, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        }
    }
}
