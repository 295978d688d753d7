/*
 * Base behaviour for animated creature models: it drives an Animator's moving bool and attack
 * triggers, and relays animation events that an AnimationRig forwards. Initialize must run first;
 * it hands OnAnimationEvent to the rig and checks the moving parameter, clearing m_movingBool if
 * anything is missing, which disables SetMoving and, through FindParameter, TriggerAttack too.
 * TriggerAttack records the attack in m_attacking, and the rig's AttackEnd event clears it before
 * the event reaches the owner's handler, so only one attack runs at a time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


namespace Dungeon {
public abstract class AnimationModel : MonoBehaviour {
  /// <summary>
  /// Event names the rig forwards; only ATTACK_END_EVENT is acted on here, and every name still
  /// reaches the owner's handler unchanged.
  /// </summary>
  public const string STEP_EVENT = "Step";
  public const string ATTACK_START_EVENT = "AttackStart";
  public const string ATTACK_PEAK_EVENT = "AttackPeak";
  public const string ATTACK_END_EVENT = "AttackEnd";

  [Header("Components")]
  [SerializeField]
  private Animator m_animator;
  [SerializeField]
  private AnimationRig m_rig;

  [Header("Parameters")]
  [SerializeField]
  private string m_movingBool;

  // callback to game object that owns the animation rig
  private EventHandler m_eventHandler;

  // required animation state change tracking
  private bool m_moving;
  /// <summary>
  /// Trigger name of the attack now playing, or null when idle; TriggerAttack refuses a second
  /// attack until the AttackEnd event clears it.
  /// </summary>
  private string m_attacking;

  public delegate void EventHandler(string eventName);

  protected Animator animator {
    get { return m_animator; } }

  public abstract void SetColor(Color color);

  /// <summary>
  /// Logs only the first missing item and returns true only when animator, rig and moving bool name
  /// are all set; it does not look inside the Animator, which Initialize does.
  /// </summary>
  public virtual bool Validate() {
    if (m_animator == null) { // controller
      Debug.LogWarning("AnimationModel " + name + " animator empty");
    } else if (m_rig == null) { // strategy
      Debug.LogWarning("AnimationModel " + name + " rig empty");
    } else if (string.IsNullOrEmpty(m_movingBool)) { // parameters
      Debug.LogWarning("AnimationModel " + name + " moving empty");
    } else {
      return true;
    }
    return false;
  }

  public virtual void Initialize(EventHandler eventHandler) {
    m_eventHandler = eventHandler;

    // state
    m_moving = false;
    m_attacking = null;

    // initialization tracking
    bool passed = false;

    // validate components
    if (m_animator == null) {
      Debug.LogError("AnimationModel " + name + " missing Animator");
    } else if (m_rig == null) {
      Debug.LogError("AnimationModel " + name + " missing AnimationRig");
    } else {
      // prepare for events
      m_rig.Initialize(new AnimationRig.EventHandler(OnAnimationEvent));

      // validate parameters
      if (string.IsNullOrEmpty(m_movingBool)) {
        Debug.LogWarning("AnimationModel " + name + " moving empty");
      } else if (!FindParameter(m_movingBool, AnimatorControllerParameterType.Bool)) {
        Debug.LogError("AnimationModel " + name + " missing moving parameter " + m_movingBool);
      } else {
        // validation successful
        m_animator.SetBool(m_movingBool, m_moving);
        passed = true;
      }
    }

    // validation failed, so deactivate animations
    if (!passed) {
      // An empty m_movingBool makes SetMoving warn and return false from now on, and makes
      // FindParameter fail for every name.
      m_movingBool = null;
    }

  }

  /// <summary>
  /// Returns true only when the state really changes; repeating the current value, a missing
  /// animator or a cleared moving bool all return false.
  /// </summary>
  public bool SetMoving(bool moving) {
    if (m_animator != null) { // controller
      if (string.IsNullOrEmpty(m_movingBool)) { // parameters
        Debug.LogWarning("AnimationModel " + name + " moving empty");
      } else if (m_moving != moving) { // state
        MovingChange(moving);
        return true;
      }
    }
    return false;
  }

  public bool TriggerAttack(string animationName) {
    if (m_animator != null) { // controller
      // validate attack parameter
      if (string.IsNullOrEmpty(animationName)) {
        Debug.LogWarning("AnimationModel " + name + " attack empty");
      } else if (m_attacking != null) {
        Debug.LogWarning("AnimationModel " + name + " attack " + m_attacking + " already playing");
      } else if (!FindParameter(animationName, AnimatorControllerParameterType.Trigger)) {
        Debug.LogError("AnimationModel " + name + " missing attack parameter " + animationName);
      } else {
        AttackStart(animationName);

        return true;
      }
    } else {
      Debug.LogError("AnimationModel " + name + " missing animator");
    }
    return false;
  }

  /// <summary>
  /// Matches by name, then by type; a name found with the wrong type logs an error and ends the
  /// search. Whenever m_movingBool is empty it returns false without looking, so after a failed
  /// Initialize every attack trigger lookup fails.
  /// </summary>
  protected bool FindParameter(string paramName, AnimatorControllerParameterType paramType) {
    if (!string.IsNullOrEmpty(m_movingBool)) {
      foreach (AnimatorControllerParameter param in m_animator.parameters) {
        if (paramName == param.name) {
          if (param.type == paramType) {
            return true;
          } else {
            Debug.LogError("AnimationModel " + name + " parameter " + paramName + " not " + paramType);
            break;
          }
        }
      }
    }
    return false;
  }

  // animation handler for event that pertain to basic moving animation transitions
  protected virtual void MovingChange(bool moving) {
    m_animator.SetBool(m_movingBool, moving);
    m_moving = moving;
  }

  // animation handler for event that pertain to basic attack animation start transition
  protected virtual void AttackStart(string animationName) {
    m_attacking = animationName;
    m_animator.SetTrigger(m_attacking);
  }

  // animation handler for event that pertain to basic attack animation end transition
  protected virtual void AttackEnd(string animationName) {
    // OnAnimationEvent passes m_attacking itself, so on that path only the null case logs; other
    // callers may hit the mismatch check. Either way the attack state ends up cleared.
    if (string.IsNullOrEmpty(m_attacking)) {
      Debug.LogError("AnimationModel " + name + " unexpected attack end " + (string.IsNullOrEmpty(animationName) ? "<null>" : animationName));
    } else if (animationName != m_attacking) {
      Debug.LogError("AnimationModel " + name + " attack end " + animationName + " != " + m_attacking);
    }
    m_attacking = null;
  }

  /// <summary>
  /// AttackEnd runs before the owner is told, so an owner that calls TriggerAttack from its handler
  /// on ATTACK_END_EVENT finds m_attacking already null and is not refused.
  /// </summary>
  private void OnAnimationEvent(string eventName) {
    if (eventName == ATTACK_END_EVENT) {
      AttackEnd(m_attacking);
    }

    // callback to game object that owns the animation rig
    if (m_eventHandler != null) {
      m_eventHandler(eventName);
    }
  }
} // class AnimationModel
} // namespace Dungeon
