/*
 * Defines helmets in three parts: a runtime Helmet that wears out, the HelmetData asset it is
 * built from, and a HelmetList-style pick list is not defined here, only the Helmet and its
 * HelmetData. SetupFactory registers Factory with Plunder under both types, and must run before
 * helmets can be created. Factory checks the asset and the optional save and then builds the
 * Helmet. The Helmet answers its slot queries from HelmetData, but reports its own current
 * condition in slot detail.
 */
using UnityEngine;

namespace Dungeon
{
	public class Helmet : Gadget, SlotInterface
	{
		// Class Data
		static PlunderResource<Helmet,HelmetData> s_resources;

		// Dynamic Data
		HelmetData m_data;

		// Constructor
		Helmet() {}

		//
		// Casting
		//
		public BipedHelmet bipedSprites { get { return m_data.sprites; } }

		//
		// Factory
		//
		public static void SetupFactory()
		{
			s_resources = new PlunderResource<Helmet,HelmetData>( new PlunderResource<Helmet,HelmetData>.Factory(Factory), HelmetData.RESOURCE_FOLDER );
			Plunder.AddFactory( typeof(Helmet), typeof(HelmetData), s_resources );
		}

		/// <summary>
		/// Returns null and logs an error if the asset is missing or not exactly HelmetData, or if
		/// a save is given whose type is not exactly PlunderSave. A missing save yields a helmet
		/// with no wear.
		/// </summary>
		static Helmet Factory( ScriptableObject data, PlunderSave save )
		{
			Helmet output = null;
			if ( data == null ) {
				Debug.LogError( "Helmet data missing" );

			} else if ( data.GetType() != typeof(HelmetData) ) {
				Debug.LogError( "Helmet data mismatch: " + data.GetType().Name );

			} else if ( save != null && save.GetType() != typeof(PlunderSave) ) {
				Debug.LogError( "Helmet save mismatch: " + save.GetType().Name );

			} else {
				output = new Helmet();
				output.InitializeHelmet( data as HelmetData, save );
			}
			return output;
		}

		void InitializeHelmet( HelmetData data, PlunderSave save )
		{
			// Gadget setup comes first, restoring degradation from the save before the asset is
			// attached.
			InitializeGadget( data.name, data.plunder, data.gadget, save );
			m_data = data;
		}

		//
		// Save Interface
		//

		public override PlunderSave GetSave()
		{
			// The asset name is saved as the variant, together with degradation; no other per-item
			// state is kept.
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
			// Shows the live wear; HelmetData.GetSlotDetail always shows 100.
			detail.SetGadget( m_data.gadget, condition );
			detail.SetResistance( m_data.gadget.boost );
			return detail.text;
		}

		public System.Collections.Generic.List<SlotValueData> GetSlotValues( int level, Attributes attributes )
		{
			return m_data.GetSlotValues( level, attributes );
		}

		//
		// Gadget Overrides
		//

		public override SlotInterface slotInterface { get { return this; } }
		/// <summary>
		/// Gadget.repairCost scales this boosted slot cost by the fraction worn.
		/// </summary>
		protected override int fullGadgetCost { get { return slotCost; } }
	}

	//
	// Scriptable Object
	//

	public class HelmetData : ScriptableObject, SlotInterface
	{
		public const string RESOURCE_FOLDER = "Dungeon/Plunders/Helmets";

		[SerializeField]
		PlunderData m_plunder;

		[SerializeField]
		GadgetData m_gadget;

		[SerializeField,Header("Biped")]
		BipedHelmet m_sprites;

		// Casting
		public PlunderData plunder { get { return m_plunder; } }
		public GadgetData gadget { get { return m_gadget; } }
		public BipedHelmet sprites { get { return m_sprites; } }

		//
		// SlotInterface Properties
		//

		public SlotData.Kind slot { get { return m_plunder.slot; } }

		/// <summary>
		/// The key joins this asset's type name and asset name with a colon.
		/// </summary>
		public string slotKey { get { return GetType().Name + ":" + name; } }

		public bool slotScarce { get { return m_plunder.scarce; } }

		public int slotCost { get { return m_plunder.GetBoostCost( m_gadget.boost ); } }

		public Sprite slotIcon { get { return m_plunder.uiSprite; } }

		public string slotRate { get {
			// "+" followed by the boost bonus, or an empty string when there is no boost.
			return ( m_gadget.boost != null ) ? ( "+" + m_gadget.boost.bonus ) : string.Empty;
		} }

		public string slotDisplayName {
			get { return m_plunder.GetDisplayName( m_gadget.boost ); }
		}

		public bool IsSlotAvailable( int level )
		{
			// Every helmet asset is available at every level.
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
			// Returns the gadget's base trait values with matching boost tunes added in; level and
			// attributes are not used.
			return m_gadget.GetBaseValues();
		}
	}
}
