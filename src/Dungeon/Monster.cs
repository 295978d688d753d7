/*
 * Runs the enemies in a dungeon as Characters built from monster data assets. Static state
 * collects spawn locations through CreateInstance, SetMonsters spreads a list of monster assets
 * randomly over those locations, and DestroyInstances releases every live monster. Each turn,
 * InitializeUpdate adds speed relative to the player, and StartNewAction spends it. When visible,
 * the monster tries a weighted melee roll; otherwise it paths toward its target within a move
 * budget, and last it tries a random melee. Map visibility shows or hides a health bar.
 * Destruction grants experience, may spawn a drop and records the victory in the folio.
 */
using UnityEngine;

using System.Collections.Generic;

using QuareVia;
using FunTileCore;

namespace Dungeon
{
	public class Monster : Character
	{
		/// <summary>
		/// SENSE_PATH_MAX caps the path cost searched toward the target. MOVE_PATH_MAX caps the
		/// cost one move may cover along that path.
		/// </summary>
		private const float SENSE_PATH_MAX = 15.0f;
		private const float MOVE_PATH_MAX = 1.5f;

		/// <summary>
		/// Returns a new list on each call, so releasing monsters while iterating it leaves the
		/// iteration unaffected.
		/// </summary>
		public static List<Monster> monsters
		{
			get
			{
				return new List<Monster>(s_monsters);
			}
		}

		public override float targetRadius
		{
			get
			{
				return m_moveRadius;
			}
		}
		public override bool targetable
		{
			get
			{
				return !destroyQueued;
			}
		}
		public override Int2 targetPos
		{
			get
			{
				return mapPosition;
			}
		}
		public override Color targetColor
		{
			get
			{
				return Color.red;
			}
		}
		public override bool assaultable
		{
			get
			{
				return true;
			}
		}
		public override bool attacker
		{
			get
			{
				return true;
			}
		}

		// usually player
		public override void HandleAssaultAction(Piece target, AssaultInterface assault)
		{
			// assume target is player for now
			if (target != GameScene.instance.player)
			{
				Debug.LogError(name + " target is not player: " + target.name);
			}
			base.HandleAssaultAction(target, assault);
		}

		public override int level
		{
			get
			{
				return 0;
			}
		}
		/// <summary>
		/// Builds a new Attributes from the base traits and applies the ongoing aspects to that new
		/// instance.
		/// </summary>
		public override Attributes GetAttributes()
		{
			Attributes attributes = new Attributes(m_attributes);
			attributes.TuneAttributes(ongoingAttributes);
			return attributes;
		}

		#region Unique
		private static ContainerCache s_monsterContainer;
		private static List<RoleLocation> s_locations = new List<RoleLocation>();
		private static List<Monster> s_monsters = new List<Monster>();

		private Attributes m_attributes;
		private List<Melee> m_melees;
		private float m_meleeRangeMin;

		private MonsterInterface m_monsterInterface;
		private AnimationModel m_animationModel;

		private float m_moveRadius;

		private bool m_monsterAdded;
		private StatBar m_statBar;

		private int m_experience;
		private int m_delayTurns;
		private float m_speedScaleTurn;
		private Character m_attackTarget;
		private TargetRing m_targetRing;

		private Monster() { }

		/// <summary>
		/// Only records a spawn location; no monster exists until SetMonsters runs. The first call
		/// also takes the shared "Monsters" container from the pool.
		/// </summary>
		public static void CreateInstance(RoleLocation location)
		{
			if (s_monsterContainer == null)
			{
				s_monsterContainer = ContainerCache.ContainerPool.TakeFrom("Monsters", null);
				s_monsterContainer.Set(Vector3.zero, Vector3.zero, Vector3.one, BoolActive.ACTIVE);
			}

			s_locations.Add(location);
		}
		/// <summary>
		/// Iterates from the end, so the loop stays valid if releasing a monster removes it from
		/// s_monsters. Clearing the locations lets the next level register its own.
		/// </summary>
		public static void DestroyInstances()
		{
			for (int i = s_monsters.Count - 1; i >= 0; i--)
			{
				s_monsters[i].Release();
			}
			s_monsterContainer = null;
			s_locations.Clear();
		}
		/// <summary>
		/// Each location is used at most once. Example: 5 locations and 7 monsters place 5 and warn
		/// "Only placed 5 of 7 monsters". An entry that is not a MonsterInterface still uses up its
		/// drawn location.
		/// </summary>
		public static void SetMonsters(List<ScriptableObject> monsters)
		{
			List<RoleLocation> remaining = new List<RoleLocation>();
			foreach (RoleLocation location in s_locations)
			{
				remaining.Add(location);
			}

			for (int i = 0; i < monsters.Count; i++)
			{
				if (remaining.Count < 1)
				{
					Debug.LogWarning("Only placed " + i + " of " + monsters.Count + " monsters");
					break;
				}

				int index = Random.Range(0, remaining.Count);
				RoleLocation location = remaining[index];
				remaining.RemoveAt(index);

				if (monsters[i] is MonsterInterface)
				{
					Monster monster = new Monster();
					monster.InitializeMonster(location, monsters[i] as MonsterInterface);
					monster.ListAdd();
				}
				else
				{
					Debug.LogError("Monster index " + i + " is not a monster");
				}
			}
		}

		protected void InitializeMonster(RoleLocation location, MonsterInterface info)
		{
			m_monsterInterface = info;

			MonsterData monsterData = info.data;
			// The data radius becomes targetRadius, which pathing monsters add to their melee
			// range when approaching this piece.
			m_moveRadius = monsterData.radius;

			m_attributes = monsterData.GetTraits();

			m_animationModel = info.InstantiateModel();
			InitializeCharacter("Monster" + location.position, location.position, m_animationModel);

			// Hit points are the HEALTH trait times the master's hit point scale.
			int hitPoints = m_attributes.GetTrait(TraitInfo.Kind.HEALTH);
			SetHitPoints(hitPoints * Master.instance.hitPointScale);

			m_animationModel.transform.parent = renderParent.self.transform;
			m_animationModel.transform.localPosition = Vector3.zero;
			// The +270 offset matches the one in ChangeFace, so the initial facing and later
			// facings use the same model orientation.
			m_animationModel.transform.eulerAngles = new Vector3(0, 0, location.rotation + 270);
			m_animationModel.transform.localScale = new Vector3(monsterData.scale, monsterData.scale, 1);

			m_experience = monsterData.experience;
			m_melees = monsterData.GetMelees();
			// Starts at 2.5 and drops to the shortest first-level assault range among the melees.
			// StartNewAction uses this as the distance at which pathing stops.
			m_meleeRangeMin = 2.5f;
			foreach (Melee melee in m_melees)
			{
				float meleeRange = melee.GetAssaultData(0).rangeMax;
				if (meleeRange < m_meleeRangeMin)
				{
					m_meleeRangeMin = meleeRange;
				}
			}
			// The first InitializeUpdate after spawning only uses up this delay, so a new monster
			// does not act at once.
			m_delayTurns = 1;
			m_speedScaleTurn = 0;

			container.parent = s_monsterContainer;
		}
		#endregion

		#region Release
		/// <summary>
		/// Destroys the model immediately and removes any target ring before the base release runs.
		/// </summary>
		protected override void Release()
		{
			if (m_animationModel != null)
			{
				UnityEngine.Object.DestroyImmediate(m_animationModel.gameObject);
				m_animationModel = null;
			}
			DisableTarget();
			base.Release();
		}
		#endregion

		#region State
		protected override void ListAdd()
		{
			// The flag makes repeated adds or removes no-ops and keeps s_monsters in step with the
			// base list.
			if (!m_monsterAdded)
			{
				s_monsters.Add(this);
				m_monsterAdded = true;
				base.ListAdd();
			}
		}
		protected override void ListRemove()
		{
			if (m_monsterAdded)
			{
				base.ListRemove();
				s_monsters.Remove(this);
				m_monsterAdded = false;
			}
		}
		#endregion

		#region HitPoints
		public override void UpdateHitPoints(int points)
		{
			base.UpdateHitPoints(points);
			UpdateStatBar();
		}
		#endregion

		#region Map
		public override string displayName
		{
			get
			{
				return m_monsterInterface.data.display;
			}
		}

		public override void SetMapVisibility(BoolVisible visible)
		{
			// The SEEN update is sent only when the monster is shown while activated is false.
			if (visible == BoolVisible.SHOW && !activated)
			{
				Master.instance.UpdateFolioMonster(m_monsterInterface, FolioSave.MonsterUpdate.SEEN);
			}
			base.SetMapVisibility(visible);
		}

		protected override void MapVisibilityChanged(BoolVisible visible)
		{
			if (visible == BoolVisible.SHOW)
			{
				ShowStatBar(Color.red);
			}
			else
			{
				HideStatBar();
			}
		}
		#endregion

		#region Destroy
		protected override bool QueueDestruction()
		{
			// Experience is granted only when the base call returns true.
			if (!base.QueueDestruction())
			{
				return false;
			}
			GameScene.instance.AddExperience(m_experience);
			return true;
		}
		protected override void ReadyDestruction()
		{
			base.ReadyDestruction();

			Plunder drop = m_monsterInterface.data.GetDrop();
			// If the drop cannot be placed, the tutorial check receives null, as if nothing
			// dropped.
			if (drop != null && !Drop.CreateInstance(mapPosition, drop))
			{
				drop = null;
			}

			GameScene.instance.CheckMonsterTutorials(drop);
			Master.instance.UpdateFolioMonster(m_monsterInterface, FolioSave.MonsterUpdate.VICTORY);
		}
		#endregion

		#region Animations
		public override bool PieceUpdate(Int2 showMin, Int2 showMax)
		{
			// While the base update reports it is still busy, no new action starts. Otherwise any
			// remaining speed may start another action.
			if (base.PieceUpdate(showMin, showMax))
			{
				return true;
			}
			return StartNewAction();
		}

		/// <summary>
		/// Adopts a target only the first time; after that, m_attackTarget keeps the first target.
		/// Speed adds the monster/player speed ratio each turn. Example: monster 8 and player 4 add
		/// 2.0. InitializeUpdate spends 1.0 on one action, and PieceUpdate spends the other 1.0
		/// once that action ends.
		/// </summary>
		public override bool InitializeUpdate(Character target)
		{
			if (destroyQueued)
			{
				return false;
			}

			ProcessTurn();

			if (IsMoving())
			{
				Debug.LogError("Monster update init occured while moving");
				return false;
			}

			if (m_delayTurns > 0)
			{
				m_delayTurns--;
				return false;
			}

			if (m_attackTarget == null)
			{
				m_attackTarget = target;
			}

			Attributes monsterAttributes = GetAttributes();
			Attributes playerAttributes = GameScene.instance.player.GetAttributes();

			float monsterSpeed = monsterAttributes.GetTrait(TraitInfo.Kind.SPEED);
			float playerSpeed = playerAttributes.GetTrait(TraitInfo.Kind.SPEED);
			m_speedScaleTurn += monsterSpeed / playerSpeed;

			return StartNewAction();
		}
		#endregion

		#region Use
		public override void DisableTarget()
		{
			if (m_targetRing != null)
			{
				m_targetRing.Release();
				m_targetRing = null;
			}
		}
		public override bool EnableTarget()
		{
			if (m_targetRing == null)
			{
				m_targetRing = new TargetRing(targetColor, renderParent);
			}
			else
			{
				m_targetRing.SetEnable(false);
			}
			// Creates the ring on first call. Later calls switch an existing ring off, and
			// IsUsable switches it back on.
			return true;
		}
		public override bool IsUsable(Int2 userPos)
		{
			if (m_targetRing != null)
			{
				m_targetRing.SetEnable(true);
				// IsUsable never reports the monster as usable; it only lights the ring when one
				// exists.
				return false;
			}
			Debug.LogError(name + " not interactive");
			return false;
		}
		#endregion

		#region Movement
		protected override bool StartMove()
		{
			if (base.StartMove())
			{
				m_animationModel.SetMoving(true);
				return true;
			}
			return false;
		}
		protected override void EndMove(Int2 pos)
		{
			m_animationModel.SetMoving(false);
			base.EndMove(pos);
		}

		protected override float moveSpeed
		{
			get
			{
				return 6.0f;
			}
		}
		#endregion

		#region Animation
		public override void ChangeFace(Int2 dir)
		{
			m_animationModel.transform.eulerAngles = new Vector3(0, 0, GetFace(dir) + 270);
		}

		protected override void HandleStep()
		{
			string stepAudio = m_monsterInterface.data.stepAudio;
			if (!string.IsNullOrEmpty(stepAudio))
			{
				MasterAudio.PlaySoundAndForget(stepAudio);
			}
			else
			{
				Debug.LogError("Monster has no step audio: " + m_monsterInterface.name);
			}
		}

		protected override void HandleAttackPeak()
		{
			base.HandleAttackPeak();

			// Records a folio DEFEAT when this attack leaves the player below 1 hit point.
			if (GameScene.instance.player.hitPoints < 1)
			{
				Master.instance.UpdateFolioMonster(m_monsterInterface, FolioSave.MonsterUpdate.DEFEAT);
			}
		}
		#endregion

		#region Logic
		/// <summary>
		/// Tries actions in order: a weighted melee when visible, then a move along the path, then
		/// a random melee. Returns true only when an action started.
		/// </summary>
		private bool StartNewAction()
		{
			if (destroyQueued)
			{
				return false;
			}

			// A balance of 0.75 is enough to act, and the balance then goes to -0.25. That debt
			// carries into later turns, so a speed ratio of 0.75 acts on three of every four
			// turns.
			if (m_speedScaleTurn < 0.75f)
			{
				return false;
			}
			m_speedScaleTurn--;

			bool noMove = false;
			bool noAssault = false;
			bool forceMove = false;
			// Each flag is set if any ongoing aspect sets it.
			foreach (AspectOngoing aspect in ongoing)
			{
				noMove |= aspect.noMove;
				noAssault |= aspect.noAssault;
				forceMove |= aspect.forceMove;
			}

			// if visible get melee
			List<Melee> validAttacks = new List<Melee>();
			if (visibleOnMap)
			{
				int totalChance = 0;
				foreach (Melee melee in m_melees)
				{
					if (melee.ActionAvailable(this, m_attackTarget))
					{
						validAttacks.Add(melee);
						totalChance += melee.chanceMax;
					}
				}
				// Raising totalChance to 100 leaves room for no attack. Example: weights 30 and 20
				// give a total of 100; rolls 0-29 pick the first, 30-49 the second, and 50-99 pick
				// neither and fall through to movement.
				if (!forceMove && !noAssault && validAttacks.Count > 0)
				{
					if (totalChance < 100)
					{
						totalChance = 100;
					}
					int attackRoll = Random.Range(0, totalChance);
					foreach (Melee melee in validAttacks)
					{
						if (attackRoll < melee.chanceMax)
						{
							if (melee.UseAction(this, m_attackTarget))
							{
								return true;
							}
							else
							{
								Debug.LogError("Monster melee use failed: " + melee.name);
							}
							// A failed use leaves the weighted roll and falls through to movement.
							break;
						}
						attackRoll -= melee.chanceMax;
					}
				}
			}

			// if not move get path
			if (!noMove)
			{
				Int2 targetPos = m_attackTarget.mapPosition;
				// The path search stops once within the target's radius plus this monster's
				// shortest melee range.
				float targetRange = m_attackTarget.targetRadius + m_meleeRangeMin;
				PathStep startStep = new MapPathStep(m_mapPos, null, 0);
				PathStep endStep = new MapPathStep(targetPos, null, 0);
				PathList pathList = PathList.FindPath(startStep, endStep, SENSE_PATH_MAX,
					new PathList.ValidStep(ValidPathPosition), targetRange);
				if (pathList != null)
				{
					if (pathList.totalCost > SENSE_PATH_MAX)
					{
						Debug.LogError("Monster returned path larger tham maximum");
					}

					// reverse order
					Stack<MapPathStep> orderedSteps = new Stack<MapPathStep>();
					// Path steps are linked backward from the last step, so pushing them onto a
					// stack and popping yields start-to-end order.
					for (MapPathStep step = pathList.lastStep as MapPathStep; step != null; step = step.previous as MapPathStep)
					{
						orderedSteps.Push(step);
					}

					// assume orderedPath is connected
					// need to enumerate steps to get total move required
					MapPathStep currentVisit = new MapPathStep(m_mapPos, null, 0);
					float pathCost = 0;
					while (orderedSteps.Count > 0)
					{
						MapPathStep nextVisit = orderedSteps.Pop();

						// if adding nextVisit.cost exceeds MOVE_PATH_MAX then stop
						if (pathCost + nextVisit.cost > MOVE_PATH_MAX)
						{
							break;
						}

						// ignore first visit since it is current position
						if (nextVisit.pos != m_mapPos)
						{
							// After the loop, m_moveDir points from the step before the last step that
							// fit the 1.5 budget to that step. StartMove uses it.
							m_moveDir = nextVisit.pos - currentVisit.pos;
							pathCost += nextVisit.cost;
							currentVisit = nextVisit;
						}
					}

					if (StartMove())
					{
						return true;
					}
				}
			}

			// handle random melee or stationary attempt
			if (!noAssault && validAttacks.Count > 0)
			{
				int randomIndex = Random.Range(0, validAttacks.Count);
				Melee melee = validAttacks[randomIndex];
				if (melee.UseAction(this, m_attackTarget))
				{
					return true;
				}
				else
				{
					Debug.LogError("Monster random melee use failed: " + melee.name);
				}
			}

			return false;
		}
		#endregion

		#region StatBar
		private void ShowStatBar(Color color)
		{
			if (m_statBar == null)
			{
				// Floats the bar 0.6 units above the model. Its fill is the hit point ratio; for
				// example, 15 of 20 fills it to 0.75.
				m_statBar = StatBar.Acquire(new Vector3(0, 0.6f, 0), color, renderParent);
				m_statBar.SetFill((float)hitPoints / hitPointsMax);
			}
			else
			{
				Debug.LogWarning(name + "StatBar already showing");
			}
		}
		private void UpdateStatBar()
		{
			if (m_statBar != null)
			{
				m_statBar.SetFill((float)hitPoints / hitPointsMax);
			}
		}
		private void HideStatBar()
		{
			if (m_statBar != null)
			{
				m_statBar.Release();
				m_statBar = null;
			}
			else
			{
				Debug.LogWarning(name + "StatBar already hidden");
			}
		}
		#endregion
	}
}
