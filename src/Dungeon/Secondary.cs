/*
 * Wraps a SecondaryData asset as an equippable off-hand item that performs ranged assaults and may
 * carry a limited number of uses. SetupFactory registers Factory with Plunder. Factory builds an
 * instance only when the asset is exactly SecondaryData and the save is null or exactly
 * PlunderSave, and InitializeSecondary then takes the use count from the save or the asset. Most
 * slot and assault members read from the shared asset. m_uses is the per-item state: UseAction
 * spends it, RefillUses and SetLargerUses restore it, and GetSave stores it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dungeon
{
	// **************************************************
	public class Secondary : OffHand, AssaultInterface, ActionInterface, SlotInterface
	// **************************************************
	{
		// Item data loaded from resources
		private const string RESOURCE_FOLDER	= "Dungeon/Plunders/OffHands/Secondaries";
		/// <summary>
		/// Set by SetupFactory; holds the factory and resource folder that Plunder is given through
		/// AddFactory.
		/// </summary>
		static private PlunderResource<Secondary, SecondaryData>	s_resources;
		/// <summary>
		/// Perform one time setup SetupFactory that is called by Plunder.
		/// Registers the static Factory function with Plunder.
		/// </summary>
		static public void SetupFactory()
		{
		    s_resources	= new PlunderResource<Secondary, SecondaryData>(Factory, RESOURCE_FOLDER);
			Plunder.AddFactory(typeof(Secondary), typeof(SecondaryData), s_resources);
		}

		/// <summary>
		/// Factory function to create a Secondary with supplied data and save
		/// </summary>
		static Secondary Factory(ScriptableObject data, PlunderSave save)
		{
			Secondary	secondary = null;
			// The checks run in order and only the first failure is logged, after which null is
			// returned. The exact type comparisons reject subclasses of SecondaryData or
			// PlunderSave.
			if (data == null)	Debug.LogError("Secondary data missing");
			else if (data.GetType() != typeof(SecondaryData))
									Debug.LogError("Secondary data mismatch: " + (data.GetType()).Name);
			else if (save != null && save.GetType() != typeof(PlunderSave))
									Debug.LogError("Secondary save mismatch: " + (save.GetType()).Name);
			else
			{
				secondary	= new Secondary();
				secondary.InitializeSecondary(data as SecondaryData, save);
			}
			return secondary;
		}

		// Plunder
		// -------
		SecondaryData	m_data;
		/// <summary>
		/// Remaining uses for this item. It only matters when the asset's baseUses is above zero,
		/// and it starts at baseUses unless a save supplies it.
		/// </summary>
		int				m_uses;

		/// <summary>
		/// Private, so instances come only from Factory, which also runs initialization.
		/// </summary>
		Secondary() {}

		// SLOT INTERFACE
		// --------------
		public SlotData.Kind	slot	{ get { return m_data.slot; } }
		public string			slotKey	{ get { return m_data.slotKey; } }

		public bool			slotScarce			{ get { return m_data.slotScarce; } }
		public int			slotCost
		{
			get
			{
				// Limited-use items are priced by their current uses rather than a full load:
				// baseCost 20 plus RefillUseCost(3) of 15 gives 35. Unlimited items use the
				// asset's boost-based cost.
				if (m_data.baseUses > 0)
					return m_data.plunder.baseCost + m_data.RefillUseCost(m_uses);
				return m_data.slotCost;
			}
		}
		public Sprite		slotIcon	{ get { return m_data.slotIcon; } }
		public string		slotRate
		{
			get
			{
				// Limited-use items show the remaining count, such as "#3". Others show the boost
				// bonus, or nothing when there is no boost.
				if (m_data.baseUses > 0)
					return "#" + m_uses;
				return (m_data.gadget.boost != null) ? ("+" + m_data.gadget.boost.bonus) : string.Empty;
			}
		}
		public string		slotDisplayName	{ get { return m_data.slotDisplayName; } }

		public bool IsSlotAvailable(int level)	{ return m_data.IsSlotAvailable(level); }

		// Gadget detail string for UI
		public string GetSlotDetail(int level, Attributes attributes)
		{
			SlotDetail	detail;
			// Limited-use items build the detail from the current-use price, while others show the
			// boost. The condition passed below is this item's current condition, not the asset's
			// fixed 100.
			if (m_data.baseUses > 0)	detail	= new SlotDetail(m_data.plunder, slotCost);
			else						detail	= new SlotDetail(m_data.plunder, m_data.gadget.boost);
			detail.SetGadget(m_data.gadget, condition);
			detail.SetAttack(m_data.assault, m_data.gadget.boost, 0, 0);
			detail.SetDamage(m_data.assault.damage, m_data.gadget.boost, m_data.BaseDamage(attributes));
			detail.SetResistance(m_data.gadget.boost);
			return detail.text;
		}

		public  List<SlotValueData>  GetSlotValues(int level, Attributes attributes)
		{
			return m_data.GetSlotValues(level, attributes);
		}

		// ACTION INTERFACE
		// ----------------
		public bool ActionAvailable(Character actor, Piece target)
		{
			// Items without a use limit (baseUses below 1) pass the inner check, while limited
			// items need at least one use left. Only then is the map distance tested against the
			// assault's range.
			if (target != null && target.assaultable)
				if (m_data.baseUses < 1 || m_uses > 0)
			{
				float			distance	= actor.mapPosition.DistanceTo(target.mapPosition);
				return m_data.assault.AssaultInRange(target, distance);
			}
			return false;
		}

		public bool UseAction(Character actor, Piece target)
		{
			// Mirrors ActionAvailable's target and use checks but logs each failure; range is not
			// checked here.
			if (target == null || !target.assaultable)
				Debug.LogError("Secondary target invalid: " + name);
			else if (m_data.baseUses > 0 && m_uses < 1)
				Debug.LogError("Secondary has no uses left: " + name);
			else
			{
				// m_uses is only decremented when positive, so unlimited items keep their value
				// and the count never drops below zero.
				if (m_uses > 0)
					 --m_uses;
				actor.HandleAssaultAction(target, this);
				return true;
			}
			return false;
		}

		// ASSAULT INTERFACE
		// -----------------
		public BoostData boostData	{ get { return m_data.gadget.boost; } }
		public string animation		{ get { return m_data.animation; } }

		public AssaultSkill GetSkillBoost(int level)	{ return null; }
		public AssaultData GetAssaultData(int level)	{ return m_data.assault; }
		/// <summary>
		/// Each completed assault wears down this item's condition.
		/// </summary>
		public void AssaultComplete()					{ DegradeCondition(); }

		// PLUNDER INTERFACE
		// -----------------
		public override SlotInterface slotInterface	{ get { return this; } }

		public override bool UpgradeCondition(Plunder plunder)
		{
			// Only an exact duplicate counts. Its arrival repairs condition and takes the other
			// copy's uses when it holds more, and the result is true if either of these changed
			// anything.
			if		(plunder is Secondary && IsExactDuplicate(plunder))
			{
				Secondary		secondary	= plunder as Secondary;
				bool			result		= RepairCondition();
				if (secondary.m_data.baseUses > 0 && secondary.m_uses > m_uses)
				{
					m_uses	= secondary.m_uses;
					result	= true;
				}
				return result;
			}
			else Debug.LogError("Secondary upgrade mismatch: " + plunder.name);
			return false;
		}

		public override AssaultInterface assault		{ get { return this; } }
		protected override int fullGadgetCost			{ get{ return slotCost; } }

		// OFF HAND INTERFACE
		// ------------------
		public override BipedWeapon bipedSprites	{ get { return m_data.sprites; } }

		// SECONDARY INTERFACE
		// -------------------
		public bool refillRequired	{ get { return m_data.baseUses > 0 && m_uses < m_data.baseUses; } }
		/// <summary>
		/// Prices only the missing uses: with baseUses 5 and m_uses 2 this is RefillUseCost(3).
		/// </summary>
		public int refillCost		{ get { return m_data.RefillUseCost(m_data.baseUses - m_uses); } }

		/// Refill the uses to the base level.
		/// Used by the shrine to refill quivers when the player pays.
		public bool RefillUses()
		{
			if (refillRequired)
			{
				m_uses	= m_data.baseUses;
				return true;
			}
			return false;
		}

		/// Set uses to larger quantity,
		/// Used by shop to top off quiver when purchased
		public void SetLargerUses(Secondary secondary)
		{
			// Matches by assault asset rather than item identity, and only ever raises the count.
			if (secondary.m_data.assault == m_data.assault)
			{
				if (secondary.m_data.baseUses > 0 && secondary.m_uses > m_uses)
					m_uses	= secondary.m_uses;
			}
			else Debug.LogError("Secondary set uses aspect mismatch: " + secondary.m_data.assault.name + " != " + m_data.assault.name);
		}

		// INITIALIZATION
		// --------------

		void InitializeSecondary(SecondaryData data, PlunderSave save)
		{
			InitializeOffHand(data.name, data.plunder, data.gadget, save);
			m_data	= data;
			// A save overrides the starting uses, so a partly spent item keeps its count after
			// loading.
			if (save != null)		m_uses = save.uses;
			else					m_uses	= m_data.baseUses;
		}

		// SAVE DATA
		// ---------
		public override PlunderSave GetSave()
		{
			// Type name and asset name let a factory find the same asset again; condition and uses
			// carry the per-item state.
			PlunderSave		save	= new PlunderSave();
			save.type				= GetType().Name;
			save.variant			= m_data.name;
			save.degrade			= degradation;
			save.uses				= m_uses;
			return save;
		}


	}
}
