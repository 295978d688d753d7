using UnityEngine;
using QuareVia;

namespace Dungeon
{
  // always available action of physical damage when another is nearby
  public class Melee : AssaultInterface, ActionInterface
  {
    // the set of animations and associateds for a physical attack on target
    private MonsterMelee m_data;
    // remaining uses due to limitations
    private int m_uses;

    // cannot create without data
    private Melee(MonsterMelee data)
    {
      m_data = data;
      m_uses = m_data.baseUses;
    }

    // create a melee attack for a monster by the given data
    public static Melee Create(MonsterMelee data)
    {
      return new Melee(data);
    }

    // override for open action displayed denoting chance case
    public int chanceMax { get { return m_data.chanceMax; } }

    // within melee range with uses left
    public bool ActionAvailable(Character actor, Piece target)
    {
      if ( target != null && ( target is Player ) ) {
        // A base use count below 1 means unlimited uses; otherwise at least one must remain.
        if ( m_data.baseUses < 1 || m_uses > 0 ) {
          float distance = actor.mapPosition.DistanceTo(target.mapPosition);
          return m_data.assault.AssaultInRange(target, distance);
        }
      }

      return false;
    }

    // begin assault of this action onto target
    public bool UseAction(Character actor, Piece target)
    {
      if ( target == null || ( target is Player ) == false ) {
        Debug.LogError("Melee target invalid: " + name);
      }
      else if ( m_data.baseUses > 0 && m_uses < 1 ) {
        Debug.LogError("Melee has no uses left: " + name);
      }
      else {
        // Only counted uses are decremented, so the unlimited case stays at its starting value.
        if ( m_uses > 0 ) {
          m_uses--;
        }
        actor.HandleAssaultAction(target, this);

        return true;
      }

      return false;
    }


    // open name of the assault
    public string name { get { return m_data.assault.name; } }

    // included monster provided aspect
    public BoostData boostData { get { return m_data.boost; } }

    // open animation name
    public string animation { get { return m_data.animation; } }

    // open skill modifier for assault success
    public AssaultSkill GetSkillBoost(int level) { return null; }

    // open get assault information
    public AssaultData GetAssaultData(int level) { return m_data.assault; }

    // open notification processed when assault over
    public void AssaultComplete() { }
  }
}
