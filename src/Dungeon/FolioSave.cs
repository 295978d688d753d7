/*
 * Keeps a collection record of plunders and monsters, each stored by string key, and converts it
 * to and from a versioned folio XML element. GetXml always writes a plunders container and a
 * monsters container, even when a dictionary is null. ParseXml needs both containers, the exact
 * latest version and valid children, and returns null on any failure. The action methods create
 * the dictionaries lazily, so a new instance has null dictionaries, and every lookup treats null
 * as empty. UpdateMonster both registers a sighting and bumps the victory or defeat count.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

using QuareVia;

namespace Dungeon
{
	public class FolioSave
    {   //--------------------------------------------------
        // Constants

        public const string FILE_NAME = "folio.txt";

        /// <summary>
        /// Written into the version attribute, and ParseXml rejects any other value, so raising
        /// this makes saves written with the previous value fail to load.
        /// </summary>
        private const int SAVE_VERSION_LATEST = 1;

        //--------------------------------------------------
        // Data

        public Dictionary<string, PlunderFolioSave> plunders;
        /// <summary>
        /// Both dictionaries map an entry's key to its saved record; null means nothing has been
        /// recorded yet.
        /// </summary>
        public Dictionary<string, MonsterFolioSave> monsters;

        //--------------------------------------------------
        // XML

        public XmlElement GetXml( XmlDocument xmlDoc )
        {
            XmlElement xmlSave = xmlDoc.CreateElement( "folio" );
            XmlHelper.SetAttribute( xmlDoc, xmlSave, "version", SAVE_VERSION_LATEST.ToString() );

            // The container is appended even when empty, because ParseXml fails without it.
            XmlElement xmlPlunders = XmlHelper.AppendElement( xmlDoc, xmlSave, "plunders" );
            if ( plunders != null )
                foreach ( var plunder in plunders.Values )
                    xmlPlunders.AppendChild( plunder.GetXml( xmlDoc ) );

            XmlElement xmlMonsters = QuareVia.XmlHelper.AppendElement( xmlDoc, xmlSave, "monsters" );
            if ( monsters != null )
                foreach ( var monster in monsters.Values )
                    xmlMonsters.AppendChild( monster.GetXml( xmlDoc ) );

            return xmlSave;
        }

        public static FolioSave ParseXml( XmlElement xmlFolio )
        {
            FolioSave save = new FolioSave();
 
            if ( xmlFolio.Name != "folio" )
            {
                Debug.LogError( "FolioSave root name mismatch: "+xmlFolio.Name+"!=folio" );
                return null;
            }

            int version;
            // A missing attribute and a version other than SAVE_VERSION_LATEST are both rejected.
            if ( !XmlHelper.GetAttributeInt( xmlFolio, "version", out version ) 
            || version != SAVE_VERSION_LATEST )
            {
                Debug.LogError( "FolioSave version mismatch: "+version+"!="+SAVE_VERSION_LATEST );
                return null;
            }

            XmlElement xmlPlunders;
            if ( !XmlHelper.GetElement( xmlFolio, "plunders", out xmlPlunders ) )
                return null;

            save.plunders = new Dictionary<string, PlunderFolioSave>();
            // Any child that is not an element, or that PlunderFolioSave.ParseXml rejects, aborts
            // the whole load.
            foreach ( XmlNode p in xmlPlunders.ChildNodes )
            {
                if ( null == p || !(p is XmlElement) )
                {
                    Debug.LogError( "FolioSave plunder element invalid: "+p.Name );
                    return null;
                }

                var pFolioSave = PlunderFolioSave.ParseXml( p as XmlElement );
                if ( pFolioSave == null )
                    return null;

                // A repeated key keeps the first entry, logs an error and lets parsing continue
                // rather than failing.
                if ( !save.plunders.ContainsKey( pFolioSave.key ) )
                    save.plunders.Add( pFolioSave.key, pFolioSave );
                else
                    Debug.LogError( "FolioSave plunder duplicate: "+pFolioSave.key );
            }

            XmlElement xmlMonsters;
            // Monsters follow the same rules as plunders, and a missing monsters container fails
            // the load even when the plunders parsed.
            if ( !QuareVia.XmlHelper.GetElement( xmlFolio, "monsters", out xmlMonsters ) )
                return null;

            save.monsters = new Dictionary<string, MonsterFolioSave>();
            foreach ( XmlNode m in xmlMonsters.ChildNodes )
            {
                if ( null == m || !(m is XmlElement) )
                {
                    Debug.LogError( "FolioSave monster element invalid: "+m.Name );
                    return null;
                }

                var mFolioSave = MonsterFolioSave.ParseXml( m as XmlElement );
                if ( mFolioSave == null )
                    return null;

                if ( !save.monsters.ContainsKey( mFolioSave.key ) )
                    save.monsters.Add( mFolioSave.key, mFolioSave );
                else
                    Debug.LogError( "FolioSave monster duplicate: "+mFolioSave.key );
            }

            return save;
        }

        //--------------------------------------------------
        // Actions

        public bool AddPlunder( Plunder plunder )
        {
            // Returns false for a null plunder, for one that PlunderFolioSave.Create rejects, or
            // for a key already recorded; an existing entry is never overwritten.
            if ( plunder == null )
            {
                Debug.LogWarning( "Folio add plunder missing" );
                return false;
            }

            PlunderFolioSave folioSave = PlunderFolioSave.Create( plunder );
            if ( folioSave == null )
                return false;

            if ( plunders == null )
                plunders = new Dictionary<string, PlunderFolioSave>();

            if ( plunders.ContainsKey( folioSave.key ) )
                return false;

            plunders.Add( folioSave.key, folioSave );
            return true;
        }

        /// <summary>
        /// Looks up by slot key, so this is true only when a recorded entry's key equals that slot
        /// key.
        /// </summary>
        public bool CheckPlunder( SlotInterface plunder )
        {
            if ( plunder == null )
            {
                Debug.LogWarning( "Folio check plunder missing" );
                return false;
            }

            if ( plunders == null )
                return false;

            return plunders.ContainsKey( plunder.slotKey );
        }

        /// <summary>
        /// SEEN only makes sure the monster has an entry; VICTORY and DEFEAT also bump a counter.
        /// </summary>
        public enum MonsterUpdate
        {
            SEEN,
            VICTORY,
            DEFEAT
        };

        public bool UpdateMonster( MonsterInterface monster, MonsterUpdate action )
        {
            if ( monster == null )
            {
                Debug.LogWarning( "Folio add monster missing" );
                return false;
            }

            if ( monsters == null )
                monsters = new Dictionary<string, MonsterFolioSave>();

            MonsterFolioSave folioSave;
            // The first update of any kind creates the record, so a monster first met in a victory
            // gets a new entry and then the victory increment.
            if ( !monsters.ContainsKey( monster.key ) )
            {
                folioSave = MonsterFolioSave.Create( monster );
                monsters.Add( folioSave.key, folioSave );
            }
            else
            {
                folioSave = monsters[ monster.key ];
            }

            // SEEN matches no case and leaves the counters unchanged; the method returns true for
            // every non-null monster.
            switch ( action )
            {
                case MonsterUpdate.VICTORY:
                    folioSave.victories++;
                    break;
                case MonsterUpdate.DEFEAT:
                    folioSave.defeats++;
                    break;
            }

            return true;
        }

        /// <summary>
        /// Returns null both for a null argument and for a monster with no record, so the result
        /// alone cannot tell the two apart.
        /// </summary>
        public MonsterFolioSave GetMonster( MonsterInterface monster )
        {
            if ( monster == null )
            {
                Debug.LogWarning( "Folio get monster missing" );
                return null;
            }

            if ( monsters == null 
            || !monsters.ContainsKey( monster.key ) )
                return null;

            return monsters[ monster.key ];
        }

        /// <summary>
        /// Does the same lookup as GetMonster but returns a bool, and unlike UpdateMonster it never
        /// creates an entry.
        /// </summary>
        public bool CheckMonster( MonsterInterface monster )
        {
            if ( monster == null )
            {
                Debug.LogWarning( "Folio check monster missing" );
                return false;
            }

            if ( monsters == null )
                return false;

            return monsters.ContainsKey( monster.key );
        }

}
}
