/*
 * Runs the store scene on a fighter save with a chosen purse and gear, opened from the world map.
 * Tabs, rows and confirm buttons are pressed by name. Each test then checks the rewritten save,
 * the gold shown, or the player's stats. Between them they cover buying, refilling, repairing,
 * breaking a ruby to pay, selling at a quarter, the slot limit, unaffordable items, equipping, and
 * folio-gated scarce items.
 */
using System.IO;
using System.Reflection;
using QuareVia;
using UnityEngine;
using Xunit;

namespace Dungeon.Tests
{
	public class StoreTests
	{
		// Tabs: 0 Refill, 1 Repair, 2 Helmets, 3 Armor, 4 Boots, 5 Weapons, 6 Off Hand, 7 Rings, 8 Scrolls.
		private static void OpenStore(Game game, string plunders, int gold)
		{
			// The purse is a treasure plunder holding only the given gold, placed ahead of the
			// other plunders.
			Saves.Fighter(game, Saves.Plunder("Treasure", "TreasureEmpty", 0, 0, gold) + plunders, Saves.ALL, true);
			Saves.Play(game, "WorldMap");
			game.Do("MapScene.ButtonStore");
			game.RunUntilScene("Store");
		}

		/// <summary>
		/// A potion at 2 uses, leather armor, a short sword at degrade 12 and 4 arrows give each
		/// theory row something to refill, repair or sell.
		/// </summary>
		private static readonly string GEAR = Saves.Plunder("Potion", "PotionEmpty", 0, 2) + Saves.Plunder("Armor", "LeatherArmor")
			+ Saves.Plunder("Primary", "ShortSword", 12) + Saves.Plunder("Secondary", "Arrows", 0, 4);

		/// <summary>
		/// From 200 gold, the potion refill to 20 uses costs 180, the arrows to 10 cost 96, the
		/// sword repair costs 18, and a dagger costs 20 and starts the equip tutorial.
		/// </summary>
		[Theory]
		[InlineData(0, 0, "variant=\"PotionEmpty\" degrade=\"0\" uses=\"20\"", 20, false)]
		[InlineData(0, 4, "variant=\"Arrows\" degrade=\"0\" uses=\"10\"", 104, false)]
		[InlineData(1, 0, "variant=\"ShortSword\" degrade=\"0\"", 182, false)]
		[InlineData(5, 1, "variant=\"Dagger\"", 180, true)]
		public void AcceptedChangeIsPaidAndWrittenToTheSave(int tab, int row, string plunder, int gold, bool equipTutorial)
		{
			using Game game = new Game();
			OpenStore(game, GEAR, 200);
			game.Do("SlotListModel[" + tab + "].OnListButton");
			game.Do("SlotItemModel[" + row + "].OnActionButton");
			game.Do("Confirm.ButtonOptionOne");
			string save = game.SaveFile("Fighter.txt");
			Assert.Contains(plunder, save);
			// Silver stays 0, so each price came out of gold alone.
			Assert.Contains("variant=\"TreasureEmpty\" degrade=\"0\" uses=\"0\" silver=\"0\" gold=\"" + gold + "\"", save);
			Assert.Contains("Gold: " + gold, game.Show());
			Assert.Equal(equipTutorial, game.Show().Contains("m_tutorialText: Tap an item you own"));

			game.Do("Exit.ButtonExit");
			game.RunUntilScene("WorldMap");
			Assert.Empty(game.errors);
		}

		[Fact]
		public void ARubyIsBrokenWhenGoldAndSilverFallShort()
		{
			using Game game = new Game();
			// Ten gold can't cover the 20 for a dagger, so a second purse holds one ruby.
			OpenStore(game, GEAR + Saves.Plunder("Treasure", "TreasureEmpty").Replace("ruby=\"0\"", "ruby=\"1\""), 10);
			game.Do("SlotListModel[5].OnListButton");
			game.Do("SlotItemModel[1].OnActionButton");
			game.Do("Confirm.ButtonOptionOne");
			Assert.Contains("variant=\"Dagger\"", game.SaveFile("Fighter.txt"));
			// 10 gold plus one ruby, less 20, leaves 90 gold and no ruby, so the ruby was broken
			// into 100 gold.
			Assert.Contains("silver=\"0\" gold=\"90\" ruby=\"0\"", game.SaveFile("Fighter.txt"));
			Assert.Empty(game.errors);
		}

		[Fact]
		public void SaleIsAQuarterOfTheCostButTheLastOfASlotWithADefaultStays()
		{
			using Game game = new Game();
			OpenStore(game, GEAR, 200);
			game.Do("SlotListModel[5].OnListButton");
			// The short sword is the only weapon owned, so the weapons list refuses to sell it.
			Assert.Contains("Label: Cannot sell last", game.Show());

			game.Do("SlotListModel[3].OnListButton");
			game.Do("SlotItemModel[0].OnActionButton");
			// Leather armor sells for 12, a quarter of 48, which takes the purse from 200 to 212.
			Assert.Contains("for 12 gold?", game.Show());
			// The scene's player is private and is read by reflection so that the stats can be
			// seen changing.
			Player player = (Player)typeof(StoreScene).GetField("m_player", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.Find<StoreScene>());
			Assert.Equal(2, player.inventory.attributes.GetTrait(TraitInfo.Kind.DEFENSE));
			game.Do("Confirm.ButtonOptionOne");
			// The only armor is gone, so defense falls from 2 to 0.
			Assert.Equal(0, player.inventory.attributes.GetTrait(TraitInfo.Kind.DEFENSE));
			string save = game.SaveFile("Fighter.txt");
			Assert.DoesNotContain("LeatherArmor", save);
			Assert.Contains("gold=\"212\"", save);
			Assert.Empty(game.errors);
		}

		[Fact]
		public void AFifthItemInASlotSaysNoRoom()
		{
			using Game game = new Game();
			string primaries = Saves.Plunder("Primary", "ShortSword") + Saves.Plunder("Primary", "Staff") + Saves.Plunder("Primary", "Mace")
				+ Saves.Plunder("Primary", "Dagger");
			OpenStore(game, primaries, 200);
			game.Do("SlotListModel[5].OnListButton");
			game.Do("SlotItemModel[4].OnActionButton");
			// Four weapons are already owned, so the buy meets a No Room prompt, and confirming it
			// adds no spear.
			Assert.Contains("Heading: No Room", game.Show());
			game.Do("Confirm.ButtonOptionOne");
			Assert.DoesNotContain("Spear", game.SaveFile("Fighter.txt"));
			Assert.Empty(game.errors);
		}

		[Fact]
		public void WhatCannotBeAffordedShowsItsCostWithoutABuyButton()
		{
			using Game game = new Game();
			OpenStore(game, Saves.START, 25);
			game.Do("SlotListModel[5].OnListButton");
			string shown = game.Show();
			// With 25 gold, the 20-gold item keeps its buy button, while the 30-gold item only
			// shows its cost.
			Assert.Contains("Action: Buy 20", shown);
			Assert.Contains("Label: Cost 30", shown);
			Assert.DoesNotContain("Action: Buy 30", shown);
			Assert.Empty(game.errors);
		}

		[Fact]
		public void EquipIsOffUntilAListOfOwnedItemsIsOpen()
		{
			using Game game = new Game();
			OpenStore(game, GEAR, 200);
			InputButton equip = Engine.FindAll<InputButton>().Find(b => b.name == "Equip");
			// Equip stays disabled until a list of owned items, such as weapons, is opened.
			Assert.False(equip.uiButton.interactable);
			game.Do("SlotListModel[5].OnListButton");
			Assert.True(equip.uiButton.interactable);
			Assert.Empty(game.errors);
		}

		[Fact]
		public void EquippingAnOwnedItemPutsItFirstInTheSave()
		{
			using Game game = new Game();
			OpenStore(game, Saves.Plunder("Primary", "ShortSword") + Saves.Plunder("Primary", "Mace"), 0);
			game.Do("SlotListModel[5].OnListButton");
			game.Do("SlotItemModel[1].OnItemButton");
			game.Do("StoreScene.ButtonEquip");
			string save = game.SaveFile("Fighter.txt");
			// Equipping the mace moves it ahead of the sword in the saved order.
			Assert.True(save.IndexOf("Mace") < save.IndexOf("ShortSword"));
			Assert.Empty(game.errors);
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void AScarceItemIsListedOnlyOnceInThePlunderFolio(bool inFolio)
		{
			using Game game = new Game();
			// The folio is written before the save and the store are set up; it holds the silver
			// ring's key only in the true case.
			File.WriteAllText(Path.Combine(game.saveFolder, "folio.txt"), "<folio version=\"1\"><plunders>"
				+ (inFolio ? "<plunder version=\"1\" key=\"RingData:SilverRing\" />" : "") + "</plunders><monsters /></folio>");
			OpenStore(game, Saves.START, 200);
			game.Do("SlotListModel[7].OnListButton");
			Assert.Contains("Item: Copper Ring", game.Show());
			// The copper ring is listed either way; the silver ring only when the folio holds its
			// key.
			Assert.Equal(inFolio, game.Show().Contains("Item: Silver Ring"));
			Assert.Empty(game.errors);
		}
	}
}
