/*
 * Drives a three-step combo picker. OnInitialized fills a placeholder product list and three step
 * records, and the markup renders both. Next and Back move the 1-based currentStep, after which
 * UpdateButtonVisibility rewrites every step's status and the two footer button flags. The first
 * render asks JavaScript for the screen size and switches to the phone layout below 767 pixels.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Models.Helper;
using NorsaNex.Services.IService;
using ObneRix.Resources;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ObneRix.Shared.Modals
{
    public partial class _ComboModiferModal
    {
        [Inject]
        private IJSRuntime jSRuntime { get; set; }

        [Parameter]
        public bool Visiblity { get; set; }

        [Parameter]
        public string Title { get; set; }

        [Inject]
        private IMenuService menuService { get; set; }

        [Inject]
        private IStringLocalizer<Resource> localizer { get; set; }

        private List<Products> products = new List<Products>();
        private List<ComboModifier> comboModifier = new List<ComboModifier>(); // Шаги для модификаторов
        /// <summary>
        /// 1-based, so step n lives at comboModifier[n - 1]. The starting statuses set in
        /// OnInitialized must match it being 1.
        /// </summary>
        private int currentStep = 1; // Текущий шаг

        /// <summary>
        /// Both start false because UpdateButtonVisibility runs only after the first Next or Back,
        /// and these values match step 1 of several.
        /// </summary>
        private bool showBackButton = false;
        private bool showConfirmButton = false;

        /// <summary>
        /// The markup reads this to hide the last step's line and picture on narrow screens.
        /// </summary>
        private bool mobile = false; 

        public class Products 
        {
            public int id { get; set; }

            public string Name { get; set; }

            public string imgUrl { get; set; }

            public bool isSelected { get; set; }



        }

        protected override void OnInitialized() 
        {
            // Four identical entries with ids 0 to 3. SelectProduct relies on the ids being
            // unique.
            for (int i = 0; i < 4; i++) 
            {
                Products item = new Products();

                item.id = i;

                item.imgUrl = "/assets/images/lavash.png";

                item.Name = "Лаваш с сыром";

                products.Add(item);
            }

            ComboModifier comboModifier1 = new ComboModifier()
            {
                Status = ModifierStatus.InProcesss,
                imgPath = "/assets/images/lavash.png",
                Name = "Orginal Lavash",
                Step = 1,
                helperName = "Лаваш - "
            };

            ComboModifier comboModifier2 = new ComboModifier()
            {
                Status = ModifierStatus.NotSelected,
                imgPath = "/assets/images/notChosenCombo.svg",
                Name = "",
                Step = 2,
                helperName = "Картоша ---"
            };

            ComboModifier comboModifier3 = new ComboModifier()
            {
                Status = ModifierStatus.NotSelected,
                imgPath = "/assets/images/notChosenCombo.svg",
                Name = "",
                Step = 3,
                helperName = "Напиток ---",
                last = true
            };

            comboModifier.Add(comboModifier1);

            comboModifier.Add(comboModifier2);

            comboModifier.Add(comboModifier3);
        }


        protected override async Task OnAfterRenderAsync(bool firstRender) 
        {
            if (firstRender) 
            {
                // The JavaScript function must return width and height keys, because the
                // dictionary indexer throws if either is missing.
                Dictionary<string, int> window = await jSRuntime.InvokeAsync<Dictionary<string, int>>("getScreenSize");

                int screenWidth = window["width"];

                int screeHeight = window["height"];

                if(screenWidth < 767) 
                {
                    mobile = true;

                    // Needed because changing a field in OnAfterRenderAsync does not re-render the
                    // component by itself.
                    StateHasChanged();
                }
            }
        }

        private void Next() 
        {
            // Next does nothing on the last step. Once that step is reached, the markup shows
            // Confirm instead of Next.
            if (currentStep < comboModifier.Count) 
            {
                currentStep++;

                UpdateButtonVisibility();
            }
        }

        private void Back()
        {
            if (currentStep > 1)
            {
                currentStep--;

                UpdateButtonVisibility();
            }
        }

        private void Confirm() 
        {

        }


        /// <summary>
        /// Recomputes every status from currentStep instead of changing one step. Example with
        /// three steps and currentStep 2: step 1 Complated, step 2 InProcesss, step 3 NotSelected,
        /// with Back shown and Confirm hidden. At step 3, Confirm replaces Next.
        /// </summary>
        private void UpdateButtonVisibility() 
        {
            for (int i = 0; i < comboModifier.Count; i++) 
            {
                if (i + 1 < currentStep) 
                {
                    comboModifier[i].Status = ModifierStatus.Complated;
                }
                else if (i + 1 == currentStep) 
                {
                    comboModifier[i].Status = ModifierStatus.InProcesss;
                }
                else 
                {
                    comboModifier[i].Status = ModifierStatus.NotSelected;
                }
            }
            // Показываем кнопку "Back", если текущий шаг больше 1
            showBackButton = currentStep > 1;

            // Показываем кнопку "Confirm", если текущий шаг равен общему количеству шагов
            showConfirmButton = currentStep == comboModifier.Count;
        }


        /// <summary>
        /// Marks the clicked product and clears all the others, so at most one product is selected.
        /// </summary>
        private void SelectProduct(int id) 
        {
            foreach (Products item in products) 
            {
                if (item.id == id)
                    item.isSelected = true;
                else
                    item.isSelected = false;

            }
        }

        private void CloseModal() 
        {
            Visiblity = false;
        }
    }
}
