/*
 * Drives a customization window with two tabs: a paged grid of clothes that previews and equips
 * items on a skeleton, and a list of weapon panels built the first time that tab is shown. Init
 * stores the skeleton and builds the clothes pages; the weapons list is built by Init or the
 * weapons tab button. Clicking a clothes element attaches it to the skeleton as a preview and
 * shows a bottom panel whose one active button depends on lock, purchase and wear state. The buy,
 * equip and take-off handlers all act on the shared selected field. Deselecting, outside clicks
 * and destruction re-attach the saved piece for the previewed type, and destruction also saves the
 * costume.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GartaVel;
using DeadlyRun.Assets.Source.Tools;
using DeadlyRun.Core.Players;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.Clothes;
using DeadlyRun.Game.Players.Wallet;
using DeadlyRun.UI.Faders;
using DG.Tweening;

namespace DeadlyRun.UI.Windows.Abstract
{
    using Configs;
    using Core.Players;
    using JetBrains.Annotations;
    using UnityEngine;
    using UnityEngine.UI;
    using Utils;

    public class CustomizeWindow : Window
    {
        /// <summary>
        /// Picks the tab Init opens; only Weapons changes panel state there, and Clothes leaves the
        /// panels untouched.
        /// </summary>
        public enum CustomizeTab
        {
            Clothes,
            Weapons
        }
        
        #region Inspector variables
        [SerializeField, EditorAssigned]
        private Button clothesButton;

        [SerializeField]
        [EditorAssigned]
        private Button weaponsButton;
        
        [SerializeField]
        [EditorAssigned]
        private SideFader clothesPanel;

        [SerializeField]
        [EditorAssigned]
        private SideFader weaponsPanel;
        
        [SerializeField]
        [EditorAssigned]
        private ScrollRectEnsureVisible weaponsScroll;        
        
        [SerializeField, EditorAssigned]
        private GameObject bottomGroup;

        [SerializeField, EditorAssigned]
        private Image bottomIcon;

        [SerializeField, EditorAssigned]
        private Text bottomText;

        [SerializeField, EditorAssigned]
        private Button buyButton;

        [SerializeField, EditorAssigned]
        private CarouselToggler carousel;

        [SerializeField, EditorAssigned]
        private Button closedButton;

        /// <summary>
        /// Filtered and sorted catalogue; index i belongs to plate i / itemsPerScreen.
        /// </summary>
        private List<ClothData> clothes;

        [SerializeField] [EditorAssigned]
        private RectTransform clothesContent;
        
        [SerializeField] [EditorAssigned]
        private RectTransform weaponsContent;

        [SerializeField, EditorAssigned]
        private Toggle dotToggle;

        [SerializeField, EditorAssigned]
        private ToggleGroup dotTogglesGroup;

        [SerializeField, EditorAssigned]
        private CustomizeElement elementPrefab;

        [SerializeField, EditorAssigned]
        private Button equipButton;

        private bool isInitialized;

        /// <summary>
        /// Page size: 9, or 6 on 16:10, 2:1 and 3:2 screens. InitList sets it, and LoadIconsOnPlate
        /// reuses it to map a plate to its slice of clothes.
        /// </summary>
        private int itemsPerScreen;

        [SerializeField, EditorAssigned]
        private CustomizePlate platePrefab;
        
        [SerializeField, EditorAssigned]
        private CustomizePlate widePlatePrefab;
        
        [SerializeField, EditorAssigned]
        private WeaponPanel WeaponPanelPrefab;

        /// <summary>
        /// Element currently previewed, or null. The bottom-panel handlers dereference it, so they
        /// depend on the panel being shown only after it is set.
        /// </summary>
        private CustomizeElement selected;
        private Skeleton skeleton;

        [SerializeField, EditorAssigned]
        private Button takeOffButton;

        [SerializeField, EditorAssigned]
        private ToggleGroup toggleGroup;
        
        /// <summary>
        /// Guards LoadWeapons so weapon panels are created once per window.
        /// </summary>
        private bool weaponsLoaded = false;
        #endregion

        #region Private variables
        /// <summary>
        /// Page indicator dots, indexed by plate number in the same order as plates.
        /// </summary>
        private readonly List<Toggle> dotToggles = new List<Toggle>();
        /// <summary>
        /// Every element created so far, on loaded plates only. WearSelectedAndHide searches this
        /// list for the worn item of a type, so items on plates never shown are not found.
        /// </summary>
        private readonly List<CustomizeElement> elements = new List<CustomizeElement>();
        /// <summary>
        /// Starts as ClosedWithoutActions; the buy and equip handlers overwrite it, and the last
        /// action wins.
        /// </summary>
        private Analytics.CustomizeWindowAction analyticsAction = Analytics.CustomizeWindowAction.ClosedWithoutActions;

        private readonly List<CustomizePlate> plates = new List<CustomizePlate>();
        #endregion

        /// <summary>
        /// Clothes are built on every call. Weapons are built here only when opening on the weapons
        /// tab, where the clothes panel is deactivated and the list is centred on focusToWeapon.
        /// </summary>
        public void Init(Skeleton skeleton, CustomizeTab startCustomizeTab, PlayerItemType focusToWeapon)
        {
            this.skeleton = skeleton;
            LoadClothes();
            
            if (startCustomizeTab == CustomizeTab.Weapons)
            {
                clothesButton.interactable = true;
                weaponsButton.interactable = false;
                clothesPanel.gameObject.SetActive(false);
                clothesPanel.FadeOut();
                if (!weaponsLoaded)
                {
                    LoadWeapons(focusToWeapon);
                }
                
                weaponsPanel.gameObject.SetActive(true);
                weaponsPanel.FadeIn();
            }
        }

        /// <summary>
        /// Creates one panel per weapon under weaponsContent and remembers the panel whose ItemType
        /// equals focusToWeapon. With PlayerItemType.None, as the tab button passes, no scroll
        /// happens unless a weapon has that type.
        /// </summary>
        private void LoadWeapons(PlayerItemType focusToWeapon)
        {
            WeaponPanel targetPanel = null;
            foreach (var weapon in WeaponsInfo.Instance.Weapons)
            {
                var panel = Instantiate(WeaponPanelPrefab);
                panel.transform.SetParent(weaponsContent, false);
                panel.Init(weapon);
                if (focusToWeapon == weapon.ItemType)
                {
                    targetPanel = panel;
                }
            }

            if (targetPanel != null)
            {
                // Centring is deferred by 0.1 s through DOTween, so the scroll position is
                // computed after the newly parented panels have had time to be laid out.
                DOVirtual.DelayedCall(0.1f, () =>
                {
                    weaponsScroll.CenterOnItem(targetPanel.transform as RectTransform);
                });
            }
            
            weaponsLoaded = true;
        }

        /// <summary>
        /// Runs synchronously: it filters and sorts the list and builds the pages
        /// in a single call.
        /// </summary>
        private void LoadClothes()
        {
            // Drops entries without a Model, since ShowOnBottomPanel reads
            // cloth.Model.IsPurchased.
            clothes = AppConfig.ClothesConfig.clothes
                               .Where(cloth => cloth.Model != null)
                               .ToList();

            // Keeps every non-default cloth, and a default cloth only when it is opened; this is
            // the same as !isDefault || IsOpened.
            clothes = clothes
                      .Where(cloth => (!cloth.isDefault ||
                                       (cloth.isDefault && cloth.IsOpened)))
                      .ToList();

            // Opened items come first because false sorts before true. Ties are then ordered by
            // cloth type, premium flag and price.
            clothes = clothes
                      .OrderBy(data => !data.IsOpened).ThenBy(data => data.clothType)
                      .ThenBy(data => data.premium)
                      .ThenBy(data => data.price).ToList();

            InitList();
            isInitialized = true;
        }

        /// <summary>
        /// Creates one empty plate and one dot per page. Plate k covers clothes k*itemsPerScreen to
        /// (k+1)*itemsPerScreen-1. With 20 clothes and 9 per page, indices 0, 9 and 18 start plates
        /// 0, 1 and 2, and the last plate holds two items.
        /// </summary>
        private void InitList()
        {
            CustomizePlate plate = null;
            CustomizePlate prefab = platePrefab;
            itemsPerScreen = 9;
            if (ScreenUtils.AspectRatio == AspectRatio._16x10 || ScreenUtils.AspectRatio == AspectRatio._2x1 ||
                ScreenUtils.AspectRatio == AspectRatio._3x2)
            {
                itemsPerScreen = 6;
                prefab = widePlatePrefab;
            }

            for (var clothesIndex = 0; clothesIndex < clothes.Count; clothesIndex++)
            {
                if (clothesIndex % itemsPerScreen == 0)
                {
                    plate = Instantiate(prefab);
                    plate.transform.SetParent(clothesContent, false);
                    
                    // The plate and its dot share the page number, which OnPlateSelectionChanged
                    // reads back to pick both.
                    plate.GetComponent<DotMetaData>().Number = clothesIndex / itemsPerScreen;

                    Toggle plateToggle = plate.GetComponent<Toggle>();
                    plateToggle.group = toggleGroup;
                    plates.Add(plate);

                    var dotToggle = Instantiate(this.dotToggle);
                    dotToggle.GetComponent<DotMetaData>().Number = clothesIndex / itemsPerScreen;
                    dotToggle.transform.SetParent(dotTogglesGroup.transform, false);
                    dotToggle.group = dotTogglesGroup;
                    dotToggles.Add(dotToggle);

                    // Page 0 starts switched on in both toggle groups.
                    if (clothesIndex == 0)
                    {
                        plateToggle.isOn = true;
                        dotToggle.isOn = true;
                    }
                }
            }

            carousel.enabled = true;
            // With a single page the dots are hidden and the carousel handler is never subscribed,
            // so page 0 is the only plate that gets filled.
            if (dotToggles.Count == 1)
            {
                dotTogglesGroup.gameObject.SetActive(false);
            }
            else
            {
                carousel.LevelSelectionChanged += OnPlateSelectionChanged;
            }

            // Fills page 0 now; other pages are filled when the carousel selects them.
            StartCoroutine(LoadIconsOnPlate(0));
        }

        /// <summary>
        /// Casts to DotMetaData, so the carousel must report the metadata set in InitList. The
        /// number picks both the plate to fill and the dot to switch on.
        /// </summary>
        private void OnPlateSelectionChanged(MetaData metaData)
        {
            var dotData = (DotMetaData) metaData;
            int plateNumber = dotData.Number;

            StartCoroutine(LoadIconsOnPlate(plateNumber));
            dotToggles[plateNumber].isOn = true;
        }

        /// <summary>
        /// Fills one plate lazily, one element per frame. A plate that already holds elements is
        /// skipped, so reselecting it creates no duplicates. For plate 2 with 9 per page and 20
        /// clothes, i runs from 18 to min(27, 20) - 1 = 19.
        /// </summary>
        private IEnumerator LoadIconsOnPlate(int plateNumber)
        {
            CustomizePlate customizePlate = plates[plateNumber];
            if (customizePlate.Count != 0)
            {
                yield break;
            }

            PlayerCostume costume = Profile.Costume;

            for (int i = plateNumber * itemsPerScreen;
                i < Mathf.Min((plateNumber + 1) * itemsPerScreen, clothes.Count);
                i++)
            {
                ClothData clothData = clothes[i];
                CustomizeElement element = Instantiate(elementPrefab);
                customizePlate.Place(element);
                element.Init(clothData);
                // An element whose cloth matches the saved costume for its type starts dressed.
                if (costume.GetWearedCloth(clothData.clothType) == clothData.id)
                {
                    element.DressUp();
                }

                elements.Add(element);
                element.ElementClicked += OnElementClicked;
                element.LoadIcon();
                // Yielding after each element spreads instantiation and icon loading across
                // frames.
                yield return null;
            }
        }

        [UsedImplicitly]
        public void OnClosedBuyClicked()
        {
            // Only shows a localized message; selection and costume are unchanged.
            Messages.Instance.Show(L10n.Localize("You can unlock new clothes in chests"));
        }

        [UsedImplicitly]
        public void OnBuyClicked()
        {
            ClothData cloth = selected.Cloth;

            BuyResult purchaseResult = Profile.Wallet.BuyCloth(cloth.id);
            // Any result other than Successfull leaves the selection, preview and bottom panel as
            // they were.
            if (purchaseResult != BuyResult.Successfull)
            {
                return;
            }

            // After a successful purchase the price is removed from the element. The cloth is then
            // worn through the same path as equipping, which also clears selected.
            HideBottomPanel();
            selected.Deselect();
            selected.RemovePrice();
            analyticsAction = Analytics.CustomizeWindowAction.BuyNFit;
            WearSelectedAndHide();
        }

        [UsedImplicitly]
        public void OnEquipClicked()
        {
            // The preview from OnElementClicked already has the cloth on the skeleton, so
            // equipping only updates element markers and the costume.
            HideBottomPanel();
            ClothData cloth = selected.Cloth;
            
            analyticsAction = Analytics.CustomizeWindowAction.FitClothes;
            WearSelectedAndHide();
        }

        [UsedImplicitly]
        public void OnTakeOffClicked()
        {
            HideBottomPanel();
            ClothData cloth = selected.Cloth;
            selected.Deselect();
            selected.TakeOff();
            selected = null;

            skeleton.RemoveClothFromSkeleton(cloth.clothType);
            Profile.Costume.TakeOff(cloth);
        }
        
        /// <summary>
        /// Moves the dressed marker: a loaded element of the same type that is in the costume is
        /// taken off, the selected element is dressed, and the costume records it. The skeleton is
        /// left as the preview set it.
        /// </summary>
        private void WearSelectedAndHide()
        {
            selected.Deselect();
            List<int> costume = Profile.Costume.CostumeIds;
            var alreadyWeared = elements.FirstOrDefault(element => costume.Contains(element.Cloth.id)
                                                                   && element.Cloth.clothType == selected.Cloth.clothType);
            alreadyWeared?.TakeOff();
            selected.DressUp();

            Profile.Costume.Wear(selected.Cloth);
            selected = null;
        }

        /// <summary>
        /// Clicking a new element drops the old preview and shows the new one. Clicking the
        /// selected element again cancels the preview and re-attaches the saved cloth.
        /// </summary>
        private void OnElementClicked(CustomizeElement customizeElement)
        {
            HideBottomPanel();
            if (selected != customizeElement)
            {
                ClothData clothData = customizeElement.Cloth;
                // The saved piece comes back only when the types differ, since a same-type preview
                // fills that slot anyway. For example, a selected hat followed by a clicked shirt
                // re-attaches the saved hat; hat then hat does not. When nothing is selected,
                // RemoveSelected returns at once.
                RemoveSelected(selected?.Cloth.clothType != clothData.clothType);
                selected = customizeElement;
                customizeElement.Select();
                ShowOnBottomPanel(customizeElement);
                Dress(clothData.id, true);
            }
            else
            {
                RemoveSelected(true);
            }
        }

        /// <summary>
        /// Turns off all four action buttons so that ShowOnBottomPanel can switch on exactly one.
        /// </summary>
        private void HideBottomPanel()
        {
            bottomGroup.SetActive(false);
            equipButton.gameObject.SetActive(false);
            takeOffButton.gameObject.SetActive(false);
            buyButton.gameObject.SetActive(false);
            closedButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// One button is shown: the closed button for a locked cloth, take off for a purchased
        /// cloth that is worn, equip for a purchased cloth that is not worn, and buy otherwise.
        /// </summary>
        private void ShowOnBottomPanel(CustomizeElement customizeElement)
        {
            ClothData cloth = customizeElement.Cloth;
            bottomGroup.SetActive(true);
            bottomIcon.sprite = cloth.Icon;
            bottomText.text = cloth.name;
            if (customizeElement.Locked)
            {
                closedButton.gameObject.SetActive(true);
            }
            else
            {
                if (cloth.Model.IsPurchased)
                {
                    if (Profile.Costume.CostumeIds.Contains(cloth.id))
                    {
                        takeOffButton.gameObject.SetActive(true);
                    }
                    else
                    {
                        equipButton.gameObject.SetActive(true);
                    }
                }
                else
                {
                    buyButton.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Creates a fresh cloth from the id and replaces whatever is attached to the skeleton for
        /// its type.
        /// </summary>
        private void Dress(int id, bool preview)
        {
            Cloth cloth = ClothesFactory.CreateCloth(id);
            skeleton.RemoveClothFromSkeleton(cloth.data.clothType);
            skeleton.AttachToSkeleton(cloth);
        }

        /// <summary>
        /// Removes the selected element's type from the skeleton and, when asked and the costume
        /// has a piece of that type, attaches the saved piece again. With nothing selected it does
        /// nothing.
        /// </summary>
        private void RemoveSelected(bool restoreSavedCloth)
        {
            if (selected == null)
                return;

            selected.Deselect();

            ClothType type = selected.Cloth.clothType;
            skeleton.RemoveClothFromSkeleton(type);

            if (restoreSavedCloth && Profile.Costume.HasClothOfType(type))
            {
                Dress(Profile.Costume.GetWearedCloth(type), false);
            }

            selected = null;
        }

        /// <summary>
        /// Tapping outside cancels any preview without changing the costume.
        /// </summary>
        public override void OnOutsideClick()
        {
            RemoveSelected(true);
        }

        /// <summary>
        /// Re-attaching the saved piece first means an unbought or unequipped preview does not stay
        /// on the skeleton; only then is the costume saved.
        /// </summary>
        protected override void BeforeDestroy()
        {
            RemoveSelected(true);
            Profile.Costume.SaveCostume();
        }

        /// <summary>
        /// Fades the weapons panel out without deactivating it, and leaves the selection and bottom
        /// panel as they are.
        /// </summary>
        [UsedImplicitly]
        public void OnClothesButtonClick()
        {
            clothesButton.interactable = false;
            weaponsButton.interactable = true;
            clothesPanel.gameObject.SetActive(true);
            clothesPanel.FadeIn();
            weaponsPanel.FadeOut();
        }
        
        /// <summary>
        /// Builds weapons on the first visit with no focus. It also cancels any clothes preview and
        /// hides the bottom panel, so no clothes action stays open while that panel is hidden.
        /// </summary>
        [UsedImplicitly]
        public void OnWeaponsButtonClick()
        {
            clothesButton.interactable = true;
            weaponsButton.interactable = false;
            clothesPanel.FadeOut();
            if (!weaponsLoaded)
            {
                LoadWeapons(PlayerItemType.None);
            }
            
            weaponsPanel.gameObject.SetActive(true);

            RemoveSelected(true);
            HideBottomPanel();
            weaponsPanel.FadeIn();
        }
    }
}
