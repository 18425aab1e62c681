
/*
 * A Blazor page at /mobileMap, with an optional redirectUrl segment, builds its markup by hand: a
 * map container, a delivery address form and three modals. After the first render it loads the
 * user's saved region and calls the JavaScript function initMobileMap, passing a reference to
 * itself. Script code then calls back into getDeliverCords, couldNotFindUserLocationError or
 * backToOrderChoosePage. Each form field updates its own status flag and recomputes confirmAble.
 * ConfirmDeliveryPoint checks that the picked point lies in the user's region, fetches the menu
 * for it, saves the order details as JSON in local storage and navigates away; on a region
 * mismatch it keeps the target region for changeUserRegion.
 */
namespace ObneRix.Shared
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Net.Http;
	using System.Net.Http.Json;
	using System.Threading.Tasks;
	using Microsoft.AspNetCore.Components;
	using Microsoft.AspNetCore.Components.Rendering;
	using Microsoft.AspNetCore.Components.Forms;
	using Microsoft.AspNetCore.Components.Routing;
	using Microsoft.AspNetCore.Components.Web;
	using Microsoft.AspNetCore.Components.Web.Virtualization;
	using Microsoft.AspNetCore.Components.WebAssembly.Http;
	using Microsoft.JSInterop;
	using ObneRix;
	using ObneRix.Shared;
	using Microsoft.Extensions.Localization;
	using NorsaNex.Services;
	using ObneRix.Resources;
	using Blazored.LocalStorage;
	using System.Text.Json;
	using System.Globalization;
	using NorsaNex.Services.IService;
	using Newtonsoft.Json;
	using Models.Order;
	using Models.Costumer;
	using Models;
	using Models.MenuModels;
	using static System.Net.WebRequestMethods;
	using System.Net.NetworkInformation;
	using System.Security.Policy;
	using System.Runtime.InteropServices.JavaScript;
	using Models.Regions;

	[Layout(typeof(Layouts.MobileLayoutNoAppBar))]
	[Route("/mobileMap")]
	[Route("/mobileMap/{redirectUrl}")]
	public class _mapInMobile : ComponentBase
	{
		/// <summary>
		/// Attribute added to every rendered element so that styles scoped to this component match;
		/// the map container markup carries the same attribute written out literally.
		/// </summary>
		private const string cssScope = "b-roclwp58ag";

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// Local helper that renders one input with an optional label. OpenRegion gives each
			// call its own sequence-number space, so sequence numbers 0 to 15 can be reused across
			// the five calls.
			void inputGroup(int region, string inputId, bool disabled, string type, Action<ChangeEventArgs> check, string label)
			{
				builder.OpenRegion(region);
				builder.OpenElement(0, "div");
				builder.AddAttribute(1, "class", "group");
				builder.AddAttribute(2, cssScope);
				builder.OpenElement(3, "input");
				// The id is emitted only when one is given; only the address field has one.
				if (inputId is not null)
				{
					builder.AddAttribute(4, "id", inputId);
				}
				// The same handler is bound to both onchange and oninput, so the status flags and
				// confirmAble update on every keystroke and not only when the field loses focus.
				builder.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, check));
				builder.AddAttribute(6, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, check));
				// Blazor omits a boolean attribute whose value is false, so only the address input
				// is actually disabled.
				builder.AddAttribute(7, "disabled", disabled);
				builder.AddAttribute(8, "required", "");
				builder.AddAttribute(9, "type", type);
				builder.AddAttribute(10, "class", "input");
				builder.AddAttribute(11, cssScope);
				builder.CloseElement();
				// A null label renders no label element, as for the address field.
				if (label is not null)
				{
					builder.AddMarkupContent(12, "\n");
					builder.OpenElement(13, "label");
					builder.AddAttribute(14, cssScope);
					builder.AddContent(15, label);
					builder.CloseElement();
				}
				builder.CloseElement();
				builder.CloseRegion();
			}

			builder.AddMarkupContent(0, "<div id=\"yandexMapMobile\" style=\"height:100%; width:inherit;\" b-roclwp58ag></div>\n\n");

			// Delivery point form
			builder.OpenElement(1, "div");
			builder.AddAttribute(2, "id", "locationConfirmModal");
			builder.AddAttribute(3, "class", "confirm-location-modal");
			builder.AddAttribute(4, "style", "z-index:2");
			builder.AddAttribute(5, cssScope);

			builder.OpenElement(6, "div");
			builder.AddAttribute(7, cssScope);
			builder.OpenElement(8, "span");
			builder.AddAttribute(9, "style", "font-size:16px; font-weight:700; padding-bottom:25px;");
			builder.AddAttribute(10, cssScope);
			builder.AddContent(11, localizer["Delivery address"]);
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(12, "\n");

			// The address field is disabled and shows no label; addressStatus is preset to true in
			// OnAfterRenderAsync so that this field does not keep confirmAble false.
			inputGroup(13, "addressInputMobile", true, "text", addressCheck, null);
			builder.AddMarkupContent(14, "\n");

			builder.OpenElement(15, "div");
			builder.AddAttribute(16, "style", "display:grid; grid-template-columns:1fr 1fr 1fr; column-gap:15px;");
			builder.AddAttribute(17, cssScope);
			// The Entrance field sets apartmentStatus through apratmantCheck; Floor and Apartment
			// set floorStatus and roomStatus.
			inputGroup(18, null, false, "number", apratmantCheck, localizer["Entrance"]);
			builder.AddMarkupContent(19, "\n");
			inputGroup(20, null, false, "number", floorCheck, localizer["Floor"]);
			builder.AddMarkupContent(21, "\n");
			inputGroup(22, null, false, "number", roomCheck, localizer["Apartment"]);
			builder.CloseElement();
			builder.AddMarkupContent(23, "\n");

			builder.OpenElement(24, "div");
			builder.AddAttribute(25, "style", "display:flex; flex-direction:column; padding-bottom:80px;");
			builder.AddAttribute(26, cssScope);
			inputGroup(27, null, false, "text", commentCheck, localizer["Delivery comment"]);
			builder.CloseElement();
			builder.AddMarkupContent(28, "\n");

			builder.OpenElement(29, "button");
			builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ConfirmDeliveryPoint));
			builder.AddAttribute(31, "class", "red-button full-width");
			// Only the colour reflects confirmAble; the button still calls ConfirmDeliveryPoint,
			// which does nothing unless confirmAble is true.
			builder.AddAttribute(32, "style", "background-color:" + (confirmAble ? "#E52D2B;" : "#9F9F9F;"));
			builder.AddAttribute(33, cssScope);
			builder.AddContent(34, localizer["ConfirmLocation"]);
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(35, "\n\n");

			// Location error modal
			builder.OpenElement(36, "div");
			builder.AddAttribute(37, "class", "modal-background space-padding ");
			// infoModal holds a CSS display value, either "none" or "grid", so this modal is shown
			// or hidden purely through style.
			builder.AddAttribute(38, "style", "display: " + infoModal + "; z-index:2;");
			builder.AddAttribute(39, cssScope);
			builder.OpenElement(40, "div");
			builder.AddAttribute(41, "class", "modal-reg");
			builder.AddAttribute(42, cssScope);

			builder.OpenElement(43, "div");
			builder.AddAttribute(44, "class", "modal-header");
			builder.AddAttribute(45, cssScope);
			builder.OpenElement(46, "span");
			builder.AddAttribute(47, "style", "font-weight:700; font-size:18px;");
			builder.AddAttribute(48, cssScope);
			builder.AddContent(49, localizer["Information"]);
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(50, "\n");

			builder.OpenElement(51, "div");
			builder.AddAttribute(52, "style", "width:100%; padding:1rem;");
			builder.AddAttribute(53, cssScope);
			builder.OpenElement(54, "span");
			builder.AddAttribute(55, "style", "font-size:16px");
			builder.AddAttribute(56, cssScope);
			builder.AddContent(57, error?.error);
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(58, "\n");

			builder.OpenElement(59, "div");
			builder.AddAttribute(60, "class", "modal-footer");
			builder.AddAttribute(61, "style", "padding:0px; margin:0px; display:flex; flex-direction:row;");
			builder.AddAttribute(62, cssScope);
			builder.OpenElement(63, "div");
			builder.AddAttribute(64, "style", "padding:0.9rem");
			builder.AddAttribute(65, "class", "full-width");
			builder.AddAttribute(66, cssScope);
			builder.OpenElement(67, "button");
			builder.AddAttribute(68, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, unSelectClearDeliveryPoint));
			builder.AddAttribute(69, "style", "background-color:#E52D2B; cursor: pointer");
			builder.AddAttribute(70, "class", "red-button full-width card-shadow");
			builder.AddAttribute(71, cssScope);
			builder.AddContent(72, localizer["Ok"]);
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();

			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(73, "\n\n");

			// General message modal, shown when infoModalGlobal is "grid" and closed through
			// closeInfoModal.
			builder.OpenComponent<_infoModal>(74);
			builder.AddAttribute(75, "title", localizer["Information"]);
			builder.AddAttribute(76, "content", error?.error);
			builder.AddAttribute(77, "buttonOkContent", "Ok");
			builder.AddAttribute(78, "display", infoModalGlobal);
			builder.AddAttribute(79, "method", (Action)closeInfoModal);
			builder.CloseComponent();
			builder.AddMarkupContent(80, "\n\n");

			// Region mismatch prompt: Yes calls changeUserRegion and No calls
			// closeRegionInfoModal.
			builder.OpenComponent<_infoModal>(81);
			builder.AddAttribute(82, "title", localizer["Information"]);
			builder.AddAttribute(83, "content", error?.error);
			builder.AddAttribute(84, "display", regionErrorModal);
			builder.AddAttribute(85, "cancelButtonContent", localizer["No"]);
			builder.AddAttribute(86, "buttonOkContent", localizer["Yes"]);
			builder.AddAttribute(87, "isCancelVisible", true);
			builder.AddAttribute(88, "cancelMethod", (Action)closeRegionInfoModal);
			builder.AddAttribute(89, "method", (Action)changeUserRegion);
			builder.CloseComponent();
			builder.AddMarkupContent(90, "\n\n");

			builder.OpenComponent<ComonPages._zoomContollerButtons>(91);
			builder.CloseComponent();
		}
		[Inject] private IJSRuntime jSRuntime { get; set; }
		[Inject] private IMenuService menuService { get; set; }
		[Inject] private ILocalStorageService localStorageService { get; set; }
		[Inject] private ICostumerService costumerService { get; set; }
		[Inject] private NavigationManager navigationManager { get; set; }
		[Inject] private CommonMethodService commonMethodService { get; set; }
		[Parameter] public string redirectUrl { get; set; }
		/// <summary>
		/// Runs its work only on the first render. It resets orderDetailsView, then passes
		/// localized captions and the region name to initMobileMap; the region falls back to
		/// "Tashkent" when no saved region is found.
		/// </summary>
		protected override async Task OnAfterRenderAsync(bool firstRender)
		{
			if (firstRender && jSRuntime is not null)
			{
				try
				{
					if(commonMethodService is not null)
					{
						orderDetailsView = new();
						addressStatus = true;


						var DotNetReference = DotNetObjectReference.Create(this);
						string yourAddress = localizer["Your address"];
						string clarifying = localizer["Clarifying..."];
						string confirm = localizer["Confirm"];
						regionData = await commonMethodService.GetUserRegion();
						string region = regionData?.RegionName ?? "Tashkent";
						// Calling JavaScript to load Yandex Maps
						await jSRuntime.InvokeVoidAsync("initMobileMap", DotNetReference , yourAddress , clarifying , confirm ,region );
					}
				}
				catch (Exception ex)
				{
					// After-render code does not trigger a re-render by itself, so StateHasChanged
					// is needed to show the error modal.
					error = Error.From(ex.Message);
					infoModalGlobal = "grid";
					StateHasChanged();
				}
			}
		}

		/// <summary>
		/// Returns the parsed value when it parses and is below 1000; otherwise swaps the decimal
		/// separator once and retries, returning 0 if the retry also fails. For example, under a
		/// culture whose group separator is a comma, "41,30" parses as 4130, is rejected, and
		/// becomes "41.30", giving 41.3. Empty text returns 0.
		/// </summary>
		private double convertByLocation(string text, bool isrepeat = false)  
        {
			double test;
			if(double.TryParse(text,out test) && (test is < 1000))
			{
				return test;
			}

			if (text.Contains(","))
			{
				text = text.Replace(",", ".");

			}
			else if (text.Contains("."))
			{
				text = text.Replace(".", ",");
			}


			// The swap is done only once; a second failure stops the recursion and returns 0.
			if (isrepeat)
			{
				return 0;
			}

			return convertByLocation(text, true);
        }




		/// <summary>
		/// Calls initMobileMap without arguments and discards any exception.
		/// </summary>
		private async Task LoadYandexMaps()
		{
			// Calling JavaScript to load Yandex Maps
			try
			{
				if (jSRuntime is not null)
				{
					await jSRuntime.InvokeVoidAsync("initMobileMap");
				}
			}
			catch (Exception ex)
			{
			}
		}


		/// <summary>
		/// Called from JavaScript with the address, the coordinates and the region name of the
		/// picked point. It only fills orderDetailsView and does not re-render.
		/// </summary>
		[JSInvokable("getDeliverCords")]
		public void getDeliverCords(string address, double lat, double longtitude ,string regionName)
		{
			if (orderDetailsView is not null)
			{
				orderDetailsView.address = address;
				orderDetailsView.latitude = lat;
				orderDetailsView.longitude = longtitude;
				orderDetailsView.regionName = regionName;
			}
		}

		/// <summary>
		/// Runs only when an address is present and all form flags have passed. The region check
		/// decides between saving and navigating, or showing one of two modals; any exception is
		/// shown in the general modal.
		/// </summary>
		private async Task ConfirmDeliveryPoint()
		{

			try
			{
				if (orderDetailsView?.address is not null && confirmAble is true)
				{

					customerID customer = new();

					IList<RegionsList> regionLists = new List<RegionsList>();

					// Fetch regions
					regionLists = await menuService.GetRegionsList(2);

					// A missing saved region gives region id 0, which is passed to GetMenu and
					// stored on the order.
					int regionId = regionData?.RegionId ?? 0;

					Models.Helper.Place place = new Models.Helper.Place();
					place.address = orderDetailsView?.address;
					// Each confirmation builds a new Place with a fresh Guid, which is passed only
					// to the region check.
					place.id = Guid.NewGuid();
					place.name = orderDetailsView.name;
					place.region = orderDetailsView.regionName;

					(string nameoFCurrentRegion, 
						string nearestRegion,
						string regionCheker,
						int? tobeChangedRegionId,
						string tobeChangedRegionName) 
						= (await commonMethodService.GetUserRegionAndSelectedRegion(place));


					// Kept in fields because changeUserRegion runs later, from the region modal's
					// Yes button.
					_regionIdTobeChanged = tobeChangedRegionId;
					_regionNameToBechanged = tobeChangedRegionName;


					// When the map reported no region name, the current region's name is used so
					// that the Contains checks below have a value to test.
					place.region = place.region ?? nameoFCurrentRegion;

					if (place.region.Contains(regionCheker) || place.address.Contains(regionCheker) || place.region.Contains(regionCheker))
					{
						if (localStorageService is not null && menuService is not null)
						{
							customer = await localStorageService.GetItemAsync<customerID>(localStorageKeys.customerID);

							// GetMenu takes longitude before latitude here, and the order type
							// falls back to 0 when none is set.
							menuModel = await menuService.GetMenu(orderDetailsView?.longitude, orderDetailsView?.latitude, 1, orderDetailsView.orderType ?? 0, customerId: customer?.customerId , regionId);
						}

						// The invariant format with a space as group separator turns a delivery
						// price of 25000 into "25 000" under N0.
						var format = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
						format.NumberGroupSeparator = " ";

						if (orderDetailsView is not null && menuModel is not null)
						{
							orderDetailsView.orderType = (int)OrderType.Delivery;
							orderDetailsView._isConfirmed = true;
							orderDetailsView.deliveryDuration = menuModel.deliveryDuration;
							orderDetailsView.deliveryPrice = menuModel.priceOfDelivery;
							orderDetailsView.regionId = regionId;
							orderDetailsView.deliveryPriceStr = String.Format(format, "{0:N0}", menuModel.priceOfDelivery);
						}
						// The whole orderDetailsView is saved even when no menu came back; in that
						// case the delivery fields and the confirmed flag are simply not updated.
						string orderPlace = JsonConvert.SerializeObject(orderDetailsView);
						await localStorageService.SetItemAsync<string>(localStorageKeys.orderDetails, orderPlace);
						// putText is started without await, so navigation does not wait for it.
						jSRuntime?.InvokeVoidAsync("putText", "deliveryText", localizer["Delivery"] );


						if (redirectUrl is null)
						{
							// Without a redirectUrl the page goes to Home with a forced reload;
							// with one it navigates inside the app to BaseUri plus redirectUrl.
							navigationManager?.NavigateTo("Home", true);
						}
						else
						{
							navigationManager?.NavigateTo(navigationManager.BaseUri + redirectUrl);
						}


					}
					else
					{
						error = new();

						// With a nearest region known, the user is offered a switch: the
						// "regionName" placeholder gets the current region's name and
						// "currentRegion" gets the nearest region. Otherwise the general modal
						// says there is no delivery service there.
						if( ! string.IsNullOrEmpty(nearestRegion) )
						{
							regionErrorModal = "grid";
							error.error = localizer["DifferentRegion"].Value
								.Replace("regionName", nameoFCurrentRegion)
								.Replace("currentRegion", nearestRegion);

						} else
						{
                            infoModalGlobal = "grid";

                            error.error = localizer["NoDeliveryServiceInSelectedRegion"];
                        }

                        StateHasChanged();
					}


				}
			}
			catch (Exception ex)
			{

				error = new();
                // A blank exception message is replaced by a localized notice that orders are not
                // being accepted at this time.
                if (string.IsNullOrEmpty(ex.Message))
				{
					error.error = $"{localizer["AtThisTimeOrdersWillNotBeAccepted"]}";
				}
				else
				{
					this.error = Error.From(ex.Message);
				}
				infoModalGlobal = "grid";
				StateHasChanged();
			}
		}


        /// <summary>
        /// Builds a RegionsList from the id and name kept by ConfirmDeliveryPoint and hands it to
        /// requestRegionChange.
        /// </summary>
        private void changeUserRegion()
        {
			RegionsList tobeChabgedRegion = new RegionsList();

			tobeChabgedRegion.name = _regionNameToBechanged;
			tobeChabgedRegion.id = _regionIdTobeChanged;

			commonMethodService.requestRegionChange(tobeChabgedRegion);

        }
        private void closeRegionInfoModal()
        {
			regionErrorModal = "none";
        }
        private void closeInfoModal()
        {
			infoModalGlobal = "none";
        }

        private void unSelectClearDeliveryPoint()
		{
			infoModal = "none";
		}


		/// <summary>
		/// Called from JavaScript when the user's location cannot be found. It uses the local modal
		/// driven by infoModal, and StateHasChanged is needed because the call does not come from a
		/// Blazor UI event.
		/// </summary>
		[JSInvokable("couldNotFindUserLocationError")]
		public void couldNotFindUserLocationError()
		{
			infoModal = "grid";

			error = new Error();
			error.error = localizer["couldNotFindUserLocation"];

			StateHasChanged();
		}

		/// <summary>
		/// Navigates to /ordertype without forcing a page reload.
		/// </summary>
		[JSInvokable("backToOrderChoosePage")]
		public void backToOrderChoosePage()
		{
			navigationManager?.NavigateTo("/ordertype", false);
		}

		private Models.Costumer.CustomerDetails customerDetails = new Models.Costumer.CustomerDetails();
		private Models.Order.OrderDetailsViewModal orderDetailsView { get; set; } = new Models.Order.OrderDetailsViewModal();
		private Models.MenuModels.ResponseGetMenuModel menuModel { get; set; } = new ResponseGetMenuModel();
		private Error error { get; set; } = new Error();

		Models.Helper.savedUserRegionData regionData = new Models.Helper.savedUserRegionData();


		/// <summary>
		/// Display values for the three modals; each is either "none" or "grid".
		/// </summary>
		private string infoModal = "none";

		private string regionErrorModal = "none";
		private string infoModalGlobal = "none";

		/// <summary>
		/// Target region for changeUserRegion, set on each region check in ConfirmDeliveryPoint.
		/// </summary>
		private int? _regionIdTobeChanged;
		private string _regionNameToBechanged = "none";

		// FORM 
		private void addressCheck(ChangeEventArgs value)
		{
			// The address needs at least 5 characters to count as valid, but the typed text is
			// copied to orderDetailsView.address even when it is shorter.
			addressStatus = (!string.IsNullOrEmpty(value?.Value?.ToString()) && value?.Value?.ToString()?.Length >= 5) ? true : false;

			confirmAble = (addressStatus && apartmentStatus && floorStatus && roomStatus && commentStatus )? true : false;


			if (orderDetailsView is not null)
			{
				if (value?.Value?.ToString() is not null)
				{
					orderDetailsView.address = value.Value.ToString();
				}
			}

		}
		private void apratmantCheck(ChangeEventArgs value)
		{
			// Entrance, floor and apartment only need to be non-empty.
			apartmentStatus = (!string.IsNullOrEmpty(value?.Value?.ToString()) && value?.Value?.ToString()?.Length >= 1) ? true : false;

			confirmAble = (addressStatus && apartmentStatus && floorStatus && roomStatus && commentStatus) ? true : false;
		}
		private void floorCheck(ChangeEventArgs value)
		{
			floorStatus = (!string.IsNullOrEmpty(value?.Value?.ToString()) && value?.Value?.ToString()?.Length >= 1) ? true : false;

			confirmAble = (addressStatus && apartmentStatus && floorStatus && roomStatus && commentStatus) ? true : false;

		}
		private void roomCheck(ChangeEventArgs value)
		{
			roomStatus = (!string.IsNullOrEmpty(value?.Value?.ToString()) && value?.Value?.ToString()?.Length >= 1) ? true : false;

			confirmAble = (addressStatus && apartmentStatus && floorStatus && roomStatus && commentStatus) ? true : false;

		}
		private void commentCheck(ChangeEventArgs value)
		{
			// The comment also needs at least 5 characters, so "ring" keeps confirmAble false. The
			// text is stored as addressComment whatever its length.
			commentStatus = (!string.IsNullOrEmpty(value?.Value?.ToString()) && value?.Value?.ToString()?.Length >= 5) ? true : false;
			confirmAble = (addressStatus && apartmentStatus && floorStatus && roomStatus && commentStatus) ? true : false;

			if (orderDetailsView is not null)
			{
				if (value?.Value?.ToString() is not null)
				{
					orderDetailsView.addressComment = value.Value.ToString();
				}
			}
		}

		[Inject] private IStringLocalizer<ObneRix.Resources.Resource> localizer { get; set; }

		public _mapInMobile()
		{
			
			
		}

        /// <summary>
        /// Per-field validity flags. confirmAble is true only when all five are true, and it is
        /// recomputed from all of them on every input event.
        /// </summary>
        private bool addressStatus;
		private bool apartmentStatus;
		private bool floorStatus;
		private bool roomStatus;
		private bool commentStatus;
		private bool confirmAble;

        private List<Models.Helper.Place> places = new List<Models.Helper.Place>();



    }
}
