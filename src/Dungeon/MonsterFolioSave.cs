using QuareVia;
using System.Xml;

namespace Dungeon
{
  // persisted reference to a monster defeated by the player
  public class MonsterFolioSave
  {
    private const int SAVE_VERSION_LATEST = 1;

    // reference the related MonsterData asset
    public string key;
    // times this has been defeated
    public int victories;
    // times other monster were defeated
    public int defeats;

    // see static Create()
    public static MonsterFolioSave Create(MonsterInterface monster)
    {
      MonsterFolioSave save = null;

      if ( monster == null ) {
        UnityEngine.Debug.LogError("MonsterFolioSave monster missing");
      }
      else if ( monster.key == null ) {
        UnityEngine.Debug.LogError("MonsterFolioSave monster key missing: " + monster.name);
      }
      else {
        // A new record starts with zero victories and defeats.
        save = new MonsterFolioSave();
        save.key = monster.key;
        save.victories = 0;
        save.defeats = 0;
      }

      return save;
    }

    // one entry ready to persist the player's save
    public XmlElement GetXml(XmlDocument xmlDoc)
    {
      // create beginning of save
      XmlElement xmlMonster = xmlDoc.CreateElement("monster");
      XmlHelper.SetAttribute(xmlDoc, xmlMonster, "version", SAVE_VERSION_LATEST.ToString());
      XmlHelper.SetAttribute(xmlDoc, xmlMonster, "key", key);
      XmlHelper.SetAttribute(xmlDoc, xmlMonster, "victories", victories.ToString());
      XmlHelper.SetAttribute(xmlDoc, xmlMonster, "defeats", defeats.ToString());

      return xmlMonster;
    }

    // load a monster entry from a save into player memory
    public static MonsterFolioSave ParseXml(XmlElement xmlMonster)
    {
      MonsterFolioSave monster = new MonsterFolioSave();

      // check name just to be safe
      if ( xmlMonster.Name != "monster" ) {
        UnityEngine.Debug.LogError("MonsterFolioSave name mismatch: " + xmlMonster.Name + "!=monster");
        return null;
      }

      // retrieve version
      int version;
      // Only the latest version is accepted; an entry without a version or with any other version
      // is rejected.
      if ( XmlHelper.GetAttributeInt(xmlMonster, "version", out version) == false || version != SAVE_VERSION_LATEST ) {
        UnityEngine.Debug.LogError("MonsterFolioSave version mismatch: " + version + "!=" + SAVE_VERSION_LATEST);
        return null;
      }

      // retrieve parameters
      if ( XmlHelper.GetAttributeString(xmlMonster, "key", out monster.key) == false ) {
        return null;
      }
      if ( XmlHelper.GetAttributeInt(xmlMonster, "victories", out monster.victories) == false ) {
        return null;
      }
      if ( XmlHelper.GetAttributeInt(xmlMonster, "defeats", out monster.defeats) == false ) {
        return null;
      }

      return monster;
    }
  }
}
