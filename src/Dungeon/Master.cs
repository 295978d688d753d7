/*
 * Keeps shared configuration and save state alive across scenes as one static instance. It exposes
 * the inspector-set tuning values, sprites, scene names and audio names through read-only
 * properties. After Start registers the instance, the first Update launches a coroutine that loads
 * data, sets up factories and pools, and reads the folio and tutorial saves, one step per frame;
 * only then does the class report itself initialized. Two per-vocation game saves sit in separate
 * slots, and one of them becomes the active save that the player, map, academy and dungeon-star
 * accessors read and write. Saves and the folio are XML files under the persistent data path, and
 * a file that fails to parse is deleted on load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using SpriteCache = QuareVia.SpriteCache;
using Int2 = QuareVia.Int2;
using TutorialSave = QuareVia.TutorialSave;
using XmlHelper = QuareVia.XmlHelper;
using FileHelper = QuareVia.FileHelper;
using ContainerPool = QuareVia.ContainerCache.ContainerPool;
using SpritePool = QuareVia.SpriteCache.SpritePool;

namespace Dungeon
{
	public class Master : MonoBehaviour
	{
		[Header("Tuning")]
		[SerializeField] private int m_hitPointScale;
		[SerializeField] private int m_boostCostScale;
		/// <summary>
		/// Exposed publicly as showRange, not under its own name.
		/// </summary>
		[SerializeField] private int m_activeRange;

		[Header("Characters")]
		[SerializeField] private LineageData m_playerLineage;
		[SerializeField] private VocationData m_playerFighter;
		[SerializeField] private VocationData m_playerWizard;
		[SerializeField] private List<TraitTune> m_baseTunes;
		[SerializeField] private BipedModel m_playerModel;

		[Header("Inventory")]
		[SerializeField] private PotionData m_emptyPotion;
		[SerializeField] private TreasureData m_emptyTreasure;
		[SerializeField] private int m_academyPotions;

		[Header("Sprites")]
		[SerializeField] private Sprite m_targetSprite;
		[SerializeField] private Sprite m_statBackSprite;
		[SerializeField] private Sprite m_statBarSprite;
		[SerializeField] private Sprite m_coinSprite;
		[SerializeField] private Sprite m_gemSprite;
		[SerializeField] private Sprite m_nestRatSprite;
		[SerializeField] private Sprite m_nestSpiderActiveSprite;
		[SerializeField] private Sprite m_nestSpiderInactiveSprite;
		[SerializeField] private Sprite m_mapStarOffSprite;
		[SerializeField] private Sprite m_mapStarOnSprite;

		[Header("Scenes")]
		[SerializeField] private string m_settingScene;
		[SerializeField] private string m_storeScene;
		[SerializeField] private string m_gameScene;
		[SerializeField] private string m_academyMapScene;
		[SerializeField] private string m_defaultMapScene;
		/// <summary>
		/// GetDungeonDoors matches entries by their levelMin, so list order only matters when two
		/// entries share a levelMin; in that case the earlier entry wins.
		/// </summary>
		[SerializeField] private List<DungeonDoors> m_dungeonDoorSprites;

		[Header("Audio")]
		[SerializeField] private string m_uiBus;
		[SerializeField] private string m_soundBus;
		[SerializeField] private string m_ambientController;
		[SerializeField] private string m_combatController;
		[SerializeField] private string m_musicController;
		[SerializeField] private string m_testSound;
		[SerializeField] private string m_titlePlaylist;
		[SerializeField] private string m_graduationPlaylist;
		[SerializeField] private string m_ambientPlaylist;
		[SerializeField] private string m_combatPlaylist;

		[Header("Prefabs")]
		[SerializeField] private GameObject m_hitPrefab;

		/// <summary>
		/// Set once Update has started the initialization coroutine, so the coroutine starts only
		/// one time.
		/// </summary>
		private bool m_initializing;

		/// <summary>
		/// Becomes true only after the last step of InitializationRoutine and is read through the
		/// static initialized property.
		/// </summary>
		private bool m_initialized;

		/// <summary>
		/// Per-vocation slots filled by LoadGameSaves or CreateGameSave. m_gameSave points at one
		/// of them or at a newly created save, and every player, map, academy and dungeon accessor
		/// goes through it.
		/// </summary>
		private GameSave m_fighterSave;
		private GameSave m_wizardSave;
		private GameSave m_gameSave;

		/// <summary>
		/// Created lazily by the first folio add or update when none was loaded. The check and get
		/// methods return false or null instead of creating it.
		/// </summary>
		private FolioSave m_folioSave;

		private static Master s_instance = null;

		public static bool initialized { get { return s_instance != null && s_instance.m_initialized; } }

		public static Master instance { get { return s_instance; } }

		public int hitPointScale { get { return m_hitPointScale; } }
		public int boostCostScale { get { return m_boostCostScale; } }
		public int showRange { get { return m_activeRange; } }

		public GameSave gameSave { get { return m_gameSave; } }

		public LineageData playerLineage { get { return m_playerLineage; } }
		public VocationData playerFighter { get { return m_playerFighter; } }
		public VocationData playerWizard { get { return m_playerWizard; } }
		public IEnumerable<TraitTune> playerTunes { get { return m_baseTunes; } }
		public BipedModel playerModel { get { return m_playerModel; } }

		public PotionData emptyPotion { get { return m_emptyPotion; } }
		public TreasureData emptyTreasure { get { return m_emptyTreasure; } }
		public int academyPotions { get { return m_academyPotions; } }

		public Sprite targetSprite { get { return m_targetSprite; } }
		public Sprite statBackSprite { get { return m_statBackSprite; } }
		public Sprite statBarSprite { get { return m_statBarSprite; } }
		public Sprite coinSprite { get { return m_coinSprite; } }
		public Sprite gemSprite { get { return m_gemSprite; } }
		public Sprite nestRatSprite { get { return m_nestRatSprite; } }
		public Sprite nestSpiderActiveSprite { get { return m_nestSpiderActiveSprite; } }
		public Sprite nestSpiderInactiveSprite { get { return m_nestSpiderInactiveSprite; } }
		public Sprite mapStarOffSprite { get { return m_mapStarOffSprite; } }
		public Sprite mapStarOnSprite { get { return m_mapStarOnSprite; } }

		public string settingScene { get { return m_settingScene; } }
		public string storeScene { get { return m_storeScene; } }
		public string gameScene { get { return m_gameScene; } }

		public string uiBus { get { return m_uiBus; } }
		public string soundBus { get { return m_soundBus; } }
		public string ambientController { get { return m_ambientController; } }
		public string combatController { get { return m_combatController; } }
		public string musicController { get { return m_musicController; } }
		public string testSound { get { return m_testSound; } }
		public string titlePlaylist { get { return m_titlePlaylist; } }
		public string graduationPlaylist { get { return m_graduationPlaylist; } }
		public string ambientPlaylist { get { return m_ambientPlaylist; } }
		public string combatPlaylist { get { return m_combatPlaylist; } }

		public GameObject hitPrefab { get { return m_hitPrefab; } }

		private void Start()
		{
			// Keeps this object, and with it the loaded data and saves, across scene loads.
			DontDestroyOnLoad(this);

			Cursor.visible = false;

			m_initializing = false;
			m_initialized = false;

			s_instance = this;
		}

		private void Update()
		{
			if(s_instance == null) return;

			if(!m_initializing)
			{
				m_initializing = true;

				// The coroutine is started by its name string, so renaming InitializationRoutine
				// breaks this call without a compile error.
				StartCoroutine("InitializationRoutine");
			}
		}

		public Sprite GetDungeonOpenSprite(int levelMin)
		{
			DungeonDoors doors = GetDungeonDoors(levelMin);

			return doors.openSprite;
		}

		public Sprite GetDungeonClosedSprite(int levelMin)
		{
			DungeonDoors doors = GetDungeonDoors(levelMin);

			return doors.closedSprite;
		}

		/// <summary>
		/// Builds a new save that starts on the default map, makes it the active save, and stores
		/// it in the slot matching the vocation. A vocation that is neither fighter nor wizard only
		/// logs an error: the save stays active but sits in no slot, so SetGameSave cannot reselect
		/// it. Nothing is written to disk until WriteGameSave runs.
		/// </summary>
		public void CreateGameSave(string name, int level, LineageData lineage, VocationData vocation, BipedModel.Sex sex, BipedModel.Hand hand, int gold)
		{
			m_gameSave = GameSave.Create(name, level, lineage, vocation, sex, hand, gold, m_defaultMapScene);

			if(m_gameSave != null)
			{
				if(vocation == m_playerFighter)
				{
					m_fighterSave = m_gameSave;
				}
				else if(vocation == m_playerWizard)
				{
					m_wizardSave = m_gameSave;
				}
				else
				{
					Debug.LogError("Create save vocation invalid: " + vocation.name);
				}
			}
		}

		/// <summary>
		/// Replaces both slots from disk, and a missing or unreadable file leaves its slot null.
		/// The active save is not changed, so call SetGameSave afterwards.
		/// </summary>
		public void LoadGameSaves()
		{
			m_fighterSave = LoadSave(m_playerFighter);
			m_wizardSave = LoadSave(m_playerWizard);
		}

		/// <summary>
		/// Returns the slot without making it active. Null means there is no save, or that the
		/// vocation was null or unknown; the last two cases are logged.
		/// </summary>
		public GameSave GetVocationSave(VocationData vocation)
		{
			if(vocation == null)
			{
				Debug.LogError("Get save vocation missing");
			}
			else
			{
				if(vocation == m_playerFighter) return m_fighterSave;
				if(vocation == m_playerWizard) return m_wizardSave;

				Debug.LogError("Get save vocation invalid: " + vocation.name);
			}

			return null;
		}

		/// <summary>
		/// Makes the vocation's slot active and returns true. If the vocation is null, unknown, or
		/// has no save yet, it logs, returns false and leaves the active save unchanged.
		/// </summary>
		public bool SetGameSave(VocationData vocation)
		{
			if(vocation == null)
			{
				Debug.LogError("Set save vocation missing");
			}
			else
			{
				if(vocation == m_playerFighter && m_fighterSave != null)
				{
					m_gameSave = m_fighterSave;

					return true;
				}

				if(vocation == m_playerWizard && m_wizardSave != null)
				{
					m_gameSave = m_wizardSave;

					return true;
				}

				Debug.LogError("Set save vocation empty: " + vocation.name);
			}

			return false;
		}

		public PlayerSave GetPlayerSave()
		{
			if(m_gameSave != null && m_gameSave.player != null) return m_gameSave.player;

			Debug.LogError("Get player save missing");

			return null;
		}

		/// <summary>
		/// Replaces the player record in memory only; a null player or a missing active save is
		/// logged and ignored.
		/// </summary>
		public void SetPlayerSave(PlayerSave player)
		{
			if(m_gameSave != null && player != null)
			{
				m_gameSave.player = player;
			}
			else
			{
				Debug.LogError("Set player save missing");
			}
		}

		public string GetPlayerName()
		{
			if(m_gameSave != null && m_gameSave.player != null) return m_gameSave.player.playerName;

			Debug.LogError("Get player name save missing");

			return "Hobart the Loser";
		}

		/// <summary>
		/// hasDiploma is always assigned: it comes from the save when one is active, and is
		/// otherwise false alongside a false result.
		/// </summary>
		public bool IsAcademySaveComplete(out bool hasDiploma)
		{
			if(m_gameSave != null)
			{
				return m_gameSave.IsAcademyComplete(out hasDiploma);
			}

			Debug.LogError("Academy complete save missing");
			hasDiploma = false;
			return false;
		}

		public void HandOutDiploma()
		{
			if(m_gameSave != null)
			{
				m_gameSave.HandOutDiploma();
			}
			else
			{
				Debug.LogError("Academy diploma save missing");
			}
		}

		/// <summary>
		/// Returns the academy map until the academy is complete and the diploma has been handed
		/// out. After that it returns the saved last map, or the default map when none is recorded.
		/// For example, a finished academy without a diploma, or no active save at all, still
		/// yields the academy map.
		/// </summary>
		public string GetLastMapSave()
		{
			if(!IsAcademySaveComplete(out bool hasDiploma) || !hasDiploma)
			{
				return m_academyMapScene;
			}

			if(m_gameSave != null && !string.IsNullOrEmpty(m_gameSave.lastMap))
			{
				return m_gameSave.lastMap;
			}

			Debug.LogError("Get last map save missing");

			return m_defaultMapScene;
		}

		/// <summary>
		/// A null or empty name is rejected with a log, so a blank value never overwrites the
		/// stored map.
		/// </summary>
		public void SetLastMapSave(string lastMap)
		{
			if(m_gameSave != null && !string.IsNullOrEmpty(lastMap))
			{
				m_gameSave.lastMap = lastMap;
			}
			else
			{
				Debug.LogError("Set last map save missing");
			}
		}

		public int GetDungeonStars(string location)
		{
			if(m_gameSave != null)
			{
				return m_gameSave.GetDungeonStars(location);
			}

			Debug.LogError("Get dungeon save missing");
			return 0;
		}

		public void UpdateDungeonSave(string location, int stars)
		{
			if(m_gameSave != null)
			{
				m_gameSave.UpdateDungeonStars(location, stars);
			}
			else
			{
				Debug.LogError("Update dungeon save missing");
			}
		}

		public void WriteGameSave()
		{
			WriteGameSave(m_gameSave);
		}

		/// <summary>
		/// Writes the save as the root element of a new XML document to the path that SavePath
		/// builds from the player's vocation string. Any exception from building or saving,
		/// including a null path, is logged and not rethrown.
		/// </summary>
		public void WriteGameSave(GameSave save)
		{
			if(save != null)
			{
				string path = SavePath(save.player.vocation);

				try
				{
					XmlDocument doc = new XmlDocument();

					doc.AppendChild(save.GetXml(doc));

					doc.Save(path);
				}
				catch(Exception exception)
				{
					Debug.LogError("Serialize save exception: " + exception.Message);
					Debug.LogException(exception);
				}
			}
			else
			{
				Debug.LogError("Write game save missing");
			}
		}

		/// <summary>
		/// Drops only the active reference; the fighter and wizard slots keep their saves.
		/// </summary>
		public void ClearGameSave()
		{
			m_gameSave = null;
		}

		/// <summary>
		/// Creates an empty folio on first use and returns what FolioSave.AddPlunder reports.
		/// Changes stay in memory until WriteFolioSave.
		/// </summary>
		public bool AddFolioPlunder(Plunder plunder)
		{
			if(m_folioSave == null) m_folioSave = new FolioSave();

			return m_folioSave.AddPlunder(plunder);
		}

		public bool CheckFolioPlunder(SlotInterface plunder)
		{
			return m_folioSave != null && m_folioSave.CheckPlunder(plunder);
		}

		public bool UpdateFolioMonster(MonsterInterface monster, FolioSave.MonsterUpdate action)
		{
			if(m_folioSave == null) m_folioSave = new FolioSave();

			return m_folioSave.UpdateMonster(monster, action);
		}

		public MonsterFolioSave GetFolioMonster(MonsterInterface monster)
		{
			return m_folioSave != null ? m_folioSave.GetMonster(monster) : null;
		}

		public bool CheckFolioMonster(MonsterInterface monster)
		{
			return m_folioSave != null && m_folioSave.CheckMonster(monster);
		}

		/// <summary>
		/// Writes nothing when no folio exists, and uses the same folio.txt path that LoadFolio
		/// reads. Exceptions are logged, not rethrown.
		/// </summary>
		public void WriteFolioSave()
		{
			if(m_folioSave != null)
			{
				string path = Application.persistentDataPath + "/folio.txt";

				try
				{
					XmlDocument doc = new XmlDocument();

					doc.AppendChild(m_folioSave.GetXml(doc));

					doc.Save(path);
				}
				catch(Exception exception)
				{
					Debug.LogError("Serialize folio exception: " + exception.Message);
					Debug.LogException(exception);
				}
			}
		}

		/// <summary>
		/// Each step runs in its own frame because of the yield between steps, which spreads the
		/// loading over consecutive frames. The steps run in the order written, and initialized
		/// stays false until all of them finish, so callers should check Master.initialized before
		/// using this data.
		/// </summary>
		private IEnumerator InitializationRoutine()
		{
			SettingScene.InitializeSettings();
			yield return null;

			TraitInfo.LoadInfo();
			yield return null;

			LineageData.LoadData();
			yield return null;

			VocationData.LoadData();
			yield return null;

			SlotData.LoadData();
			yield return null;

			AspectInfo.LoadInfo();
			yield return null;

			SkillAssault.SetupFactory();
			yield return null;

			SkillAspect.SetupFactory();
			yield return null;

			SkillBoost.SetupFactory();
			yield return null;

			Armor.SetupFactory();
			yield return null;

			Boot.SetupFactory();
			yield return null;

			Helmet.SetupFactory();
			yield return null;

			Key.SetupFactory();
			yield return null;

			Potion.SetupFactory();
			yield return null;

			Primary.SetupFactory();
			yield return null;

			Ring.SetupFactory();
			yield return null;

			Scroll.SetupFactory();
			yield return null;

			Secondary.SetupFactory();
			yield return null;

			Shield.SetupFactory();
			yield return null;

			Treasure.SetupFactory();
			yield return null;

			Plunder.LoadAllData();
			yield return null;

			ContainerPool.Initialize(16, 16);
			yield return null;

			SpritePool.Initialize(32, 32);
			yield return null;

			LoadFolio();
			yield return null;

			TutorialSave.LoadSaveFile();
			yield return null;

			m_initialized = true;
		}

		/// <summary>
		/// Returns null without touching the disk when the file is absent. If the file exists but
		/// throws while reading, fails to parse, or has a first node that is not an element, it is
		/// deleted, so the vocation then counts as having no save.
		/// </summary>
		private GameSave LoadSave(VocationData vocation)
		{
			string path = SavePath(vocation.name);

			if(!FileHelper.FileExists(path))
			{
				Debug.Log("Deserialize save not found");

				return null;
			}

			GameSave save = null;

			try
			{
				XmlDocument doc = XmlHelper.OpenDocument(path);

				if(doc.FirstChild != null && doc.FirstChild is XmlElement)
				{
					save = GameSave.ParseXml(doc.FirstChild as XmlElement);

					if(save == null)
					{
						Debug.LogError("Deserialize save failed");
					}
				}
			}
			catch(Exception exception)
			{
				Debug.LogError("Deserialize save exception: " + exception.Message);
				Debug.LogException(exception);
			}

			if(save == null) FileHelper.FileDelete(path);

			return save;
		}

		/// <summary>
		/// A vocation named X maps to persistentDataPath/X.txt; a null or empty name is logged and
		/// gives a null path.
		/// </summary>
		private static string SavePath(string vocation)
		{
			if(string.IsNullOrEmpty(vocation))
			{
				Debug.LogError("Save vocation invalid: " + (vocation != null ? vocation : "<null>"));

				return null;
			}

			return Application.persistentDataPath + "/" + vocation + ".txt";
		}

		/// <summary>
		/// Leaves m_folioSave untouched when the file is missing. A file that exists but yields no
		/// folio is deleted, by the same rules as LoadSave.
		/// </summary>
		private void LoadFolio()
		{
			string path = Application.persistentDataPath + "/folio.txt";

			if(!FileHelper.FileExists(path))
			{
				Debug.Log("Deserialize folio not found");

				return;
			}

			try
			{
				XmlDocument doc = XmlHelper.OpenDocument(path);

				if(doc.FirstChild != null && doc.FirstChild is XmlElement)
				{
					m_folioSave = FolioSave.ParseXml(doc.FirstChild as XmlElement);

					if(m_folioSave == null)
					{
						Debug.LogError("Deserialize folio failed");
					}
				}
			}
			catch(Exception exception)
			{
				Debug.LogError("Deserialize folio exception: " + exception.Message);
				Debug.LogException(exception);
			}

			if(m_folioSave == null) FileHelper.FileDelete(path);
		}

		/// <summary>
		/// Picks the entry with the highest levelMin that does not exceed the argument. With
		/// entries at 1, 5 and 10, an argument of 7 selects 5 and an argument of 10 selects 10. An
		/// argument below every entry returns null, and because the comparison is strict, ties keep
		/// the earlier entry.
		/// </summary>
		public DungeonDoors GetDungeonDoors(int levelMin)
		{
			DungeonDoors doors = null;

			foreach(DungeonDoors check in m_dungeonDoorSprites)
			{
				if(levelMin >= check.levelMin && (doors == null || check.levelMin > doors.levelMin))
				{
					doors = check;
				}
			}

			return doors;
		}
	}
}
