using UnityEngine;
using System.Collections.Generic;
using QuareVia;

namespace Dungeon
{
	/// <summary>
	/// Holds the hero's gear as one list per equipment slot. Element 0 of each list is the selected
	/// item, and only that item feeds the stats. The potion is merged into a single stack, and
	/// treasure is merged into one running total.
	/// </summary>
	public class Inventory
	{
		/// <summary>
		/// This is the most items one slot list can hold. When a new, non-duplicate item arrives
		/// and the list is already at this size, the player has to choose something to cash out.
		/// </summary>
		public const int SLOT_MAXIMUM = 4;

		/// <summary>
		/// Carries the pending drop and the full slot list through the chooser popup. The callback
		/// can then swap the chosen item out and animate the drop.
		/// </summary>
		private class CashOutData
		{
			private Drop m_newDrop;
			private List<Plunder> m_plunders;

			public CashOutData(Drop newDrop, List<Plunder> plunders)
			{
				m_newDrop = newDrop;
				m_plunders = plunders;
			}

			public Drop newDrop
			{
				get { return m_newDrop; }
			}

			public List<Plunder> plunders
			{
				get { return m_plunders; }
			}
		}

		/// <summary>
		/// Tells the caller how an item was taken in, which decides the animation, any cash-out,
		/// and the stat refresh. BuyItem accepts only PACK and UPGRADE.
		/// </summary>
		private enum Acquire
		{
			NONE,		// No changes.
			CASH,		// New Treasure valuation (gold, rubies).
			KEY,		// Item for level completion.
			PACK,		// Item added to the bag.
			UPGRADE,	// Equip or hand is upgraded.
			CHOOSE,		// Bag full, choose an item to cash out.
		}

		private List<Plunder> m_potions = new List<Plunder>();
		private List<Plunder> m_helmets = new List<Plunder>();
		private List<Plunder> m_armors = new List<Plunder>();
		private List<Plunder> m_boots = new List<Plunder>();
		private List<Plunder> m_primaries = new List<Plunder>();
		private List<Plunder> m_offHands = new List<Plunder>();
		private List<Plunder> m_rings = new List<Plunder>();
		private List<Plunder> m_weakSkills = new List<Plunder>();
		private List<Plunder> m_strongSkills = new List<Plunder>();
		private List<Plunder> m_scrolls = new List<Plunder>();

		Player m_player;
		Attributes m_attributes;
		Potion m_potion;
		Treasure m_treasure;

		/// <summary>
		/// The empty potion goes into m_potions first, so later potions merge into it rather than
		/// filling the list. Saved items then pass through the same path as pickups. Because of
		/// this, duplicates merge or upgrade, and items beyond the slot maximum are neither added
		/// nor cashed out.
		/// </summary>
		public Inventory(Player player, List<PlunderSave> save)
		{
			m_player = player;
			m_attributes = new Attributes();

			m_potion = Plunder.GetByData(Master.instance.emptyPotion) as Potion;
			m_potions.Add(m_potion);
			m_treasure = Plunder.GetByData(Master.instance.emptyTreasure) as Treasure;
			List<Plunder> dummy;
			string audioEvent;

			// Load the Plunders from the save
			foreach (PlunderSave plunderSave in save)
			{
				Plunder plunder = Plunder.GetBySave(plunderSave);
				if (plunder != null)
					AddPlunder(plunder, out dummy, out audioEvent);
			}
			CalculateTraitTunes();
		}

		public Treasure treasure
		{
			get { return m_treasure; }
		}

		public Attributes attributes
		{
			get { return m_attributes; }
		}

		/// <summary>
		/// Potion and treasure come first, then the slots in a fixed order. Skill slots are left
		/// out here because they are saved on their own through GetSkillWeakSave and
		/// GetSkillStrongSave.
		/// </summary>
		public List<PlunderSave> GetSave()
		{
			List<PlunderSave> save = new List<PlunderSave>();

			// Start with potion and treasure.
			save.Add(m_potion.GetSave());
			save.Add(m_treasure.GetSave());

			// Add each equipment slot.
			foreach (Plunder plunder in m_helmets)
				save.Add(plunder.GetSave());
			foreach (Plunder plunder in m_armors)
				save.Add(plunder.GetSave());
			foreach (Plunder plunder in m_boots)
				save.Add(plunder.GetSave());
			foreach (Plunder plunder in m_primaries)
				save.Add(plunder.GetSave());
			foreach (Plunder plunder in m_offHands)
				save.Add(plunder.GetSave());
			foreach (Plunder plunder in m_rings)
				save.Add(plunder.GetSave());
			foreach (Plunder plunder in m_scrolls)
				save.Add(plunder.GetSave());

			// Return the list.
			return save;
		}

		/// <summary>
		/// Returns null when the slot is empty. PlayerSave then writes no skillWeak element.
		/// </summary>
		public PlunderSave GetSkillWeakSave()
		{
			return m_weakSkills.Count > 0 ? m_weakSkills[0].GetSave() : null;
		}

		public PlunderSave GetSkillStrongSave()
		{
			return m_strongSkills.Count > 0 ? m_strongSkills[0].GetSave() : null;
		}

		public void ProcessTurn()
		{
		}

		/// <summary>
		/// Returns the selected item (element 0), or null when the slot is empty. The out count
		/// includes the selected item itself.
		/// </summary>
		public Plunder GetSlotSelection(SlotData.Kind slot, out int selections)
		{
			List<Plunder> gadgetChoices = GetSlotChoices(slot);

			// Show the first item.
			selections = gadgetChoices.Count;
			if (gadgetChoices.Count > 0)
				return gadgetChoices[0];

			return null;
		}

		/// <summary>
		/// Returns the live list, so any change a caller makes alters the inventory. An unmapped
		/// slot gets a fresh empty list that is never stored, so edits to it are lost.
		/// </summary>
		public List<Plunder> GetSlotChoices(SlotData.Kind slot)
		{
			switch (slot)
			{
			case SlotData.Kind.HELMET:
				return m_helmets;
			case SlotData.Kind.ARMOR:
				return m_armors;
			case SlotData.Kind.BOOT:
				return m_boots;
			case SlotData.Kind.PRIMARY:
				return m_primaries;
			case SlotData.Kind.OFF_HAND:
				return m_offHands;
			case SlotData.Kind.RING:
				return m_rings;
			case SlotData.Kind.SKILL_WEAK:
				return m_weakSkills;
			case SlotData.Kind.SKILL_STRONG:
				return m_strongSkills;
			case SlotData.Kind.SCROLL:
				return m_scrolls;
			case SlotData.Kind.POTION:
				return m_potions;
			}
			return new List<Plunder>();
		}

		/// <summary>
		/// A null plunder passes the slot check and is then rejected by the private overload.
		/// </summary>
		public bool SelectPlunder(SlotData.Kind slot, Plunder plunder)
		{
			// Validate that the plunder's slot matches the indicated slot.
			if (plunder != null && plunder.slotInterface.slot != slot)
			{
				Debug.LogError("Selected gadget slot mismatch: " + plunder.slotInterface.slot + " != " + slot);
				return false;
			}

			// Swap and recalculate the modified character traits.
			switch (slot)
			{
			case SlotData.Kind.HELMET:
				return SelectPlunder(plunder, m_helmets);
			case SlotData.Kind.ARMOR:
				return SelectPlunder(plunder, m_armors);
			case SlotData.Kind.BOOT:
				return SelectPlunder(plunder, m_boots);
			case SlotData.Kind.PRIMARY:
				return SelectPlunder(plunder, m_primaries);
			case SlotData.Kind.OFF_HAND:
				return SelectPlunder(plunder, m_offHands);
			case SlotData.Kind.RING:
				return SelectPlunder(plunder, m_rings);
			case SlotData.Kind.SKILL_WEAK:
				return SelectPlunder(plunder, m_weakSkills);
			case SlotData.Kind.SKILL_STRONG:
				return SelectPlunder(plunder, m_strongSkills);
			case SlotData.Kind.SCROLL:
				return SelectPlunder(plunder, m_scrolls);
			case SlotData.Kind.POTION:
				Debug.LogError("No potion selection");
				break;
			default:
				Debug.LogError("Selected gadget unknown: " + slot);
				break;
			}

			return false;
		}

		/// <summary>
		/// A CHOOSE result leaves the drop alive until the chooser callback finishes it. Every
		/// other result queues the drop's release here.
		/// </summary>
		public void AddDrop(Drop drop)
		{
			// Valid drop?
			if (drop == null)
				return;

			Plunder plunder = drop.plunder;

			// Add it to the equipment list.
			List<Plunder> plunders;
			string audioEvent;
			Acquire result = AddPlunder(drop.plunder, out plunders, out audioEvent);
			if (result == Acquire.CHOOSE)
			{
				CashOutData cashOutData = new CashOutData(drop, plunders);

				// Push the chooser screen on the stack.
				ChooserModel model = GameScene.instance.chooserModel;
				// The slot passed here comes from the new item, so the chooser lists that slot's
				// full list together with the incoming item.
				model.Initialize(m_player, ChooserModel.Mode.DELETE, plunder.slotInterface.slot, false, plunders, plunder, CashOutGadgetResult, cashOutData);
				QuareVia.InterfaceStack.PushPopup(model);

				// Attempt to advance the tutorial.
				GameScene.instance.CheckCashOutTutorials();
			}
			else if (result == Acquire.UPGRADE)
			{
				// Only show the treasure when it is gained by combining or already full.
				CashOutPlunder(plunder);

				// Refit traits and skins.
				CalculateTraitTunes();
				m_player.SetBipedSkin();

				// Replace the pickup drop with upgrade toward the player.
				float distance = GameScene.instance.zoomDistance;
				// The two moves send the drop first toward the bag and then toward the hand. With
				// a zoomDistance of 2 and a drop at (10,5), it goes to (8,3) and then (8,7).
				drop.QueueMove(new Vector3(drop.mapPosition.x - distance, drop.mapPosition.y - distance, 0));
				drop.QueueMove(new Vector3(drop.mapPosition.x - distance, drop.mapPosition.y + distance, 0));
				drop.QueueRelease();
			}
			else if (result == Acquire.PACK)
			{
				CalculateTraitTunes();
				m_player.SetBipedSkin();

				// Float to player.
				float distance = GameScene.instance.zoomDistance;
				drop.QueueMove(new Vector3(drop.mapPosition.x - distance, drop.mapPosition.y - distance, 0));
				drop.QueueRelease();
			}
			else if (result == Acquire.CASH)
			{
				// Treasure is already handled by AddPlunder().
				if (!(plunder is Treasure))
					CashOutPlunder(plunder);

				// Float upward toward the hand.
				float distance = GameScene.instance.zoomDistance;
				drop.QueueMove(new Vector3(drop.mapPosition.x - distance, drop.mapPosition.y + distance, 0));
				drop.QueueRelease();
			}
			else if (result == Acquire.KEY)
			{
				// Float toward and above the player.
				float distance = GameScene.instance.zoomDistance;
				// The "- 1" moves the key's target one unit to the right of where cash floats.
				drop.QueueMove(new Vector3(drop.mapPosition.x + distance - 1, drop.mapPosition.y + distance, 0));
				drop.QueueRelease();
			}
			else
				drop.QueueRelease();

			// Play the audio event.
			if (!string.IsNullOrEmpty(audioEvent))
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(audioEvent);

			// Update the display of captured loot.
			GameScene.instance.UpdateHud();
		}

		/// <summary>
		/// The cost is paid only after the item has been added, so a rejected add costs nothing. An
		/// UPGRADE result logs an error but still succeeds and charges the price.
		/// </summary>
		public bool BuyItem(Plunder plunder)
		{
			// Valid plunder?
			if (plunder == null)
				return false;

			// Enough coin?
			if (m_treasure.convertedGold < plunder.slotInterface.slotCost)
			{
				Debug.LogError("BuyItem too expensive");
				return false;
			}

			// Attempt to add the item.
			List<Plunder> plunders;
			string audioEvent;
			Acquire result = AddPlunder(plunder, out plunders, out audioEvent);
			if (result == Acquire.CHOOSE)
			{
				Debug.LogError("BuyItem inventory already full");
				return false;
			}
			else if (result == Acquire.CASH)
			{
				Debug.LogError("BuyItem inventory item exists");
				return false;
			}
			else if (result == Acquire.UPGRADE)
			{
				Debug.LogError("BuyItem inventory upgraded item lost");
			}
			else if (result == Acquire.PACK)
			{
				// Item changed the character traits and skin.
				CalculateTraitTunes();
				m_player.SetBipedSkin();
			}
			else
			{
				Debug.LogError("BuyItem inventory item upgraded");
				return false;
			}

			// Pay the requested cost.
			m_treasure.Pay(plunder.slotInterface.slotCost);
			return true;
		}

		/// <summary>
		/// The plunder is matched by reference, not by duplicate equality. After removal the stats
		/// and skin are refitted, since the sold item may have been the selection.
		/// </summary>
		public bool SellItem(Plunder plunder)
		{
			// Valid item?
			if (plunder == null)
				return false;

			// Locate the item in the inventory.
			List<Plunder> plunders = GetSlotChoices(plunder.slotInterface.slot);
			for (int index = 0; index < plunders.Count; index++)
			{
				if (plunders[index] == plunder)
				{
					CashOutPlunder(plunder);
					plunders.RemoveAt(index);
					CalculateTraitTunes();
					m_player.SetBipedSkin();
					return true;
				}
			}

			return false;
		}

		public void AddLevelEquipment(List<Plunder> equipment)
		{
			List<Plunder> plunders;
			string audioEvent;
			foreach (Plunder plunder in equipment)
				AddPlunder(plunder, out plunders, out audioEvent);
			CalculateTraitTunes();
			m_player.SetBipedSkin();
		}

		/// <summary>
		/// Only raises the potion count and never lowers it. With 1 use and a minimum of 3, 2 uses
		/// are added.
		/// </summary>
		public void SetMinimumPotions(int minimum)
		{
			if (m_potion.uses < minimum)
				m_potion.Add(minimum - m_potion.uses);
		}

		/// <summary>
		/// Rings and skill slots are not checked.
		/// </summary>
		public void RemoveUnusables()
		{
			bool change = false;
			change |= RemoveUnusable(SlotData.Kind.HELMET);
			change |= RemoveUnusable(SlotData.Kind.ARMOR);
			change |= RemoveUnusable(SlotData.Kind.BOOT);
			change |= RemoveUnusable(SlotData.Kind.PRIMARY);
			change |= RemoveUnusable(SlotData.Kind.OFF_HAND);
			change |= RemoveUnusable(SlotData.Kind.SCROLL);

			// At least one item was removed...
			if (change)
			{
				CalculateTraitTunes();
				m_player.SetBipedSkin();
			}
		}

		/// <summary>
		/// Routes a plunder by type. Treasure and potions merge into their single holders, keys
		/// unlock the exit, and gear goes to its slot list. The returned list is null unless the
		/// plunder went to a gear slot.
		/// </summary>
		private Acquire AddPlunder(Plunder plunder, out List<Plunder> plunders, out string audioEvent)
		{
			plunders = null;
			audioEvent = string.Empty;

			// Valid plunder?
			if (plunder == null)
			{
				Debug.LogError("AddPlunder item missing");
				return Acquire.NONE;
			}
			else if (plunder is Treasure)
			{
				m_treasure.Add(plunder as Treasure);
				audioEvent = "PickupTreasure";

				// If in a level, force hud update now.
				if (GameScene.instance != null)
					GameScene.instance.UpdateHud();
				return Acquire.CASH;
			}
			else if (plunder is Key)
			{
				audioEvent = "KeyPickup";

				// If in a level, make the level exit clickable.
				if (GameScene.instance != null)
					GameScene.instance.EnableExit();
				return Acquire.KEY;
			}
			else if (plunder.slotInterface.slot == SlotData.Kind.POTION)
			{
				CollectPotion(plunder);
				audioEvent = "PickupPotion";

				// Inventory with a single item that always results in a pack (not cash).
				return Acquire.PACK;
			}
			else
			{
				if (plunder.slotInterface.slot == SlotData.Kind.HELMET)
				{
					plunders = m_helmets;
					audioEvent = "PickupItem";
				}
				else if (plunder.slotInterface.slot == SlotData.Kind.ARMOR)
				{
					plunders = m_armors;
					audioEvent = "PickupItem";
				}
				else if (plunder.slotInterface.slot == SlotData.Kind.BOOT)
				{
					plunders = m_boots;
					audioEvent = "PickupItem";
				}
				else if (plunder.slotInterface.slot == SlotData.Kind.PRIMARY)
				{
					plunders = m_primaries;
					audioEvent = "PickupItem";
				}
				else if (plunder.slotInterface.slot == SlotData.Kind.OFF_HAND)
				{
					plunders = m_offHands;
					audioEvent = "PickupItem";
				}
				else if (plunder.slotInterface.slot == SlotData.Kind.RING)
				{
					plunders = m_rings;
					audioEvent = "PickupRing";
				}
				else if (plunder.slotInterface.slot == SlotData.Kind.SKILL_WEAK)
				{
					plunders = m_weakSkills;
					audioEvent = "PickupItem";
				}
				else if (plunder.slotInterface.slot == SlotData.Kind.SKILL_STRONG)
				{
					plunders = m_strongSkills;
					audioEvent = "PickupItem";
				}
				else if (plunder.slotInterface.slot == SlotData.Kind.SCROLL)
				{
					plunders = m_scrolls;
					audioEvent = "PickupScroll";
				}
				else
				{
					Debug.LogError("Unkown plunder type: " + plunder.GetType());
					return Acquire.NONE;
				}

				// Search for an exact duplicate.
				for (int index = 0; index < plunders.Count; index++)
				{
					if (plunders[index].IsExactDuplicate(plunder))
					{
						// Item are upgraded or become unchanged due to equality.
						if (plunders[index].UpgradeCondition(plunder))
							return Acquire.UPGRADE;
						return Acquire.CASH;
					}
				}

				// Not found (no upgrade options).							
				// Add to the end if there is space.
				if (plunders.Count < SLOT_MAXIMUM)
				{
					plunders.Add(plunder);
					return Acquire.PACK;
				}

				// The drop must come back later.
				return Acquire.CHOOSE;
			}
		}

		/// <summary>
		/// Chooser callback. If the player chose the new item or cancelled, the loop's write leaves the list
		/// unchanged and the new item is cashed out. Otherwise the chosen held item is replaced in
		/// place, keeping its position, so a replaced selected item also changes element 0.
		/// </summary>
		private void CashOutGadgetResult(SlotData.Kind slot, bool cancelled, Plunder plunder, object parameter)
		{
			// Remove the plunder from the spot occupied by the drop.
			CashOutData cashOutData = parameter as CashOutData;
			// A cancelled or empty choice keeps the held items and cashes out the new drop.
			if (cancelled || plunder == null)
				plunder = cashOutData.newDrop.plunder;
			for (int index = 0; index < cashOutData.plunders.Count; index++)
			{
				if (cashOutData.plunders[index] == plunder)
				{
					cashOutData.plunders[index] = cashOutData.newDrop.plunder;
					if (plunder == cashOutData.newDrop.plunder)
						Debug.LogError("New plunder already in inventory!");
					break;
				}
			}

			// Calculate the treasure value for the cash out.
			CashOutPlunder(plunder);

			// The drop was added to the inventory.
			CalculateTraitTunes();
			m_player.SetBipedSkin();

			float distance = GameScene.instance.zoomDistance;

			// The new drop only moves to the bag when it was stashed instead of cashed out.
			if (plunder != cashOutData.newDrop.plunder)
			{
				Vector3 tobag = new Vector3(cashOutData.newDrop.mapPosition.x - distance, cashOutData.newDrop.mapPosition.y - distance, 0);
				cashOutData.newDrop.QueueMove(tobag);
			}

			// The drop floats toward the hand in every case, because either a cash-out or a stash
			// happened.
			Vector3 tohand = new Vector3(cashOutData.newDrop.mapPosition.x - distance, cashOutData.newDrop.mapPosition.y + distance, 0);
			cashOutData.newDrop.QueueMove(tohand);
			cashOutData.newDrop.QueueRelease();
		}

		/// <summary>
		/// Makes the matched item the selection by swapping it into index 0. The incoming reference
		/// is stored, not the list entry it matched. If the item is already at index 0, nothing
		/// changes and the method returns false.
		/// </summary>
		private bool SelectPlunder(Plunder plunder, List<Plunder> plunders)
		{
			if (plunder == null)
				return false;

			// Locate the plunder.
			int count = plunders.Count;
			for (int index = 0; index < count; index++)
			{
				if (plunders[index].IsExactDuplicate(plunder))
				{
					// Upgrades always swap to zero.  It is assumed to be used.
					if (index > 0)
					{
						plunders[index] = plunders[0];
						plunders[0] = plunder;

						// Change the player traits.
						CalculateTraitTunes();
						m_player.SetBipedSkin();
						return true;
					}
					return false;
				}
			}

			// Need exact match the exact plunder to equip it.
			Debug.LogError("Selected plunder not found: " + plunder.name);
			return false;
		}

		/// <summary>
		/// The loop runs backward so that RemoveAt does not skip the next item. A slot left empty
		/// gets its default item, and the method reports true even if nothing was removed.
		/// </summary>
		public bool RemoveUnusable(SlotData.Kind slot)
		{
			List<Plunder> plunders = GetSlotChoices(slot);
			bool removed = false;

			SlotData slotData = SlotData.GetData(slot);

			// Remove anything unusable.
			for (int index = plunders.Count - 1; index >= 0; --index)
			{
				Plunder plunder = plunders[index];
				if (plunder == null || plunder.unusable)
				{
					plunders.RemoveAt(index);
					removed = true;
				}
			}

			// Empty slots will use the default item.
			if (plunders.Count < 1 && slotData != null && slotData.defaultItem != null)
			{
				Plunder defaultPlunder = Plunder.GetByData(slotData.defaultItem);
				if (defaultPlunder != null)
				{
					plunders.Add(defaultPlunder);
					removed = true;
				}
				else
					Debug.LogError("Could not create default item: " + slotData.defaultItem.name);
			}

			return removed;
		}

		/// <summary>
		/// Assumes the potion slot holds a Potion. If it does not, the cast yields null and reading
		/// its uses throws.
		/// </summary>
		private void CollectPotion(Plunder plunder)
		{
			// Add to the main potion.
			Potion potion = plunder as Potion;
			if (m_potion != null)
				m_potion.Add(potion.uses);
			else
				Debug.LogError("Inventory potion missing");

			// If in a level, force hud update now.
			if (GameScene.instance != null)
				GameScene.instance.UpdateHud();
		}

		/// <summary>
		/// Whole rubies are split off the gold value and the rest stays as gold. For example, if
		/// 250 gold converts to 2 rubies worth 200 gold, the hero gains 2 rubies and 50 gold.
		/// </summary>
		private void CashOutPlunder(Plunder plunder)
		{
			if (plunder != null)
			{
				// Do the gold conversion and add to account.
				int gold = Treasure.CashOutGold(plunder.slotInterface);
				int rubies = Treasure.GoldToRuby(gold);
				gold -= Treasure.RubyToGold(rubies);
				m_treasure.Add(0, gold, rubies);

				// If in a level, force hud update now.
				if (GameScene.instance != null)
					GameScene.instance.UpdateHud();
			}
		}

		/// <summary>
		/// Calculates the player stat tunes based on selected gadgets and upgrades.
		/// </summary>
		private void CalculateTraitTunes()
		{
			// NOTE: Uses the selected (first) item of each slot only.

			m_attributes.Clear();

			// Helmet base and prefix and suffix.
			if (m_helmets.Count > 0)
				m_helmets[0].AccumulateTraits(m_attributes);

			// Armor base and prefix and suffix.
			if (m_armors.Count > 0)
				m_armors[0].AccumulateTraits(m_attributes);

			// Boot base and prefix and suffix.
			if (m_boots.Count > 0)
				m_boots[0].AccumulateTraits(m_attributes);

			// Ring base and prefix and suffix.
			if (m_rings.Count > 0)
				m_rings[0].AccumulateTraits(m_attributes);

			// Primary base and prefix and suffix.
			if (m_primaries.Count > 0)
				m_primaries[0].AccumulateTraits(m_attributes);

			// Off-hand base and prefix and suffix.
			if (m_offHands.Count > 0)
				m_offHands[0].AccumulateTraits(m_attributes);
		}
	}
}
