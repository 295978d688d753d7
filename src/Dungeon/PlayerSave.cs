/*
 * Holds a character's creation choices, experience and saved items as plain strings and numbers,
 * and turns them into and out of a "player" XML element. Create fills it from game data, storing
 * lineage and vocation by name and sex and hand as enum text, with both skills left null. GetXml
 * writes a version attribute, the character attributes, a "plunders" child holding one element per
 * saved item, and the skill elements when set. ParseXml reads that same shape back and returns
 * null on any mismatch. CalculateLevel derives a level from experience through the vocation's
 * data.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using QuareVia;

namespace Dungeon
{
	public class PlayerSave
	{
		public const string PLAYER_NAME_DEFAULT		= "Hobart the Loser";
		/// <summary>
		/// ParseXml rejects any save whose version attribute differs from this value, so raising it
		/// makes every save written with the old number unreadable.
		/// </summary>
		private const int	SAVE_VERSION_LATEST		= 1; // Version 1, revised plunders.
		public enum Equip
		{
			NONE,
			VOCATION,
		}

		//This class mirrors the data in Savegame that should be initialized in PlayerSelectedScene
		public string			playerName;
		public string			lineage;
		public string			sex;
		public string			hand;
		public string			vocation;
		public int				experience;
		public List<PlunderSave> plunders;
		public PlunderSave		skillWeak;
		public PlunderSave		skillStrong;

		public PlayerSave()
		{
		}

		public static PlayerSave Create(string name, LineageData lineage, VocationData vocation, BipedModel.Sex sex, BipedModel.Hand hand,
			int experience, List<PlunderSave> equipment)
		{
			PlayerSave save = new PlayerSave();
			// A null or empty name falls back to the default, matching what ParseXml does for a
			// missing or empty name attribute.
			save.playerName = !string.IsNullOrEmpty(name) ? name : PLAYER_NAME_DEFAULT;
			save.lineage = lineage.name;
			save.sex = sex.ToString();
			save.hand = hand.ToString();
			save.vocation = vocation.name;
			save.experience = experience;
			save.plunders = equipment;
			save.skillWeak = null;
			save.skillStrong = null;
			return save;
		}

		////////////////////////////////////////////////////////////////

		public XmlElement GetXml(XmlDocument xmlDoc)
		{
			// Write the basic character data.
			XmlElement xmlPlayer = xmlDoc.CreateElement("player");
			XmlHelper.SetAttribute(xmlDoc, xmlPlayer, "version", SAVE_VERSION_LATEST.ToString());
			XmlHelper.SetAttribute(xmlDoc, xmlPlayer, "name", playerName);
			XmlHelper.SetAttribute(xmlDoc, xmlPlayer, "lineage", lineage);
			XmlHelper.SetAttribute(xmlDoc, xmlPlayer, "sex", sex);
			XmlHelper.SetAttribute(xmlDoc, xmlPlayer, "hand", hand);
			XmlHelper.SetAttribute(xmlDoc, xmlPlayer, "vocation", vocation);
			XmlHelper.SetAttribute(xmlDoc, xmlPlayer, "experience", experience.ToString());

			// Write the Plunder data.
			XmlElement xmlPlunders = XmlHelper.AppendElement(xmlDoc, xmlPlayer, "plunders");
			// plunders must be set before this call; Create sets it to the equipment list it is
			// given, but a PlayerSave built with the bare constructor leaves it null, and the
			// foreach then throws.
			foreach (PlunderSave plunder in plunders)
				xmlPlunders.AppendChild(plunder.GetXml(xmlDoc, "plunder"));

			// Write other items.
			if (skillWeak != null)
			{
				XmlElement xmlSkillWeak = skillWeak.GetXml(xmlDoc, "skillWeak");
				xmlPlayer.AppendChild(xmlSkillWeak);
			}
			if (skillStrong != null)
			{
				XmlElement xmlSkillStrong = skillStrong.GetXml(xmlDoc, "skillStrong");
				xmlPlayer.AppendChild(xmlSkillStrong);
			}

			return xmlPlayer;
		}

		public static PlayerSave ParseXml(XmlElement xmlPlayer)
		{
			PlayerSave playerSave = new PlayerSave();
			if (xmlPlayer.Name != "player")
			{
				Debug.LogError("PlayerSave root name mismatch: " + xmlPlayer.Name + "!=player");
				return null;
			}

			// Validate the file version.
			int version;
			// A missing version attribute and a differing version both fail the whole load.
			if (!XmlHelper.GetAttributeInt(xmlPlayer, "version", out version) || version != SAVE_VERSION_LATEST)
			{
				Debug.LogError("PlayerSave version mismatch: " + version + "!=" + SAVE_VERSION_LATEST);
				return null;
			}

			// Returns an empty string if the attribute is not found.
			if (!XmlHelper.GetAttributeString(xmlPlayer, "name", out playerSave.playerName) || string.IsNullOrEmpty(playerSave.playerName))
				playerSave.playerName = PLAYER_NAME_DEFAULT;

			// Read the root character attributes.
			if (!XmlHelper.GetAttributeString(xmlPlayer, "lineage", out playerSave.lineage))
				return null;
			// Each required attribute, unlike the name, has no fallback: if it is absent, the
			// whole save is rejected.
			if (!XmlHelper.GetAttributeString(xmlPlayer, "sex", out playerSave.sex))
				return null;
			if (!XmlHelper.GetAttributeString(xmlPlayer, "hand", out playerSave.hand))
				return null;
			if (!XmlHelper.GetAttributeString(xmlPlayer, "vocation", out playerSave.vocation))
				return null;
			if (!XmlHelper.GetAttributeInt(xmlPlayer, "experience", out playerSave.experience))
				return null;

			// Find and iterate the Plunder data.
			XmlElement xmlEquipment;
			if (!XmlHelper.GetElement(xmlPlayer, "plunders", out xmlEquipment))
				return null;

			playerSave.plunders = new List<PlunderSave>();
			// Any child node that is not an element, such as an XML comment, fails the whole parse
			// instead of being skipped.
			foreach (XmlNode node in xmlEquipment.ChildNodes)
			{
				// Validate the node.
				if (node == null || !(node is XmlElement))
				{
					Debug.LogError("PlayerSave plunder element invalid: " + node.Name);
					return null;
				}

				// Read the structure data.
				PlunderSave plunder = PlunderSave.ParseXml(node as XmlElement, "plunder");
				if (plunder == null)
					return null;

				// Add the plunder to the save.
				playerSave.plunders.Add(plunder);
			}

			// Skill/weak
			XmlElement xmlSkillWeak;
			// The skill element is optional: when it is absent the skill is null, but when it is
			// present and fails to parse, the whole load fails.
			if (XmlHelper.GetElement(xmlPlayer, "skillWeak", out xmlSkillWeak))
			{
				playerSave.skillWeak = PlunderSave.ParseXml(xmlSkillWeak, "skillWeak");
				if (playerSave.skillWeak == null)
					return null;
			}
			else
				playerSave.skillWeak = null;

			// Skill/strong
			XmlElement xmlSkillStrong;
			if (XmlHelper.GetElement(xmlPlayer, "skillStrong", out xmlSkillStrong))
			{
				playerSave.skillStrong = PlunderSave.ParseXml(xmlSkillStrong, "skillStrong");
				if (playerSave.skillStrong == null)
					return null;
			}
			else
				playerSave.skillStrong = null;

			return playerSave;
		}

		public int CalculateLevel()
		{
			VocationData vocationData = VocationData.GetVocation(vocation);
			int level = 0;
			if(vocationData != null) {
				// The attributes and items filled by GetLevelFromExperience are scratch outputs
				// that are thrown away; only the returned level is kept.
				List<Plunder> levelPlunders = new List<Plunder>();
				Attributes levelAttributes = new Attributes();
				level = vocationData.GetLevelFromExperience(this.experience, levelAttributes, ref levelPlunders);
			} else {
				// An unknown vocation name leaves the level at 0.
				Debug.LogError("Save level vocation missing: " + this.playerName);
			}

			return level;
		}
	}
}
