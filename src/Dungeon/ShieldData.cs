/*
 * Serialized configuration for a shield: plunder and gadget data, shielding values and biped
 * sprites. Its slot members describe a new shield, priced from the gadget boost and shown at
 * condition 100. Shield reads them through its m_data reference.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dungeon
{
	// ***************************************
	public class ShieldData : ScriptableObject, SlotInterface
	// ***************************************
	{
		public const string RESOURCE_FOLDER	= "Dungeon/Plunders/OffHands/Shields";

		[SerializeField] PlunderData	m_plunder;
		public PlunderData	plunder			{ get { return m_plunder; } }

		[SerializeField] GadgetData		m_gadget;
		public GadgetData	gadget			{ get { return m_gadget; } }

		[Header("Shielding")]
		[SerializeField] ShieldingData	m_shielding;
		public ShieldingData	shielding	{ get { return m_shielding; } }

		[Header("Biped")]
		[SerializeField] BipedWeapon	m_sprites;
		public BipedWeapon	sprites			{ get { return m_sprites; } }

		// SlotInterface
		// -------------
		public SlotData.Kind	slot		{ get { return m_plunder.slot; } }
		/// <summary>
		/// Type name plus asset name gives each shield asset its own key.
		/// </summary>
		public string			slotKey		{ get { return GetType().Name + ":" + name; } }

		public bool				slotScarce	{ get { return m_plunder.scarce; } }
		public int				slotCost	{ get { return m_plunder.GetBoostCost(m_gadget.boost); } }
		public Sprite			slotIcon	{ get { return m_plunder.uiSprite; } }
		public string			slotRate
		{
			// Shows the boost bonus with a plus sign, or an empty string when there is no boost.
			get { return (m_gadget.boost != null) ? ("+" + m_gadget.boost.bonus) : string.Empty; }
		}
		public string			slotDisplayName{ get { return m_plunder.GetDisplayName(m_gadget.boost); } }

		public bool IsSlotAvailable(int level)	{ return true; }

		public string GetSlotDetail(int level, Attributes attributes)
		{
			SlotDetail	detail	= new SlotDetail(m_plunder, m_gadget.boost);
			detail.SetGadget(m_gadget, 100);
			detail.SetResistance(m_gadget.boost);
			return detail.text;
		}
		public  List<SlotValueData>  GetSlotValues(int level, Attributes attributes)
		{
			// Values come from the gadget's base values; level and attributes are ignored.
			return m_gadget.GetBaseValues();
		}
	}
}
