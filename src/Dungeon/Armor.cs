/*
 * Defines a piece of armor in three parts: a runtime Armor that wears out, the ArmorData asset it
 * is built from, and an ArmorList that offers assets to pick from. SetupFactory must run before
 * Plunder can create armors, because it registers Factory. Factory checks an ArmorData asset and
 * an optional PlunderSave and wraps them in an Armor. The Armor answers almost every SlotInterface
 * query by reading its shared ArmorData. The one difference is slot detail: the Armor reports its
 * current condition, while the asset always reports 100. ArmorList offers only those assets whose
 * names no inventory item already uses.
 */
using UnityEngine;

namespace Dungeon
{
	public class Armor : Gadget, SlotInterface
	{
		// Class Data
		static PlunderResource<Armor,ArmorData> s_resources;

		// Dynamic Data
		ArmorData m_data;

		// Constructor
		Armor() {}

		//
		// Casting
		//
		public BipedArmor bipedSprites { get { return m_data.sprites; } }

		//
		// Factory
		//
		public static void SetupFactory()
		{
			// Pairs Factory with the asset folder. The same instance is kept here and handed to
			// Plunder, which files it under both the runtime type and the asset type.
			s_resources = new PlunderResource<Armor,ArmorData>( new PlunderResource<Armor,ArmorData>.Factory(Factory), ArmorData.RESOURCE_FOLDER );
			Plunder.AddFactory( typeof(Armor), typeof(ArmorData), s_resources );
		}

		/// <summary>
		/// Logs an error and returns null in three cases: data is null, data is not exactly
		/// ArmorData (subclasses are rejected too), or a save is given whose type is not exactly
		/// PlunderSave. A null save is accepted and produces a fresh armor with no wear.
		/// </summary>
		static Armor Factory( ScriptableObject data, PlunderSave save )
		{
			Armor output = null;
			if ( data == null ) {
				Debug.LogError( "Armor data missing" );

			} else if ( data.GetType() != typeof(ArmorData) ) {
				Debug.LogError( "Armor data mismatch: " + data.GetType().Name );

			} else if ( save != null && save.GetType() != typeof(PlunderSave) ) {
				Debug.LogError( "Armor save mismatch: " + save.GetType().Name );

			} else {
				output = new Armor();
				output.InitializeArmor( data as ArmorData, save );
			}
			return output;
		}

		void InitializeArmor( ArmorData data, PlunderSave save )
		{
			// Gadget setup runs first, so degradation is restored from the save before the asset
			// is attached.
			InitializeGadget( data.name, data.plunder, data.gadget, save );
			m_data = data;
		}

		//
		// Save Interface
		//

		public override PlunderSave GetSave()
		{
			// The variant stores the asset name, so reloading depends on finding an ArmorData with
			// the same name. Degradation is the only per-item state written.
			return new PlunderSave { type = GetType().Name, variant = m_data.name, degrade = degradation };
		}

		//
		// SlotInterface Properties
		//

		public SlotData.Kind slot { get { return m_data.slot; } }
		public string slotKey { get { return m_data.slotKey; } }
		public bool slotScarce { get { return m_data.slotScarce; } }
		public int slotCost { get { return m_data.slotCost; } }
		public Sprite slotIcon { get { return m_data.slotIcon; } }
		public string slotRate { get { return m_data.slotRate; } }
		public string slotDisplayName { get { return m_data.slotDisplayName; } }

		public bool IsSlotAvailable( int level )
		{
			return m_data.IsSlotAvailable( level );
		}

		public string GetSlotDetail( int level, Attributes attributes )
		{
			// ArmorData.GetSlotDetail always reports condition 100. This version passes the live
			// condition from Gadget, so a worn armor shows its wear.
			SlotDetail detail = new SlotDetail( m_data.plunder, m_data.gadget.boost );
			detail.SetGadget( m_data.gadget, condition );
			detail.SetResistance( m_data.gadget.boost );
			return detail.text;
		}

		public System.Collections.Generic.List<SlotValueData> GetSlotValues( int level, Attributes attributes )
		{
			// Level and attributes are passed on, but ArmorData ignores them and returns the
			// gadget's base trait values.
			return m_data.GetSlotValues( level, attributes );
		}

		//
		// Gadget Overrides
		//

		public override SlotInterface slotInterface { get { return this; } }
		/// <summary>
		/// Gadget.repairCost uses this value, so the repair price follows the boosted cost reported
		/// by the asset.
		/// </summary>
		protected override int fullGadgetCost { get { return slotCost; } }
	}

	//
	// Scriptable Object
	//

	public class ArmorData : ScriptableObject, SlotInterface
	{
		public const string RESOURCE_FOLDER = "Dungeon/Plunders/Armors";

		[SerializeField]
		PlunderData m_plunder;

		[SerializeField]
		GadgetData m_gadget;

		[SerializeField,Header("Biped")]
		BipedArmor m_sprites;

		// Casting
		public PlunderData plunder { get { return m_plunder; } }
		public GadgetData gadget { get { return m_gadget; } }
		public BipedArmor sprites { get { return m_sprites; } }

		//
		// SlotInterface Properties
		//

		public SlotData.Kind slot { get { return m_plunder.slot; } }

		/// <summary>
		/// GetType runs on the asset itself, so the key is "ArmorData:" followed by the asset name.
		/// </summary>
		public string slotKey { get { return GetType().Name + ":" + name; } }

		public bool slotScarce { get { return m_plunder.scarce; } }

		public int slotCost { get { return m_plunder.GetBoostCost( m_gadget.boost ); } }

		public Sprite slotIcon { get { return m_plunder.uiSprite; } }

		public string slotRate { get {
			// Empty when no boost is set. Otherwise it is the boost bonus with a plus sign; for
			// example, bonus 2 gives "+2".
			return ( m_gadget.boost != null ) ? ( "+" + m_gadget.boost.bonus ) : string.Empty;
		} }

		public string slotDisplayName {
			get { return m_plunder.GetDisplayName( m_gadget.boost ); }
		}

		public bool IsSlotAvailable( int level )
		{
			// Armor assets are offered at every level; the level argument is never read.
			return true;
		}

		public string GetSlotDetail( int level, Attributes attributes )
		{
			SlotDetail detail = new SlotDetail( m_plunder, m_gadget.boost );
			detail.SetGadget( m_gadget, 100 );
			detail.SetResistance( m_gadget.boost );
			return detail.text;
		}

		public System.Collections.Generic.List<SlotValueData> GetSlotValues( int level, Attributes attributes )
		{
			return m_gadget.GetBaseValues();
		}
	}

	//
	// Pick List
	//

	public class ArmorList : ScriptableObject, SlotListInterface
	{
		public const string RESOURCE_FOLDER = "Dungeon/Plunders/Armors";

		// Inspector
		[SerializeField] SlotData.Kind m_slot;
		[SerializeField] string m_listName;
		[SerializeField] Sprite m_listIcon;
		[SerializeField] System.Collections.Generic.List<ArmorData> m_armors;

		//
		// SlotListInterface
		//

		public SlotData.Kind slot { get { return m_slot; } }
		public string listName { get { return m_listName; } }
		public Sprite listIcon { get { return m_listIcon; } }

		public System.Collections.Generic.List<SlotInterface> GetListItems( System.Collections.Generic.List<Plunder> inventory )
		{
			System.Collections.Generic.List<SlotInterface> output = new System.Collections.Generic.List<SlotInterface>();
			// Only the first inventory item's slot is checked. On a mismatch the error is logged
			// and an empty list is returned. A null or empty inventory skips the check, and every
			// listed asset is offered.
			if ( inventory != null && inventory.Count > 0 && inventory[0].slotInterface.slot != m_slot ) {
				Debug.LogError( "ArmorList slot mismatch: " + inventory[0].slotInterface.slot );

			} else foreach ( ArmorData i in m_armors ) {
				bool inPlay = false;
				if ( inventory != null )
				foreach ( Plunder j in inventory ) {
					// Matching uses names only: an asset is hidden if any held item's slot
					// interface has the same name. If m_armors lists an asset twice, it is added
					// twice.
					if ( j.slotInterface.name == i.name ) {
						inPlay = true;
						break;
					}
				}
				if ( !inPlay ) {
					output.Add( i );
				}
			}

			return output;
		}
	}
}
