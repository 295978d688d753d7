/*
 * Shows a folio of monsters. Start places the model rig in the world under a UI marker and fills a
 * scrolling list from m_list, sorted by experience then name. Rows are pooled, and the first
 * monster is selected. Selecting a row outlines it and rebuilds the monster model on the rig and
 * the detail panel. Scarce monsters that have no folio save appear as a black silhouette with an
 * unknown marker and no details. Music starts on Start and all playlists stop on shutdown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using QuareVia;

namespace Dungeon
{
    public class MonsterScene : MonoBehaviour
    {

        [Header("UI")]
        [SerializeField] private Camera m_menuCamera;
        [SerializeField] private SceneModel m_sceneModel;
        [SerializeField] private SceneHeadingModel m_headingModel;
        [Header("Items")]
        [SerializeField] private RectTransform m_itemContainer;
        [SerializeField] private Scrollbar m_itemScrollbar;
        [SerializeField] private MonsterItemModel m_itemPrefab;
        [SerializeField] private SlotDetailModel m_detailModel;
        [SerializeField] private RectTransform m_unknownObject;
        [SerializeField] private GameObject m_rigObject;
        [Header("Lists")]
        [SerializeField] private ScriptableObject m_list;

        [Header("Audio")]
        [SerializeField] private string m_musicPlaylist;

        /// <summary>
        /// Pool of rows. Rows past the current count are hidden, not destroyed.
        /// </summary>
        private List<MonsterItemModel> m_monsterItems = new List<MonsterItemModel>();
        /// <summary>
        /// The monster model currently on the rig, or null. It is replaced when the selection
        /// changes.
        /// </summary>
        private AnimationModel m_animationModel;


        private void Awake()
        {
            m_sceneModel.Initialize(ShutdownHandler);
        }

        private void Start()
        {
            m_headingModel.Initialize("Monster Encounter Folio");
            // The marker's position is taken as a screen point and converted through the menu
            // camera, with z set to 0 so the rig lies on the z = 0 plane.
            Vector3 uiLocation = m_unknownObject.position;
            Vector3 worldLocation = m_menuCamera.ScreenToWorldPoint(uiLocation);
            worldLocation.z = 0f;
            m_rigObject.transform.position = worldLocation;
            // A list asset that is not a MonsterListInterface becomes null here, which gives an
            // empty list.
            SetList(m_list as MonsterListInterface);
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

        private void SetList(MonsterListInterface list)
        {
            MonsterInterface selectMonster = null;
            int index = 0;
            if (list != null) {
                List<MonsterInterface> monsters = list.GetListItems();
                // Sorts by ascending experience, with ties broken by name, so the first row, which
                // gets selected, is the lowest-experience monster.
                monsters.Sort((itemA, itemB) => {
                    if (itemA == null) {
                        throw new ArgumentNullException("slotA");
                    }
                    if (itemA.data.experience < itemB.data.experience) {
                        return -1;
                    }
                    if (itemA.data.experience > itemB.data.experience) {
                        return 1;
                    }
                    return itemA.name.CompareTo(itemB.name);
                });
                foreach (MonsterInterface monster in monsters) {
                    MonsterItemModel slotModel = GetMonsterItem(index);
                    // A monster seen in the folio, or one that is not scarce, shows its row. A
                    // scarce monster not yet seen stays hidden and is labelled Rare.
                    if (Master.instance.CheckFolioMonster(monster)) {
                        slotModel.RefreshLabel(BoolVisible.SHOW, monster, OnSlotSelect, "Seen", monster.data.experience);
                    } else if (!monster.scarce) {
                        slotModel.RefreshLabel(BoolVisible.SHOW, monster, OnSlotSelect, "Common", monster.data.experience);
                    } else {
                        slotModel.RefreshLabel(BoolVisible.HIDE, monster, OnSlotSelect, "Rare", monster.data.experience);
                    }
                    if (selectMonster == null) {
                        selectMonster = monster;
                    }
                    index++;
                }
            }
            SetListSize(index);
            // With an empty list this passes null, which only clears the outlines.
            OnSlotSelect(selectMonster);
            m_itemScrollbar.value = 1f;
        }
        
        private MonsterItemModel GetMonsterItem(int index)
        {
            MonsterItemModel monsterItem;
            if (index < m_monsterItems.Count) {
                monsterItem = m_monsterItems[index];
                monsterItem.gameObject.SetActive(true);
            } else {
                monsterItem = GameObject.Instantiate(m_itemPrefab);
                // New rows are placed 120 units apart going down, so the fourth row (index 3) sits
                // at -360.
                monsterItem.Initialize(m_itemContainer, index * -120f);
                m_monsterItems.Add(monsterItem);
            }
            return monsterItem;
        }

        private void SetListSize(int index)
        {
            // Height fits the rows plus an 8-unit margin, so 5 rows give 608. Pooled rows from
            // this count up are hidden.
            m_itemContainer.sizeDelta = new Vector2(0f, index * 120f + 8f);
            for (; index < m_monsterItems.Count; index++) {
                m_monsterItems[index].gameObject.SetActive(false);
            }
        }

        private void OnSlotSelect(MonsterInterface monster)
        {
            DoSlotSelect(monster, BoolReset.SKIP);
        }
        
        private void DoSlotSelect(MonsterInterface monster, BoolReset reset)
        {
            // Stays true unless the chosen row was already outlined. Picking the current monster
            // again therefore does not rebuild the model unless reset is RESET.
            bool anyReset = true;
            foreach (MonsterItemModel slotModel in m_monsterItems) {
                if (monster == slotModel.monster) {
                    if (!slotModel.outlined) {
                        slotModel.SetOutline(true);
                    } else {
                        anyReset = false;
                    }
                } else {
                    slotModel.SetOutline(false);
                }
            }
            if (monster != null && (anyReset || reset == BoolReset.RESET)) {
                if (m_animationModel != null) {
                    // Destroyed at once rather than at the end of the frame, so the old model is
                    // gone before the new one goes on the rig.
                    DestroyImmediate(m_animationModel.gameObject);
                    m_animationModel = null;
                }
                m_animationModel = monster.InstantiateModel();
                if (m_animationModel != null) {
                    m_animationModel.transform.parent = m_rigObject.transform;
                    m_animationModel.transform.localPosition = Vector3.zero;
                    // Position is local to the rig, rotation is reset in world space, and scale
                    // applies the monster's data.scale to x and y only.
                    m_animationModel.transform.eulerAngles = Vector3.zero;
                    m_animationModel.transform.localScale = new Vector3(monster.data.scale, monster.data.scale, 1f);
                    m_animationModel.Initialize(HandleAnimationEvent);
                }
                MonsterFolioSave folioSave = Master.instance.GetFolioMonster(monster);
                // Details show for common monsters or ones with a folio save. Otherwise the model
                // is blacked out and the unknown marker is shown.
                if (!monster.scarce || folioSave != null) {
                    if (m_animationModel != null) {
                        m_animationModel.SetColor(Color.white);
                    }
                    m_unknownObject.gameObject.SetActive(false);
                    m_detailModel.Initialize(monster, folioSave);
                } else {
                    if (m_animationModel != null) {
                        m_animationModel.SetColor(Color.black);
                    }
                    m_unknownObject.gameObject.SetActive(true);
                    SlotDetail detailUnknown = new SlotDetail("UNKNOWN NAME");
                    detailUnknown.SetParagraph("No information", Color.white);
                    m_detailModel.Initialize(detailUnknown.text);
                }
            }
        }

        private void HandleAnimationEvent(string eventName)
        {
            if (eventName == AnimationModel.STEP_EVENT) {
            } else if (eventName == AnimationModel.ATTACK_START_EVENT || eventName == AnimationModel.ATTACK_PEAK_EVENT || eventName == AnimationModel.ATTACK_END_EVENT) {
            }
        }

    }

}
