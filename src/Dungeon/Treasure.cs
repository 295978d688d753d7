/*
 * Represents a pile of money counted in silver, gold and ruby, and acts as plunder whose slot view
 * is priced in gold. SetupFactory registers Factory with Plunder. Factory checks types and calls
 * InitializeTreasure, which takes the amounts from the save or from the TreasureData asset. Add
 * folds incoming money in and promotes overflow to the next unit, while Pay checks the total and
 * then spends from rubies down to silver. Static helpers convert between units with integer
 * arithmetic, and GetSave stores all three amounts.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dungeon
{
	// **************************************************
	public class Treasure : Plunder, SlotInterface
	// **************************************************
	{
		/// <summary>
		/// Ten silver make a gold and a hundred gold make a ruby. The MAX values are the thresholds
		/// at which Add converts to the next unit.
		/// </summary>
		const int SILVER_PER_GOLD		=  10;
		const int SILVER_MAX			= 999;
		const int GOLD_PER_RUBY			= 100;
		const int GOLD_MAX				= 99999;
		/// <summary>
		/// Percentage of an item's slot cost returned when it is cashed out.
		/// </summary>
		public const int CASH_OUT_PERCENTAGE	= 25;

		private const string RESOURCE_FOLDER	= "Dungeon/Plunders/Treasures";
		static private PlunderResource<Treasure, TreasureData>	s_resources;
		static public void SetupFactory()
		{
		    s_resources	= new PlunderResource<Treasure, TreasureData>(Factory, RESOURCE_FOLDER);
			Plunder.AddFactory(typeof(Treasure), typeof(TreasureData), s_resources);
		}

		static Treasure Factory(ScriptableObject plunderData, PlunderSave save)
		{
			Treasure	treasure	= null;
			// The checks run in order, logging only the first failure and returning null.
			if (plunderData == null)		Debug.LogError("Treasure data missing");
			else if (plunderData.GetType() != typeof(TreasureData))
											Debug.LogError("Treasure data mismatch: " + (plunderData.GetType()).Name);
			else if (save != null && save.GetType() != typeof(PlunderSave))
											Debug.LogError("Treasure save mismatch: " + (save.GetType()).Name);
			else
			{
				treasure	= new Treasure();
				treasure.InitializeTreasure(plunderData as TreasureData, save);
			}
			return treasure;
		}

		// Plunder
		// --------
		TreasureData	m_data; 
		int		m_silver;				public int silver			{ get { return m_silver; } }
		int		m_gold;					public int gold				{ get { return m_gold; } }
		int		m_ruby;					public int ruby				{ get { return m_ruby; } }

		/// <summary>
		/// Both totals use integer division, so any silver below ten is dropped from convertedGold.
		/// </summary>
		public int convertedSilver	{ get { return silver + GoldToSilver(gold) + RubyToSilver(ruby); } }
		public int convertedGold	{ get { return SilverToGold(m_silver) + gold + RubyToGold(ruby); } }

		Treasure() {}

		// SLOT INTERFACE
		// --------------
		public SlotData.Kind	slot		{ get { return SlotData.Kind.NONE; } }
		public string			slotKey		{ get { return null; } }

		public bool				slotScarce		{ get { return false; } }
		/// <summary>
		/// Total value in gold: 25 silver, 3 gold and 1 ruby give 2 + 3 + 100 = 105.
		/// </summary>
		public int				slotCost		{ get { return SilverToGold(m_silver)+m_gold+RubyToGold(m_ruby); } }
		public Sprite			slotIcon		{ get { return null; } }
		public string			slotRate		{ get { return string.Empty; } }
		public string			slotDisplayName	{ get { return "Treasure"; } }

		public bool IsSlotAvailable(int level)	{ return true; }
		public string GetSlotDetail(int level, Attributes attributes)	{ return new SlotDetail("Treasure").text; }
		public  List<SlotValueData>  GetSlotValues(int level, Attributes attributes)	{ return new  List<SlotValueData>(); }


		// PLUNDER
		// -------
		public override Sprite uiSprite
		{
			get
			{
				// Rubies show the gem sprite, any silver or gold shows the coin sprite, and an
				// empty pile shows the asset's own sprite.
				if (ruby < 1)
				{
					if (silver+gold < 1)	return m_data.plunder.uiSprite;
					else					return Master.instance.coinSprite;
				}
				else						return Master.instance.gemSprite;
			}
		}

		public override SlotInterface slotInterface		{ get { return this; } }

		public override void  AccumulateTraits(Attributes traits)		{}
		// Return true if other plunder is exact duplicate of this plunder
		public override bool IsExactDuplicate(Plunder plunder)			{ return false; }

		// TREASURE STATIC INTERFACE
		// -------------------------
        static public int  CashOutGold(SlotInterface slotObj)
        {
			int		gold	= 0;
			if (slotObj != null)
				gold = (slotObj.slotCost * Treasure.CASH_OUT_PERCENTAGE) / 100;
            return gold ;
        }

		// Convert currency between denomination units
		static public int SilverToGold(int silver)	{ return silver/SILVER_PER_GOLD; }
		/// <summary>
		/// Divides in two steps, dropping the remainder at each.
		/// </summary>
		static public int SilverToRuby(int silver)	{ return silver/SILVER_PER_GOLD/GOLD_PER_RUBY; }
		static public int GoldToSilver(int gold)	{ return gold*SILVER_PER_GOLD; }
		static public int GoldToRuby(int gold)		{ return gold/GOLD_PER_RUBY; }
		static public int RubyToSilver(int ruby)	{ return ruby*GOLD_PER_RUBY*SILVER_PER_GOLD; }
		static public int RubyToGold(int ruby)		{ return ruby*GOLD_PER_RUBY; }

		// TREASURE INTERFACE
		// ------------------
		public void Add(Treasure  treasure)
		{
			Add(treasure.silver, treasure.gold, treasure.ruby);
		}
		public void Add(int silver, int gold, int ruby)
		{
			// Add to currency and convert to higher units
			m_silver	+= silver;
			// Overflow brings silver down to about half the cap: 1010 silver gives (1010 - 499) /
			// 10 = 51 gold, leaving 500 silver. The converted gold joins the incoming gold before
			// the gold cap check.
			if (m_silver > SILVER_MAX)
			{
				int		convert	= (m_silver-SILVER_MAX/2) / SILVER_PER_GOLD;
				gold				+= convert;
				m_silver			-= convert*SILVER_PER_GOLD;
			}
			m_gold		+= gold;
			if (m_gold > GOLD_MAX)
			{
				// Same promotion for gold, moving whole hundreds into rubies until gold is near
				// half of GOLD_MAX.
				int		convert	= (m_gold-GOLD_MAX/2) / GOLD_PER_RUBY;
				ruby				+= convert;
				m_gold				-= convert*GOLD_PER_RUBY;
			}
			m_ruby		+= ruby;
		}

        public bool Pay(int gold)
        {
            // Ensure purchase is possible
            if (gold > convertedGold)
                return  false;

            // Pay with rubies first, then pay with gold overlap
            int     ruby    = GoldToRuby(gold);
            // Splits the price into whole rubies and a gold remainder: 250 gold is 2 rubies plus
            // 50 extra.
            int     extra   = gold - RubyToGold(ruby);
            if (ruby > 0)
            {
                if (m_ruby >= ruby)
                    m_ruby  -= ruby;
                else
                {
                    // Rubies the purse lacks are turned back into gold owed from the other units.
                    extra   += RubyToGold(ruby-m_ruby);
                    m_ruby  = 0;
                }
            }

            // Pay extra with gold overlap
            if (extra > 0)
            {
                // Whole rubies are broken into gold while gold and silver together fall short.
                while (m_ruby > 0 && m_gold + SilverToGold(m_silver) < extra)
                {
                    // Each broken ruby adds 100 gold to the balance.
                    m_ruby  -= 1;
                    m_gold  += RubyToGold(1);
                }
                if (m_gold >= extra)
                    m_gold  -= extra;
                else
                {
                    // Convert silver to gold
                    int     shortGold   = GoldToSilver(extra-m_gold);
                    // The remaining shortfall is paid in silver at ten per gold, and gold is
                    // emptied.
                    m_silver            -= shortGold;
                    m_gold              = 0;
                    if (m_silver < 0)
                    {
                        // A negative silver balance is logged and clamped to zero; the method
                        // still reports success.
                        Debug.LogError("Purchase short by silver: " + -m_silver);
                        m_silver = 0;
                    }
                }
            }
            return  true;
        }

		// INITIALIZATION
		// --------------
		void InitializeTreasure(TreasureData data, PlunderSave save)
		{
			InitializePlunder(data.name, data.plunder);
			m_data		= data;
			// A save restores the exact amounts; otherwise the asset's starting amounts are used.
			if (save != null)
			{
				m_silver	= save.silver;
				m_gold		= save.gold;
				m_ruby		= save.ruby;
			}
			else
			{
				m_silver	= m_data.silver;
				m_gold		= m_data.gold;
				m_ruby		= m_data.ruby;
			}
		}


		// SAVE DATA
		// ---------
		public override PlunderSave GetSave()
		{
			// Stores all three amounts directly, so reloading does not fall back to the asset's
			// defaults.
			PlunderSave		save	= new PlunderSave();
			save.type				= GetType().Name;
			save.variant			= m_data.name;
			save.silver				= m_silver;
			save.gold				= m_gold;
			save.ruby				= m_ruby;
			return save;
		}
	}
}
