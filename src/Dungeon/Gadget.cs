/*
 * Base class for equipment that wears out. It counts degradation against the durability in its
 * GadgetData and derives condition, unusability and repair cost from that count. It also adds its
 * base and boost trait tunes to an Attributes set. Subclass factories call InitializeGadget, and
 * subclasses supply fullGadgetCost for pricing repairs. GadgetData is the serialized block that
 * each item asset embeds.
 */
using UnityEngine;

namespace Dungeon
{
	public abstract class Gadget : Plunder
	{
		// Constants
		const float FULL_REPAIR_COST = 0.75f;

		// Dynamic Data
		GadgetData m_data;
		int m_degradation;

		// Constructor
		protected Gadget() {}

		//
		// LifeCycle
		//

		public virtual AssaultInterface assault { get { return null; } }
		/// <summary>
		/// Durability 0 switches wear off entirely, so condition stays 100 and unusable stays
		/// false.
		/// </summary>
		public virtual bool canDegrade { get { return m_data.durability > 0; } }
		public int degradation { get { return m_degradation; } }
		/// <summary>
		/// Percent remaining, in integer math: durability 8 and degradation 3 give 100 - 300/8 =
		/// 63.
		/// </summary>
		public int condition { get { return canDegrade ? 100 - degradation * 100 / m_data.durability : 100; } }
		protected virtual int fullGadgetCost { get { return 0; } }

		protected void InitializeGadget( string name, PlunderData plunder, GadgetData data, PlunderSave save )
		{
			InitializePlunder( name, plunder );
			m_data = data;
			if ( save != null ) {
				// Without a save the item starts with no wear.
				m_degradation = save.degrade;
			} else {
				m_degradation = 0;
			}
		}

		public override bool unusable {
			get { return canDegrade && degradation >= m_data.durability; }
		}

		//
		// Plunder Overrides
		//

		public override bool UpgradeCondition( Plunder plunder )
		{
			// Only an exact duplicate gadget can upgrade this one, and the upgrade is a full
			// repair. It returns false if there was no wear to repair. Anything else logs an error
			// and returns false.
			if ( plunder is Gadget && IsExactDuplicate(plunder) ) {
				return RepairCondition();
			}
			Debug.LogError( "Gadget upgrade mismatch: " + plunder.name );
			return false;
		}

		public override void AccumulateTraits( Attributes traits )
		{
			traits.TuneTraits( m_data.baseTraits );
			if ( m_data.boost != null ) {
				traits.TuneTraits( m_data.boost.baseTraits );
			}
		}

		//
		// Member Functions
		//

		public int repairCost {
			get {
				if ( canDegrade && m_degradation > 0 ) {
					float degrade = (float)m_degradation / m_data.durability;
					// Worn fraction times 75% of the full cost, rounded to the nearest whole
					// number. For example, 3 of 8 worn with cost 200 gives 0.375*0.75*200 = 56.25,
					// so 56.
					return (int)(degrade * FULL_REPAIR_COST * fullGadgetCost + 0.5f);
				}
				// Reached when nothing is worn or wear is disabled; the result is then 0.
				Debug.LogError( "No repair cost: " + name );
				return 0;
			}
		}

		public void DegradeCondition()
		{
			if ( canDegrade ) {
				// The count keeps rising past durability, so once the limit is reached the scene
				// is notified on every call, not just the first.
				if ( ++m_degradation >= m_data.durability ) {
					GameScene.instance.PlayerGadgetDegraded( this );
				}
			}
		}

		public bool RepairCondition()
		{
			if ( canDegrade && m_degradation > 0 ) {
				m_degradation = 0;
				return true;
			} else {
				return false;
			}
		}

		protected System.Collections.Generic.List<SlotValueData> GetBaseValues()
		{
			System.Collections.Generic.List<SlotValueData> output = new System.Collections.Generic.List<SlotValueData>();
			// Traits with no info or no icon are left out. For each trait shown, every boost tune
			// on the same trait is added to the base tune.
			foreach ( TraitTune i in m_data.baseTraits ) {
				TraitInfo info = TraitInfo.GetInfo( i.trait );
				if ( info != null && info.iconSprite != null ) {
					int sum = i.tune;
					if ( m_data.boost != null ) {
						foreach ( TraitTune j in m_data.boost.baseTraits ) {
							if ( j.trait == i.trait ) {
								sum += j.tune;
							}
						}
					}
					output.Add(new SlotValueData( info.iconSprite, sum.ToString() ));
				}
			}
			return output;
		}

		//
		// Sub-Classes
		//

		public enum Role
		{
			DEFENSE,
			ATTACK,
			MAGIC
		}
	}

	//
	// Generic Script Object
	//

	[System.Serializable]
	public class GadgetData
	{
		[SerializeField,Header("Gadget")]
		int m_durability; // indestructable if 0
		[SerializeField]
		System.Collections.Generic.List<TraitTune> m_baseTunes;

		[SerializeField,Header("Boost")]
		BoostData m_boost; // provides global tuning bonus

		// Casting
		public int durability { get { return m_durability; } }
		public System.Collections.Generic.IEnumerable<TraitTune> baseTraits { get { return m_baseTunes; } }
		public BoostData boost { get { return m_boost; } }

		public System.Collections.Generic.List<SlotValueData> GetBaseValues()
		{
			System.Collections.Generic.List<SlotValueData> output = new System.Collections.Generic.List<SlotValueData>();
			foreach ( TraitTune i in m_baseTunes ) {
				TraitInfo info = TraitInfo.GetInfo( i.trait );
				if ( info != null && info.iconSprite != null ) {
					int sum = i.tune;
					if ( m_boost != null ) {
						foreach ( TraitTune j in m_boost.baseTraits ) {
							if ( j.trait == i.trait ) {
								sum += j.tune;
							}
						}
					}
					output.Add(new SlotValueData( info.iconSprite, sum.ToString() ));
				}
			}
			return output;
		}
	}
}
