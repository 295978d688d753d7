namespace Dungeon
{
    using QuareVia;
    using FunTileCore;
    using System.Collections.Generic;
    using UnityEngine;
    using DarkTonic.MasterAudio;
    using System;

    /**
        The Player class is the implementation for the entity controlled by players.
     */
    public class Player : Character, TutorialActor
    {
        /** The maximum level that can be achieved. */
        public const int PLAYER_LEVEL_MAX = 10;

        /* Menu tiles, these must match their order in tile sheet. */
        protected const int MENU_TILE_LOOK = 29;                ///< Index of look tile.
        protected const int MENU_TILE_INVENTORY = 25;           ///< Index of inventory tile.
        protected const int MENU_TILE_POTION = 28;              ///< Index of potion tile.

        private const string PLAYER_LAYER = "Player";           ///< The sorting layer for the render.
        private const float MOVE_PATH_MAX = 32.0f;              ///< Y movement look ahead from character position.
        private const int POTION_HEAL_MIN = 5;                  ///< The minimum heal in hit point scale units.
        private const string LEVEL_EFFECT_LAYER = "Drop";       ///< The sorting layer for the level effect.
        private const int LEVEL_EFFECT_ORDER = 200;             ///< The sorting order for the level effect.

        private string m_playerName;                            ///< The player name.
        private LineageData m_lineage;                          ///< The lineage data.
        private BipedModel.Sex m_sex;                           ///< The current sex.
        private BipedModel.Hand m_hand;                         ///< Selecte hand for weapons.
        private VocationData m_vocation;                        ///< The vocation.
        private Attributes m_baseAttributes = new Attributes(); ///< The base attributes from initial equipment.
        private Attributes m_levelAttributes = new Attributes();///< The attributes feom leveling.
        private int m_level;                                    ///< The current level.
        private int m_experience;                               ///< The total experience earned.

        private BipedModel m_bipedModel;                        ///< The biped model.
        private PlaySoundResult m_levelAudio;                   ///< Level Up audio, when played also triggers level effect.
        private EffectAnim m_levelEffect;                       ///< Level Up Effect.
        private Transform m_tutorialArrow = null;               ///< The optional arrow tutorial.
        private Int2 m_tutorialTarget;                          ///< Area of interest direction target.
        private Inventory m_inventory;                          ///< The player inventory.
        private bool m_playerKilled;                            ///< Mark player kill is sent.

        private bool m_playerAdded;                             ///< For when hide UI is active.

        protected Player()
            : base()
        {
        }

        public BipedModel.Hand hand
        {
            get
            {
                return m_hand;
            }
        }

        public string vocation
        {
            get
            {
                return m_vocation.name;
            }
        }

        public VocationData vocationData
        {
            get
            {
                return m_vocation;
            }
        }

        public int experience
        {
            get
            {
                return m_experience;
            }
        }

        public Inventory inventory
        {
            get
            {
                return m_inventory;
            }
        }

        /** The wanted distance to target. */
        public override float targetRadius
        {

            get
            {
                return m_lineage.radius;
            }
        }

        protected override bool render
        {

            get
            {
                return true;
            }

            set
            {
            }
        }

        /** Base speed. */
        protected override float moveSpeed
        {

            get
            {
                return 6.0f;
            }
        }

        /**
            Create Player.

            @param location The initial location.
            @param save The player start save.
            @return The new player.
         */
        public static Player Create(RoleLocation location, PlayerSave save)
        {
            // create the player:
            Player player = new Player();
            player.InitializePlayer(location, save);
            player.ListAdd();
            return player;
        }

        /**
            Initialize the player character from save data.

            @param location The initial location.
            @param save The player start save.
         */
        protected void InitializePlayer(RoleLocation location, PlayerSave save)
        {
            // An empty or null saved name falls back to this default, so the saved name is never
            // empty once the hero is created.
            m_playerName = !string.IsNullOrEmpty(save.playerName) ? save.playerName : PlayerSave.PLAYER_NAME_DEFAULT;
            m_lineage = LineageData.GetLineage(save.lineage);
            // Enum.Parse throws on a saved sex or hand string that does not match a member name,
            // so saves must hold the exact ToString text written by GetSave.
            m_sex = (BipedModel.Sex)Enum.Parse(typeof(BipedModel.Sex), save.sex);
            m_hand = (BipedModel.Hand)Enum.Parse(typeof(BipedModel.Hand), save.hand);
            m_vocation = VocationData.GetVocation(save.vocation);

            // create the biped model:
            m_bipedModel = UnityEngine.Object.Instantiate<BipedModel>(Master.instance.playerModel);

            // initialize piece and feet and other attributes:
            InitializeCharacter(PLAYER_LAYER, location.position, m_bipedModel);

            // attach to parent and setup the biped:
            m_bipedModel.transform.parent = renderParent.self.transform;
            m_bipedModel.transform.localPosition = Vector3.zero;
            // The model is drawn facing 270 degrees off the map rotation, so the same offset must
            // be used wherever the biped is turned, as ChangeFace does.
            m_bipedModel.transform.eulerAngles = new Vector3(0.0f, 0.0f, location.rotation + 270.0f);
            // Lineage scale applies to X and Y only; Z stays at 1 because the model is a flat
            // sprite stack.
            m_bipedModel.transform.localScale = new Vector3(m_lineage.scale, m_lineage.scale, 1.0f);
            m_bipedModel.SetLayer(PLAYER_LAYER);
            m_bipedModel.SetHand(m_hand);

            // setup attributes and inventory:
            m_baseAttributes.Clear();
            m_baseAttributes.TuneTraits(Master.instance.playerTunes);
            // Lineage tuning is applied after the shared player tunes so lineage values adjust the
            // common base.
            m_lineage.TuneTraits(m_baseAttributes);
            // The inventory must exist before the level pass below, since level equipment is added
            // straight into it.
            m_inventory = new Inventory(this, save.plunders);

            // get the current level with attribute changes:
            List<Plunder> levelPlunders = new List<Plunder>();
            m_experience = save.experience;
            // Level and level attributes are rebuilt from total experience rather than stored, so
            // a save only needs the experience count.
            m_level = m_vocation.GetLevelFromExperience(m_experience, m_levelAttributes, ref levelPlunders);
            m_inventory.AddLevelEquipment(levelPlunders);

            // handle skills from start state:
            if(save.skillWeak != null)
            {
                m_inventory.SelectPlunder(SlotData.Kind.SKILL_WEAK, Plunder.GetBySave(save.skillWeak));
            }

            if(save.skillStrong != null)
            {
                m_inventory.SelectPlunder(SlotData.Kind.SKILL_STRONG, Plunder.GetBySave(save.skillStrong));
            }

            // setup final attributes:
            SetupOverallHealth();
            SetBipedSkin();

            // turn on render:
            base.render = true;
        }

        /**
            Get the save data for the player.

            @return The save.
         */
        public PlayerSave GetSave()
        {
            return new PlayerSave
            {
                playerName = m_playerName,
                lineage = m_lineage.name,
                sex = m_sex.ToString(),
                hand = m_hand.ToString(),
                vocation = m_vocation.name,

                experience = experience,
                plunders = m_inventory.GetSave(),
                skillWeak = m_inventory.GetSkillWeakSave(),
                skillStrong = m_inventory.GetSkillStrongSave()
            };
        }

        /** Release the player resources. Is safe to call multiple times. */
        protected override void Release()
        {
            if(m_bipedModel != null)
            {
                UnityEngine.Object.DestroyImmediate(m_bipedModel.gameObject);
                m_bipedModel = null;
            }

            if(m_levelAudio != null)
            {
                // The sound handle is only dropped here; the sound is not stopped.
                m_levelAudio = null;
            }

            if(m_levelEffect != null)
            {
                EffectAnim.Release(ref m_levelEffect);
            }

            if(m_tutorialArrow != null)
            {
                UnityEngine.Object.DestroyImmediate(m_tutorialArrow.gameObject);
                m_tutorialArrow = null;
            }

            base.Release();
        }

        /** Add to piece list if not added yet. */
        protected override void ListAdd()
        {
            // The flag keeps the hero from being listed twice, for example when the UI is hidden
            // and shown again.
            if(!m_playerAdded)
            {
                m_playerAdded = true;
                base.ListAdd();
            }
        }

        /** Remove from piece list if attempted before. */
        protected override void ListRemove()
        {
            if(m_playerAdded)
            {
                base.ListRemove();
                m_playerAdded = false;
            }
        }

        /**
            Update the hit points, and lock out the health attribute causing changes.

            @param points The change to the points, can be negative.
         */
        public override void UpdateHitPoints(int points)
        {
            base.UpdateHitPoints(points);

            // update the hud and flash damage:
            GameScene.instance.FlashDamageAlpha(hitPoints, hitPointsMax);
            GameScene.instance.UpdateHud();
        }

        /**
            The display name.

            @return The player name.
         */
        public override string displayName
        {
            get
            {
                return m_playerName;
            }
        }

        /**
            Called before removing piece from play, to notify player was killed. 
         */
        protected override void ReadyDestruction()
        {
            // These checks only log; the kill message below is still sent either way.
            if(destroyReady)
            {
                Debug.LogError("ReadyDestruction piece already set to destruct");
            }
            else if(!destroyQueued)
            {
                Debug.LogWarning("ReadyDestruction piece not queued to destruct");
            }

            // check if a player kill message needs to be sent:
            if(!m_playerKilled)
            {
                m_playerKilled = true;
                GameScene.instance.PlayerKilled();
            }
        }

        /**
            For updates while the character is active.

            @param activeMin The minimum active map position.
            @param activeMax The maximum active map position.
            @return False if still processing or true when idle and done and listed for active updates.
         */
        public override bool PieceUpdate(Int2 activeMin, Int2 activeMax)
        {
            // make sure still shown:
            SetShown(true);

            // indicate still updating looks or levelling effects:
            bool updating = false;

            // when level effect audio is playing, mark updating true:
            if(m_levelAudio != null)
            {
                if(m_levelAudio.SoundPlayed)
                {
                    m_levelAudio = null;
                }
                else
                {
                    updating = true;
                }
            }

            // when the level effect is looking update the player:
            if(m_levelEffect != null && EffectAnim.UpdateCheck(ref m_levelEffect))
            {
                updating = true;
            }

            // check if updating:
            if(CheckUpdating(updating))
            {
                // always call the direction update on active updates:
                UpdateTutorialDirection();
                return true;
            }
            return false;
        }

        /**
            Overriden.

            @param target The target to attack.
            @param assault The assault to use.
         */
        public override void HandleAssaultAction(Piece target, AssaultInterface assault)
        {
            // The hero may not attack itself; the action is dropped without ending the turn.
            if(target == GameScene.instance.player)
            {
                Debug.LogError("Player targeting player");
                return;
            }

            base.HandleAssaultAction(target, assault);

            // notify game scene player action complete:
            GameScene.instance.PlayerActionTaken();
        }

        /** The current level. */
        public override int level
        {
            get
            {
                return m_level;
            }
        }

        /**
            Level attributes are added to others.

            @return The overall attributes.
         */
        public override Attributes GetAttributes()
        {
            // compose from base with level:
            Attributes overall = new Attributes(m_baseAttributes);
            overall.TuneAttributes(m_levelAttributes);
            overall.TuneAttributes(m_inventory.attributes);
            overall.TuneAttributes(ongoingAttributes);
            return overall;
        }

        /**
            Queus dropped items when ending map position change.

            @param pos The new position when changing or zero if move step complete.
         */
        protected override void EndMove(Int2 pos)
        {
            // Drops are picked up before the base move ends, so an item on the new tile is in the
            // bag before the scene hears the action is complete.
            CheckDrops();
            base.EndMove(pos);

            // report complete:
            GameScene.instance.PlayerActionComplete();
        }

        /**
            Overridden, rotates biped.

            @param dir The map direction.
         */
        public override void ChangeFace(Int2 dir)
        {
            // Same 270 degree offset as in InitializePlayer, so the model faces the way the map
            // direction points.
            m_bipedModel.transform.eulerAngles = new Vector3(0.0f, 0.0f, GetFace(dir) + 270.0f);
        }

        /**
            Notifies game scene shot ends a player turn.

            @param aspect The aspect fired.
            @param animation The animation texture id.
            @param audio The audio id.
         */
        public override void HandleAspectAction(AspectInfo aspect, string animation, string audio)
        {
            base.HandleAspectAction(aspect, animation, audio);
            GameScene.instance.PlayerActionTaken();
        }

        /**
            Overriden, plays step sound and stores selected boot sound if a boot selected.
         */
        protected override void HandleStep()
        {
            // get the boot and check if selected:
            int selections;
            Plunder boot = inventory.GetSlotSelection(SlotData.Kind.BOOT, out selections);
            string clip = "ClothStep";
            // The step sound defaults to cloth when no boot is worn or the boot slot holds
            // something that is not a Boot.
            if(boot != null && boot is Boot)
            {
                clip = (boot as Boot).stepAudio;
            }
            MasterAudio.PlaySoundAndForget(clip);
        }

        /**
            Overriden, add degrade check for hit.

            @param info The aspect or null if not from aspect.
            @param points The damage points queued but may still miss.
         */
        protected override void QueueHit(AspectInfo info, int points)
        {
            base.QueueHit(info, points);

            // get the gadgets:
            int selections;
            Gadget helmet = inventory.GetSlotSelection(SlotData.Kind.HELMET, out selections) as Gadget;
            Gadget armor = inventory.GetSlotSelection(SlotData.Kind.ARMOR, out selections) as Gadget;
            Gadget boot = inventory.GetSlotSelection(SlotData.Kind.BOOT, out selections) as Gadget;
            Gadget primary = inventory.GetSlotSelection(SlotData.Kind.PRIMARY, out selections) as Gadget;
            Gadget offHand = inventory.GetSlotSelection(SlotData.Kind.OFF_HAND, out selections) as Gadget;

            // accumulate the total potential from selected gadgets:
            int total = 0;
            List<DegradeChance> chances = new List<DegradeChance>();
            if(offHand != null)
            {
                if((offHand as Shield) != null)
                {
                    chances.Add(new DegradeChance(40, offHand));
                    total += 40;
                }
                else if(offHand.canDegrade)
                {
                    chances.Add(new DegradeChance(5, offHand));
                    total += 5;
                }
            }

            if(armor != null && armor.canDegrade)
            {
                chances.Add(new DegradeChance(30, armor));
                total += 30;
            }
            if(helmet != null && helmet.canDegrade)
            {
                chances.Add(new DegradeChance(15, helmet));
                total += 15;
            }
            if(primary != null && primary.canDegrade)
            {
                chances.Add(new DegradeChance(10, primary));
                total += 10;
            }
            if(boot != null && boot.canDegrade)
            {
                chances.Add(new DegradeChance(5, boot));
                total += 5;
            }

            // get random and pick gadget by chance:
            if(chances.Count > 0)
            {
                // Walk the list, taking away each weight in turn. With armor 30 and helmet 15
                // only, a pick of 40 skips armor (40 becomes 10), then hits the helmet. A pick of
                // 45 or more wears nothing.
                int pick = UnityEngine.Random.Range(0, 100);
                foreach(DegradeChance chance in chances)
                {
                    if(pick < chance.chance)
                    {
                        chance.gadget.DegradeCondition();
                        break;
                    }
                    else
                    {
                        pick -= chance.chance;
                    }
                }
            }
        }

        /**
            Sets a direction target which shows an indicator of the direction to it, use zero Int2 for none.

            @param target Direction target.
         */
        public void SetTutorialTarget(Int2 target)
        {
            // Int2.ZERO means no target, so a target at the map origin cannot be pointed to and
            // instead removes the arrow.
            if(target != Int2.ZERO)
            {
                if(m_tutorialArrow == null)
                {
                    // setup the arrow:
                    m_tutorialArrow = UnityEngine.Object.Instantiate<Transform>(GameScene.instance.tutorialDirection);
                    m_tutorialArrow.parent = renderParent.self.transform;
                    m_tutorialArrow.localPosition = Vector3.zero;
                }

                // store target and update to it:
                m_tutorialTarget = target;
                UpdateTutorialDirection();
            }
            else if(m_tutorialArrow != null)
            {
                // kill arrow:
                UnityEngine.Object.DestroyImmediate(m_tutorialArrow.gameObject);
                m_tutorialArrow = null;
            }
        }

        /**
            Add experience points, potentially adding a level and giving it to the player, which can change attributes.

            @param experience Points to be added.
         */
        public void AddExperience(int experience)
        {
            // Once the hero is at the top level, experience is no longer counted at all.
            if(m_level < PLAYER_LEVEL_MAX)
            {
                // setup to get the level from experience points:
                List<Plunder> levelPlunders = new List<Plunder>();
                int existLevel = m_level;
                m_experience += experience;
                m_level = m_vocation.GetLevelFromExperience(m_experience, m_levelAttributes, ref levelPlunders);

                // check for level up:
                if(m_level > existLevel)
                {
                    // heal player equal missing points then add up actions:
                    UpdateHitPoints(hitPointsMax - hitPoints);
                    m_inventory.AddLevelEquipment(levelPlunders);

                    // level audio with effect callback:
                    m_levelAudio = MasterAudio.PlaySound("LevelUp");

                    // level effect to play once if existing:
                    if(GameScene.instance.levelEffect != null && !GameScene.instance.levelEffect.HasLoop())
                    {
                        // create effect with actor at position with overhang sorting:
                        m_levelEffect = EffectAnim.Create(Int2.ZERO, GameScene.instance.levelEffect, LEVEL_EFFECT_LAYER, LEVEL_EFFECT_ORDER, renderParent.self.transform);
                    }
                    else if(GameScene.instance.levelEffect != null)
                    {
                        Debug.LogError("Level effect loops");
                    }
                    else
                    {
                        Debug.LogWarning("Level effect missing");
                    }

                    // inform game scene of the player level up:
                    GameScene.instance.PlayerLevelUp();
                }
            }
        }

        /**
            Do the given move action which either starts a move or accumulates a key press.

            @param dir The move direction.
         */
        public void DoMoveAction(Int2 dir)
        {
            // A new move only starts when no move is in progress; input during a move is ignored
            // here.
            if(m_moveDir == Int2.ZERO)
            {
                if(dir != Int2.ZERO)
                {
                    // start moving, turn on moving animation:
                    m_moveDir = dir;
                    m_bipedModel.SetMoving(true);
                    StartMove();

                    // informe game of the player move start, this can be used to signal taking actions:
                    GameScene.instance.PlayerMoveStarted();
                }
                else
                {
                    // stop moving:
                    m_bipedModel.SetMoving(false);
                }
            }
        }

        /**
            See if healing is available for player, if so add points and queue heart.

            @param healPercent The heal percentage.
            @param audioClip The optional audio clip to play or null for none.
         */
        public void HealHitPoints(int healPercent, string audioClip)
        {
            if(hitPoints < hitPointsMax)
            {
                // check the missing amount and the percentage available for cut in favore:
                healPercent = Mathf.Clamp(healPercent, 1, 100);
                int healMin = POTION_HEAL_MIN * Master.instance.hitPointScale;
                int available = hitPointsMax * healPercent / 100;
                available = Mathf.Max(available, healMin);
                // The heal never goes above the missing points, so hit points end at the maximum
                // at most.
                available = Mathf.Min(available, hitPointsMax - hitPoints);

                // add to the number and update hit point damage, then play heart animation over the player:
                QueueHeart(available);
                UpdateHitPoints(available);

                // play optional:
                if(!string.IsNullOrEmpty(audioClip))
                {
                    MasterAudio.PlaySoundAndForget(audioClip);
                }
                // Healing ends the turn only when it was possible; at full health nothing happens
                // and no turn is used.
                GameScene.instance.PlayerActionTaken();
            }
            else
            {
                Debug.LogWarning("Player already at max hit points");
            }
        }

        /** Update biped model with assets for equipment options. */
        public void SetBipedSkin()
        {
            // setup the body parts:
            m_bipedModel.SetLineage(m_lineage.spriteLineage, m_sex);

            // get and set helmet:
            int selections;
            Helmet helmet = inventory.GetSlotSelection(SlotData.Kind.HELMET, out selections) as Helmet;
            if(helmet != null)
            {
                m_bipedModel.SetHelmet(helmet.bipedSprites);
            }

            // get and set armor:
            Armor armor = inventory.GetSlotSelection(SlotData.Kind.ARMOR, out selections) as Armor;
            // Without armor or boots the lineage's own body and leg sprites are shown. Helmet and
            // weapons have no fallback, so any earlier sprites stay.
            m_bipedModel.SetArmor(armor != null ? armor.bipedSprites : m_lineage.spriteBody, m_sex);

            // get and set boot:
            Boot boot = inventory.GetSlotSelection(SlotData.Kind.BOOT, out selections) as Boot;
            m_bipedModel.SetBoot(boot != null ? boot.bipedSprites : m_lineage.spriteLegs);

            // get and set primary:
            Primary primary = inventory.GetSlotSelection(SlotData.Kind.PRIMARY, out selections) as Primary;
            if(primary != null)
            {
                m_bipedModel.SetPrimaryWeapon(primary.bipedSprites);
            }

            // get and set off-hand:
            OffHand offHand = inventory.GetSlotSelection(SlotData.Kind.OFF_HAND, out selections) as OffHand;
            if(offHand != null)
            {
                m_bipedModel.SetOffHandWeapon(offHand.bipedSprites);
            }
        }

        /**
            Setup character attributes and equipment.
         */
        private void SetupOverallHealth()
        {
            // compose from base with level:
            Attributes overall = new Attributes(m_baseAttributes);
            overall.TuneAttributes(m_levelAttributes);
            overall.TuneAttributes(m_inventory.attributes);

            // update health from overall:
            int health = overall.GetTrait(TraitInfo.Kind.HEALTH);
            SetHitPoints(health * Master.instance.hitPointScale);
        }

        /** Update the tutorial arrow direction. */
        private void UpdateTutorialDirection()
        {
            if(m_tutorialArrow != null)
            {
                Vector3 pos = renderParent.self.transform.position;
                // Vector3.Angle is unsigned, 0 to 180 degrees, so the next line flips the sign
                // when the target is to the right, giving a clockwise turn.
                float angle = Vector3.Angle(Vector3.up, new Vector3(m_tutorialTarget.x - pos.x, m_tutorialTarget.y - pos.y));
                angle *= m_tutorialTarget.x > pos.x ? -1.0f : 1.0f;
                m_tutorialArrow.eulerAngles = new Vector3(0.0f, 0.0f, angle);
            }
        }

        /** Added drops based on current map position (if any are present). */
        private void CheckDrops()
        {
            // Pickup is called with the hero's tile; a null result means there is nothing here.
            Drop drop = Drop.Pickup(mapPosition);
            if(drop != null)
            {
                // handle the pickup by either doing a problem message or adding to bag:
                m_inventory.AddDrop(drop);
                GameScene.instance.CheckPickupTutorials(drop);
            }
        }

        /** Struct to manage random degrade if combat roll matches. */
        private struct DegradeChance
        {
            public int chance;          ///< The chance value out of 100.
            public Gadget gadget;       ///< The gadget target if chance roll succeeds.

            public DegradeChance(int chance, Gadget gadget)
            {
                this.chance = chance;
                this.gadget = gadget;
            }
        }
    }
}
