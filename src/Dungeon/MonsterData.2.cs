using UnityEngine;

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
      model.SetLayer("Small");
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
      model.SetLayer("Medium");
      return model;
    }

    // asset name for the monster interface
    string MonsterInterface.name { get { return name; } }
  }
}
