/*
 * Holds one item's persistent state and converts it to and from an XML element whose attributes
 * carry every field. The caller chooses the element name, and ParseXml must be given the same name
 * to read it back. Item types fill only the fields they use, such as uses for potions, and unused
 * fields are written as 0.
 */
using System.Xml;
using QuareVia;
using UnityEngine;

namespace Dungeon
{
    //-------------------------------------------------------------------------
    // SAVE PlunderSave
    //-------------------------------------------------------------------------
    public class PlunderSave
    {
        // member data
        private const int SAVE_VERSION_LATEST = 1;
        /// <summary>
        /// The item class name, matched against the registered factories by Plunder.GetBySave.
        /// </summary>
        public string type;
        /// <summary>
        /// The data asset name within that type.
        /// </summary>
        public string variant;
        /// <summary>
        /// These counters default to 0. Potion sets only uses, and Ring sets none of them.
        /// </summary>
        public int degrade;
        public int uses;
        public int silver;
        public int gold;
        public int ruby;

        //---------------------------------------------------------------------
        // LOAD / SAVE XML
        //---------------------------------------------------------------------
        public XmlElement GetXml(XmlDocument xmlDoc, string name)
        {
            // Every field is written, zero values included, so each attribute ParseXml requires is
            // present.
            XmlElement xmlPlunder = xmlDoc.CreateElement(name);

            XmlHelper.SetAttribute(xmlDoc, xmlPlunder, "version", SAVE_VERSION_LATEST.ToString()); // attr="val"
            XmlHelper.SetAttribute(xmlDoc, xmlPlunder, "type", type);
            XmlHelper.SetAttribute(xmlDoc, xmlPlunder, "variant", variant);
            XmlHelper.SetAttribute(xmlDoc, xmlPlunder, "degrade", degrade.ToString());
            XmlHelper.SetAttribute(xmlDoc, xmlPlunder, "uses", uses.ToString());
            XmlHelper.SetAttribute(xmlDoc, xmlPlunder, "silver", silver.ToString());
            XmlHelper.SetAttribute(xmlDoc, xmlPlunder, "gold", gold.ToString());
            XmlHelper.SetAttribute(xmlDoc, xmlPlunder, "ruby", ruby.ToString());

            return xmlPlunder;
        }

        public static PlunderSave ParseXml(XmlElement xmlPlunder, string name) // <plunder attr="val">
        {
            PlunderSave save = new PlunderSave();

            // The element must match the expected name exactly.
            if (xmlPlunder.Name != name)
            {
                Debug.LogError("PlunderSave name mismatch: " + xmlPlunder.Name + "!=" + name);
                return null;
            }

            int version;
            // The version must parse as an integer and equal 1. Both failures log the same
            // message.
            if (!XmlHelper.GetAttributeInt(xmlPlunder, "version", out version))
            {
                Debug.LogError("PlunderSave version mismatch: " + version + "!=" + SAVE_VERSION_LATEST);
                return null;
            }

            if (version != SAVE_VERSION_LATEST)
            {
                Debug.LogError("PlunderSave version mismatch: " + version + "!=" + SAVE_VERSION_LATEST);
                return null;
            }

            // Each remaining attribute is required. The first missing or unparsable one returns
            // null without logging, so no partly filled record is returned.
            if (!XmlHelper.GetAttributeString(xmlPlunder, "type", out save.type))
            {
                return null;
            }

            if (!XmlHelper.GetAttributeString(xmlPlunder, "variant", out save.variant))
            {
                return null;
            }

            if (!XmlHelper.GetAttributeInt(xmlPlunder, "degrade", out save.degrade))
            {
                return null;
            }

            if (!XmlHelper.GetAttributeInt(xmlPlunder, "uses", out save.uses))
            {
                return null;
            }

            if (!XmlHelper.GetAttributeInt(xmlPlunder, "silver", out save.silver))
            {
                return null;
            }

            if (!XmlHelper.GetAttributeInt(xmlPlunder, "gold", out save.gold))
            {
                return null;
            }

            if (!XmlHelper.GetAttributeInt(xmlPlunder, "ruby", out save.ruby))
            {
                return null;
            }

            return save;
        }
    }
}
