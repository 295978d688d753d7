/*
 * Holds the tunable data for one kind of attack and resolves a single attack into damage hits.
 * Also defines BoostData, an asset that adds bonuses and critical damage. AssaultInRange decides
 * whether a target can be reached. Attack then turns a die roll and both sides' traits into a hit
 * quality, and rolls damage through AssaultDamage. It next adds trait bonuses and boost critical
 * damage, then subtracts the target's resistances. Bonuses and resistances are scaled by
 * Master.instance.hitPointScale.
 */
using UnityEngine;

namespace Dungeon
{
	//
	// Scriptable Object
	//

	public class AssaultData : ScriptableObject
	{
		public const string RESOURCE_FOLDER = "Dungeon/Plunders/Projectiles";

		[SerializeField,Header("Assault")]
		float m_rangeMin;
		[SerializeField]
		float m_rangeMax;
		[SerializeField]
		TraitInfo.Kind m_attack;
		[SerializeField]
		TraitInfo.Kind m_defend;
		[SerializeField]
		int m_criticalRoll;
		[SerializeField]
		AssaultDamage m_damage;

		[SerializeField,Header("Audio")]
		string m_hitAudio;
		[SerializeField]
		string m_missAudio;

		[SerializeField,Header("Effects")]
		EffectAnim m_shootEffect;
		[SerializeField]
		EffectAnim m_hitEffect;

		// Casting
		public float rangeMin { get { return m_rangeMin; } }
		public float rangeMax { get { return m_rangeMax; } }
		public TraitInfo.Kind attack { get { return m_attack; } }
		/// <summary>
		/// m_criticalRoll counts how many faces of a twenty-sided roll give a critical, so a value
		/// of 2 gives 2*100/20 = 10 percent.
		/// </summary>
		public int criticalPercent { get { return m_criticalRoll * 100 / 20; } }
		public AssaultDamage damage { get { return m_damage; } }
		public string hitAudio { get { return m_hitAudio; } }
		public string missAudio { get { return m_missAudio; } }
		public EffectAnim shootEffect { get { return m_shootEffect; } }
		public EffectAnim hitEffect { get { return m_hitEffect; } }

		public bool AssaultInRange( Piece target, float distance )
		{
			// The minimum range tests the raw distance, but the maximum range allows for the
			// target's radius. With rangeMax 5 and radius 1, a distance of 6 is still in range.
			return rangeMin <= distance && rangeMax >= distance - target.targetRadius;
		}

		public System.Collections.Generic.List<AssaultHit> Attack( AssaultInterface assault, int attackLevel, Attributes attackStats, int attackRoll, Attributes targetStats )
		{
			int attackTrait = attackStats.GetTrait( m_attack );
			int defendTrait = targetStats.GetTrait( m_defend );

			// Attack Tuning
			int attackTune = (attackTrait-10) / 2;
			BoostData boostData = assault.boostData;
			if ( boostData != null ) {attackTune += boostData.bonus;}
			AssaultSkill skillLevel = assault.GetSkillBoost( attackLevel );
			if ( skillLevel != null ) {attackTune += skillLevel.attackTune;}

			// Commit Hit
			int attackTotal = attackTune + attackRoll;
			// With m_criticalRoll 1 this is 19, so only a roll of 20 can be critical.
			int criticalMin = 20 - m_criticalRoll;
			Thing.BoolHit bhit = Thing.BoolHit.MISS;
			int chance = 0;
			if ( attackRoll <= 1 ) { // auto miss
			} else if ( attackRoll == 20 || attackTotal >= defendTrait ) { // auto hit
				// A natural 20 that still falls short of the defense counts as a plain hit, not a
				// critical.
				bhit = ( attackRoll > criticalMin && attackTotal >= defendTrait ) ? Thing.BoolHit.CRITICAL : Thing.BoolHit.HIT;
				chance = 100;
			} else if ( attackRoll > 3 ) { // calculated hit
				bhit = Thing.BoolHit.HIT;
				// attackTotal minus attackTune is just the roll, so this works out to
				// (roll-3)*100/(defend-tune-3). With defense 15, tune 2 and roll 8, that is 500/10
				// = 50. The divisor is positive in this branch, because the roll is above 3 yet
				// the total misses the defense. Rolls of 2 or 3 that miss stay MISS with chance 0.
				chance = (attackTotal-attackTune-3) * 100 / (defendTrait-attackTune-3);
			}

			// Process Hit
			System.Collections.Generic.List<AssaultHit> output = new System.Collections.Generic.List<AssaultHit>();
			int damage = m_damage.RollDamage( bhit, chance, boostData, skillLevel );
			if ( damage > 0 ) {
				int healthScale = Master.instance.hitPointScale;
				// Trait bonuses apply only when the roll produced damage. A magic attack with a
				// magic aspect adds DAMAGE_MAGIC, and non-magic health damage adds DAMAGE_HEALTH.
				// Any other combination gets no bonus.
				if ( m_attack == TraitInfo.Kind.MAGIC && m_damage.aspect.magic ) {
					damage += attackStats.GetTrait( TraitInfo.Kind.DAMAGE_MAGIC ) * healthScale;
				} else if ( m_damage.aspect.kind == AspectInfo.Kind.HEALTH && !m_damage.aspect.magic ) {
					damage += attackStats.GetTrait( TraitInfo.Kind.DAMAGE_HEALTH ) * healthScale;
				}

				// Critical Effects
				if ( boostData != null && bhit == Thing.BoolHit.CRITICAL ) {
					int cEffect = boostData.RollCritical();
					// Critical damage goes one of two ways. If the critical aspect matches the
					// main aspect, or none is set, it merges into the main damage before
					// resistance. Any other aspect becomes its own hit, reduced by the target's
					// resistance to that aspect and listed before the main hit.
					if ( boostData.criticalAspect == null || boostData.criticalAspect.kind == m_damage.aspect.kind ) {
						damage += cEffect;
					} else if ( cEffect > 0 ) {
						cEffect -= targetStats.GetResist( boostData.criticalAspect.kind ) * healthScale;
						if (cEffect > 0) {output.Add(new AssaultHit(boostData.criticalAspect,cEffect));}
					}
				}

				// Resistance is scaled by hitPointScale like the bonuses. The result holds zero,
				// one or two hits, and never a hit of zero or less.
				damage -= targetStats.GetResist( m_damage.aspect.kind ) * healthScale;
				if ( damage > 0 ) {output.Add(new AssaultHit(m_damage.aspect,damage));}
			}

			return output;
		}
	}

	//
	// Assault Boost
	//

	public class BoostData : ScriptableObject
	{
		public const string RESOURCE_FOLDER = "Dungeon/Plunders/Boosts";

		[SerializeField,Header("Display")]
		string m_displayPrefix;
		[SerializeField]
		string m_displaySuffix;
		[SerializeField,TextArea(2,5)]
		string m_description;

		[SerializeField,Header("Tunes")]
		int m_bonus;
		[SerializeField]
		System.Collections.Generic.List<TraitTune> m_baseTraits;
		[SerializeField]
		System.Collections.Generic.List<AspectTune> m_baseResists;

		[SerializeField,Header("Critical")]
		AspectInfo m_criticalAspect;
		[SerializeField]
		int m_criticalRolls;
		[SerializeField]
		int m_criticalDie;

		// Casting
		public string displayPrefix { get { return m_displayPrefix; } }
		public string displaySuffix { get { return m_displaySuffix; } }
		public string description { get { return m_description; } }
		public int bonus { get { return m_bonus; } }
		public System.Collections.Generic.IEnumerable<TraitTune> baseTraits { get { return m_baseTraits; } }
		public System.Collections.Generic.IEnumerable<AspectTune> baseResists { get { return m_baseResists; } }
		public AspectInfo criticalAspect { get { return m_criticalAspect; } }
		public int criticalMin { get { return m_criticalRolls; } }
		/// <summary>
		/// criticalMin and criticalMax are in unscaled die units, whereas RollCritical multiplies
		/// each roll by hitPointScale.
		/// </summary>
		public int criticalMax { get { return m_criticalDie * m_criticalRolls; } }

		public int RollCritical()
		{
			int damageMin = Master.instance.hitPointScale;
			int damage = 0;
			for ( int i = 0; i < m_criticalRolls; ++i ) {
				// Random.Range with int arguments excludes the upper bound, so each roll is
				// uniform from scale to die*scale. With 2 rolls, die 6 and scale 10, the total
				// lies between 20 and 120. Zero rolls returns 0.
				damage += UnityEngine.Random.Range(damageMin, m_criticalDie*damageMin+1);
			}
			return damage;
		}
	}
}
