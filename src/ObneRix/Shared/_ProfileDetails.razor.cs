/*
 * Code-behind for a Blazor profile panel that loads the signed-in customer, shows their name,
 * phone and birth date, and lets them edit their details or log out. OnInitializedAsync only sets
 * titles; on first render OnAfterRenderAsync loads region and language and then calls
 * getCustomerDetails, which fills customerUpdateModal and the name and phone validity flags.
 * editCustomerDetails opens the edit view, and updateCustomerDetails either saves at once when the
 * phone is unchanged or hands the data to the cascaded Profile page to confirm by SMS. The string
 * fields updateClientModal and logoutModal hold "none" or "grid", and the logout dialog also shows
 * update errors.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Models;
using Models.Costumer;
using Models.StaticModels;
using Newtonsoft.Json;
using NorsaNex.Services;
using NorsaNex.Services.IService;
using ObneRix.Pages;
using System.Text.RegularExpressions;

namespace ObneRix.Shared
{
    public partial class _ProfileDetails
    {
        /// <summary>
        /// Replaced on every getCustomerDetails call; a null result there clears the stored id and
        /// reloads the page.
        /// </summary>
        private CustomerDetails customerDetails { get; set; } = new CustomerDetails();
        private Models.Order.OrderDetailsViewModal orderDetailsView { get; set; } = new Models.Order.OrderDetailsViewModal();
        /// <summary>
        /// Edit form model, rebuilt by getCustomerDetails; its phone1 holds only the local digits,
        /// without the 998 prefix, except while a save is in progress.
        /// </summary>
        private CustomerUpdateModal customerUpdateModal { get; set; } = new CustomerUpdateModal();
        private Dictionary<string, string> cultures;

        /// <summary>
        /// Read once, when the component is created, from the culture of the constructing thread.
        /// </summary>
        string selectedCulture = Thread.CurrentThread.CurrentCulture.Name;

        List<CultureModel> CultureModel { get; set; } = new();
        protected CultureModel cultureModel = new CultureModel();

        private Models.Helper.savedUserRegionData regionData = new Models.Helper.savedUserRegionData();

        /// <summary>
        /// The field has the same name as its type, so localStorageKeys.customerID below resolves
        /// to the static key, the same one OnAfterRenderAsync reads through
        /// Models.localStorageKeys.
        /// </summary>
        Models.localStorageKeys localStorageKeys;
        [Inject]
        private ILocalStorageService localStorageService { get; set; }
        [Inject]
        private NorsaNex.Services.IService.ICostumerService costumerService { get; set; }
        [Inject]
        private IJSRuntime? jSRuntime { get; set; }
        [Inject]
        private CommonMethodService commonMethodService { get; set; }
        [Inject]
        private IStringLocalizer<Resources.Resource>? localizer { get; set; }
        [Inject]
        private IConfiguration Config { get; set; }


        [Inject]
        private NavigationManager? navigationManager { get; set; }
        [Inject]
        private IStringLocalizer<App>? localizerz { get; set; }

        [Inject]
        private IHttpRequestsService httpRequestsService { get; set; }

        /// <summary>
        /// Parent callback that sets the page header, called once with the localized "Profile".
        /// </summary>
        [Parameter]
        public Action<string> title { get; set; }

        /// <summary>
        /// Tells the parent whether the edit view is open; closeUpdateModal calls it without a null
        /// check.
        /// </summary>
        [Parameter]
        public Action<bool> _isEditProfileOpen { get; set; }

        bool _loading;
        bool _isCancelVisible = false;



        /// <summary>
        /// Both flags must be true before updateCustomerDetails saves an unchanged-phone edit.
        /// </summary>
        bool _nameConfirmAble = false;
        bool _phoneConfirmAble = false;
        Models.Costumer.customerID customerID = new Models.Costumer.customerID();
        /// <summary>
        /// Set instead of opening the modal when the screen is 767 pixels wide or narrower.
        /// </summary>
        public bool _editProfileInMobile = false;
        /// <summary>
        /// True while the shared dialog is showing an update error, so logOut only closes it and
        /// does not log out.
        /// </summary>
        bool _updateError;
        [CascadingParameter]
        public Pages.Profile profile { get; set; }
        /// <summary>
        /// _loading stays true until getCustomerDetails finishes without an exception.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _loading = true;
            Title = localizer["Personal Information"];
            title?.Invoke(localizer["Profile"]);
        }

        string birthDate;
        Models.Error error = new Models.Error();
        private string updateClientModal = "none";
        private string logoutModal = "none";
        /// <summary>
        /// Text of the shared dialog, either the logout question or an update error message.
        /// </summary>
        string modelConent;
        string phoneNumber;
        /// <summary>
        /// Snapshot of phoneNumber taken when editing starts; updateCustomerDetails compares it
        /// with the edited phone to choose between saving and SMS confirmation.
        /// </summary>
        string customerPhone;

        /// <summary>
        /// Runs only on first render because getCustomerDetails calls into JavaScript, which needs
        /// a rendered component; all exceptions are swallowed.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            try
            {
                if (firstRender && localStorageService != null && costumerService != null && commonMethodService != null)
                {
                    var customerId = await localStorageService.GetItemAsync<Models.Costumer.customerID>(
                        Models.localStorageKeys.customerID);
                    customerID = customerId;
                    // The language has to be loaded before getCustomerDetails, which takes
                    // languageId from cultureModel.
                    regionData = await commonMethodService.GetUserRegion();
                    cultureModel = await commonMethodService.GetUserLanguage();
                    await getCustomerDetails();
                }
            }
            catch (Exception e)
            {
            }
        }

        private void closeUpdateModal()
        {
            updateClientModal = "none";
            _isEditProfileOpen.Invoke(false);
        }
        string Title;
        string customerName;
        /// <summary>
        /// Picks inline or modal editing from the browser's screen size, reported by the
        /// getScreenSize JavaScript function.
        /// </summary>
        private async Task editCustomerDetails()
        {
            try
            {
                // Keeps the displayed phone, such as "+998 90 123 45 67", for the change check
                // done in updateCustomerDetails.
                customerPhone = phoneNumber;
                if (jSRuntime != null)
                {
                    Dictionary<string, int> screenSize = await jSRuntime.InvokeAsync<Dictionary<string, int>>("getScreenSize");

                    int width = screenSize["width"];
                    int height = screenSize["height"];


                    // For example, a width of 767 edits inline, while 768 opens the grid modal.
                    if (width <= 767)
                    {
                        _editProfileInMobile = true;
                    }
                    else
                    {
                        updateClientModal = "grid";
                    }

                    _isEditProfileOpen?.Invoke(true);
                }
            }
            catch (Exception e)
            {
            }
        }

        private void closeModal()
        {
            logoutModal = "none";
        }

        /// <summary>
        /// OK handler of the shared dialog; the storage calls are not awaited before the forced
        /// reload.
        /// </summary>
        private void logOut()
        {
            logoutModal = "none";
            if (!_updateError)
            {
                localStorageService?.RemoveItemAsync(localStorageKeys.customerID);
                localStorageService?.SetItemAsync(localStorageKeys.ActiveComponent, "menu");

                // forceLoad restarts the app from the root, so no state from this session stays in
                // memory.
                navigationManager?.NavigateTo(uri: "/", forceLoad: true);
            }
            _updateError = false;
        }

        private void openOrderHistory()
        {
            navigationManager?.NavigateTo("order-history", false, false);
        }

        private void showLogOutMda()
        {
            logoutModal = "grid";
            modelConent = localizer["Are you sure you want to log out"];
            _isCancelVisible = true;
        }

        /// <summary>
        /// Public so the phone input can report whether its value is valid.
        /// </summary>
        public void checkNumberStatus(bool status)
        {
            _phoneConfirmAble = status;
        }

        /// <summary>
        /// Loads the customer with the id from commonMethodService, which overwrites the id read
        /// from storage, then derives display strings and validation flags; any exception leaves
        /// _loading true.
        /// </summary>
        public async Task getCustomerDetails()
        {
            try
            {
                if (commonMethodService != null && costumerService != null)
                {
                    var cusId = await commonMethodService.getCustomerId();
                    if (cusId.Item2 != null)
                    {
                        var customerId = cusId.Item2!;
                        this.customerID.customerId = customerId;
                        // Language id 1 is used when no language was loaded.
                        int languageId = cultureModel == null ? 1 : cultureModel.id;
                        var customer = await costumerService.getCustomerDetails(customerId, languageId);
                        this.customerDetails = customer;
                        if (this.customerDetails != null)
                        {
                            customerUpdateModal = new CustomerUpdateModal();
                            customerUpdateModal.firstName = this.customerDetails.firstName ?? localizer["Unknown"];
                            customerUpdateModal.language = cultureModel == null ? 1 : cultureModel.id;
                            customerUpdateModal.regionId = this.customerDetails?.regionId ?? 0;



                            // Keeps only digits and uses the last nine. For example,
                            // "998901234567" gives formattedPhone "+998 90 123 45 67" and
                            // tempPhoneNumber "90 123 45 67"; with fewer than nine digits these
                            // stay "+998" and empty.
                            var unformatedNumber = Regex.Replace(this.customerDetails?.phone1 ?? "", @"\D", "");
                            string tempPhoneNumber = "";
                            var formattedPhone = "+998";
                            if (unformatedNumber.Length >= 9)
                            {
                                formattedPhone += " " + unformatedNumber.Substring(unformatedNumber.Length - 9, 2) + " " + unformatedNumber.Substring(unformatedNumber.Length - 7, 3) + " " + unformatedNumber.Substring(unformatedNumber.Length - 4, 2) + " " + unformatedNumber.Substring(unformatedNumber.Length - 2);
                                tempPhoneNumber += unformatedNumber.Substring(unformatedNumber.Length - 9, 2) + " " + unformatedNumber.Substring(unformatedNumber.Length - 7, 3) + " " + unformatedNumber.Substring(unformatedNumber.Length - 4, 2) + " " + unformatedNumber.Substring(unformatedNumber.Length - 2);
                            }
                            phoneNumber = formattedPhone;


                            // jSRuntime is not null-checked here, so a null runtime ends up in the
                            // catch block.
                            await jSRuntime.InvokeVoidAsync("putTextInInput", "userNameInProfile", customerDetails?.firstName);
                            // Overwrites the "Unknown" fallback set above with the raw name, which
                            // may be null.
                            customerUpdateModal.firstName = customerDetails?.firstName;
                            customerName = customerUpdateModal.firstName;
                            customerUpdateModal.phone1 = tempPhoneNumber;

                            if (this.customerDetails?.birthDate != null)
                            {
                                // DateTime.Parse uses the current culture; a value it cannot read
                                // throws and skips the rest of the method.
                                DateTime myDate = DateTime.Parse(this.customerDetails.birthDate);
                                customerUpdateModal.birthDate = myDate;
                                birthDate = myDate.ToString("dd.MM.yyyy");
                            }
                            else
                            {
                                birthDate = localizer["Unknown"];
                            }

                            if (customerDetails?.phone1 != null)
                            {
                                var phone = customerDetails.phone1;
                                // Replaces the phoneNumber built above: 998901234567 formats to
                                // "+998 90 123 45 67". A phone1 that is not a number makes
                                // long.Parse throw.
                                phoneNumber = string.Format("{0:+### ## ### ## ##}", long.Parse(phone));
                            }
                            _loading = false;
                            // A name is valid at 3 to 20 characters; a null name fails both lifted
                            // comparisons and ends in the last branch.
                            if (customerUpdateModal?.firstName?.Length < 3)
                            {
                                _nameConfirmAble = false;
                            }
                            else if (customerUpdateModal?.firstName?.Length <= 20)
                            {
                                _nameConfirmAble = true;
                            }
                            else
                            {
                                _nameConfirmAble = false;
                            }

                            // Only a value exactly 19 characters long passes here;
                            // checkNumberStatus can set the flag later.
                            if (customerUpdateModal?.phone1?.Length == 19)
                            {
                                _phoneConfirmAble = true;
                            }
                            else
                            {
                                _phoneConfirmAble = false;
                            }
                        }
                        else
                        {
                            localStorageService?.RemoveItemAsync(localStorageKeys.customerID);
                            navigationManager?.NavigateTo(navigationManager.Uri, forceLoad: true);
                        }
                        StateHasChanged();
                    }
                }
            }
            catch (Exception e)
            {
            }
        }




        /// <summary>
        /// Stores the typed name and applies the same 3 to 20 character rule as getCustomerDetails.
        /// </summary>
        public void checkNameStatus(ChangeEventArgs e)
        {
            customerUpdateModal.firstName = e?.Value?.ToString();
            if (customerUpdateModal?.firstName?.Length >= 3 && customerUpdateModal?.firstName?.Length <= 20)
            {
                _nameConfirmAble = true;
            }
            else
            {
                _nameConfirmAble = false;
            }
        }
        /// <summary>
        /// Closes inline editing and restores the displayed phone from the loaded details; the
        /// edited name in customerUpdateModal is left as typed.
        /// </summary>
        public void cancelEdit()
        {
            _editProfileInMobile = false;
            _isEditProfileOpen?.Invoke(false);
            if (customerDetails?.phone1 != null)
            {
                var phone = customerDetails.phone1;
                phoneNumber = string.Format("{0:+### ## ### ## ##}", long.Parse(phone));
            }
            StateHasChanged();
        }
        /// <summary>
        /// async void, so callers cannot await it, and anything thrown outside the two try blocks
        /// is not caught here.
        /// </summary>
        public async void updateCustomerDetails()
        {
            // For example, "90 123 45 67" becomes "901234567".
            customerUpdateModal.phone1 = customerUpdateModal.phone1?.Replace(" ", "").Replace("(", "").Replace(")", "").Replace("+", "");
            customerPhone = customerPhone?.Replace(" ", "");
            // "+998 90 123 45 67" becomes "+998901234567" and then "901234567"; when this matches
            // the edited digits the phone is unchanged and the details are saved directly.
            if (customerPhone.Replace("+998", "") == customerUpdateModal?.phone1)
            {
                // Digits without the prefix, put back if the update throws.
                var customerOldPhone = customerUpdateModal?.phone1;
                try
                {
                    if (customerUpdateModal?.firstName != null && phoneNumber != null && costumerService != null && _nameConfirmAble && _phoneConfirmAble)
                    {
                        // The service receives the number with the 998 country code, for example
                        // "998901234567".
                        customerUpdateModal.phone1 = "998" + customerUpdateModal.phone1;
                        if (customerID?.customerId != null)
                        {

                            customerUpdateModal.id = customerID.customerId;
                            _isEditProfileOpen?.Invoke(false);
                            await costumerService.UpdateCustomer(customerUpdateModal);
                            // Reloads so the display and the flags show what the server now holds.
                            await getCustomerDetails();
                            updateClientModal = "none";
                            _updateError = false;
                            _editProfileInMobile = false;

                            StateHasChanged();
                        }
                    }
                }
                catch (Exception e)
                {
                    // Shows the error in the logout dialog with Cancel hidden; _updateError makes
                    // its OK button only close the dialog.
                    if (e.Message != null)
                    {
                        _updateError = true;
                        error = Models.Error.From(e.Message);
                        updateClientModal = "none";
                        logoutModal = "grid";
                        modelConent = error?.error;
                        _isCancelVisible = false;
                        customerUpdateModal.phone1 = customerOldPhone;
                        StateHasChanged();
                    }
                }
            }
            else
            {
                try
                {
                    // A changed phone needs the cascaded Profile page; without it nothing happens.
                    if (profile != null)
                    {
                        updateClientModal = "none";
                        // Passes the edited values to the parent's SMS confirmation flow, with the
                        // phone as bare digits and no 998 prefix.
                        Models.Helper.updateCustomerSendSMSMethod OTPData = new Models.Helper.updateCustomerSendSMSMethod()
                        {
                            birthDate = customerUpdateModal?.birthDate == null ? null : customerUpdateModal?.birthDate,
                            customerId = customerID.customerId,
                            customerName = customerUpdateModal?.firstName,
                            paramsPassed = true,
                            phoneNumber = customerUpdateModal?.phone1
                        };
                        if (profile != null)
                        {
                            await profile.openModalRegistration(OTPData);
                        }

                        // Reloading resets customerUpdateModal to the server values while the
                        // confirmation modal is open.
                        await getCustomerDetails();
                        StateHasChanged();
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }
    }
}
