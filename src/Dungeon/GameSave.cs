/*
 * Holds a player's saved progress: the player record, star counts for the academy dungeons, a
 * graduation flag, the last map and star records for other dungeons. It also converts all of this
 * to and from a "save" XML element. Create builds a fresh save from character choices, GetXml
 * writes it, and ParseXml reads it back, returning null rather than a partial save when any
 * required part is missing or out of range. Star lookups and updates send locations that start
 * with the academy prefix to the fixed academy array and all other locations to the dungeon list.
 * Stored stars are only ever raised. HandOutDiploma sets graduated only after IsAcademyComplete
 * finds every academy entry at one star or more.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.Collections.Generic;

using UnityEngine;

using QuareVia;

namespace Dungeon
{
	public class GameSave
	{
		public const string ACADEMY_DUNGEON_NAME_PREFIX = "Academy";
		/// <summary>
		/// Sizes the academy array and the number of "I" attributes written and read. It also
		/// bounds the academy location index, which runs from 1 to 9.
		/// </summary>
		public const int ACADEMY_DUNGEON_COUNT = 9;
		public const int STAR_MAX = 3;

		/// <summary>
		/// ParseXml rejects any save whose version attribute differs from this value instead of
		/// converting it.
		/// </summary>
		private const int SAVE_VERSION_LATEST = 1;

		private const string XML_ROOT_ELEMENT = "save";

		public PlayerSave player;
		/// <summary>
		/// Star count per academy dungeon, from 0 to STAR_MAX. Index 0 belongs to location
		/// "Academy1".
		/// </summary>
		public int[] academy;
		public bool graduated;
		public string lastMap;
		public List<DungeonSave> dungeons;

		/// <summary>
		/// Experience is derived from the starting level. Gold is added to the starting equipment
		/// only when it is positive.
		/// </summary>
		public static GameSave Create(string name, int level, LineageData lineage, VocationData vocation, BipedModel.Sex sex, BipedModel.Hand hand, int gold, string lastMap)
		{
			GameSave save = new GameSave();

			int nextExp;
			int exp = VocationData.GetExperienceFromLevel(level, out nextExp);

			List<PlunderSave> equipment = vocation.InitialEquipmentSave();
			if (gold > 0)
			{
				// The gold goes into a treasure made from the master's empty-treasure data and is
				// saved as one more equipment entry.
				Treasure treasure = Plunder.GetByData(Master.instance.emptyTreasure) as Treasure;
				treasure.Add(0, gold, 0);
				equipment.Add(treasure.GetSave());
			}

			save.player = PlayerSave.Create(name, lineage, vocation, sex, hand, exp, equipment);

			save.academy = new int[ACADEMY_DUNGEON_COUNT];
			save.graduated = (level > 1);
			for (int i = 0; i < ACADEMY_DUNGEON_COUNT; i++)
			{
				// Example: level 0 leaves all nine entries at 0. Level 1 gives indices 0 to 4 one
				// star each without graduating. Level 2 or higher graduates and gives all nine
				// entries one star.
				save.academy[i] = (save.graduated || (level > 0 && i <= 4)) ? 1 : 0;
			}

			save.lastMap = lastMap;

			save.dungeons = new List<DungeonSave>();

			return save;
		}

		/// <summary>
		/// Builds a detached element; the caller must attach it to the document. The layout is
		/// save[version] &gt; player, academy[diploma, I0..I8], dungeons[lastMap] &gt; one child
		/// per dungeon, which matches the names ParseXml looks up.
		/// </summary>
		public XmlElement GetXml(XmlDocument xmlDoc)
		{
			XmlElement xmlElement = xmlDoc.CreateElement(XML_ROOT_ELEMENT);

			XmlHelper.SetAttribute(xmlDoc, xmlElement, "version", SAVE_VERSION_LATEST.ToString());

			// player
			xmlElement.AppendChild(player.GetXml(xmlDoc));

			// academy
			XmlElement xmlAcademy = XmlHelper.AppendElement(xmlDoc, xmlElement, "academy");
			XmlHelper.SetAttribute(xmlDoc, xmlAcademy, "diploma", graduated.ToString());
			for (int i = 0; i < ACADEMY_DUNGEON_COUNT; i++)
			{
				// Attribute names are zero-based (I0 to I8), while academy location names are
				// one-based (Academy1 to Academy9).
				XmlHelper.SetAttribute(xmlDoc, xmlAcademy, "I" + i, academy[i].ToString());
			}

			// dungeons
			XmlElement xmlDungeons = XmlHelper.AppendElement(xmlDoc, xmlElement, "dungeons");
			XmlHelper.SetAttribute(xmlDoc, xmlDungeons, "lastMap", lastMap);
			foreach (DungeonSave dungeon in dungeons)
			{
				xmlDungeons.AppendChild(dungeon.GetXml(xmlDoc));
			}

			return xmlElement;
		}

		/// <summary>
		/// Every failure returns null. A missing diploma attribute is tolerated, but all nine star
		/// attributes are required and each must lie between 0 and STAR_MAX.
		/// </summary>
		public static GameSave ParseXml(XmlElement xmlRoot)
		{
			GameSave save = new GameSave();

			if (xmlRoot.Name != XML_ROOT_ELEMENT)
			{
				Debug.LogError("GameSave root name mismatch: " + xmlRoot.Name + "!=" + XML_ROOT_ELEMENT);
				return null;
			}

			int version;
			// A missing or unparsable version attribute is rejected the same way as a mismatched
			// one.
			if (!XmlHelper.GetAttributeInt(xmlRoot, "version", out version) || version != SAVE_VERSION_LATEST)
			{
				Debug.LogError("GameSave version mismatch: " + version + "!=" + SAVE_VERSION_LATEST);
				return null;
			}

			XmlElement xmlPlayer;
			if (!XmlHelper.GetElement(xmlRoot, "player", out xmlPlayer))
			{
				Debug.LogError("GameSave player missing");
				return null;
			}
			save.player = PlayerSave.ParseXml(xmlPlayer);
			if (save.player == null)
			{
				return null;
			}

			// academy
			XmlElement xmlAcademy;
			if (!XmlHelper.GetElement(xmlRoot, "academy", out xmlAcademy))
			{
				Debug.LogError("GameSave academy missing");
				return null;
			}
			// A missing or unparsable diploma is not an error; the save is then treated as not
			// graduated.
			if (!XmlHelper.GetAttributeBoolean(xmlAcademy, "diploma", out save.graduated))
			{
				save.graduated = false;
			}

			save.academy = new int[ACADEMY_DUNGEON_COUNT];
			for (int i = 0; i < ACADEMY_DUNGEON_COUNT; i++)
			{
				// A missing star attribute fails the whole parse, and this path logs no message of
				// its own.
				if (!XmlHelper.GetAttributeInt(xmlAcademy, "I" + i, out save.academy[i]))
				{
					return null;
				}

				if (save.academy[i] < 0 || save.academy[i] > STAR_MAX)
				{
					Debug.LogError("GameSave academy stars invalid");
					return null;
				}
			}

			// last map
			XmlElement xmlDungeons;
			if (!XmlHelper.GetElement(xmlRoot, "dungeons", out xmlDungeons))
			{
				Debug.LogError("GameSave dungeons missing");
				return null;
			}

			// The lastMap attribute is required even when the dungeons element has no children.
			if (!XmlHelper.GetAttributeString(xmlDungeons, "lastMap", out save.lastMap))
			{
				Debug.LogError("GameSave last map missing");
				return null;
			}

			// dungeons
			save.dungeons = new List<DungeonSave>();
			// Every child of the dungeons element must be an element. Any other node, such as a
			// comment, fails the whole parse, and so does any child that DungeonSave rejects.
			foreach (XmlNode xmlNode in xmlDungeons.ChildNodes)
			{
				XmlElement xmlParse;
				if (xmlNode == null || !(xmlNode is XmlElement))
				{
					Debug.LogError("GameSave academy node invalid: " + xmlNode.Name);
					return null;
				}
				else
				{
					xmlParse = xmlNode as XmlElement;
				}

				DungeonSave dungeon = DungeonSave.ParseXml(xmlParse);
				if (dungeon == null)
				{
					return null;
				}

				save.dungeons.Add(dungeon);
			}

			return save;
		}

		// intended to be called by academy step
		// return of true requires check for awards
		public bool IsAcademyComplete(out bool hasDiploma)
		{
			hasDiploma = false;
			if (academy == null)
			{
				Debug.LogError("Academy complete missing");
				graduated = false;
				return false;
			}

			// find last complete academy level
			bool isComplete = true;
			// The first loop stops at the first entry with no stars and clears graduated. The
			// second loop continues from that index and resets any later starred entry to 0, so
			// progress stays contiguous. Example: stars [1,2,0,1,0,...] stop at i=2, entry 3 is
			// reset to 0, and the method returns false.
			int i = 0;
			for (; i < ACADEMY_DUNGEON_COUNT; i++)
			{
				if (academy[i] < 1)
				{
					isComplete = false;
					graduated = false;
					break;
				}
			}

			// check for stars beyond
			for (; i < ACADEMY_DUNGEON_COUNT; i++)
			{
				if (academy[i] > 0)
				{
					Debug.LogError("Academy complete dungeon out of order: " + i);
					academy[i] = 0;
				}
			}

			// After an incomplete academy, graduated has been cleared, so hasDiploma is true only
			// when every entry has at least one star and the flag was already set.
			hasDiploma = graduated;
			return isComplete;
		}

		// intended to be called on diploma step
		public void HandOutDiploma()
		{
			bool hasDiploma;
			// Only logs when the academy is incomplete or the diploma was already given; graduated
			// changes only in the remaining case.
			if (!IsAcademyComplete(out hasDiploma))
			{
				Debug.LogError("Diploma academy incomplete");
			}
			else if (hasDiploma)
			{
				Debug.LogError("Diploma already received");
			}
			else
			{
				graduated = true;
			}
		}

		/// <summary>
		/// Returns 0 for an empty location, a missing dungeon list or an unknown location.
		/// Otherwise it returns the stars of the first matching entry.
		/// </summary>
		public int GetDungeonStars(string location)
		{
			if (string.IsNullOrEmpty(location))
			{
				Debug.LogError("Get dungeon location missing");
				return 0;
			}

			// Any location with this prefix goes to the academy array. A suffix that is not a
			// number from 1 to 9 logs an error and yields 0.
			if (location.StartsWith(ACADEMY_DUNGEON_NAME_PREFIX))
			{
				// special case
				return GetAcademyStars(location);
			}

			if (dungeons == null)
			{
				Debug.LogError("Get dungeons missing");
				return 0;
			}

			foreach (DungeonSave dungeon in dungeons)
			{
				if (dungeon.location == location)
				{
					return dungeon.stars;
				}
			}

			return 0;
		}
		/// <summary>
		/// Stars are clamped first. An unknown location gets a new entry even at 0 stars, while a
		/// known one is only raised. Example: an entry at 2 stays at 2 after an update of 1, and an
		/// update of 5 clamps to 3 and stores 3.
		/// </summary>
		public void UpdateDungeonStars(string location, int stars)
		{
			if (string.IsNullOrEmpty(location))
			{
				Debug.LogError("Update dungeon location missing");
				return;
			}

			stars = ClampStars(stars);

			if (location.StartsWith(ACADEMY_DUNGEON_NAME_PREFIX))
			{
				// special case
				UpdateAcademyStars(location, stars);
				return;
			}

			if (dungeons == null)
			{
				Debug.LogError("Update dungeons missing");
				return;
			}

			DungeonSave save = null;
			foreach (DungeonSave dungeon in dungeons)
			{
				if (dungeon.location == location)
				{
					save = dungeon;
					break;
				}
			}

			if (save == null)
			{
				save = new DungeonSave(location, stars);
				dungeons.Add(save);
			}
			else if (save.stars < stars)
			{
				save.stars = stars;
			}
		}

		private int GetAcademyStars(string location)
		{
			if (academy == null)
			{
				Debug.LogError("Get academy missing");
				return 0;
			}

			int index;
			// The text after the prefix is the one-based index. For example, "Academy3" parses to
			// 3 and reads academy[2].
			if (!int.TryParse(location.Substring(ACADEMY_DUNGEON_NAME_PREFIX.Length), out index))
			{
				Debug.LogError("Get academy index missing: " + location);
				return 0;
			}
			if (index < 1 || index > ACADEMY_DUNGEON_COUNT)
			{
				Debug.LogError("Get academy index invalid: " + location);
				return 0;
			}

			return academy[index - 1];
		}
		private void UpdateAcademyStars(string location, int stars)
		{
			if (academy == null)
			{
				Debug.LogError("Update academy missing");
				return;
			}

			int index;
			if (!int.TryParse(location.Substring(ACADEMY_DUNGEON_NAME_PREFIX.Length), out index))
			{
				Debug.LogError("Update academy index missing: " + location);
				return;
			}
			if (index < 1 || index > ACADEMY_DUNGEON_COUNT)
			{
				Debug.LogError("Update academy index invalid: " + location);
				return;
			}

			if (stars < 0 || stars > STAR_MAX)
			{
				Debug.LogWarning("Update academy stars clamped: " + stars);
			}

			// Keeps the best result, so replaying a dungeon with fewer stars never lowers the
			// record.
			if (academy[index - 1] < stars)
			{
				academy[index - 1] = Mathf.Clamp(stars, 0, STAR_MAX);
			}
		}

		/// <summary>
		/// Maps anything below 1 to 0 and anything above STAR_MAX to STAR_MAX, with a warning. For
		/// example, -2 becomes 0, 0 stays 0 but still warns, and 4 becomes 3.
		/// </summary>
		private int ClampStars(int stars)
		{
			if (stars < 1)
			{
				Debug.LogWarning("Update stars < 1: " + stars);
				stars = 0;
			}
			else if (stars > STAR_MAX)
			{
				Debug.LogWarning("Update stars clamped: " + stars);
				stars = STAR_MAX;
			}
			return stars;
		}
	}
}
