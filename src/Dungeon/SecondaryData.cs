/*
 * Serialized configuration for a secondary weapon: plunder and gadget data, the projectile
 * assault, the use limit, the per-use damage cost, and biped sprites and animation. Its slot
 * members describe a fresh item at full uses and condition 100. Secondary instances read most
 * values from here and call BaseDamage and RefillUseCost for damage and pricing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dungeon
{
	// ***************************************
	public class SecondaryData : ScriptableObject, SlotInterface
	// ***************************************
	{
		public const string RESOURCE_FOLDER	= "Dungeon/Plunders/OffHands/Secondaries";

		[SerializeField] PlunderData	m_plunder;
		public PlunderData	plunder			{ get { return m_plunder; } }

		[SerializeField] GadgetData		m_gadget;
		public GadgetData	gadget			{ get { return m_gadget; } }

		[Header("Projectile")]
		[SerializeField] AssaultData	m_projectile;
		public AssaultData	assault			{ get { return m_projectile; } }

		[Header("Secondary")]
		[SerializeField] int			m_baseUses;
		public int			baseUses		{ get { return m_baseUses; } }

		[SerializeField] float			m_damageCost;

		[Header("Biped")]
		[SerializeField] BipedWeapon	m_sprites;
		public BipedWeapon	sprites			{ get { return m_sprites; } }

		[SerializeField] string			m_animation;
		public string		animation		{ get { return m_animation; } }

		// SlotInterface
		// -------------
		public SlotData.Kind	slot		{ get { return m_plunder.slot; } }
		/// <summary>
		/// Built from the type name and asset name, so each asset gets a distinct key.
		/// </summary>
		public string			slotKey		{ get { return GetType().Name + ":" + name; } }

		public bool				slotScarce	{ get { return m_plunder.scarce; } }
		public int				slotCost
		{
			get
			{
				// A limited item is priced with a full set of uses added to the base cost.
				if (m_baseUses > 0)
					return m_plunder.baseCost + RefillUseCost(m_baseUses);
				return m_plunder.GetBoostCost(m_gadget.boost);
			}
		}
		public Sprite			slotIcon	{ get { return m_plunder.uiSprite; } }
		public string			slotRate
		{
			get
			{
				if (m_baseUses > 0)
					return "#" + m_baseUses;
				return (m_gadget.boost != null) ? ("+" + m_gadget.boost.bonus) : string.Empty;
			}
		}
		public string			slotDisplayName	{ get { return m_plunder.GetDisplayName(m_gadget.boost); } }

		public bool IsSlotAvailable(int level)	{ return true; }

		public string GetSlotDetail(int level, Attributes attributes)
		{
			SlotDetail	detail;
			if (m_baseUses > 0)	detail	= new SlotDetail(m_plunder, slotCost);
			else				detail	= new SlotDetail(m_plunder, m_gadget.boost);
			detail.SetGadget(m_gadget, 100);
			detail.SetAttack(m_projectile, m_gadget.boost, 0, 0);
			detail.SetDamage(m_projectile.damage, m_gadget.boost, BaseDamage(attributes));
			detail.SetResistance(m_gadget.boost);
			return detail.text;
		}

		public  List<SlotValueData>  GetSlotValues(int level, Attributes attributes)
		{
			return m_projectile.damage.GetDamageValues(m_gadget.boost, BaseDamage(attributes));
		}

		// Secondary
		// ---------
		public int	BaseDamage(Attributes attributes)
		{
			// With no attributes the bonus is zero. Otherwise the damage trait that matches the
			// projectile's attack kind supplies it.
			if (attributes == null)
				return 0;
			else if (m_projectile.attack == TraitInfo.Kind.MAGIC)
				return attributes.GetTrait(TraitInfo.Kind.DAMAGE_MAGIC);
			else
				return attributes.GetTrait(TraitInfo.Kind.DAMAGE_HEALTH);
		}

		/// <summary>
		/// Zero for unlimited items. Otherwise the cost is damageMax × damageCost × uses, rounded
		/// half up for positive values: damageMax 7, damageCost 0.5 and 3 uses give 10.5 + 0.5 =
		/// 11.
		/// </summary>
		public int RefillUseCost(int uses)
		{
			if (m_baseUses < 1)
				return 0;
			else
				return (int)(m_projectile.damage.damageMax * m_damageCost * uses + 0.5f);
		}

	}
}
