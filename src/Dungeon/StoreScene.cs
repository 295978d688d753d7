/*
 * Runs a store screen where the player refills potions and secondary items, repairs gadgets, and
 * buys or sells items from configured lists. Start builds a Player from the saved game, creates
 * the refill and repair lists, then adds one category button per list. Selecting a category fills
 * a reused pool of item rows through SetList. Selecting a row shows its detail and may arm the
 * equip button. Each buy, sell, refill or repair first selects its row, then asks through one
 * shared confirmation popup; on acceptance, SavePlayerPlunders writes the save and rebuilds the
 * display and lists. The static CheckWarnings reads the save on its own, with no scene instance
 * needed.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Dungeon
{
    public class StoreScene : MonoBehaviour
    {
        /// <summary>
        /// Given the shutdown handler in Awake, so leaving the scene destroys things and stops
        /// music.
        /// </summary>
        [SerializeField, Header("UI")]
        private QuareVia.SceneModel m_sceneModel = null;

        [SerializeField]
        private QuareVia.SceneHeadingModel m_headingModel = null;

        /// <summary>
        /// Interactable only while OnSlotSelect holds an item in m_equipObj, which takes a
        /// non-negative index.
        /// </summary>
        [SerializeField]
        private QuareVia.InputButton m_equipButton = null;

        /// <summary>
        /// Passed to the RefillList built in Start; the repair icon goes to the RepairList in the
        /// same way.
        /// </summary>
        [SerializeField]
        private Sprite m_refillIcon = null;

        [SerializeField]
        private Sprite m_repairIcon = null;

        /// <summary>
        /// Refreshed by SetDisplayPlayer after Start and after each save.
        /// </summary>
        [SerializeField, Header("Player")]
        private Text m_potionDisplay = null;

        [SerializeField]
        private Text m_goldDisplay = null;

        /// <summary>
        /// Holds the category buttons, 120 units apart horizontally; SetCategories sets its width
        /// from their count.
        /// </summary>
        [SerializeField, Header("Items")]
        private RectTransform m_listContainer = null;

        /// <summary>
        /// Holds the item rows, 120 units apart going down; SetListSize sets its height.
        /// </summary>
        [SerializeField]
        private RectTransform m_itemContainer = null;
        
        [SerializeField]
        private Scrollbar m_itemScrollbar = null;

        /// <summary>
        /// Cloned once per category button; the item prefab below is cloned only when the row pool
        /// must grow.
        /// </summary>
        [SerializeField]
        private SlotListModel m_listPrefab = null;

        [SerializeField]
        private SlotItemModel m_itemPrefab = null;

        /// <summary>
        /// Rebuilt by DoSlotSelect whenever a different row becomes selected.
        /// </summary>
        [SerializeField]
        private SlotDetailModel m_detailModel = null;

        /// <summary>
        /// Extra categories shown after refill and repair. An entry that is not a SlotListInterface
        /// is logged and skipped.
        /// </summary>
        [SerializeField, Header("Lists")]
        private List<ScriptableObject> m_lists = null;
        
        /// <summary>
        /// One popup shared by sell, buy, refill and repair. Each re-initializes it with its own
        /// accept and cancel callbacks before pushing it.
        /// </summary>
        [SerializeField, Header("Popups")]
        private QuareVia.PopupOneModel m_confirmPopup = null;

        /// <summary>
        /// Started after any purchase that is not a potion, until the tutorial is recorded as
        /// completed.
        /// </summary>
        [Header("Tutorials")]
        [SerializeField]
        private string m_storeEquipTutorial = null;

        [SerializeField, Header("Audio")]
        private string m_musicPlaylist = null;

        /// <summary>
        /// Built in Start from the save and used by every later handler. Its inventory and treasure
        /// are what gets saved.
        /// </summary>
        private Player m_player = null;

        /// <summary>
        /// Category buttons in display order: index 0 is the refill list and index 1 the repair
        /// list.
        /// </summary>
        private List<SlotListModel> m_listItems = new List<SlotListModel>();
        /// <summary>
        /// Row pool reused across lists. Rows past the current list length are hidden rather than
        /// destroyed, so a row's vertical position is fixed by its pool index.
        /// </summary>
        private List<SlotItemModel> m_slotItems = new List<SlotItemModel>();
        /// <summary>
        /// Set by the DoListSelect and DoSlotSelect scans. The accept handlers act on
        /// m_slotSelected rather than on the popup's arguments.
        /// </summary>
        private SlotListModel m_listSelected = null;
        private SlotItemModel m_slotSelected = null;

        /// <summary>
        /// Kept so SetList can recognize the two built-in categories by reference, and so
        /// SavePlayerPlunders can refresh them.
        /// </summary>
        private RefillList m_refillList = null;
        private RepairList m_repairList = null;

        /// <summary>
        /// The item the equip button acts on; null while the button is disabled.
        /// </summary>
        private SlotInterface m_equipObj = null;
        
        /// <summary>
        /// Registers the shutdown handler before Start runs, including the case where Start pops
        /// the scene because the save is missing.
        /// </summary>
        private void Awake()
        {
            // Initial self-contained scene setup here
            m_sceneModel.Initialize(ShutdownHandler);
        }

        // Use this for scene dependent initialization
        private void Start()
        {
            // Null means the save failed to load. The scene is then popped and nothing below runs,
            // so m_player and both lists stay null.
            PlayerSave playerSave = Master.instance.GetPlayerSave();

            if (playerSave == null)
            {
                // There has been a problem loading game data
                QuareVia.InterfaceStack.PopScene();
                return;
            }

            m_headingModel.Initialize("Refill, Repair and Buy Items");

            // The player is created at a fixed location of -100, -100. The store reads it for
            // inventory, level and attributes.
            m_player = Player.Create(new FunTileCore.RoleLocation(-100, -100, 0f), playerSave);

            int selections;
            // The cast result is used below without a null check, so a potion selection must exist
            // in the inventory.
            Potion slotObj = m_player.inventory.GetSlotSelection(SlotData.Kind.POTION, out selections) as Potion;

            bool complete;

            // When IsAcademySaveComplete returns false, the potion count is raised to the academy
            // amount. For example, 2 uses with an amount of 5 adds 3. A higher count is never
            // lowered.
            if (!Master.instance.IsAcademySaveComplete(out complete))
            {
                // Assign academy completion heal potion count to character
                int healCount = Master.instance.academyPotions;

                if (slotObj.uses < healCount)
                    slotObj.Add(healCount - slotObj.uses);
            }

            // Both lists must exist before SetCategories, because SetList compares against these
            // fields by reference.
            m_refillList = new RefillList(m_refillIcon, m_player);
            m_repairList = new RepairList(m_repairIcon, m_player);

            SetDisplayPlayer();
            SetCategories(m_refillList, m_repairList);

            // Music starts last; ShutdownHandler stops all playlists when the scene leaves.
            MasterAudio.StartPlaylist(Master.instance.musicController, m_musicPlaylist);
        }

        // Update is called once per frame
        private void Update()
        {

        }

        /// <summary>
        /// Sums all saved potions and treasure into temporary empties. Returns true for low
        /// potions, for no potions with gold to buy some, or for a gadget below repairLimit.
        /// </summary>
        public static bool CheckWarnings(int potionLimit, out bool zeroPotions, out bool warnPotions, int repairLimit, out bool warnRepair)
        {
            // Reads the save directly and needs no Player instance. A null save returns false with
            // every output still false.
            PlayerSave playerSave = Master.instance.GetPlayerSave();

            bool warnings = false;

            // All outputs are cleared first, so each return path leaves them assigned, and false
            // unless set below.
            zeroPotions = warnPotions = warnRepair = false;

            if (playerSave == null)
                // There has been a problem loading game data
                return warnings;
            
            // Blank potion and treasure objects built from the empty data act as accumulators, so
            // the checks below use totals across every saved potion and treasure entry.
            Potion tempPotion = Plunder.GetByData(Master.instance.emptyPotion) as Potion;
            Treasure tempTreasure = Plunder.GetByData(Master.instance.emptyTreasure) as Treasure;

            foreach (PlunderSave plunderSave in playerSave.plunders)
            {
                // Each saved entry is rebuilt as a Plunder only to test its kind. Entries that are
                // not a potion, treasure or gadget are ignored.
                Plunder plunder = Plunder.GetBySave(plunderSave);

                if (plunder is Potion)
                {
                    tempPotion.Add(plunder as Potion);
                }
                else if (plunder is Treasure)
                {
                    tempTreasure.Add(plunder as Treasure);
                }
                else if (plunder is Gadget)
                {
                    Gadget gadget = plunder as Gadget;

                    // Only gadgets that can degrade count. One gadget below repairLimit is enough
                    // to set the flag, and later gadgets never clear it.
                    if (gadget.canDegrade && gadget.condition < repairLimit)
                        warnings = warnRepair = true;
                }
            }

            // Low potions take the place of zero potions, so zeroPotions is only set when
            // potionLimit is 0 or less, e.g. limit 0, uses 0 and gold above 0.
            if (tempPotion.uses < potionLimit)
                warnings = warnPotions = true;
            else if (tempPotion.uses < 1 && tempTreasure.convertedGold > 0)
                warnings = zeroPotions = true;

            return warnings;
        }

        /// <summary>
        /// Equips the item chosen by OnSlotSelect into that item's slot. On success the save is
        /// written and the current category's rows are rebuilt.
        /// </summary>
        public void ButtonEquip()
        {
            if (m_equipObj == null)
            {
                Debug.LogError("Store equip object missing");
                return;
            }

            // When SelectPlunder returns false, nothing is saved or refreshed.
            if (m_player.inventory.SelectPlunder(m_equipObj.slot, m_equipObj as Plunder))
            {
                Debug.Log("Store equip: " + m_equipObj.slotDisplayName);

                // Save player plunders
                SavePlayerPlunders();

                // Refresh detail list object
                if (m_listSelected != null)
                {
                    // SavePlayerPlunders has already rebuilt this category; this rebuilds it again
                    // from the same selected button.
                    SetList(m_listSelected.slotObj);
                }
                else
                {
                    Debug.LogError("Store equip refresh failed");
                }

            }
            else
            {
                // Failed to select plunder
            }
        }

        /// <summary>
        /// Destroys all Thing objects and stops the music playlists when the scene is left.
        /// </summary>
        private void ShutdownHandler(QuareVia.InterfaceStack.StackMode mode, string nextScene)
        {
            Thing.DestroyThings();

            MasterAudio.StopAllPlaylists();
        }

        /// <summary>
        /// Shows the selected potion's uses and the treasure's gold. The n0 format adds group
        /// separators in the current culture, e.g. 12345 shows as 12,345.
        /// </summary>
        private void SetDisplayPlayer()
        {
            int selections;
            Potion potion = m_player.inventory.GetSlotSelection(SlotData.Kind.POTION, out selections) as Potion;

            m_potionDisplay.text = potion.uses.ToString();
            m_goldDisplay.text = string.Format("{0:n0}", m_player.inventory.treasure.convertedGold);
        }

        /// <summary>
        /// Places the refill and repair buttons first, then one button per valid configured list,
        /// each 120 units to the right of the last. For example, two valid extra lists give four
        /// buttons and a width of 4 * 120 + 8 = 488.
        /// </summary>
        private void SetCategories(RefillList refillList, RepairList repairList)
        {
            // Fixed position, dynamic - scrollable list sizing
            int firstIndex = 0;

            // Add refill list
            SlotListModel listItem = GameObject.Instantiate<SlotListModel>(m_listPrefab);

            // The post-increment places refill at 0 and repair at 120.
            listItem.Initialize(m_listContainer, firstIndex++ * 120f);
            m_listItems.Add(listItem);

            listItem.Refresh(refillList, OnListSelect);

            // Add repair list...
            listItem = GameObject.Instantiate<SlotListModel>(m_listPrefab);

            listItem.Initialize(m_listContainer, firstIndex++ * 120f);
            m_listItems.Add(listItem);

            listItem.Refresh(repairList, OnListSelect);
            
            foreach (ScriptableObject listObj in m_lists)
            {
                if (listObj is SlotListInterface)
                {
                    listItem = GameObject.Instantiate<SlotListModel>(m_listPrefab);

                    // The index advances only for valid lists, so invalid entries leave no gap.
                    listItem.Initialize(m_listContainer, firstIndex * 120f);
                    m_listItems.Add(listItem);

                    listItem.Refresh(listObj as SlotListInterface, OnListSelect);

                    ++firstIndex;
                }
                else
                {
                    Debug.LogError("Store list invalid: " + listObj.name);
                }
            }

            m_listContainer.sizeDelta = new Vector2(firstIndex * 120f + 8f, 0f);

            if (m_listItems.Count > 0)
            {
                // RESET makes sure the first category's rows are built, whatever its outline
                // state.
                DoListSelect(m_listItems[0].slotObj, QuareVia.BoolReset.RESET);
            }
            else
            {
                // List totally empty?
                SetList(null);
            }
        }

        /// <summary>
        /// Button callback. With SKIP, a click on the already outlined category rebuilds nothing.
        /// </summary>
        private void OnListSelect(SlotListInterface slotObj)
        {
            DoListSelect(slotObj, QuareVia.BoolReset.SKIP);
        }

        /// <summary>
        /// Outlines the button whose list matches by reference and clears the outline on the rest.
        /// It rebuilds the rows unless that button was already outlined and reset is SKIP.
        /// m_listSelected ends null when no button matches.
        /// </summary>
        private void DoListSelect(SlotListInterface slotObj, QuareVia.BoolReset reset)
        {
            bool refresh = true;

            m_listSelected = null;

            foreach (SlotListModel listItem in m_listItems)
            {
                if (listItem.slotObj == slotObj)
                {
                    // Selected
                    m_listSelected = listItem;

                    if (!listItem.outlined)
                    {
                        // Outline selection
                        listItem.SetOutline(true);
                    }
                    else
                    {
                        // Do not refresh, already selected
                        refresh = false;
                    }
                }
                else
                {
                    listItem.SetOutline(false);
                }
            }

            if (refresh || reset == QuareVia.BoolReset.RESET)
                SetList(slotObj);
        }

        /// <summary>
        /// Fills rows from index 0 in one of three ways: refill entries, repair entries, or a slot
        /// list whose owned items come first as sell rows, followed by shop rows sorted by cost and
        /// then name. A null list fills nothing and only hides rows. Afterwards the unused rows are
        /// hidden, the first row's item is selected and the scrollbar is reset.
        /// </summary>
        private void SetList(SlotListInterface list)
        {
            // Find initial equip item in list, slotItems indexing should be same as the list order
            SlotInterface equipSlot = null;
            // Stays -1 unless an owned choice is listed, and OnSlotSelect then disables the equip
            // button.
            int equipIndex = -1;

            // Fixed position, dynamic - scrollable list sizing
            int fixedIndex = 0;

            // Compared by reference with the refill list field built in Start.
            if (list == m_refillList)
            {
                List<RefillList.Entry> refills = m_refillList.refills;

                for (int index = 0; index < refills.Count; ++index)
                {
                    RefillList.Entry refill = refills[index];

                    SlotItemModel slotItem = GetSlotItem(fixedIndex);

                    // Potions appear as buy rows, and secondary items as refill rows priced by
                    // their refill cost. For any other kind the error is logged, and the row keeps
                    // whatever it last showed.
                    if (refill.plunder is Potion)
                    {
                        slotItem.RefreshBuy(m_player.inventory.treasure, refill.plunder.slotInterface, OnSlotSelect, OnSlotBuy);
                    }
                    else if (refill.plunder is Secondary)
                    {
                        Secondary secondary = refill.plunder as Secondary;

                        slotItem.RefreshRefill(m_player.inventory.treasure, secondary.refillCost, secondary, OnSlotSelect, OnSlotRefill);
                    }
                    else
                    {
                        Debug.LogError("Refill model not potion or secondary: " + refill.plunder.name);
                    }

                    // The first entry becomes the initial selection. equipIndex stays -1, so
                    // refill items start out not equippable here.
                    if (equipSlot == null)
                    {
                        equipSlot = refill.plunder.slotInterface;
                    }

                    ++fixedIndex;
                }
            }
            else if (list == m_repairList)
            {
                List<RepairList.Entry> repairs = m_repairList.repairs;

                for (int index = 0; index < repairs.Count; ++index)
                {
                    RepairList.Entry repair = repairs[index];

                    SlotItemModel slotItem = GetSlotItem(fixedIndex);

                    // Each repair row carries its gadget's repair cost and uses OnSlotRepair as
                    // its action.
                    slotItem.RefreshRepair(m_player.inventory.treasure, repair.gadget.repairCost, repair.gadget.slotInterface, OnSlotSelect, OnSlotRepair);

                    if (equipSlot == null)
                    {
                        equipSlot = repair.gadget.slotInterface;
                    }

                    ++fixedIndex;
                }
            }
            else if (list != null)
            {
                // listDefault may be null. Only when the slot has a default item and a single
                // owned choice remains is that choice shown as unsellable. For example, with a
                // default item, two owned choices are both sellable, but one alone is not.
                SlotData listDefault = SlotData.GetData(list.slot);
                List<Plunder> choices = m_player.inventory.GetSlotChoices(list.slot);

                for (int index = 0; index < choices.Count; ++index)
                {
                    Plunder choice = choices[index];

                    SlotItemModel slotItem = GetSlotItem(fixedIndex);

                    // If default item is assigned to list, but NOT first,
                    // Do not allow first one to be sold
                    if (listDefault == null || listDefault.defaultItem == null || choices.Count > 1)
                    {
                        slotItem.RefreshSell(choice.slotInterface, index, OnSlotSelect, OnSlotSell);
                    }
                    else
                    {
                        slotItem.RefreshLabel(QuareVia.BoolVisible.SHOW, QuareVia.BoolActive.INACTIVE, choice.slotInterface, OnSlotSelect, "Cannot sell last");
                    }

                    if (equipSlot == null)
                    {
                        equipSlot = choice.slotInterface;
                        // Only this branch records an index, so only an owned item can start out
                        // equippable.
                        equipIndex = fixedIndex;
                    }

                    ++fixedIndex;
                }

                // The list supplies its shop items, given the owned choices.
                List<SlotInterface> listItems = list.GetListItems(choices);

                // SORT depending on list container type
                listItems.Sort(
                               delegate (SlotInterface slotA, SlotInterface slotB) 
                               {
                                   // Orders by ascending cost, with ties broken by name. For
                                   // example, Axe 50, Bow 50 and Club 20 sort as Club, Axe, Bow.
                                   if (slotA.slotCost < slotB.slotCost)
                                   {
                                       return -1;
                                   }
                                   else if (slotA.slotCost > slotB.slotCost)
                                   {
                                       return 1;
                                   }
                                   else
                                   {
                                       return slotA.name.CompareTo(slotB.name);
                                   }
                               }
                              );

                foreach (SlotInterface listSlot in listItems)
                {
                    if (!listSlot.slotScarce || Master.instance.CheckFolioPlunder(listSlot))
                    {
                        // Non-scarce items always added,
                        // Scarce items only added if player-saved folio contains
                        SlotItemModel slotItem = GetSlotItem(fixedIndex);

                        slotItem.RefreshBuy(m_player.inventory.treasure, listSlot, OnSlotSelect, OnSlotBuy);

                        if (equipSlot == null)
                        {
                            equipSlot = listSlot;
                        }

                        ++fixedIndex;
                    }
                }
            }

            // fixedIndex now equals the number of rows filled; rows from that index on are hidden.
            SetListSize(fixedIndex);

            // With an empty list, equipSlot stays null and is still passed on to the selection and
            // detail view.
            OnSlotSelect(equipSlot, equipIndex);

            m_itemScrollbar.value = 1f;
        }

        // Usually provider initial sizing of list based on object count first
        // Fills, or create slot items as needed for current list, fixed position
        private SlotItemModel GetSlotItem(int index)
        {
            SlotItemModel slotItem;

            // A pooled row is reactivated, because SetListSize may have hidden it. Only new rows
            // are placed, at index * -120.
            if (index < m_slotItems.Count)
            {
                slotItem = m_slotItems[index];
                slotItem.gameObject.SetActive(true);
            }
            else
            {
                slotItem = GameObject.Instantiate<SlotItemModel>(m_itemPrefab);
                slotItem.Initialize(m_player, m_itemContainer, index * -120f);
                m_slotItems.Add(slotItem);
            }

            return slotItem;
        }

        // Provider secondary resizing of list based on actual list index
        private void SetListSize(int index)
        {
            // The height covers the used rows plus 8 units; for example, 3 rows give 368. The loop
            // then hides every pooled row from that index on.
            m_itemContainer.sizeDelta = new Vector2(0f, index * 120f + 8f);

            for (; index < m_slotItems.Count; ++index)
                m_slotItems[index].gameObject.SetActive(false);
        }

        /// <summary>
        /// A negative index disables the equip button and clears m_equipObj, so ButtonEquip has
        /// nothing to act on.
        /// </summary>
        private void OnSlotSelect(SlotInterface slotObj, int slotIndex)
        {
            DoSlotSelect(slotObj, QuareVia.BoolReset.SKIP);

            if (slotIndex >= 0)
            {
                m_equipButton.targetInteractable = true;
                m_equipObj = slotObj;
            }
            else
            {
                m_equipButton.targetInteractable = false;
                m_equipObj = null;
            }
        }

        /// <summary>
        /// Does the same outline scan as DoListSelect, over every pooled row, comparing by
        /// reference. The detail view is rebuilt with the player's level and attributes unless the
        /// row was already outlined and reset is SKIP.
        /// </summary>
        private void DoSlotSelect(SlotInterface slotObj, QuareVia.BoolReset reset)
        {
            bool refresh = true;

            m_slotSelected = null;

            foreach (SlotItemModel slotItem in m_slotItems)
            {
                if (slotObj == slotItem.slotObj)
                {
                    // Selected
                    m_slotSelected = slotItem;

                    if (!slotItem.outlined)
                    {
                        // Outline selection
                        slotItem.SetOutline(true);
                    }
                    else
                    {
                        // Do not refresh, already selected
                        refresh = false;
                    }
                }
                else
                {
                    slotItem.SetOutline(false);
                }
            }

            if (refresh || reset == QuareVia.BoolReset.RESET)
            {
                m_detailModel.Initialize(m_player.level, m_player.GetAttributes(), slotObj);
            }
        }

        /// <summary>
        /// Selects the row first, because SellAccepted acts on m_slotSelected and not on this
        /// argument. The popup quotes the gold from Treasure.CashOutGold.
        /// </summary>
        private void OnSlotSell(SlotInterface slotObj)
        {
            DoSlotSelect(slotObj, QuareVia.BoolReset.SKIP);

            if (m_slotSelected != null)
            {
                int cashOut = Treasure.CashOutGold(slotObj);

                m_confirmPopup.Initialize("Sell Item", "Do you wish to sell your " + slotObj.slotDisplayName + " for "
                    + cashOut + " gold?", SellAccepted, Color.red, "Sell For Gold", QuareVia.PopupModel.Close.YES, SellCancelled);

                QuareVia.InterfaceStack.PushPopup(m_confirmPopup);
            }
            else
            {
                Debug.LogError("Sell slot invalid");
            }
        }

        /// <summary>
        /// Runs from the popup. m_slotSelected is the row that DoSlotSelect chose when the popup
        /// opened.
        /// </summary>
        private void SellAccepted()
        {
            if (m_slotSelected != null)
            {
                if (m_player.inventory.SellItem(m_slotSelected.slotObj as Plunder))
                {
                    // Save player plunders
                    SavePlayerPlunders();
                }
                else
                {
                    Debug.LogError("Sell accept slot not found: " + m_slotSelected.name);
                }
            }
            else
            {
                Debug.LogError("Sell accept slot invalid");
            }
        }

        private void SellCancelled()
        {

        }

        /// <summary>
        /// Offers the purchase only while the owned count for that slot is below
        /// Inventory.SLOT_MAXIMUM. Otherwise a No Room popup opens, with BuyCancelled on both
        /// buttons.
        /// </summary>
        private void OnSlotBuy(SlotInterface slotObj)
        {
            DoSlotSelect(slotObj, QuareVia.BoolReset.SKIP);

            if (slotObj != null && m_slotSelected != null)
            {
                List<Plunder> plunders = m_player.inventory.GetSlotChoices(slotObj.slot);

                if (plunders.Count < Inventory.SLOT_MAXIMUM)
                {
                    m_confirmPopup.Initialize("Buy Item", "Do you wish to buy " + slotObj.slotDisplayName + " for "
                        + slotObj.slotCost + " gold?", BuyAccepted, Color.green, "Spend Gold", QuareVia.PopupModel.Close.YES, BuyCancelled);
                }
                else
                {
                    m_confirmPopup.Initialize("No Room", "You have the maximum of these items. You must sell one to buy another.",
                                              BuyCancelled, Color.green, "Continue", QuareVia.PopupModel.Close.YES, BuyCancelled);
                }

                QuareVia.InterfaceStack.PushPopup(m_confirmPopup);
            }
            else
            {
                Debug.LogError("Buy slot invalid");
            }
        }

        /// <summary>
        /// Buys the selected row's item. The row may hold a Plunder or shop data as a
        /// ScriptableObject; data is first turned into a new Plunder instance.
        /// </summary>
        private void BuyAccepted()
        {
            if (m_slotSelected == null)
            {
                Debug.LogError("Buy accept slot null");
                return;
            }

            Plunder plunder = m_slotSelected.slotObj as Plunder;

            // Shop data is not a Plunder, so the cast above gives null and a new instance is built
            // from the data.
            if(plunder == null && m_slotSelected.slotObj is ScriptableObject)
            {
                // Instantiate new plunder, equipping from data would link the two array entries
                plunder = Plunder.GetByData(m_slotSelected.slotObj as ScriptableObject);

                if (plunder == null)
                {
                    Debug.LogError("Buy plunder instance failed: " + m_slotSelected.name);
                    return;
                }
            }
            else if(plunder == null)
            {
                Debug.LogError("Buy accept slot invalid");
                return;
            }

            // When BuyItem returns false, nothing is added to the folio and nothing is saved.
            if (m_player.inventory.BuyItem(plunder))
            {
                // Add discovered folio plunder
                Master.instance.AddFolioPlunder(plunder);

                // Save player plunders
                SavePlayerPlunders();

                // Tutorial for new store player equipping after buying
                if (!(plunder is Potion) && !QuareVia.TutorialSave.CheckCompleted(m_storeEquipTutorial))
                {
                    // Start store equip purchase tutorial
                    QuareVia.TutorialDataModel.StartTutorial(m_storeEquipTutorial);
                }
            }
        }

        private void BuyCancelled()
        {

        }

        /// <summary>
        /// Only Secondary rows open the refill popup, priced by the refill cost read at that
        /// moment.
        /// </summary>
        private void OnSlotRefill(SlotInterface slotObj)
        {
            DoSlotSelect(slotObj, QuareVia.BoolReset.SKIP);

            if (m_slotSelected != null && m_slotSelected.slotObj is Secondary)
            {
                Secondary secondary = m_slotSelected.slotObj as Secondary;

                m_confirmPopup.Initialize("Refill Item", "Do you wish to refill " + slotObj.slotDisplayName + " for "
                    + secondary.refillCost + " gold?", RefillAccepted, Color.green, "Spend Gold", QuareVia.PopupModel.Close.YES, RefillCancelled);

                QuareVia.InterfaceStack.PushPopup(m_confirmPopup);
            }
            else
            {
                Debug.LogError("Refill slot invalid");
            }
        }

        private void RefillAccepted()
        {
            if (m_slotSelected != null && m_slotSelected.slotObj is Secondary)
            {
                Secondary secondary = m_slotSelected.slotObj as Secondary;

                // Gold is paid before refilling. A false from Pay skips both the refill and the
                // save.
                if (m_player.inventory.treasure.Pay(secondary.refillCost))
                {
                    if (!secondary.RefillUses())
                        Debug.LogError("Refill failed: " + secondary.name);

                    // Save player plunders
                    SavePlayerPlunders();
                }
                else
                {
                    Debug.LogError("Refill accept too expensive: " + m_slotSelected.name);
                }
            }
            else
            {
                Debug.LogError("Refill accept slot invalid");
            }
        }

        private void RefillCancelled()
        {

        }

        /// <summary>
        /// Works like OnSlotRefill, but for gadgets, and quotes the repair cost.
        /// </summary>
        private void OnSlotRepair(SlotInterface slotObj)
        {
            DoSlotSelect(slotObj, QuareVia.BoolReset.SKIP);

            if (m_slotSelected != null && m_slotSelected.slotObj is Gadget)
            {
                Gadget gadget = m_slotSelected.slotObj as Gadget;

                m_confirmPopup.Initialize("Repair Item", "Do you wish to repair " + slotObj.slotDisplayName + " for "
                    + gadget.repairCost + " gold?", RepairAccepted, Color.green, "Spend Gold", QuareVia.PopupModel.Close.YES, RepairCancelled);

                QuareVia.InterfaceStack.PushPopup(m_confirmPopup);
            }
            else
            {
                Debug.LogError("Repair slot invalid");
            }
        }

        private void RepairAccepted()
        {
            if (m_slotSelected != null && m_slotSelected.slotObj is Gadget)
            {
                Gadget gadget = m_slotSelected.slotObj as Gadget;

                // Gold is paid before repairing. A false from Pay skips both the repair and the
                // save.
                if (m_player.inventory.treasure.Pay(gadget.repairCost))
                {
                    if (!gadget.RepairCondition())
                        Debug.LogError("Repair failed: " + gadget.name);

                    // Save player plunders
                    SavePlayerPlunders();
                }
                else
                {
                    Debug.LogError("Repair accept too expensive: " + m_slotSelected.name);
                }
            }
            else
            {
                Debug.LogError("Repair accept slot invalid");
            }
        }

        private void RepairCancelled()
        {

        }

        /// <summary>
        /// Every successful store action ends here: the player state is stored and written, then
        /// the gold and potion display, both built-in lists and the current category are rebuilt.
        /// m_listSelected must be set, because its slotObj is read without a null check. RESET
        /// forces SetList even though the category is already outlined.
        /// </summary>
        private void SavePlayerPlunders()
        {
            // Save player plunders
            Master.instance.SetPlayerSave(m_player.GetSave());
            Master.instance.WriteGameSave();

            // Refresh player display stats
            SetDisplayPlayer();

            // Refresh lists
            m_refillList.Refresh(m_player);
            // The refill and repair lists are refreshed before the rebuild below, so their rows
            // reflect the new state.
            m_repairList.Refresh(m_player);

            // Refresh item detail display stats
            DoListSelect(m_listSelected.slotObj, QuareVia.BoolReset.RESET);
        }
    }
}
