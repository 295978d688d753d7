using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using QuareVia;
using SpriteTile;
using UnityEngine;
using Xunit;

namespace Dungeon.Tests
{
	/// <summary>Fights in the academy level, entered from the academy map with a save a player's earlier runs
	/// left: the player walks to a monster, waits for it or strikes with the slot buttons, and wins, levels up or
	/// is defeated. Monsters are placed and rolls made at random, so the tests act on the game state.</summary>
	public class CombatTests
	{
		private static readonly Int2[] STEPS = { Int2.UP, Int2.DOWN, Int2.LEFT, Int2.RIGHT };
		private static readonly Dictionary<Int2, string> BUTTONS = new Dictionary<Int2, string>
		{
			{ Int2.UP, "DirU" }, { Int2.DOWN, "DirD" }, { Int2.LEFT, "DirL" }, { Int2.RIGHT, "DirR" }
		};
		private const string SKIP = "ActionModel.ButtonPerformAction";

		private static Player player { get { return GameScene.instance.player; } }

		/// <summary>A save of that vocation, played from the title into a lesson of the academy map; the move
		/// tutorial is tapped away.</summary>
		private static void Enter(Game game, string vocation, string plunders, int experience = 0, string dungeon = "Academy1", string stars = Saves.NONE)
		{
			Saves.Fighter(game, plunders, stars, false, "AcademyMap", experience);
			if (vocation != "Fighter")
			{
				string save = game.SaveFile("Fighter.txt").Replace("vocation=\"Fighter\"", "vocation=\"" + vocation + "\"");
				File.Delete(Path.Combine(game.saveFolder, "Fighter.txt"));
				File.WriteAllText(Path.Combine(game.saveFolder, vocation + ".txt"), save);
			}
			game.Boot();
			game.Do("TitleScene.ButtonPlay" + vocation);
			game.RunUntilScene("AcademyMap");
			game.Do(dungeon + ".OnButton");
			game.RunUntilScene("Game");
			game.RunUntil(Ready);
			game.Do("m_tutorialModel.ButtonHideOverlay");
		}

		/// <summary>The player's turn: the action button takes a tap.</summary>
		private static bool Ready()
		{
			InputButton button = Engine.FindAll<InputButton>().Find(b => b.name == "m_actionButton");
			return GameScene.instance != null && player != null && button != null && button.interactable;
		}

		/// <summary>Whether the slot's button takes a tap (its item can act on the target).</summary>
		private static bool Usable(string slot)
		{
			return Engine.FindAll<InputButton>().Find(b => b.name == "m_button" && b.transform.parent.name == slot).interactable;
		}

		/// <summary>A tap, then frames until the monsters have had their turn (or the player fell).</summary>
		private static void Turn(Game game, string command)
		{
			game.Do(command);
			game.RunUntil(() => Ready() || player.destroyQueued);
		}

		/// <summary>Walks along the floor to the nearest monster, opening the doors on the way, until it is seen;
		/// the monster tutorial is tapped away.</summary>
		private static Monster Meet(Game game)
		{
			Monster monster = Monster.monsters.Find(m => m.visibleOnMap);
			for (int steps = 0; monster == null && steps < 60; steps++)
			{
				Int2 step = NextStep(player.mapPosition);
				if ((Tile.GetColliders(player.mapPosition + step) & GameScene.DOOR_COLLIDER_MASK) != 0)
				{
					Turn(game, SKIP);
				}
				else
				{
					game.Do(BUTTONS[step] + ".DownEvent");
					Turn(game, BUTTONS[step] + ".UpEvent");
				}
				monster = Monster.monsters.Find(m => m.visibleOnMap);
			}
			Assert.NotNull(monster);
			Dismiss(game);
			return monster;
		}

		/// <summary>Taps the tutorials away, as each ends the next may start.</summary>
		private static void Dismiss(Game game)
		{
			for (int tutorials = 0; InterfaceStack.tutorialInProgress && tutorials < 5; tutorials++)
			{
				game.Do("m_tutorialModel.ButtonHideOverlay");
			}
		}

		/// <summary>The first step of a shortest way over free floor and closed doors to a monster.</summary>
		private static Int2 NextStep(Int2 from)
		{
			Dictionary<Int2, Int2> toward = new Dictionary<Int2, Int2>();
			Queue<Int2> cells = new Queue<Int2>();
			foreach (Monster monster in Monster.monsters)
			{
				toward[monster.mapPosition] = Int2.ZERO;
				cells.Enqueue(monster.mapPosition);
			}
			while (cells.Count > 0)
			{
				Int2 cell = cells.Dequeue();
				foreach (Int2 step in STEPS)
				{
					Int2 next = cell + step;
					if (!toward.ContainsKey(next) && (Tile.GetColliders(next) & ~GameScene.DOOR_COLLIDER_MASK) == 0)
					{
						toward[next] = Int2.ZERO - step;
						cells.Enqueue(next);
					}
				}
			}
			return toward[from];
		}

		/// <summary>Skips turns until the slot can act on the monster, then taps it; the hit number or miss shown
		/// over the monster is returned.</summary>
		private static string Strike(Game game, Monster monster, string slot)
		{
			for (int turns = 0; !Usable(slot) && turns < 30; turns++)
			{
				Turn(game, SKIP);
			}
			int hitPoints = monster.hitPoints;
			game.Do(slot + ".OnButton");
			string shown = Regex.Match(game.Show(), "\n  Text: (MISS|\\d+)\n").Groups[1].Value;
			if (shown == "MISS")
			{
				Assert.Equal(hitPoints, monster.hitPoints);
			}
			else
			{
				Assert.Equal(System.Math.Max(hitPoints - int.Parse(shown), 0), monster.hitPoints);
			}
			game.RunUntil(() => Ready() || player.destroyQueued);
			return shown;
		}

		private static T Selected<T>(SlotData.Kind slot) where T : Plunder
		{
			int rank;
			return (T)player.inventory.GetSlotSelection(slot, out rank);
		}

		[Fact]
		public void TheFighterWaitsForTheRatStrikesItDownWithTheSwordAndTheFolioCountsTheVictory()
		{
			using Game game = new Game();
			Enter(game, "Fighter", Saves.START);
			Monster rat = Meet(game);
			Int2 seen = rat.mapPosition;
			Assert.Contains("m_targetName: Giant Rat", game.Show());
			Assert.Contains("m_actionLabel: SKIP\\nTURN", game.Show());
			for (int turns = 0; !Usable("m_primaryModel") && turns < 30; turns++)
			{
				Turn(game, SKIP);
			}
			Assert.NotEqual(seen, rat.mapPosition);

			int swings = 0;
			while (!rat.destroyQueued && player.hitPoints > 0 && swings < 20)
			{
				Strike(game, rat, "m_primaryModel");
				swings++;
			}
			Assert.True(rat.destroyQueued);
			Assert.Empty(Monster.monsters);
			Assert.Equal(50, player.experience);
			// Each swing wears the sword; a bite (at most twelve before the fighter falls) may wear it too.
			Assert.InRange(Selected<Primary>(SlotData.Kind.PRIMARY).degradation, swings, swings + 12);

			game.Do("GameScene.ButtonExit");
			game.Do("m_exitPopup.ButtonOptionOne");
			game.RunUntilScene("AcademyMap");
			Assert.Contains("key=\"RodentData:GiantRat\" victories=\"1\" defeats=\"0\"", game.SaveFile("folio.txt"));
			Assert.Empty(game.errors);
		}

		[Fact]
		public void KillingTheRatPastTheFirstThresholdLevelsUpHealsAndShowsTheNewSkill()
		{
			using Game game = new Game();
			Enter(game, "Fighter", Saves.START, 720);
			Monster rat = Meet(game);
			for (int turns = 0; player.hitPoints == player.hitPointsMax && turns < 60; turns++)
			{
				Turn(game, SKIP);
			}
			Assert.True(player.hitPoints < player.hitPointsMax);
			while (!rat.destroyQueued && player.hitPoints > 0)
			{
				Dismiss(game);
				Strike(game, rat, "m_primaryModel");
			}

			game.RunUntil(() => game.Show().Contains("m_headingText: Level 1"));
			string shown = game.Show();
			Assert.Contains("m_skillName: Bash", shown);
			Assert.Contains("m_experienceText: Level 1", shown);
			Assert.Equal(1, player.level);
			Assert.Equal(player.hitPointsMax, player.hitPoints);
			Assert.Contains("m_tutorialText: You gained a level!", shown);
			game.Do("m_tutorialModel.ButtonHideOverlay");

			game.Do("m_levelUpModel.ButtonOptionOne");
			Assert.Contains("m_tutorialText: A weak skill is ready", game.Show());
			Assert.True(Selected<SkillAssault>(SlotData.Kind.SKILL_WEAK).IsSlotAvailable(player.level));
			Assert.Empty(game.errors);
		}

		[Theory]
		[InlineData("m_defeatModel.ButtonOptionOne", "Store")]
		[InlineData("m_headingModel.ButtonExit", "AcademyMap")]
		public void ThePlayerWhoOnlyWaitsIsDefeatedAndLeavesWithNothingSavedButTheFolio(string button, string scene)
		{
			using Game game = new Game();
			Enter(game, "Fighter", Saves.START);
			string save = game.SaveFile("Fighter.txt");
			Meet(game);
			for (int turns = 0; !player.destroyQueued && turns < 300; turns++)
			{
				Turn(game, SKIP);
			}
			game.RunUntil(() => game.Show().Contains("m_headingText: Defeated!"));
			Assert.Contains("m_optionOneText: Go To Store", game.Show());

			game.Do(button);
			game.RunUntilScene(scene);
			Assert.Equal(save, game.SaveFile("Fighter.txt"));
			Assert.Contains("key=\"RodentData:GiantRat\" victories=\"0\" defeats=\"1\"", game.SaveFile("folio.txt"));
			Assert.Empty(game.errors);
		}

		private const string WIZARD = "<plunder version=\"1\" type=\"Primary\" variant=\"Staff\" degrade=\"0\" uses=\"0\" silver=\"0\" gold=\"0\" ruby=\"0\" />"
			+ "<plunder version=\"1\" type=\"Scroll\" variant=\"FireScroll\" degrade=\"0\" uses=\"5\" silver=\"0\" gold=\"0\" ruby=\"0\" />";

		/// <summary>The off-hand, scroll and skill slots: each acts on the rat once it is in the item's range,
		/// through the action model, and spends a charge where the item counts them.</summary>
		[Theory]
		[InlineData("Fighter", 0, "Secondary", "m_offHandModel", SlotData.Kind.OFF_HAND, "#10", "#9")]
		[InlineData("Wizard", 0, null, "m_scrollModel", SlotData.Kind.SCROLL, "#5", "#4")]
		[InlineData("Wizard", 750, null, "m_weakModel", SlotData.Kind.SKILL_WEAK, null, null)]
		[InlineData("Wizard", 5250, null, "m_strongModel", SlotData.Kind.SKILL_STRONG, null, null)]
		public void EachSlotActsOnTheRatInItsRangeAndSpendsItsCharge(string vocation, int experience, string arrows, string slot, SlotData.Kind kind, string before, string after)
		{
			using Game game = new Game();
			Enter(game, vocation, vocation == "Wizard" ? WIZARD : Saves.START + Saves.Plunder(arrows, "Arrows", 0, 10), experience);
			Monster rat = Meet(game);
			Plunder item = Selected<Plunder>(kind);
			Assert.Equal(before, item.slotInterface.slotRate);

			Strike(game, rat, slot);
			Assert.Equal(after, item.slotInterface.slotRate);
			Assert.Empty(game.errors);
		}

		[Fact]
		public void APotionHealsHalfTheHitPointsAndSpendsAUse()
		{
			using Game game = new Game();
			Enter(game, "Fighter", Saves.START);
			Assert.False(Usable("m_potionModel"));
			Meet(game);
			for (int turns = 0; player.hitPoints == player.hitPointsMax && turns < 60; turns++)
			{
				Turn(game, SKIP);
			}
			int hitPoints = player.hitPoints;
			Assert.True(Usable("m_potionModel"));

			game.Do("m_potionModel.OnButton");
			int healed = System.Math.Min(player.hitPointsMax / 2, player.hitPointsMax - hitPoints);
			Assert.Equal(hitPoints + healed, player.hitPoints);
			Assert.Contains("Text: " + healed + "\n", game.Show());
			Assert.Equal("#2", Selected<Potion>(SlotData.Kind.POTION).slotRate);
			Assert.Empty(game.errors);
		}

		[Fact]
		public void GuardRaisesTheDefenseShownOnTheHudForItsTwoTurns()
		{
			using Game game = new Game();
			Enter(game, "Fighter", Saves.START, 5250);
			int defense = player.GetAttributes().GetTrait(TraitInfo.Kind.DEFENSE);

			Turn(game, "m_strongModel.OnButton");
			Assert.Equal(defense + 3, player.GetAttributes().GetTrait(TraitInfo.Kind.DEFENSE));
			Assert.Contains("m_text: <color=#", game.Show());
			Assert.Contains(">+3</color>", game.Show());
			Turn(game, SKIP);
			Assert.Contains(">+3</color>", game.Show());
			Turn(game, SKIP);
			Assert.DoesNotContain(">+3</color>", game.Show());
			Assert.Equal(defense, player.GetAttributes().GetTrait(TraitInfo.Kind.DEFENSE));
			Assert.Empty(game.errors);
		}

		[Fact]
		public void ASpearAtItsLastUseBreaksOnTheThrustAndTheFistsTakeOverWithoutItsCombat()
		{
			using Game game = new Game();
			Enter(game, "Fighter", Saves.Plunder("Primary", "Spear", 24) + Saves.Plunder("Armor", "LeatherArmor"));
			Monster rat = Meet(game);
			Strike(game, rat, "m_primaryModel");

			Dismiss(game);
			game.RunUntil(() => game.Show().Contains("m_headingText: Item Broken!"));
			Assert.Contains("Your Spear is damaged beyond use!", game.Show());
			game.Do("m_exitPopup.ButtonOptionOne");
			Assert.IsType<Primary>(Selected<Primary>(SlotData.Kind.PRIMARY));
			Assert.Equal("Fists", Selected<Primary>(SlotData.Kind.PRIMARY).name);
			Assert.Equal(0, GameScene.instance.player.inventory.attributes.GetTrait(TraitInfo.Kind.COMBAT));
			// A bite that wears the broken spear again before its popup shows is logged as such.
			Assert.All(game.errors, error => Assert.Equal("Degraded gadget replaced before shown: Spear", error));
		}

		/// <summary>The last lesson fills every monster place, so the one beyond the start room's door comes
		/// as soon as the door opens; by the other, closed door the player has two targets.</summary>
		[Fact]
		public void NextTargetTurnsFromTheComingMonsterToTheDoorAndBack()
		{
			using Game game = new Game();
			Enter(game, "Fighter", Saves.START, 0, "Academy9", "1 1 1 1 1 1 1 1 0");
			game.Do("DirR.DownEvent");
			game.RunUntil(() => player.mapPosition == new Int2(7, 12));
			Turn(game, "DirR.UpEvent");
			Turn(game, SKIP);
			foreach (string step in new[] { "DirDL", "DirDL", "DirDL" })
			{
				game.Do(step + ".DownEvent");
				Turn(game, step + ".UpEvent");
			}
			// The action button would open the door in reach: steps pass the turns.
			Monster monster = null;
			for (int turns = 0; monster == null && turns < 20; turns++)
			{
				string step = turns % 2 == 0 ? "DirU" : "DirD";
				game.Do(step + ".DownEvent");
				Turn(game, step + ".UpEvent");
				monster = Monster.monsters.Find(m => m.visibleOnMap);
			}
			Assert.NotNull(monster);
			Dismiss(game);
			Assert.Contains("m_targetName: " + monster.displayName, game.Show());

			game.Do("MapModel.ButtonNextTarget");
			Assert.Contains("m_targetName: Door", game.Show());
			game.Do("MapModel.ButtonNextTarget");
			Assert.Contains("m_targetName: " + monster.displayName, game.Show());
			Assert.Empty(game.errors);
		}
		[Theory]
		[InlineData("Academy1", "", 1)]
		[InlineData("Academy9", "1 1 1 1 1 1 1 1 0", 7)]
		public void EachMonsterOfTheLessonStandsOnAMonsterPlaceOfItsOwn(string dungeon, string stars, int count)
		{
			using Game game = new Game();
			Enter(game, "Fighter", Saves.START, 0, dungeon, stars == "" ? Saves.NONE : stars);
			List<Int2> places = new List<Int2> { new Int2(6, 2), new Int2(19, 2), new Int2(12, 4), new Int2(4, 6), new Int2(20, 6), new Int2(20, 12), new Int2(12, 14) };
			List<Int2> taken = Monster.monsters.ConvertAll(monster => monster.mapPosition);
			Assert.Equal(count, taken.Count);
			Assert.Equal(count, new HashSet<Int2>(taken).Count);
			Assert.All(taken, at => Assert.Contains(at, places));
			Assert.Empty(game.errors);
		}

		/// <summary>A d20 roll of the short sword's slash (two d6, times the hit point scale 5) by an attacker of
		/// combat 10: 1 always misses, a roll under the defense hits with a chance over 3 and scales the die down,
		/// a roll past 18 that meets the defense is a critical of the full damage, a 20 always hits.</summary>
		[Theory]
		[InlineData(1, 0, 0, 0)]
		[InlineData(3, 12, 0, 0)]
		[InlineData(8, 12, 10, 32)]
		[InlineData(12, 12, 10, 60)]
		[InlineData(19, 12, 60, 60)]
		[InlineData(20, 30, 10, 60)]
		public void TheSlashRollMissesHitsByChanceOrStrikesCritically(int roll, int defense, int least, int most)
		{
			using Game game = new Game();
			game.Boot();
			Primary sword = (Primary)Plunder.GetByData(Resources.Load("Dungeon/Plunders/Primaries/ShortSword") as PrimaryData);
			Attributes attacker = new Attributes();
			attacker.TuneTrait(new TraitTune(TraitInfo.Kind.COMBAT, 10));
			Attributes target = new Attributes();
			target.TuneTrait(new TraitTune(TraitInfo.Kind.DEFENSE, defense));

			for (int tries = 0; tries < 50; tries++)
			{
				List<AssaultHit> hits = sword.GetAssaultData(0).Attack(sword, 0, attacker, roll, target);
				Assert.Equal(most > 0 ? 1 : 0, hits.Count);
				if (hits.Count > 0)
				{
					Assert.Equal(AspectInfo.Kind.HEALTH, hits[0].aspect.kind);
					Assert.InRange(hits[0].damage, least, most);
				}
			}
		}

		[Theory]
		[InlineData(749, 0)]
		[InlineData(750, 1)]
		[InlineData(2249, 1)]
		[InlineData(2250, 2)]
		[InlineData(5250, 3)]
		[InlineData(1000000, 10)]
		public void TheFighterLevelsAtEachThresholdWithTheTunesOfEveryLevelReached(int experience, int level)
		{
			using Game game = new Game();
			game.Boot();
			Attributes tunes = new Attributes();
			List<Plunder> equipment = null;
			Assert.Equal(level, Master.instance.playerFighter.GetLevelFromExperience(experience, tunes, ref equipment));
			Assert.Equal(2 * level, tunes.GetTrait(TraitInfo.Kind.HEALTH));
			Assert.Equal(new[] { "Bash", "Guard" }, equipment.ConvertAll(plunder => plunder.name));
		}

		[Fact]
		public void PoisonHurtsOnEachOfTheThreeTurnsAfterTheSting()
		{
			using Game game = new Game();
			game.Boot();
			AspectOngoing poison = new AspectOngoing(ContainerCache.ContainerPool.TakeFrom("Poisoned", null), AspectInfo.GetInfo(AspectInfo.Kind.POISON));
			List<int> damages = new List<int>();
			int damage;
			while (!poison.IsComplete(out damage))
			{
				damages.Add(damage);
			}
			damages.Add(damage);
			Assert.Equal(new[] { 0, 5, 5, 5 }, damages);
			Assert.Empty(game.errors);
		}
	}
}
