using UnityEngine;
using System.Collections.Generic;

namespace Dungeon
{
  // basics for different spawn kinds of monsters
  public class LineageData : ScriptableObject
  {
    // folder for resources used to load all lineages
    public const string RESOURCE_FOLDER = "Dungeon/Characters/Lineages";

    // data sets for every available lineage
    private static Dictionary<string, LineageData> s_byName = new Dictionary<string, LineageData>();
    // convenient access to lineages based on scope
    private static Dictionary<Scope, List<LineageData>> s_byScope = new Dictionary<Scope, List<LineageData>>();

    // scope for LineageData restricted to use by characters, players, or both or pointless asset
    public enum Scope {
      NONE,
      PLAYER,
      CHARACTER,
      BOTH
    }

    // context for use of lineage
    [Header("Use")]
    [SerializeField] private Scope m_scope;

    // lineage model data
    [Header("Model")]
    [SerializeField] private string m_display;
    [SerializeField] private BipedLineage m_spriteLineage;
    [SerializeField] private BipedArmor m_spriteBody;
    [SerializeField] private BipedBoot m_spriteLegs;
    [SerializeField] private float m_scale;
    [SerializeField] private float m_radius;

    // default attribute tunes for this lineage
    [Header("Traits")]
    [SerializeField] private List<TraitTune> m_traitTunes;

    // where lineage is supposed to be used
    public Scope scope { get { return m_scope; } }

    // display name of the lineage
    public string display { get { return m_display; } }

    public BipedLineage spriteLineage { get { return m_spriteLineage; } }

    public BipedArmor spriteBody { get { return m_spriteBody; } }

    public BipedBoot spriteLegs { get { return m_spriteLegs; } }

    public float scale { get { return m_scale; } }

    public float radius { get { return m_radius; } }

    // load all lineages to maintain references for the game session
    public static void LoadData()
    {
      LineageData[] lineages = Resources.LoadAll<LineageData>(RESOURCE_FOLDER);
      foreach ( LineageData lineage in lineages ) {
        // Assets are keyed by name; a second asset with the same name is logged and left out of
        // both lookups.
        if ( s_byName.ContainsKey(lineage.name) == false ) {
          s_byName.Add(lineage.name, lineage);

          if ( lineage.scope == Scope.NONE ) {
            Debug.LogError("Lineage data scope NONE: " + lineage.name);
          }
          else if ( lineage.m_scope != Scope.BOTH ) {
            CacheData(lineage.m_scope, lineage);
          }
          // if both then put for each individual scope a reference
          else {
            CacheData(LineageData.Scope.PLAYER, lineage);
            CacheData(LineageData.Scope.CHARACTER, lineage);
          }
        }
        else {
          Debug.LogError("Duplicate lineage: " + lineage.name);
        }
      }
      // sanity check for appropriate data
      if ( s_byScope.ContainsKey(Scope.PLAYER) == false ) {
        Debug.LogError("Missing player lineage");
      }
    }

    // get a lineage reference by the string name (usually asset name)
    public static LineageData GetLineage(string name)
    {
      if ( s_byName.ContainsKey(name) ) {
        return s_byName[name];
      }

      Debug.LogError("No lineage: " + name);
      return null;
    }

    // get a list of lineages appropriate for a given scope
    public static List<LineageData> GetLineages(Scope scope)
    {
      if ( s_byScope.ContainsKey(scope) ) {
        return s_byScope[scope];
      }

      Debug.LogError("No lineage: " + scope);
      // An unknown scope yields a fresh empty list, so callers can iterate without a null check.
      return new List<LineageData>();
    }

    // apply the lineage trait tunes to the given attributes
    public void TuneTraits(Attributes tune)
    {
      tune.TuneTraits(m_traitTunes);
    }

    // save lineage for quick id
    public static void CacheData(Scope scope, LineageData lineage)
    {
      // The first lineage for a scope creates its list; later ones are appended unless the same
      // asset is already there.
      if ( s_byScope.ContainsKey(scope) == false ) {
        List<LineageData> list = new List<LineageData>();
        list.Add(lineage);
        s_byScope.Add(scope, list);
      }
      else {
        List<LineageData> list = s_byScope[scope];
        if ( list.Contains(lineage) == false ) {
          list.Add(lineage);
        }
        else {
          Debug.LogError("Duplicate lineage: " + lineage.name);
        }
      }
    }
  }
}
