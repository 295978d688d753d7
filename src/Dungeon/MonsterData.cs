using UnityEngine;
using System.Collections.Generic;
using QuareVia;

namespace Dungeon
{
	[System.Serializable]
	public class AssaultDamage
	{
		//Descriptors of how critical damage is to be computed.
		public enum CriticalCalc
		{
			MAX,
			ROLLS,
			MULTIPLY
		};

		[Header("Normal")]

		[SerializeField]
		private AspectInfo m_aspect = null;
		[SerializeField]
		private int m_damageRolls = 0;
		[SerializeField]
		private int m_damageDie = 0;

		[Header("Critical")]

		[SerializeField]
		private CriticalCalc m_critcalCalc = CriticalCalc.MAX;
		[SerializeField]
		//Number of rools, or number to add to rolls (see criticalCalc)
		private int m_critcalValue = 0;

		public AspectInfo aspect
		{
			get
			{
				return m_aspect;
			}
		}

		public int damageMin
		{
			get
			{
				return m_damageRolls;
			}
		}

		public int damageMax
		{
			get
			{
				return m_damageDie * m_damageRolls;
			}
		}

		public CriticalCalc critcalCalc
		{
			get
			{
				return m_critcalCalc;
			}
		}

		public int criticalMin
		{
			get
			{
				switch(m_critcalCalc)
				{
					default:
					case CriticalCalc.MAX:
						return damageMax;
					case CriticalCalc.ROLLS:
						return m_critcalValue;
					case CriticalCalc.MULTIPLY:
						return m_damageRolls * m_critcalValue;
				}
			}
		}

		public int criticalMax
		{
			get
			{
				switch(m_critcalCalc)
				{
					default:
					case CriticalCalc.MAX:
						return damageMax;
					case CriticalCalc.ROLLS:
						//This doesn't really make sense, but is the basis for the critical
						//description calc.
						return m_damageDie * m_critcalValue;
					case CriticalCalc.MULTIPLY:
						return m_damageDie * m_damageRolls * m_critcalValue;
				}
			}
		}

		/// <summary>
		/// Rolls one attack's damage in hit points, already multiplied by the master hit point
		/// scale. A miss always returns 0 and ignores the boost.
		/// </summary>
		public int RollDamage(Thing.BoolHit hit, int damagePercent, BoostData boost, AssaultSkill skill)
		{
			if(Thing.BoolHit.MISS == hit)
				return 0;

			int hitPointScale = Master.instance.hitPointScale;
			int rollCount = 0;
			int resultDamage = 0;

			// MAX criticals skip rolling and deal the full die maximum. Example: 3 rolls of a d6
			// at scale 10 gives 3*6*10 = 180, before skill and boost.
			if(hit == Thing.BoolHit.CRITICAL && m_critcalCalc == CriticalCalc.MAX)
			{
				// This check can never be true inside this branch, so the error is never logged.
				if(m_critcalCalc != CriticalCalc.MAX)
				{
					Debug.LogError("Critical max value != 0");
				}
				resultDamage = damageMax * hitPointScale;

				//Damage multiple depends on if there is a skill and on whether it has a multiple
				if(skill != null && skill.damageMultiply > 0)
				{
					resultDamage *= skill.damageMultiply;
					Debug.Log("Skill max damage multiply: " + skill.damageMultiply);
					Debug.Log("Skill damage: " + resultDamage);
				}
			}
			else 
			{
				//Critical can be a multiple or can be an add depending on
				//hit type. The multiple/add is to roll counts rather than 
				//simply 5x maximum damage.

				//Get the base damage role counts
				rollCount = m_damageRolls;

				//If the hit is critical, change roll count accordingly
				if(hit == Thing.BoolHit.CRITICAL) 
				{
					// With a critical value of zero or less, the critical is logged as an error
					// and rolled as a normal hit.
					if(m_critcalValue <= 0) 
					{
						Debug.LogError("Critical value <= 0");
					} 
					else if(m_critcalCalc == CriticalCalc.MULTIPLY) 
					{
						rollCount *= m_critcalValue;
					} 
					else 
					{
						rollCount += m_critcalValue;
					}
				}

				//Factor the skill into the roll counts (again a multiple)
				if(skill != null && skill.damageMultiply > 0)
				{
					rollCount *= skill.damageMultiply;
				}

				//We can't do partial damage!
				//Which means because of scaling, we always do at least 1.

				int damageMax = Mathf.Max(hitPointScale, (m_damageDie * hitPointScale * damagePercent) / 100);
				
				// With zero rolls the loop never runs and only the boost bonus, if any, is added.
				for(int i = 0; i < rollCount; i++)
				{
					// The int overload of Random.Range excludes its upper bound, so the +1 is
					// needed to reach damageMax.
					resultDamage += UnityEngine.Random.Range(hitPointScale, damageMax + 1);
				}
			}

			//Finally for any boost add the bonus damage as is (not multipled)
			if(boost != null)
			{
				// The boost bonus skips the die and percent scaling, but the skill multiplier
				// still applies to it.
				int bonusDamage = boost.bonus * hitPointScale;
				if(skill != null && skill.damageMultiply > 0)
				{
					bonusDamage *= skill.damageMultiply;					
					Debug.Log("Skill boost multiply: " + skill.damageMultiply);
				}
				
				resultDamage += bonusDamage;
			}

			return resultDamage;
		}

		/// <summary>
		/// Builds the display values: the maximum normal damage, plus a second critical entry only
		/// when a boost is given. baseDamage is added before scaling.
		/// </summary>
		public List<SlotValueData> GetDamageValues(BoostData boost, int baseDamage)
		{
			var resultValues = new List<SlotValueData>();
			int hitPointScale = Master.instance.hitPointScale;

			int resultDamage = (damageMax + baseDamage) * hitPointScale;
			if(boost != null)
			{
				resultDamage += boost.bonus * hitPointScale;
			}

			if(resultDamage > 0) //Should always be...
			{			
				//Generate output damage, could be critical, could be normal
				var slotData = new SlotValueData(m_aspect.iconSprite, resultDamage.ToString());
				resultValues.Add(slotData);

				//If there is a boost, generate a critical damage value
				if(boost != null)
				{
					var criticalAspect = (boost.criticalAspect != null) ? boost.criticalAspect : m_aspect;
					// The boost's criticalMax is scaled by the hit point scale, but this weapon's
					// own critical settings are not used here.
					var criticalDamage = boost.criticalMax * hitPointScale;
					slotData = new SlotValueData(criticalAspect.iconSprite, criticalDamage .ToString());
					resultValues.Add(slotData);
				}
			}

			return resultValues;
		}

	} //class AssaultDamage

	//Used for saving single side's dungeons
	public class DungeonSave
	{
		/// <summary>
		/// Parsing rejects any version but this one, so bumping it makes older saves fail to load.
		/// </summary>
		private const int SAVE_VERSION_LATEST = 1;

		public string location;

		public int stars;

		public DungeonSave() 
		{
		}

		public DungeonSave(string newLocation, int newStars)
		{
			location = newLocation;
			stars = newStars;
		}

		public DungeonSave(DungeonSave copy) 
		{
			location = copy.location;
			stars = copy.stars;
		}

		/// <summary>
		/// Writes version, location and stars as attributes. ParseXml reads back exactly these
		/// names.
		/// </summary>
		public System.Xml.XmlElement GetXml(System.Xml.XmlDocument xmlDoc) 
		{
			var xmlDungeon = xmlDoc.CreateElement("dungeon");
	        QuareVia.XmlHelper.SetAttribute(xmlDoc, xmlDungeon, "version", SAVE_VERSION_LATEST.ToString());
	        QuareVia.XmlHelper.SetAttribute(xmlDoc, xmlDungeon, "location", location);
	        QuareVia.XmlHelper.SetAttribute(xmlDoc, xmlDungeon, "stars", stars.ToString());
			return xmlDungeon;	
		}

		//Null on failure
		public static DungeonSave ParseXml(System.Xml.XmlElement xmlDungeon)
		{
			var dungeonSave = new DungeonSave();

			if(xmlDungeon.Name != "dungeon")
			{
				Debug.LogError("DungeonSave name mismatch: " + xmlDungeon.Name + "!=" + "dungeon");
				return null;
			}

			int version;
			if(!QuareVia.XmlHelper.GetAttributeInt(xmlDungeon, "version", out version) || version != SAVE_VERSION_LATEST) 
			{
	            Debug.LogError("DungeonSave version mismatch: " + version + "!=" + SAVE_VERSION_LATEST);
	            return null;
	        }

			if(!QuareVia.XmlHelper.GetAttributeString(xmlDungeon, "location", out dungeonSave.location))
				return null;

			if(!QuareVia.XmlHelper.GetAttributeInt(xmlDungeon, "stars", out dungeonSave.stars))
				return null;

			return dungeonSave;
		}

	} //class DungeonSave

	[System.Serializable]
	public class VocationContent
	{
		[Header("Content")]
		[SerializeField]
		private VocationData m_vocation = null;
		[SerializeField]
		private List<ScriptableObject> m_stores = null;

		public string vocation
		{
			get
			{
				return m_vocation.name;	
			}
		}

		/// <summary>
		/// Appends in list order. m_stores must not be null.
		/// </summary>
		public void AppendStores(List<ScriptableObject> stores)
		{
			foreach(var store in m_stores)
			{
				stores.Add(store);
			}
		}

	} //class VocationContent

	[System.Serializable]
	public class RangeContent
	{
		[Header("Level")]

		[SerializeField]
		private int m_level = 0;
		[SerializeField]
		//Use decimal chance to simulate scarcity for higher levels
		private float m_chance = 0;
		[SerializeField]
		//For plunder instead of artifacts
		private bool m_scarce = false;

		public void AppendStores(List<ScriptableObject> stores)
		{
			var scarcity = m_scarce ? LevelPlunder.Include.SCARCE : LevelPlunder.Include.COMMON;

			// The chance gives whole draws plus a fractional chance of one more. Example: 2.3
			// gives two sure draws, then one more draw with chance 0.3. A zero or negative chance
			// gives none.
			for(var val = m_chance;val > 0;val--)
			{
				if(val >= 1 || val >= Random.Range(0f, 1f))
				{
					// A null result from the plunder lookup is skipped, so fewer items than draws
					// can be added.
					var store = LevelPlunder.GetRandomPlunder(m_level, scarcity);
					if(store != null)
					{
						stores.Add(store);
					}
				}
			}
		}
	} //class RangeContent

	[System.Serializable]
	public class RandomContent
	{
		[SerializeField]
		[Header("Random")]
		//Use decimal chance to simulate scarcity for higher levels
		private float m_chance = 0;		
		[SerializeField]
		private List<ScriptableObject> m_plunder = null;

		public void AppendStores(List<ScriptableObject> stores)
		{
			// Draws may pick the same entry more than once, so duplicates are possible.
			if(m_chance > 0 && m_plunder.Count > 0)
			{
				for(var val = m_chance;val > 0;val--)
				{
					if(val >= 1 || val >= Random.Range(0f, 1f))
					{
						var index = Random.Range(0, m_plunder.Count);
						var store = m_plunder[index];
						if(store != null)
						{
							stores.Add(store);
						}
					}
				}
			}
		}
	} //class RandomContent

	[System.Serializable]
	public class LevelContent
	{
		[Header("Treasure")]
		
		[SerializeField]
		private List<ScriptableObject> m_stores = null;
		[SerializeField]
		private List<VocationContent> m_vocations = null;
		[SerializeField]
		private List<RangeContent> m_levelRange = null;
		[SerializeField]
		private RandomContent m_random = null;

		[Header("Monsters")]

		[SerializeField]
		private List<ScriptableObject> m_monsters = null;
		[SerializeField]
		private List<ScriptableObject> m_randomMonsters = null;


		/// <summary>
		/// Appends in order: fixed stores, the first matching vocation's stores, range draws, then
		/// the random portion. Only the first vocation entry with a matching name is used.
		/// </summary>
		public void AppendStores(string vocation, List<ScriptableObject> stores)
		{
			//Start by adding the level's stores
			foreach(var store in m_stores)
			{
				stores.Add(store);
			}

			//Add in all the vocation specific level stores
			foreach(var content in m_vocations)
			{
				if(content.vocation == vocation)
				{
					content.AppendStores(stores);
					break;
				}
			}

			//Now add in all the level based range items
			foreach(var range in m_levelRange)
			{
				range.AppendStores(stores);
			}

			//Finally account for any random portion
			m_random.AppendStores(stores);
		}

		/// <summary>
		/// Returns a new list: every fixed monster plus at most one random pick. With an empty
		/// random list, only the fixed monsters are returned.
		/// </summary>
		public List<ScriptableObject> GetMonsters()
		{
			//Start with those monsters certainly in the level
			var allMonsters = new List<ScriptableObject>();
			foreach(var monster in m_monsters)
			{
				allMonsters.Add(monster);
			}
		
			//Add a random monster if any are listed.
			if(m_randomMonsters.Count > 0)
			{
				var index = Random.Range(0, m_randomMonsters.Count);
				allMonsters.Add(m_randomMonsters[index]);
			}

			return allMonsters;
		}

	} //class LevelContent

	//For dungeon generated by level structure
	public class DungeonData : ScriptableObject 
	{
		public const string RESOURCE_FOLDER = "Dungeon/Dungeons";

		[SerializeField]
		[Header("Access")]
		private int m_levelMin = 0;
		[SerializeField]
		private int m_levelMax = 0;

		[Header("Dungeon")]
		
		[SerializeField]
		private FunTileCore.LevelData m_loadData = null;
		[SerializeField]
		private LevelContent m_loadContent = null;

		private FunTileCore.TileStack m_loadedStack; 

		public int levelMin
		{
			get 
			{
				return m_levelMin;
			}
		}

		public int levelMax 
		{
			get 
			{
				return m_levelMax;
			}
		}

		public FunTileCore.TileStack loadedStack
		{
			get
			{
				return m_loadedStack;
			}
		}

		public void LoadLevel(Camera camera)
		{
			// The camera must be set before LoadLevel so the tile cache can be sized to its view.
			SpriteTile.Tile.SetCamera(new Camera[] {camera}, 2);
			m_loadedStack = SpriteTile.Tile.LoadLevel(m_loadData);
		}

		/// <summary>
		/// Plunder is chosen anew on each call, so the random parts differ between calls.
		/// </summary>
		public void PopulateLevel(Player player)
		{
			//Start with the level specific plunder
			var stores = new List<ScriptableObject>();
			m_loadContent.AppendStores(player.vocation, stores);
			Stash.SetPlunder(stores);

			//Now set monsters using what might also be a random (different) list
			var monsters = m_loadContent.GetMonsters();
			Monster.SetMonsters(monsters);
		}

	} //class DungeonData

} //namespace Dungeon

namespace Dungeon
{
  public class ArachnidData : ScriptableObject, MonsterInterface
  {
    // if false then can be spawned in any spawn location
    [SerializeField] private bool m_scarce;
    // description what the monster is that appears for the player
    [SerializeField, TextArea(2, 5)] private string m_description;

    // basic operational values for the monster
    [SerializeField] private MonsterData m_monsterData;

    // model monster uses to engage with the world and animated lineage graphics for its purposes
    [Header("Model")]
    [SerializeField] private ArachnidModel m_modelPrefab;
    [SerializeField] private ArachnidSkin m_spriteSkin;

    // unique key of the monster type and asset
    public string key { get { return GetType().Name + ":" + name; } }

    // if false then can be spawned in any spawn location
    public bool scarce { get { return m_scarce; } }

    // description what the monster is that appears for the player
    public string description { get { return m_description; } }

    public MonsterData data { get { return m_monsterData; } }


    // check if the data used by this monster type is valid
    public bool Validate()
    {
      // Checks stop at the first failure, and only when model and skin pass does the monster data
      // decide the result.
      if ( m_modelPrefab == null ) {
        Debug.LogError("ArachnidData " + name + " model null");
      }
      else if ( m_modelPrefab.Validate() == false ) {
        Debug.LogError("ArachnidData " + name + " model invalid");
      }
      else if ( m_spriteSkin == null ) {
        Debug.LogError("ArachnidData " + name + " skin null");
      }
      else {
        return m_monsterData.Validate(name);
      }

      return false;
    }

    // create an instance of the asset for use in the game scene
    public AnimationModel InstantiateModel()
    {
      ArachnidModel model = Instantiate(m_modelPrefab);
      model.SetSkin(m_spriteSkin);
      // Arachnids draw on the "Small" layer, while bipeds use "Medium".
      model.SetLayer(MonsterData.MONSTER_SMALL_LAYER);
      return model;
    }

    // asset name for the monster interface
    string MonsterInterface.name { get { return name; } }
  }

  public class BipedData : ScriptableObject, MonsterInterface
  {
    // if false then can be spawned in any spawn location
    [SerializeField] private bool m_scarce;
    // description what the monster is that appears for the player
    [SerializeField, TextArea(2, 5)] private string m_description;

    // basic operational values for the monster
    [SerializeField] private MonsterData m_monsterData;

    // model monster uses to engage with the world and animated lineage graphics for its purposes
    [Header("Model")]
    [SerializeField] private BipedModel m_modelPrefab;
    [SerializeField] private BipedSkin m_spriteSkin;

    // unique key of the monster type and asset
    public string key { get { return GetType().Name + ":" + name; } }

    // if false then can be spawned in any spawn location
    public bool scarce { get { return m_scarce; } }

    // description what the monster is that appears for the player
    public string description { get { return m_description; } }

    public MonsterData data { get { return m_monsterData; } }


    // check if the data used by this monster type is valid
    public bool Validate()
    {
      if ( m_modelPrefab == null ) {
        Debug.LogError("BipedData " + name + " model null");
      }
      else if ( m_modelPrefab.Validate() == false ) {
        Debug.LogError("BipedData " + name + " model invalid");
      }
      else if ( m_spriteSkin == null ) {
        Debug.LogError("BipedData " + name + " skin null");
      }
      else {
        return m_monsterData.Validate(name);
      }

      return false;
    }

    // create an instance of the asset for use in the game scene
    public AnimationModel InstantiateModel()
    {
      BipedModel model = Instantiate(m_modelPrefab);
      model.SetSkin(m_spriteSkin);
      model.SetLayer(MonsterData.MONSTER_MEDIUM_LAYER);
      return model;
    }

    // asset name for the monster interface
    string MonsterInterface.name { get { return name; } }
  }
}

namespace Dungeon
{
	[System.Serializable]
	public class MonsterData
	{
		public const string RESOURCE_FOLDER = "Dungeon/Monsters";

		public const string MONSTER_SMALL_LAYER = "Small";
		public const string MONSTER_MEDIUM_LAYER = "Medium";
		public const string MONSTER_LARGE_LAYER = "Large";

		[Header("Monster")]
		[SerializeField]
		private string m_display;
		[SerializeField]
		private float m_scale;
		[SerializeField]
		private float m_radius;

		[Header("Audio")]
		[SerializeField]
		private string m_stepAudio;

		[Header("Traits")]
		[SerializeField]
		private int m_experience;
		[SerializeField]
		private List<TraitTune> m_traitTunes;

		[Header("Assaults")]
		[SerializeField]
		private List<MonsterMelee> m_assaults;

		[Header("Drops")]
		[SerializeField]
		private int m_dropPercent;
		[SerializeField]
		private List<ScriptableObject> m_drops;

		public string display
		{
			get
			{
				return m_display;
			}
		}
		public int experience
		{
			get
			{
				return m_experience;
			}
		}
		public float scale
		{
			get
			{
				return m_scale;
			}
		}
		public float radius
		{
			get
			{
				return m_radius;
			}
		}
		public string stepAudio
		{
			get
			{
				return m_stepAudio;
			}
		}

		/// <summary>
		/// Requires a display name, positive experience and at least one assault. Stops at the
		/// first failure and logs it.
		/// </summary>
		public bool Validate(string name)
		{
			if (string.IsNullOrEmpty(m_display))
			{
				Debug.LogError("MonsterData " + name + " display name empty");
				return false;
			}
			else if (m_experience <= 0)
			{
				Debug.LogError("MonsterData " + name + " experience zero");
				return false;
			}
			else if (m_assaults == null || m_assaults.Count < 1)
			{
				Debug.LogError("MonsterData " + name + " assaults empty");
				return false;
			}
			return true;
		}

		public Attributes GetTraits()
		{
			Attributes traits = new Attributes();
			traits.TuneTraits(m_traitTunes);
			return traits;
		}

		public List<Melee> GetMelees()
		{
			List<Melee> melees = new List<Melee>();
			// One Melee per assault entry, kept in inspector order.
			for (int i = 0; i < m_assaults.Count; ++i)
			{
				MonsterMelee assault = m_assaults[i];
				Melee melee = MonsterMelee.GetMelee(assault);
				melees.Add(melee);
			}
			return melees;
		}

		/// <summary>
		/// m_dropPercent is a percentage against a roll of 0-99: 25 drops on 25 of 100 rolls, 0
		/// never, 100 or more always. The item is then picked uniformly from m_drops.
		/// </summary>
		public Plunder GetDrop()
		{
			Plunder drop = null;
			int dropRoll = Random.Range(0, 100);
			if (dropRoll < m_dropPercent && m_drops.Count > 0)
			{
				int index = Random.Range(0, m_drops.Count);
				drop = Plunder.GetByData(m_drops[index]);
			}

			return drop;
		}
	}
}
