using UnityEngine;
using System.Collections.Generic;
using QuareVia;

namespace Dungeon
{
  // base class for the player and monsters
  public abstract class Character : Piece
  {
    // layer and draw order for assault effects
    private const string ASSAULT_EFFECT_LAYER = "Drop";
    private const int ASSAULT_EFFECT_ORDER = 100;

    // reference to a sprite asset for various usages
    private static AspectInfo s_heartAspect;

    // source of randomness
    private System.Random m_randRoll;

    // model for character
    private AnimationModel m_animationModel;

    // maximum and current points of health the character has
    private int m_hitPoints;
    private int m_hitPointsMax;

    // direction of the move in progress, zero when not moving
    protected QuareVia.Int2 m_moveDir = QuareVia.Int2.ZERO;

    // animation of damage done to the character
    private HitAnim m_hitAnim;
    // remembered hit animations if more than one occurs at a time
    private Queue<HitAnim.Data> m_hitAnims = new Queue<HitAnim.Data>();

    // animated effects on the character like buffs and afflictions
    private List<AspectOngoing> m_ongoing = new List<AspectOngoing>();
    private Attributes m_ongoingAttributes = new Attributes();

    // used when movement is happening
    private Vector3 m_moveStartPos;
    private Vector3 m_moveEndPos;
    private float m_moveTime;

    // used to indicate there's an in-progress attack action
    private bool m_attackIgnore;

    // targeted character of an attack and info about the attack
    private Character m_attackTarget;
    private AssaultInterface m_attackAssault;
    private AssaultData m_attackAssaultData;
    private AssaultSkill m_attackAssaultSkill;

    // current attack sound being played
    private PlaySoundResult m_assaultAudio;
    // current special effect being shown for an attack
    private EffectAnim m_assaultEffect;

    // scale of the death animation and if update actions are occurring on the character
    private float m_deathScale = 1f;
    private bool m_updating;

    // if this character has been marked as existing
    private bool m_characterAdded;

    // character displayed level
    public abstract int level { get; }

    // current health of character
    public int hitPoints { get { return m_hitPoints; } }

    // maximum health of character
    public int hitPointsMax { get { return m_hitPointsMax; } }


    protected abstract float moveSpeed { get; }

    // attributes used for attacking and defending
    public abstract Attributes GetAttributes();

    // immediately face character in the given direction
    public abstract void ChangeFace(QuareVia.Int2 dir);

    public AspectOngoing[] ongoing { get { return m_ongoing.ToArray(); } }

    protected Attributes ongoingAttributes { get { return m_ongoingAttributes; } }


    // collection of all characters in the scene
    private static List<Character> s_characters = new List<Character>();
    // collection of characters which are in the visible views
    private static List<Character> s_showCharacters = new List<Character>();

    // initialize the subclass
    protected void InitializeCharacter(string name, Int2 pos, AnimationModel model)
    {
      // initialize piece on map
      InitializePiece(name, pos);

      // setup random number generator
      m_randRoll = new System.Random();

      // initialize support model
      m_animationModel = model;
      m_animationModel.Initialize(HandleAnimationEvent);

      // some fresh state
      m_deathScale = 1f;
      m_moveDir = Int2.ZERO;
    }

    // initialize current and maximum hit points
    protected void SetHitPoints(int hitPointsMax)
    {
      // Both current and maximum start equal, so a character always begins at full health.
      m_hitPoints = m_hitPointsMax = hitPointsMax;
    }

    // release any special character resources
    protected override void Release()
    {
      // release special animations
      if ( m_hitAnim != null ) {
        HitAnim.Release(ref m_hitAnim);
      }

      // release any special processes
      if ( m_assaultAudio != null ) {
        m_assaultAudio = null;
      }
      if ( m_assaultEffect != null ) {
        EffectAnim.Release(ref m_assaultEffect);
      }
      foreach ( AspectOngoing ongoing in m_ongoing ) {
        ongoing.Release();
      }
      m_ongoing.Clear();

      // from piece and mono
      base.Release();
    }

    // override to add to character list
    protected override void ListAdd()
    {
      // The added flag keeps a repeated ListAdd from putting the same character into the static
      // list twice.
      if ( !m_characterAdded ) {
        s_characters.Add(this);
        m_characterAdded = true;

        base.ListAdd();
      }
    }

    // override to remove from character lists
    protected override void ListRemove()
    {
      // Removal from the shown list only happens while shown, matching SetShown which is the only
      // place that adds to it.
      if ( m_characterAdded ) {
        s_characters.Remove(this);
        if ( shown ) {
          s_showCharacters.Remove(this);
        }

        base.ListRemove();
        // The flag is cleared after the base removal so a later ListAdd can register the character
        // again.
        m_characterAdded = false;
      }
    }

    // override to allow character injury and death
    public override void UpdateHitPoints(int points)
    {
      // Health is clamped to 0..max, so overkill damage and overhealing are both absorbed; e.g. 5
      // hp taking -12 lands on 0, and destruction is queued once it reaches 0.
      m_hitPoints = Mathf.Clamp(m_hitPoints + points, 0, m_hitPointsMax);

      if ( hitPoints <= 0 ) {
        QueueDestruction();
      }
    }

    // piece update properties and processes are applied
    public override bool isUpdating {
      get { return m_updating; }
    }

    public override bool PieceUpdate(Int2 showMin, Int2 showMax)
    {
      base.PieceUpdate(showMin, showMax);

      return CheckUpdating(false);
    }

    // update to show included with character custom list
    protected override void SetShown(bool show)
    {
      // determine if work needs to be done
      if ( ( show == true ) && ( shown == false ) ) {
        s_showCharacters.Add(this);
      } else if ( ( show == false ) && ( shown == true ) ) {
        s_showCharacters.Remove(this);
      }

      base.SetShown(show);
    }

    // runs per-frame updates of character to determine if anything is happening
    protected bool CheckUpdating(bool updating)
    {
      // The caller's flag seeds the result; each active process below can only turn it on, never
      // off.
      m_updating = updating;

      // dying takes extra time
      if ( destroyReady ) {
        // Once destruction is ready nothing else animates; the character just waits to be removed.
        return m_updating;
      }

      // update the current hit anim
      if ( m_hitAnim != null ) {
        m_updating |= HitAnim.UpdateCheck(ref m_hitAnim);
      }

      // move to next queued anim if its time
      if ( m_hitAnim == null && m_hitAnims.Count > 0 ) {
        m_hitAnim = HitAnim.Create(m_hitAnims.Dequeue());
        m_updating = true;
      }

      // something is happening when there's a target to damage
      if ( m_attackTarget != null ) {
        m_updating = true;
      }

      // process assault audio
      if ( m_assaultAudio != null ) {
        // remove if its over or something still playing
        if ( m_assaultAudio.SoundPlayed ) {
          m_assaultAudio = null;
        }
        else {
          m_updating = true;
        }
      }

      // process assault effect
      if ( m_assaultEffect != null && EffectAnim.UpdateCheck(ref m_assaultEffect) ) {
        m_updating = true;
      }

      // animate moves while not being destroyed
      if ( destroyQueued == false ) {
        m_updating |= DoMove();
      }
      // do any special death animations until over
      else if ( m_updating == false ) {
        if ( m_deathScale > 0f ) {
          // Scale falls by 1.5 per second, so the death spin and shrink last about 0.67 seconds,
          // turning two full circles as the scale goes from 1 to 0.
          m_deathScale = Mathf.Max(m_deathScale - Time.deltaTime * 1.5f, 0f);
          renderParent.scale = new UnityEngine.Vector3(m_deathScale, m_deathScale, 1f);
          renderParent.eulerAngles = new UnityEngine.Vector3(0f, 0f, 720f * m_deathScale);
          m_updating = true;
        }
        else {
          // Destruction is readied only after the scale reaches exactly zero, one frame after the
          // last visible shrink.
          ReadyDestruction();
        }
      }

      return m_updating;
    }

    // start an attack against target with assault interface
    public override void HandleAssaultAction(Piece target, AssaultInterface assault)
    {
      // check invalid parameters
      if ( target == null ) {
        Debug.LogError(this.name + " target empty");
      }
      else if ( ( target is Character ) == false ) {
        Debug.LogError(this.name + " target not character");
      }
      else if ( assault == null ) {
        Debug.LogError(this.name + " assault empty");
      }
      else if ( assault.GetAssaultData(level) == null ) {
        Debug.LogError(this.name + " assault data empty");
      }
      else {
        // remember attack parameters
        m_attackTarget = target as Character;
        m_attackAssault = assault;
        m_attackAssaultData = m_attackAssault.GetAssaultData(level);
        m_attackAssaultSkill = m_attackAssault.GetSkillBoost(level);

        // face towards target
        ChangeFace(m_attackTarget);

        // trigger assault animation starting sequence
        bool animTriggered = false;
        if ( m_animationModel != null && string.IsNullOrEmpty(m_attackAssault.animation) == false ) {
          if ( m_animationModel.TriggerAttack(m_attackAssault.animation) ) {
            animTriggered = true;
          }
          else {
            Debug.LogError(name + " assault animation failed: " + m_attackAssault.name);
          }
        }
        else {
          Debug.LogWarning(name + " assault animation empty: " + m_attackAssault.name);
        }

        // play last three steps of sequence if animation didn't happen
        if ( animTriggered == false ) {
          HandleAttackStart();
          HandleAttackPeak();
          HandleAttackEnd();
        }
      }
    }

    // process aspect statistic turn processes to manage counters and damage
    public virtual bool ProcessTurn()
    {
      int size = m_ongoing.Count;
      int index = 0;
      bool any = false;

      // update ongoing attributes
      m_ongoingAttributes.Clear();
      // The index advances only when an entry is kept; a removed entry shifts the next one into
      // the same index.
      while ( index < size ) {
        // remember information about aspect probably gone
        AspectInfo.Kind kind = m_ongoing[index].aspect;

        // remove completed ongoings
        int finalDamage;
        if ( m_ongoing[index].IsComplete(out finalDamage) ) {
          m_ongoing.RemoveAt(index);
          any = true;
          size--;
        }
        // or keep tuning existing ones
        else {
          m_ongoing[index].TuneAttributes(m_ongoingAttributes);
          index++;
        }

        // queue up damage hit animation if needed
        if ( finalDamage > 0 ) {
          QueueHit(AspectInfo.GetInfo(kind), -finalDamage);
        }
      }

      return any;
    }

    // immediately face character towards given piece
    public virtual void ChangeFace(Piece piece)
    {
      if ( piece != null ) {
        ChangeFace(mapPosition.DirectionTo(piece.mapPosition));
      }
      else {
        Debug.LogWarning("Change face piece null");
      }
    }

    // character takes on aspect which may have animation or sound
    public virtual void HandleAspectAction(AspectInfo aspect, string animation, string audio)
    {
      // An aspect action cannot start while another aspect animation or an assault is still
      // running, since both share the attack animation events.
      if ( m_attackIgnore ) {
        Debug.LogError("Aspect action in progress");
      }
      else if ( m_attackAssault != null ) {
        Debug.LogError("Aspect assault action in progress");
      }
      else if ( aspect == null ) {
        Debug.LogError(name + " action aspect missing");
      }
      else {
        // assume the aspect is acquired immediately
        AddOngoing(aspect);

        // start the animation of the aspect affect happening
        if ( m_animationModel != null && string.IsNullOrEmpty(animation) == false ) {
          // Set before triggering so the attack events from this animation are ignored by the
          // assault handlers; cleared again if the trigger fails.
          m_attackIgnore = true;
          if ( m_animationModel.TriggerAttack(animation) == false ) {
            Debug.LogError(name + " aspect animation failed: " + aspect.name);
            m_attackIgnore = false;
          }
        }
        else {
          Debug.LogWarning(name + " ongoing animation empty: " + aspect.name);
        }

        // start the sound of aspect affect happening
        if ( string.IsNullOrEmpty(audio) == false ) {
          m_assaultAudio = MasterAudio.PlaySound(audio);
        }
        else {
          Debug.LogWarning(name + " ongoing audio empty: " + aspect.name);
        }
      }
    }

    // checks if character is moving
    protected virtual bool IsMoving()
    {
      return ( m_moveDir != Int2.ZERO );
    }

    // process any movement going on during character updates
    protected virtual bool DoMove()
    {
      // check if this is even happening
      if ( IsMoving() == false ) {
        return false;
      }

      // move towards the destination
      m_moveTime += Time.deltaTime * moveSpeed;
      container.position = Vector3.Lerp(m_moveStartPos, m_moveEndPos, m_moveTime);
      ChangeFace(m_moveDir);

      // check if movement is done
      if ( m_moveTime >= 1f ) {
        // The map position changes only at the end of the move, so during the slide the piece
        // still occupies its starting tile.
        m_mapPos += m_moveDir;
        m_moveDir = Int2.ZERO;
        EndMove(m_mapPos);
        m_moveTime = 0f;
      }

      return true;
    }

    // setup optimized animation stuff for a new move
    protected virtual bool StartMove()
    {
      // only start moves where there's a direction
      if ( m_moveDir == Int2.ZERO ) {
        return false;
      }

      // remember when the move started and ends to interpolate it
      m_moveStartPos = SpriteTile.Tile.GetWorldPosition(m_mapPos);
      m_moveEndPos = SpriteTile.Tile.GetWorldPosition(m_mapPos + m_moveDir);
      m_moveTime = 0f;

      return true;
    }

    // clean up after a move
    protected virtual void EndMove(Int2 pos)
    {
      // check if the character thinks it finished with the move
      if ( pos != m_mapPos ) {
        Debug.LogWarning("EndMove position and map position mismatch");
      }
    }

    // for given vector direction figure out character sprite face
    protected float GetFace(Int2 dir)
    {
      // Angles run counterclockwise from +x in 45 degree steps; a zero direction falls through to
      // 270.
      float face;

      if ( dir.x > 0 ) {
        if ( dir.y > 0 ) {
          face = 45f;
        }
        else if ( dir.y < 0 ) {
          face = 315f;
        }
        else {
          face = 0f;
        }
      }
      else if ( dir.x < 0 ) {
        if ( dir.y > 0 ) {
          face = 135f;
        }
        else if ( dir.y < 0 ) {
          face = 225f;
        }
        else {
          face = 180f;
        }
      }
      else {
        if ( dir.y > 0 ) {
          face = 90f;
        }
        else {
          face = 270f;
        }
      }

      return face;
    }

    // handle animation event callback from attached model implementation
    protected virtual void HandleAnimationEvent(string eventName)
    {
      if ( eventName == AnimationModel.STEP_EVENT ) {
        HandleStep();
      }
      else if ( eventName == AnimationModel.ATTACK_START_EVENT ) {
        HandleAttackStart();
      }
      else if ( eventName == AnimationModel.ATTACK_PEAK_EVENT ) {
        HandleAttackPeak();
      }
      else if ( eventName == AnimationModel.ATTACK_END_EVENT ) {
        HandleAttackEnd();
      }
    }

    // process footstep action of character while moving
    protected virtual void HandleStep()
    {
    }

    // process start of an attack animation with effect if any
    protected virtual void HandleAttackStart()
    {
      // check for valid processing
      if ( m_attackIgnore ) {
        return;
      }
      if ( m_attackAssault == null ) {
        Debug.LogError("Attack start assault missing");
        return;
      }
      if ( m_attackAssaultData == null ) {
        Debug.LogError("Attack start assault data missing: " + m_attackAssault.name);
        return;
      }

      // start any instant non-looping effects
      if ( m_attackAssaultData.shootEffect != null && m_attackAssaultData.shootEffect.HasLoop() == false ) {
        // effect source is attached to this character's sprite so its movement animates on its own
        m_assaultEffect = EffectAnim.Create(Int2.ZERO,	m_attackAssaultData.shootEffect,
            ASSAULT_EFFECT_LAYER, ASSAULT_EFFECT_ORDER,
            renderParent.self.transform);

        // place the effect at the target relative to this character
        float diffX = m_attackTarget.mapPosition.x - mapPosition.x;
        float diffY = m_attackTarget.mapPosition.y - mapPosition.y;
        m_assaultEffect.transform.localPosition = new Vector3(diffX, diffY, 0f);
      }
      else if ( m_attackAssaultData.shootEffect != null ) {
        Debug.LogError("Shoot effect loops: " + m_attackAssault.name);
      }
    }

    // process peak of an attack happening when avatar model strikes an enemy
    protected virtual void HandleAttackPeak()
    {
      // check for valid processing
      if ( m_attackIgnore ) {
        return;
      }
      if ( m_attackAssault == null ) {
        Debug.LogError("Attack start assault missing");
        return;
      }
      if ( m_attackAssaultData == null ) {
        Debug.LogError("Attack start assault data missing: " + m_attackAssault.name);
        return;
      }

      // get information to attack with
      Attributes tunes = this.GetAttributes();
      Attributes targetTunes = m_attackTarget.GetAttributes();
      // A twenty sided roll, 1 through 20 inclusive, since the upper bound of Next is exclusive.
      int roll = m_randRoll.Next(1, 21);

      // get the result of any attack
      List<AssaultHit> hits = m_attackAssaultData.Attack(m_attackAssault, level, tunes, roll, targetTunes);

      // each hit applies a health damage, an aspect, or both
      foreach ( AssaultHit hit in hits ) {
        // queue up the damage animation
        if ( hit.damage > 0 ) {
          m_attackTarget.QueueHit(hit.aspect, -hit.damage);
        }

        // start aspect affects that may exist
        if ( hit.aspect.isOngoing ) {
          m_attackTarget.AddOngoing(hit.aspect);
        }

        // cry if something bad
        if ( hit.damage <= 0 && hit.aspect.isOngoing == false ) {
          Debug.LogError("Assault hit had no damage or effect: " + m_attackAssault.name);
        }
      }

      // something happened from the attack so there may be a skill boost
      if ( hits.Count > 0 ) {
        if ( m_attackAssaultSkill != null ) {
          if ( m_attackAssaultSkill.attackAspect != null ) {
            if ( m_attackAssaultSkill.attackAspect.isOngoing ) {
              m_attackTarget.AddOngoing(m_attackAssaultSkill.attackAspect);
            }
            else {
              Debug.LogError("Hit skill attack aspect not ongoing: " + m_attackAssault.name);
            }
          }
          if ( m_attackAssaultSkill.defenseAspect != null ) {
            if ( m_attackAssaultSkill.defenseAspect.isOngoing ) {
              this.AddOngoing(m_attackAssaultSkill.defenseAspect);
            }
            else {
              Debug.LogError("Hit skill defense aspect not ongoing: " + m_attackAssault.name);
            }
          }
        }

        // play the hit sound
        m_assaultAudio = MasterAudio.PlaySound(m_attackAssaultData.hitAudio);

        // start any instant non-looping effects
        if ( m_attackAssaultData.hitEffect != null && m_attackAssaultData.hitEffect.HasLoop() == false ) {
          // effect source is attached to the target's sprite so its movement animates on its own
          m_attackTarget.m_assaultEffect = EffectAnim.Create(Int2.ZERO, m_attackAssaultData.hitEffect,
              ASSAULT_EFFECT_LAYER, ASSAULT_EFFECT_ORDER,
              m_attackTarget.renderParent.self.transform);
        }
        else if ( m_attackAssaultData.hitEffect != null ) {
          Debug.LogError("Hit effect loops: " + m_attackAssault.name);
        }
      }
      // if nothing happened then say how you missed
      else {
        m_assaultAudio = MasterAudio.PlaySound(m_attackAssaultData.missAudio);
        QueueMiss(m_attackTarget, "MISS", Color.black, Color.yellow);
      }
    }

    // process end of an attack object animations done and callbacks called from avatar model
    protected virtual void HandleAttackEnd()
    {
      // aspect animations have no assault to complete
      if ( m_attackIgnore == false ) {
        // check for valid processing
        if ( m_attackTarget == null || m_attackAssault == null ) {
          Debug.LogError(name + " attack end unexpected");
        }
        // notify the assault it is done
        else {
          m_attackAssault.AssaultComplete();
        }
      }

      // clear the attack state
      m_attackIgnore = false;
      m_attackTarget = null;
      m_attackAssault = null;
      m_attackAssaultData = null;
      m_attackAssaultSkill = null;
    }

    // queue the display of positive points with a destination above character
    protected void QueueHeart(int points)
    {
      // add event to be processed
      m_hitAnims.Enqueue(new HitAnim.Data(mapPosition, points, Color.white, Color.black, GameScene.instance.healIcon));

      // start animating the queue
      if ( m_hitAnim == null ) {
        m_hitAnim = HitAnim.Create(m_hitAnims.Dequeue());
      }
    }

    // queue the point number gain or loss to display above character
    protected virtual void QueueHit(AspectInfo info, int points)
    {
      // apply positive or negative points to health
      UpdateHitPoints(points);

      // queue display event
      if ( info == null ) {
        // A missing aspect falls back to the health aspect so the hit still has something to
        // display.
        info = CachedHeartInfo();
        Debug.LogWarning("Hit aspect null");
      }
      m_hitAnims.Enqueue(new HitAnim.Data(mapPosition, points, info));

      // start animating the queue
      if ( m_hitAnim == null ) {
        m_hitAnim = HitAnim.Create(m_hitAnims.Dequeue());
      }
    }

    // queue the text to display above the other character (miss, resist, etc.)
    protected void QueueMiss(Character target, string text, Color shadowColor, Color textColor)
    {
      // queue display event
      m_hitAnims.Enqueue(new HitAnim.Data(target.mapPosition, text, shadowColor, textColor));

      // start animating the queue
      if ( m_hitAnim == null ) {
        m_hitAnim = HitAnim.Create(m_hitAnims.Dequeue());
      }
    }

    // callback of sorts used in pathing to determine if a position is usable
    protected bool ValidPathPosition(PathStep pos)
    {
      if ( (pos is MapPathStep) && ValidMovePosition((pos as MapPathStep).pos) ) {
        return true;
      }

      return false;
    }

    // check if a map position can be moved onto, also used by outside world (namely Player)
    public bool ValidMovePosition(Int2 pos)
    {
      // do not step on colliders
      if ( SpriteTile.Tile.GetColliders(pos) != 0 ) {
        return false;
      }

      // check for other shown characters in the way
      foreach ( Character character in s_showCharacters ) {
        if ( character != this ) {
          // too close to another character
          float distance = pos.PathDistanceTo(character.mapPosition);
          // Characters block each other when closer than their summed radii, less a small 0.05
          // allowance.
          if ( distance < (targetRadius + character.targetRadius - 0.05) ) {
            return false;
          }
        }
      }

      return true;
    }

    // add or update an aspect statistic and animation
    private int AddOngoing(AspectInfo aspect)
    {
      bool any = false;
      int damage = 0;

      // make sure ongoing is cleared for recalculation
      m_ongoingAttributes.Clear();

      // for all statistic aspects already on the character
      for ( int i = 0; i < m_ongoing.Count; i++ ) {
        // don't queue up duplicates
        if ( m_ongoing[i].aspect == aspect.kind ) {
          m_ongoing[i].RestartIntervals();
          any = true;
        }

        // update ongoing tunings
        m_ongoing[i].TuneAttributes(m_ongoingAttributes);
      }

      // add new aspect to ongoing if no existing
      if ( any == false ) {
        AspectOngoing ongoing = new AspectOngoing(renderParent, aspect);
        ongoing.TuneAttributes(m_ongoingAttributes);
        m_ongoing.Add(ongoing);
        damage = ongoing.damage;
      }

      // update hud if player
      GameScene.instance.UpdateHud();

      return damage;
    }

    // string helper with explanation of needed data
    private string FormatResult(string name, int roll, int tune, int final)
    {
      return name + " " + final + "(" + roll + "/" + tune + ")";
    }

    // find the cached reference to an aspect knows as health, used if a missing aspect is needed
    private AspectInfo CachedHeartInfo()
    {
      if ( s_heartAspect == null ) {
        s_heartAspect = AspectInfo.GetInfo(AspectInfo.Kind.HEALTH);
      }

      return s_heartAspect;
    }
  }
}
