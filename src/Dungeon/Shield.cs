/*
 * Wraps a ShieldData asset as an equippable off-hand item whose only per-item state is the
 * condition held by its base class. SetupFactory registers Factory with Plunder. Factory validates
 * the asset and save types and calls InitializeShield, which passes name, plunder and gadget data
 * to InitializeOffHand before keeping the asset. Slot members pass straight through to the asset,
 * except the detail text, which uses current condition. GetSave records the type, asset name and
 * degradation.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dungeon
{
	// **************************************************
	public class Shield : OffHand, SlotInterface
	// **************************************************
	{
		// Item data loaded from resources
		private const string RESOURCE_FOLDER	= "Dungeon/Plunders/OffHands/Shields";
		/// <summary>
		/// Assigned by SetupFactory; keeps the factory and folder registered with Plunder.
		/// </summary>
		static private PlunderResource<Shield, ShieldData>	s_resources;
		// Perform one time setup SetupFactory that is called by Plunder.
		/// Registers the static Factory function with Plunder.
		static public void SetupFactory()
		{
		    s_resources	= new PlunderResource<Shield, ShieldData>(Factory, RESOURCE_FOLDER);
			Plunder.AddFactory(typeof(Shield), typeof(ShieldData), s_resources);
		}

		/// Factory function to create a Shield with supplied data and save
		static Shield Factory(ScriptableObject data, PlunderSave save)
		{
			Shield	shield	= null;
			// The checks run in order, logging only the first failure and returning null. The
			// exact type comparisons reject subclasses.
			if (data == null)				Debug.LogError("Shield data missing");
			else if (data.GetType() != typeof(ShieldData))
											Debug.LogError("Shield data mismatch: " + (data.GetType()).Name);
			else if (save != null && save.GetType() != typeof(PlunderSave))
											Debug.LogError("Shield save mismatch: " + (save.GetType()).Name);
			else
			{
				shield	= new Shield();
				shield.InitializeShield(data as ShieldData, save);
			}
			return shield;
		}

		/// <summary>
		/// Explicitly implements the interface's name with the inherited item name.
		/// </summary>
		string SlotInterface.name	{ get { return name; } }

		// Plunder
		// -------
		ShieldData	m_data;

		Shield() {}

		// SLOT INTERFACE
		// --------------
		public SlotData.Kind	slot		{ get { return m_data.slot; } }
		public string			slotKey		{ get { return m_data.slotKey; } }

		public bool			slotScarce		{ get { return m_data.slotScarce; } }
		public int			slotCost		{ get { return m_data.slotCost; } }
		public Sprite			slotIcon	{ get { return m_data.slotIcon; } }
		public string			slotRate	{ get { return m_data.slotRate; } }
		public string			slotDisplayName	{ get { return m_data.slotDisplayName; } }

		public bool IsSlotAvailable(int level)	{ return m_data.IsSlotAvailable(level); }

		// Gadget detail string for UI
		public string GetSlotDetail(int level, Attributes attributes)
		{
			SlotDetail	detail	= new SlotDetail(m_data.plunder, m_data.gadget.boost);
			// Uses this item's current condition, unlike ShieldData, which always reports 100.
			detail.SetGadget(m_data.gadget, condition);
			detail.SetResistance(m_data.gadget.boost);
			return detail.text;
		}
		public  List<SlotValueData>  GetSlotValues(int level, Attributes attributes)
		{
			return m_data.GetSlotValues(level, attributes);
		}

		// SLOT INTERFACE
		// --------------
		public override SlotInterface slotInterface	{ get { return this; } }
		/// <summary>
		/// The full price the base class works from is the asset's boost-based slot cost.
		/// </summary>
		protected override int fullGadgetCost	{ get{ return slotCost; } }

		// BIPED INTERFACE
		// ---------------
		public override BipedWeapon bipedSprites	{ get { return m_data.sprites; } }

		// INITIALIZATION
		// --------------
		void InitializeShield(ShieldData data, PlunderSave save)
		{
			InitializeOffHand(data.name, data.plunder, data.gadget, save);
			m_data	= data;
		}

		// SAVE DATA
		// ---------
		public override PlunderSave GetSave()
		{
			// No use count is saved because shields have none; the asset name lets the factory
			// reload the same ShieldData.
			PlunderSave		save	= new PlunderSave();
			save.type				= GetType().Name;
			save.variant			= m_data.name;
			save.degrade			= degradation;
			return save;
		}


	}
}
