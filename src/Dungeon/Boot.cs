/*
 * Defines boots in three parts: a runtime Boot that wears out, the BootData asset it is built
 * from, and a BootList that offers assets to pick from. The assets also carry biped sprites and a
 * step sound. SetupFactory registers Factory with Plunder and must run first; Factory then
 * validates an asset and an optional save and builds the Boot. Boot answers SlotInterface queries
 * from its asset, except that slot detail uses the item's live condition. BootList filters out
 * assets already held in the given inventory.
 */
using UnityEngine;

namespace Dungeon
{
	public class Boot : Gadget, SlotInterface
	{
		// Class Data
		static PlunderResource<Boot,BootData> s_resources;

		// Dynamic Data
		BootData m_data;

		// Constructor
		Boot() {}

		//
		// Casting
		//
		public BipedBoot bipedSprites { get { return m_data.sprites; } }
		public string stepAudio { get { return m_data.stepAudio; } }

		//
		// Factory
		//
		public static void SetupFactory()
		{
			// One resource instance is created, kept in s_resources and registered with Plunder
			// under both Boot and BootData.
			s_resources = new PlunderResource<Boot,BootData>( new PlunderResource<Boot,BootData>.Factory(Factory), BootData.RESOURCE_FOLDER );
			Plunder.AddFactory( typeof(Boot), typeof(BootData), s_resources );
		}

		/// <summary>
		/// Rejects the asset, with a logged error and a null result, if it is null or not exactly
		/// BootData. A save of any type other than exactly PlunderSave is also rejected. Passing no
		/// save builds a boot with no wear.
		/// </summary>
		static Boot Factory( ScriptableObject data, PlunderSave save )
		{
			Boot output = null;
			if ( data == null ) {
				Debug.LogError( "Boot data missing" );

			} else if ( data.GetType() != typeof(BootData) ) {
				Debug.LogError( "Boot data mismatch: " + data.GetType().Name );

			} else if ( save != null && save.GetType() != typeof(PlunderSave) ) {
				Debug.LogError( "Boot save mismatch: " + save.GetType().Name );

			} else {
				output = new Boot();
				output.InitializeBoot( data as BootData, save );
			}
			return output;
		}

		void InitializeBoot( BootData data, PlunderSave save )
		{
			// Gadget setup runs before the asset is stored, restoring degradation from the save or
			// resetting it to 0.
			InitializeGadget( data.name, data.plunder, data.gadget, save );
			m_data = data;
		}

		//
		// Save Interface
		//

		public override PlunderSave GetSave()
		{
			// Only the asset name and degradation are written, so loading relies on a BootData
			// with a matching name still existing.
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
			SlotDetail detail = new SlotDetail( m_data.plunder, m_data.gadget.boost );
			// Uses the boot's current condition; the asset version of this method always uses 100.
			detail.SetGadget( m_data.gadget, condition );
			detail.SetResistance( m_data.gadget.boost );
			return detail.text;
		}

		public System.Collections.Generic.List<SlotValueData> GetSlotValues( int level, Attributes attributes )
		{
			// Slot values come from the asset's gadget base tunes, so the level and attributes
			// have no effect.
			return m_data.GetSlotValues( level, attributes );
		}

		//
		// Gadget Overrides
		//

		public override SlotInterface slotInterface { get { return this; } }
		/// <summary>
		/// This cost is what Gadget.repairCost scales, so boot repairs are priced from the boosted
		/// slot cost.
		/// </summary>
		protected override int fullGadgetCost { get { return slotCost; } }
	}

	//
	// Scriptable Object
	//

	public class BootData : ScriptableObject, SlotInterface
	{
		public const string RESOURCE_FOLDER = "Dungeon/Plunders/Boots";

		[SerializeField]
		PlunderData m_plunder;

		[SerializeField]
		GadgetData m_gadget;

		[SerializeField,Header("Biped")]
		BipedBoot m_sprites;

		[SerializeField,Header("Audio")]
		string m_stepAudio;

		// Casting
		public PlunderData plunder { get { return m_plunder; } }
		public GadgetData gadget { get { return m_gadget; } }
		public BipedBoot sprites { get { return m_sprites; } }
		public string stepAudio { get { return m_stepAudio; } }

		//
		// SlotInterface Properties
		//

		public SlotData.Kind slot { get { return m_plunder.slot; } }

		/// <summary>
		/// Builds the key from this asset's type name and its asset name, joined by a colon.
		/// </summary>
		public string slotKey { get { return GetType().Name + ":" + name; } }

		public bool slotScarce { get { return m_plunder.scarce; } }

		public int slotCost { get { return m_plunder.GetBoostCost( m_gadget.boost ); } }

		public Sprite slotIcon { get { return m_plunder.uiSprite; } }

		public string slotRate { get {
			// A boost of +3 shows as "+3". Without a boost the rate is an empty string.
			return ( m_gadget.boost != null ) ? ( "+" + m_gadget.boost.bonus ) : string.Empty;
		} }

		public string slotDisplayName {
			get { return m_plunder.GetDisplayName( m_gadget.boost ); }
		}

		public bool IsSlotAvailable( int level )
		{
			// Boot assets are available at every level.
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

	public class BootList : ScriptableObject, SlotListInterface
	{
		public const string RESOURCE_FOLDER = "Dungeon/Plunders/Boots";

		// Inspector
		[SerializeField] SlotData.Kind m_slot;
		[SerializeField] string m_listName;
		[SerializeField] Sprite m_listIcon;
		[SerializeField] System.Collections.Generic.List<BootData> m_boots;

		//
		// SlotListInterface
		//

		public SlotData.Kind slot { get { return m_slot; } }
		public string listName { get { return m_listName; } }
		public Sprite listIcon { get { return m_listIcon; } }

		public System.Collections.Generic.List<SlotInterface> GetListItems( System.Collections.Generic.List<Plunder> inventory )
		{
			System.Collections.Generic.List<SlotInterface> output = new System.Collections.Generic.List<SlotInterface>();
			// Only inventory[0] is used to confirm the slot kind. A mismatch logs an error and
			// returns an empty list. A null inventory offers every boot asset.
			if ( inventory != null && inventory.Count > 0 && inventory[0].slotInterface.slot != m_slot ) {
				Debug.LogError( "BootList slot mismatch: " + inventory[0].slotInterface.slot );

			} else foreach ( BootData i in m_boots ) {
				bool inPlay = false;
				if ( inventory != null )
				foreach ( Plunder j in inventory ) {
					// An asset counts as held when any item's slot interface has the same name.
					// Listing an asset twice in m_boots adds it twice.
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
