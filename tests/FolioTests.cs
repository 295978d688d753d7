/*
 * Checks the folio screens against a folio file placed in the test's save folder before boot. Each
 * test boots a fresh Game through Open, presses a title button, and drives the list, item and exit
 * handlers by command. It then reads the shown text, the scene's models and the logged errors. One
 * test carries a save folder from one Game into the next, to see that a folio written on leaving
 * is read at the next start. Another feeds in an edited folio to see it deleted and reported.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Dungeon.Tests
{
	/// <summary>The plunder and monster folios, opened from the title with the folio file a player's earlier
	/// runs left, or none.</summary>
	public class FolioTests
	{
		/// <summary>
		/// Two plunders and two monsters, each with victory and defeat counts; the parse test
		/// breaks one piece of this text by Replace.
		/// </summary>
		private const string FOUND = "<folio version=\"1\"><plunders><plunder version=\"1\" key=\"PrimaryData:ShortSword\" />"
			+ "<plunder version=\"1\" key=\"RingData:SilverRing\" /></plunders><monsters>"
			+ "<monster version=\"1\" key=\"RodentData:GiantRat\" victories=\"3\" defeats=\"1\" />"
			+ "<monster version=\"1\" key=\"BipedData:GoblinWarlord\" victories=\"1\" defeats=\"0\" /></monsters></folio>";

		/// <summary>
		/// The folio is written before Boot so the file is already in the folder when the game
		/// starts; with null no file is written, and whatever the folder already holds stays.
		/// </summary>
		private static void Open(Game game, string folio, string button, string scene)
		{
			if (folio != null)
			{
				File.WriteAllText(Path.Combine(game.saveFolder, "folio.txt"), folio);
			}
			game.Boot();
			game.Do(button);
			// Waits for the scene and the end of its transition, so the commands that follow act
			// on the settled screen.
			game.RunUntilScene(scene);
		}

		// Tabs: 0 Helmets, 1 Armor, 2 Boots, 3 Weapons, 4 Off Hand, 5 Rings, 6 Scrolls; rows by cost.
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void PlunderFolioMarksOwnedItemsAndHidesAScarceOneNotFound(bool found)
		{
			using Game game = new Game();
			Open(game, found ? FOUND : null, "ButtonPlunderFolio", "PlunderFolio");
			game.Do("SlotListModel[3].OnListButton");
			Assert.Contains("Item: Short Sword\n  Label: " + (found ? "Owned" : "Common"), game.Show());

			// Rings tab, then the item at index 1, whose detail text the last assertion of this
			// test reads.
			game.Do("SlotListModel[5].OnListButton");
			game.Do("SlotItemModel[1].OnItemButton");
			string shown = game.Show();
			Assert.Contains("Item: Copper Ring\n  Label: Common", shown);
			Assert.Contains(found ? "Item: Silver Ring\n  Label: Owned" : "Item: UNKNOWN NAME\n  Label: Rare", shown);
			// Detail text comes out of Show with a literal backslash-n, while the rows are split
			// by real newlines.
			Assert.Contains(found ? "Silver Ring</color>\\n\\nValue: <color=#00FFFFFF>150" : "UNKNOWN NAME</color>\\n\\n<color=#FFFFFFFF>No information", shown);

			game.Do("Exit.ButtonExit");
			game.RunUntilScene("Title");
			Assert.Empty(game.errors);
		}

		// Rows by experience: 0 Giant Rat, 1 Green Slime, 2 Cave Spider, 3 Goblin Warlord (scarce).
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void MonsterFolioShowsTheRecordAndModelAndHidesAScarceOneNotSeen(bool found)
		{
			using Game game = new Game();
			Open(game, found ? FOUND : null, "ButtonMonsterFolio", "MonsterFolio");
			string shown = game.Show();
			Assert.Contains("Monster: Giant Rat\n  Experience: xp50\n  Label: " + (found ? "Seen" : "Common"), shown);
			// Both counts come from the folio's attributes; with no folio they show as 0.
			Assert.Contains("Victories: <color=#00FFFFFF>" + (found ? 3 : 0) + "</color>\\nDefeats: <color=#00FFFFFF>" + (found ? 1 : 0), shown);
			Assert.NotNull(game.Find<RodentModel>());

			// Row 3 swaps the rig: the rodent model is removed and a biped takes its place.
			game.Do("MonsterItemModel[3].OnItemButton");
			shown = game.Show();
			Assert.Null(game.Find<RodentModel>());
			Assert.NotNull(game.Find<BipedModel>());
			// Every sprite in the scene is drawn white for a monster seen and all black for one
			// not seen.
			Assert.All(Engine.FindAll<SpriteRenderer>(), part => Assert.Equal(found ? Color.white : Color.black, part.color));
			Assert.Contains(found ? "Monster: Goblin Warlord\n  Experience: xp400\n  Label: Seen" : "Monster: UNKNOWN NAME\n  Label: Rare", shown);
			Assert.Contains(found ? "Goblin Warlord</color>\\n\\nExperience" : "UNKNOWN NAME</color>\\n\\n<color=#FFFFFFFF>No information", shown);
			// The "Unknown: ?" line shows only when the monster is not seen.
			Assert.Equal(!found, shown.Contains("Unknown: ?"));

			game.Do("Exit.ButtonExit");
			game.RunUntilScene("Title");
			Assert.Empty(game.errors);
		}

		[Fact]
		public void AFindOfARunWithoutAFolioIsWrittenOnLeavingAndReadAtTheNextStart()
		{
			string folder;
			using (Game game = new Game())
			{
				// 200 gold, all stars and a diploma, so Play opens the world map.
				Saves.Fighter(game, Saves.Plunder("Treasure", "TreasureEmpty", 0, 0, 200) + Saves.START, Saves.ALL, true);
				Saves.Play(game, "WorldMap");
				game.Do("MapScene.ButtonStore");
				game.RunUntilScene("Store");
				game.Do("SlotListModel[5].OnListButton");
				game.Do("SlotItemModel[1].OnActionButton");
				game.Do("Confirm.ButtonOptionOne");
				// What leaving a dungeon does (GameScene's shutdown), with no monster seen in the run.
				Master.instance.WriteFolioSave();
				Assert.Empty(game.errors);
				// Dispose only unhooks the log handler, so the files in this folder remain for the
				// second run.
				folder = game.saveFolder;
			}
			// The second Game takes this folder, so statics are reset but the saved files carry
			// the find forward.
			using (Game game = new Game(folder))
			{
				// No folio is written here, so the one read is the one written in the first run.
				Open(game, null, "ButtonPlunderFolio", "PlunderFolio");
				game.Do("SlotListModel[3].OnListButton");
				Assert.Contains("Item: Dagger\n  Label: Owned", game.Show());
				Assert.Empty(game.errors);
			}
		}

		/// <summary>What a dungeon needs of each monster (DATA.md 4.4): the data's own Validate passes and the model
		/// found its rig and moving parameter, so it can walk.</summary>
		[Fact]
		public void EveryMonsterOfTheFolioIsValidAndItsModelCanMove()
		{
			using Game game = new Game();
			Open(game, null, "ButtonMonsterFolio", "MonsterFolio");
			for (int row = 0; row < 4; row++)
			{
				game.Do("MonsterItemModel[" + row + "].OnItemButton");
				// SetMoving returns true only when the model found its moving parameter, so each
				// of the four rows is checked in turn.
				Assert.True(game.Find<AnimationModel>().SetMoving(true));
			}
			foreach (MonsterItemModel item in Engine.FindAll<MonsterItemModel>())
			{
				// Validate is looked up by name on each monster's runtime type and called with no
				// arguments; the monster's name labels a failure.
				Assert.True((bool)item.monster.GetType().GetMethod("Validate").Invoke(item.monster, null), item.monster.name);
			}
			// Any log that mentions Model or an unknown serialized field fails the test, so
			// trouble that is only logged still counts.
			Assert.DoesNotContain(game.logs, log => log.Contains("Model") || log.StartsWith("Serialized field unknown"));
			Assert.Empty(game.errors);
		}

		/// <summary>
		/// One row sets an unsupported folio version; the other drops a monster's version
		/// attribute.
		/// </summary>
		[Theory]
		[InlineData("<folio version=\"1\">", "<folio version=\"2\">")]
		[InlineData("<monster version=\"1\" key=\"RodentData", "<monster key=\"RodentData")]
		public void AFolioThatDoesNotParseIsDeletedAndNothingShowsAsFound(string part, string replacement)
		{
			using Game game = new Game();
			Open(game, FOUND.Replace(part, replacement), "ButtonMonsterFolio", "MonsterFolio");
			Assert.False(File.Exists(Path.Combine(game.saveFolder, "folio.txt")));
			Assert.Contains("Monster: UNKNOWN NAME", game.Show());
			// errors holds whole messages, so this needs an entry equal to the text, not one that
			// merely contains it.
			Assert.Contains("Deserialize folio failed", game.errors);
		}
	}
}
