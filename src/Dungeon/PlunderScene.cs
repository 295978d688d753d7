/*
 * Shows a folio of plunder by category. Each valid list asset becomes a category tile in a
 * horizontal strip. Choosing a tile fills a vertical, pooled list of its items, sorted by cost
 * then name. The first category is chosen with a forced reset so its items are built at start.
 * Choosing an item outlines it and fills the detail panel, except for scarce items not yet owned,
 * which show an unknown entry. Music starts on Start and all playlists stop on shutdown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using QuareVia;

namespace Dungeon
{
    public class PlunderScene : MonoBehaviour
    {

        [Header("UI")]
        [SerializeField] private SceneModel m_sceneModel;
        [SerializeField] private SceneHeadingModel m_headingModel;
        [Header("Items")]
        [SerializeField] private RectTransform m_listContainer;
        [SerializeField] private RectTransform m_itemContainer;
        [SerializeField] private Scrollbar m_itemScrollbar;
        [SerializeField] private SlotListModel m_listPrefab;
        [SerializeField] private SlotItemModel m_itemPrefab;
        [SerializeField] private SlotDetailModel m_detailModel;
        [Header("Lists")]
        [SerializeField] private List<ScriptableObject> m_lists;

        [Header("Audio")]
        [SerializeField] private string m_musicPlaylist;

        /// <summary>
        /// Category tiles are made once in SetCategories. Item rows are pooled and reused when
        /// another category is chosen.
        /// </summary>
        private List<SlotListModel> m_listItems = new List<SlotListModel>();
        private List<SlotItemModel> m_slotItems = new List<SlotItemModel>();

        private void Awake()
        {
            m_sceneModel.Initialize(ShutdownHandler);
        }

        private void Start()
        {
            m_headingModel.Initialize("Identifed Plunder Folio");
            SetCategories();
            MasterAudio.StartPlaylist(Master.instance.musicController, m_musicPlaylist);
        }
        
        private void Update()
        {
            if (InterfaceStack.inTransition) {
                return;
            }
        }
        
        private void ShutdownHandler(InterfaceStack.StackMode mode, string nextScene)
        {
            MasterAudio.StopAllPlaylists();
        }

        private void SetCategories()
        {
            int index = 0;
            // Assets that do not implement SlotListInterface are logged and skipped without using
            // an index, so the tiles leave no gap.
            foreach (ScriptableObject slotList in m_lists) {
                if (slotList is SlotListInterface) {
                    SlotListModel listModel = GameObject.Instantiate(m_listPrefab);
                    // Tiles go 120 units apart to the right, so three valid lists give a strip 368
                    // wide.
                    listModel.Initialize(m_listContainer, index * 120f);
                    m_listItems.Add(listModel);
                    listModel.Refresh(slotList as SlotListInterface, OnListSelect);
                    index++;
                } else {
                    Debug.LogError("Plunder list invalid: " + slotList.name);
                }
            }
            m_listContainer.sizeDelta = new Vector2(index * 120f + 8f, 0f);
            if (m_listItems.Count > 0) {
                // RESET builds the first category's items even if its tile was already outlined.
                // With no categories, the item list is emptied.
                DoListSelect(m_listItems[0].slotObj, BoolReset.RESET);
            } else {
                SetList(null);
            }
        }

        private void OnListSelect(SlotListInterface slotObj)
        {
            DoListSelect(slotObj, BoolReset.SKIP);
        }
        
        private void DoListSelect(SlotListInterface slotObj, BoolReset reset)
        {
            // Stays true unless the chosen tile was already outlined, so clicking the current
            // category does not rebuild its items.
            bool anyReset = true;
            foreach (SlotListModel listModel in m_listItems) {
                if (slotObj == listModel.slotObj) {
                    if (!listModel.outlined) {
                        listModel.SetOutline(true);
                    } else {
                        anyReset = false;
                    }
                } else {
                    listModel.SetOutline(false);
                }
            }
            if (anyReset || reset == BoolReset.RESET) {
                SetList(slotObj);
            }
        }

        private void SetList(SlotListInterface list)
        {
            SlotInterface selectSlot = null;
            int selectIndex = -1;
            int index = 0;
            if (list != null) {
                // GetListItems is called with null, and the list it returns is sorted in place.
                List<SlotInterface> slotObjs = list.GetListItems(null);
                // Sorts by ascending slotCost, with ties broken by a culture-aware name
                // comparison.
                slotObjs.Sort((slotA, slotB) => {
                    if (slotA.slotCost < slotB.slotCost) {
                        return -1;
                    }
                    if (slotA.slotCost > slotB.slotCost) {
                        return 1;
                    }
                    return slotA.name.CompareTo(slotB.name);
                });
                foreach (SlotInterface slotObj in slotObjs) {
                    SlotItemModel itemModel = GetSlotItem(index);
                    // An item owned in the folio, or one that is not scarce, shows its row. A
                    // scarce item not yet owned is hidden and labelled Rare.
                    if (Master.instance.CheckFolioPlunder(slotObj)) {
                        itemModel.RefreshLabel(BoolVisible.SHOW, BoolActive.ACTIVE, slotObj, OnSlotSelect, "Owned");
                    } else if (!slotObj.slotScarce) {
                        itemModel.RefreshLabel(BoolVisible.SHOW, BoolActive.ACTIVE, slotObj, OnSlotSelect, "Common");
                    } else {
                        itemModel.RefreshLabel(BoolVisible.HIDE, BoolActive.ACTIVE, slotObj, OnSlotSelect, "Rare");
                    }
                    // The first slot after sorting is selected, even when its row is a hidden Rare
                    // one.
                    if (selectSlot == null) {
                        selectSlot = slotObj;
                        selectIndex = index;
                    }
                    index++;
                }
            }
            SetListSize(index);
            // With an empty list this passes null, which only clears the outlines.
            OnSlotSelect(selectSlot, selectIndex);
            m_itemScrollbar.value = 1f;
        }
        
        private SlotItemModel GetSlotItem(int index)
        {
            SlotItemModel itemModel;
            if (index < m_slotItems.Count) {
                itemModel = m_slotItems[index];
                itemModel.gameObject.SetActive(true);
            } else {
                itemModel = GameObject.Instantiate(m_itemPrefab);
                // New rows sit 120 units apart going down, so index 2 is at -240.
                itemModel.Initialize(null, m_itemContainer, index * -120f);
                m_slotItems.Add(itemModel);
            }
            return itemModel;
        }

        private void SetListSize(int index)
        {
            // Height covers the rows plus an 8-unit margin. Rows from this count up are hidden,
            // not destroyed.
            m_itemContainer.sizeDelta = new Vector2(0f, index * 120f + 8f);
            for (; index < m_slotItems.Count; index++) {
                m_slotItems[index].gameObject.SetActive(false);
            }
        }

        private void OnSlotSelect(SlotInterface slotObj, int slotIndex)
        {
            DoSlotSelect(slotObj, BoolReset.SKIP);
        }
        
        private void DoSlotSelect(SlotInterface slotObj, BoolReset reset)
        {
            bool anyReset = true;
            foreach (SlotItemModel slotModel in m_slotItems) {
                if (slotObj == slotModel.slotObj) {
                    if (!slotModel.outlined) {
                        slotModel.SetOutline(true);
                    } else {
                        anyReset = false;
                    }
                } else {
                    slotModel.SetOutline(false);
                }
            }
            // Rebuilds the detail panel only when the selection changed or reset is RESET, and
            // never for null.
            if (slotObj != null && (anyReset || reset == BoolReset.RESET)) {
                // Full details need the item to be common or already owned. A scarce unowned item
                // shows an unknown name and no information.
                if (!slotObj.slotScarce || Master.instance.CheckFolioPlunder(slotObj)) {
                    m_detailModel.Initialize(0, null, slotObj);
                } else {
                    SlotDetail detailUnknown = new SlotDetail("UNKNOWN NAME");
                    detailUnknown.SetParagraph("No information", Color.white);
                    m_detailModel.Initialize(detailUnknown.text);
                }
            }
        }

    }

}
