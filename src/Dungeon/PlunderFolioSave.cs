/*
 * Records an item as a single string key and reads and writes that key as a versioned XML element
 * named "plunder". Create derives the key from the item's slot view. Items whose slot key is null,
 * such as potions, produce no record.
 */
using System.Xml;
using QuareVia;
using UnityEngine;

namespace Dungeon
{
    //-------------------------------------------------------------------------
    // SAVE PlunderFolioSave
    //-------------------------------------------------------------------------
    public class PlunderFolioSave
    {
        // member data
        private const int SAVE_VERSION_LATEST = 1;
        /// <summary>
        /// The slot key; for rings it is "RingData:" followed by the ring asset's name.
        /// </summary>
        public string key;

        //---------------------------------------------------------------------
        // STATIC METHODS
        //---------------------------------------------------------------------
        public static PlunderFolioSave Create(Plunder plunder)
        {
            PlunderFolioSave save = null;

            if (plunder == null)
            {
                Debug.LogError("PlunderFolioSave plunder missing");
            }
            else if (plunder.slotInterface == null)
            {
                Debug.LogError("PlunderFolioSave plunder slot missing: " + plunder.name);
            }
            else if (plunder.slotInterface.slotKey != null)
            {
                // A null key returns null without logging, unlike the two checks above.
                save = new PlunderFolioSave();
                save.key = plunder.slotInterface.slotKey;
            }

            return save;
        }

        //---------------------------------------------------------------------
        // LOAD / SAVE XML
        //---------------------------------------------------------------------
        public XmlElement GetXml(XmlDocument xmlDoc)
        {
            XmlElement xmlPlunder = xmlDoc.CreateElement("plunder");

            XmlHelper.SetAttribute(xmlDoc, xmlPlunder, "version", SAVE_VERSION_LATEST.ToString()); // attr="val"
            XmlHelper.SetAttribute(xmlDoc, xmlPlunder, "key", key);

            return xmlPlunder;
        }

        public static PlunderFolioSave ParseXml(XmlElement xmlPlunder) // <plunder attr="val">
        {
            PlunderFolioSave save = new PlunderFolioSave();

            // The element name must be exactly "plunder". The save object created above is
            // discarded on any failure.
            if (xmlPlunder.Name != "plunder")
            {
                Debug.LogError("PlunderFolioSave name mismatch: " + xmlPlunder.Name + "!=plunder");
                return null;
            }

            int version;
            // A missing or non-integer version fails here, and any value other than 1 fails below,
            // so records of any other version are rejected.
            if (!XmlHelper.GetAttributeInt(xmlPlunder, "version", out version))
            {
                Debug.LogError("PlunderFindSave version mismatch: " + version + "!=" + SAVE_VERSION_LATEST);
                return null;
            }

            if (version != SAVE_VERSION_LATEST)
            {
                Debug.LogError("PlunderFindSave version mismatch: " + version + "!=" + SAVE_VERSION_LATEST);
                return null;
            }

            // A missing key attribute returns null without a log entry.
            if (!XmlHelper.GetAttributeString(xmlPlunder, "key", out save.key))
            {
                return null;
            }

            return save;
        }
    }
}
