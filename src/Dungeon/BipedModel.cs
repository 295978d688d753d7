/*
 * Humanoid model built from layered sprite renderers: skin data classes for lineage, armor,
 * helmet, boot and weapon, gathered in BipedSkin, hold sprites that BipedModel copies onto its
 * renderers. SetSkin fans a BipedSkin out to one setter per part, with sex choosing the hair and
 * upper torso sprites and the helmet deciding whether hair shows. On top of AnimationModel it adds
 * a breathe Animator layer: Initialize finds its index, an attack start sets its weight to 0, and
 * the attack end and SetLayer set it to 1. SetHand mirrors the whole rig through the root's x
 * scale.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

namespace Dungeon {
/// <summary>
/// Sprites tied to the creature's lineage rather than its gear: head, hair for either sex, both
/// hand poses and three tail pieces, all copied by BipedModel.SetLineage.
/// </summary>
[Serializable]
public class BipedLineage {
  [SerializeField]
  private Sprite m_head;
  /// <summary>
  /// Only one of the two hair sprites is used, picked by the skin's sex in SetLineage.
  /// </summary>
  [SerializeField]
  private Sprite m_hairMale;
  [SerializeField]
  private Sprite m_hairFemale;
  /// <summary>
  /// Hold and attack hands are separate sprites, matching the separate hold and attack hand
  /// renderers in BipedModel.
  /// </summary>
  [SerializeField]
  private Sprite m_handHoldLeft;
  [SerializeField]
  private Sprite m_handHoldRight;
  [SerializeField]
  private Sprite m_handAttackLeft;
  [SerializeField]
  private Sprite m_handAttackRight;
  [SerializeField]
  private Sprite m_tailA;
  [SerializeField]
  private Sprite m_tailB;
  [SerializeField]
  private Sprite m_tailC;

  public Sprite head {
    get { return m_head; } }

  public Sprite hairMale {
    get { return m_hairMale; } }

  public Sprite hairFemale {
    get { return m_hairFemale; } }

  public Sprite handHoldLeft {
    get { return m_handHoldLeft; } }

  public Sprite handHoldRight {
    get { return m_handHoldRight; } }

  public Sprite handAttackLeft {
    get { return m_handAttackLeft; } }

  public Sprite handAttackRight {
    get { return m_handAttackRight; } }

  public Sprite tailA {
    get { return m_tailA; } }

  public Sprite tailB {
    get { return m_tailB; } }

  public Sprite tailC {
    get { return m_tailC; } }
} // class BipedLineage

/// <summary>
/// Body gear sprites copied by SetArmor; both upper torso variants are stored and the skin's sex
/// picks one.
/// </summary>
[Serializable]
public class BipedArmor {
  [SerializeField]
  private Sprite m_torsoLower;
  [SerializeField]
  private Sprite m_torsoUpperMale;
  [SerializeField]
  private Sprite m_torsoUpperFemale;
  [SerializeField]
  private Sprite m_shoulderLeft;
  [SerializeField]
  private Sprite m_armUpperLeft;
  [SerializeField]
  private Sprite m_armLowerLeft;
  [SerializeField]
  private Sprite m_shoulderRight;
  [SerializeField]
  private Sprite m_armUpperRight;
  [SerializeField]
  private Sprite m_armLowerRight;

  public Sprite torsoLower {
    get { return m_torsoLower; } }

  public Sprite torsoUpperMale {
    get { return m_torsoUpperMale; } }

  public Sprite torsoUpperFemale {
    get { return m_torsoUpperFemale; } }

  public Sprite shoulderLeft {
    get { return m_shoulderLeft; } }

  public Sprite armUpperLeft {
    get { return m_armUpperLeft; } }

  public Sprite armLowerLeft {
    get { return m_armLowerLeft; } }

  public Sprite shoulderRight {
    get { return m_shoulderRight; } }

  public Sprite armUpperRight {
    get { return m_armUpperRight; } }

  public Sprite armLowerRight {
    get { return m_armLowerRight; } }
} // class BipedArmor

/// <summary>
/// Head gear; besides its sprite it decides, through SetHelmet, whether the hair renderer is
/// enabled at all.
/// </summary>
[Serializable]
public class BipedHelmet {
  [SerializeField]
  private Sprite m_helmet;
  /// <summary>
  /// False hides the hair renderer entirely, whatever hair sprite the lineage set.
  /// </summary>
  [SerializeField]
  private bool m_showHair;

  public Sprite helmet {
    get { return m_helmet; } }

  public bool showHair {
    get { return m_showHair; } }
} // class BipedHelmet

/// <summary>
/// Left and right leg sprites, which SetBoot assigns to the shoe renderers.
/// </summary>
[Serializable]
public class BipedBoot {
  [SerializeField]
  private Sprite m_legLeft;
  [SerializeField]
  private Sprite m_legRight;

  public Sprite legLeft {
    get { return m_legLeft; } }

  public Sprite legRight {
    get { return m_legRight; } }
} // class BipedBoot
} // namespace Dungeon

namespace Dungeon
{
    /// <summary>
    /// Copies skin sprites onto a fixed set of twenty-eight renderers and switches the breathe
    /// Animator layer around attacks; the setters do not check renderers for null, so Validate is
    /// where unassigned ones get reported.
    /// </summary>
    public class BipedModel : AnimationModel
    {
        /// <summary>
        /// Name of the Animator layer that holds the breathing motion; Initialize turns it into
        /// m_breathingIndex.
        /// </summary>
        [SerializeField]
        [Header("Layers")]
        private string m_breathe = null;

        /// <summary>
        /// Parent of the rig; SetHand mirrors it by flipping its x scale.
        /// </summary>
        [Header("Root")]
        [SerializeField]
        private GameObject m_root = null;

        /// <summary>
        /// Weapon renderers come in hold and attack sets, each with above and below variants on
        /// both sides; the primary weapon fills the right-side ones and the off-hand weapon the
        /// left.
        /// </summary>
        [Header("Sprites")]
        [SerializeField]
        private SpriteRenderer m_helmet = null;
        [SerializeField]
        private SpriteRenderer m_hair = null;
        [SerializeField]
        private SpriteRenderer m_head = null;
        [SerializeField]
        private SpriteRenderer m_torsoUpper = null;
        [SerializeField]
        private SpriteRenderer m_shoulderLeft = null;
        [SerializeField]
        private SpriteRenderer m_shoulderRight = null;
        [SerializeField]
        private SpriteRenderer m_armUpperLeft = null;
        [SerializeField]
        private SpriteRenderer m_armUpperRight = null;
        [SerializeField]
        private SpriteRenderer m_armLowerLeft = null;
        [SerializeField]
        private SpriteRenderer m_armLowerRight = null;
        [SerializeField]
        private SpriteRenderer m_handHoldLeft = null;
        [SerializeField]
        private SpriteRenderer m_handHoldRight = null;
        [SerializeField]
        private SpriteRenderer m_weaponHoldAboveLeft = null;
        [SerializeField]
        private SpriteRenderer m_weaponHoldAboveRight = null;
        [SerializeField]
        private SpriteRenderer m_weaponHoldBelowLeft = null;
        [SerializeField]
        private SpriteRenderer m_weaponHoldBelowRight = null;
        [SerializeField]
        private SpriteRenderer m_handAttackLeft = null;
        [SerializeField]
        private SpriteRenderer m_handAttackRight = null;
        [SerializeField]
        private SpriteRenderer m_weaponAttackAboveLeft = null;
        [SerializeField]
        private SpriteRenderer m_weaponAttackAboveRight = null;
        [SerializeField]
        private SpriteRenderer m_weaponAttackBelowLeft = null;
        [SerializeField]
        private SpriteRenderer m_weaponAttackBelowRight = null;
        [SerializeField]
        private SpriteRenderer m_torsoLower = null;
        [SerializeField]
        private SpriteRenderer m_shoeLeft = null;
        [SerializeField]
        private SpriteRenderer m_shoeRight = null;
        [SerializeField]
        private SpriteRenderer m_tailA = null;
        [SerializeField]
        private SpriteRenderer m_tailB = null;
        [SerializeField]
        private SpriteRenderer m_tailC = null;
        /// <summary>
        /// SetBreathe uses whatever value this holds, so Initialize must run before SetLayer or any
        /// attack; until then it is 0, and afterwards the found index or -1.
        /// </summary>
        private int m_breathingIndex = 0;

        /// <summary>
        /// RIGHT keeps the rig unmirrored and LEFT flips it, as SetHand applies.
        /// </summary>
        public enum Hand
        {
            RIGHT = 0,
            LEFT,
        }

        /// <summary>
        /// Chooses between male and female hair and upper torso sprites; any value other than
        /// FEMALE gets the male ones.
        /// </summary>
        public enum Sex
        {
            MALE = 0,
            FEMALE
        }

        /// <summary>
        /// Checks the breathe name and then every renderer in declaration order, logging and
        /// returning false at the first gap, so fixing one warning may reveal the next. Initialize
        /// does not call it; only its own callers act on the result.
        /// </summary>
        public override bool Validate()
        {
            if (string.IsNullOrEmpty(m_breathe))
            {
                Debug.LogWarning("BipedModel " + name + " breathe empty");
                return false;
            }
            if(m_helmet == null)
            {
                Debug.LogWarning("BipedModel " + name + " helmet empty");
                return false;
            }
            if(m_hair == null)
            {
                Debug.LogWarning("BipedModel " + name + " hair empty");
                return false;
            }
            if (m_head == null)
            {
                Debug.LogWarning("BipedModel " + name + " head empty");
                return false;
            }
            if(m_torsoUpper == null)
            {
                Debug.LogWarning("BipedModel " + name + " torso upper empty");
                return false;
            }
            if(m_shoulderLeft == null)
            {
                Debug.LogWarning("BipedModel " + name + " shoulder L empty");
                return false;
            }
            if(m_shoulderRight == null)
            {
                Debug.LogWarning("BipedModel " + name + " shoulder R empty");
                return false;
            }
            if(m_armUpperLeft == null)
            {
                Debug.LogWarning("BipedModel " + name + " arm UL empty");
                return false;
            }
            if(m_armUpperRight == null)
            {
                Debug.LogWarning("BipedModel " + name + " arm UR empty");
                return false;
            }
            if (m_armLowerLeft == null)
            {
                Debug.LogWarning("BipedModel " + name + " arm LL empty");
                return false;
            }
            if(m_armLowerRight == null)
            {
                Debug.LogWarning("BipedModel " + name + " arm LR empty");
                return false;
            }
            if (m_handHoldLeft == null)
            {
                Debug.LogWarning("BipedModel " + name + " hand HL empty");
                return false;
            }
            if(m_handHoldRight == null)
            {
                Debug.LogWarning("BipedModel " + name + " hand HR empty");
                return false;
            }
            if(m_weaponHoldAboveLeft == null)
            {
                Debug.LogWarning("BipedModel " + name + " weapon HAL empty");
                return false;
            }
            if(m_weaponHoldAboveRight == null)
            {
                Debug.LogWarning("BipedModel " + name + " weapon HAR empty");
                return false;
            }
            if(m_weaponHoldBelowLeft == null)
            {
                Debug.LogWarning("BipedModel " + name + " weapon HBL empty");
                return false;
            }
            if(m_weaponHoldBelowRight == null)
            {
                Debug.LogWarning("BipedModel " + name + " weapon HBR empty");
                return false;
            }
            if(m_handAttackLeft == null)
            {
                Debug.LogWarning("BipedModel " + name + " hand AL empty");
                return false;
            }
            if(m_handAttackRight == null)
            {
                Debug.LogWarning("BipedModel " + name + " hand AR empty");
                return false;
            }
            if(m_weaponAttackAboveLeft == null)
            {
                Debug.LogWarning("BipedModel " + name + " weapon AAL empty");
                return false;
            }
            if(m_weaponAttackAboveRight == null)
            {
                Debug.LogWarning("BipedModel " + name + " weapon AAR empty");
                return false;
            }
            if(m_weaponAttackBelowLeft == null)
            {
                Debug.LogWarning("BipedModel " + name + " weapon ABL empty");
                return false;
            }
            if(m_weaponAttackBelowRight == null)
            {
                Debug.LogWarning("BipedModel " + name + " weapon ABR empty");
                return false;
            }
            if(m_torsoLower == null)
            {
                Debug.LogWarning("BipedModel " + name + " toso lower empty");
                return false;
            }
            if (m_shoeLeft == null)
            {
                Debug.LogWarning("BipedModel " + name + " shoe L empty");
                return false;
            }
            if(m_shoeRight == null)
            {
                Debug.LogWarning("BipedModel " + name + " shoe R empty");
                return false;
            }
            if(m_tailA == null)
            {
                Debug.LogWarning("BipedModel " + name + " tail A empty");
                return false;
            }
            if(m_tailB == null)
            {
                Debug.LogWarning("BipedModel " + name + " tail B empty");
                return false;
            }
            if(m_tailC == null)
            {
                Debug.LogWarning("BipedModel " + name + " tail C empty");
                return false;
            }
            // The base checks for animator, rig and moving bool run only after every biped field
            // passes, so those gaps surface last.
            return base.Validate();
        }

        public override void Initialize(EventHandler eventHandler)
        {
            // The base runs first so the rig callback and moving parameter are set up even when
            // the breathe layer turns out to be missing.
            base.Initialize(eventHandler);
            // Reset to -1 so a missing animator or empty layer name leaves no stale index from an
            // earlier Initialize.
            m_breathingIndex = -1;
            if(animator != null)
            {
                if (string.IsNullOrEmpty(m_breathe))
                {
                    Debug.LogWarning("BipedModel " + name + " breathe empty");
                }
                else
                {
                    // GetLayerIndex gives -1 when no layer has that name, which the next check
                    // reports.
                    m_breathingIndex = animator.GetLayerIndex(m_breathe);
                    if (m_breathingIndex < 0)
                        Debug.LogError("BipedModel " + name + " missing breathe layer " + m_breathe);
                }
            }
        }
        /// <summary>
        /// Tints all twenty-eight renderers, both hold and attack sets included, so whichever set
        /// the animation shows matches.
        /// </summary>
        public override void SetColor(Color color)
        {
            m_helmet.color = color;
            m_hair.color = color;
            m_head.color = color;
            m_torsoUpper.color = color;
            m_shoulderLeft.color = color;
            m_shoulderRight.color = color;
            m_armUpperLeft.color = color;
            m_armUpperRight.color = color;
            m_armLowerLeft.color = color;
            m_armLowerRight.color = color;
            m_handHoldLeft.color = color;
            m_handHoldRight.color = color;
            m_weaponHoldAboveLeft.color = color;
            m_weaponHoldAboveRight.color = color;
            m_weaponHoldBelowLeft.color = color;
            m_weaponHoldBelowRight.color = color;
            m_handAttackLeft.color = color;
            m_handAttackRight.color = color;
            m_weaponAttackAboveLeft.color = color;
            m_weaponAttackAboveRight.color = color;
            m_weaponAttackBelowLeft.color = color;
            m_weaponAttackBelowRight.color = color;
            m_torsoLower.color = color;
            m_shoeLeft.color = color;
            m_shoeRight.color = color;
            m_tailA.color = color;
            m_tailB.color = color;
            m_tailC.color = color;
        }

        public void SetLayer(string layer)
        {
            // An empty name falls back to Unity's built-in Default sorting layer, with an error
            // logged.
            if (string.IsNullOrEmpty(layer))
            {
                layer = "Default";
                Debug.LogError("BipedModel layer empty and defaulted");
            }
            m_helmet.sortingLayerName = layer;
            m_hair.sortingLayerName = layer;
            m_head.sortingLayerName = layer;
            m_torsoUpper.sortingLayerName = layer;
            m_shoulderLeft.sortingLayerName = layer;
            m_shoulderRight.sortingLayerName = layer;
            m_armUpperLeft.sortingLayerName = layer;
            m_armUpperRight.sortingLayerName = layer;
            m_armLowerLeft.sortingLayerName = layer;
            m_armLowerRight.sortingLayerName = layer;
            m_handHoldLeft.sortingLayerName = layer;
            m_handHoldRight.sortingLayerName = layer;
            m_weaponHoldAboveLeft.sortingLayerName = layer;
            m_weaponHoldAboveRight.sortingLayerName = layer;
            m_weaponHoldBelowLeft.sortingLayerName = layer;
            m_weaponHoldBelowRight.sortingLayerName = layer;
            m_handAttackLeft.sortingLayerName = layer;
            m_handAttackRight.sortingLayerName = layer;
            m_weaponAttackAboveLeft.sortingLayerName = layer;
            m_weaponAttackAboveRight.sortingLayerName = layer;
            m_weaponAttackBelowLeft.sortingLayerName = layer;
            m_weaponAttackBelowRight.sortingLayerName = layer;
            m_torsoLower.sortingLayerName = layer;
            m_shoeLeft.sortingLayerName = layer;
            m_shoeRight.sortingLayerName = layer;
            m_tailA.sortingLayerName = layer;
            m_tailB.sortingLayerName = layer;
            m_tailC.sortingLayerName = layer;
            // Setting the layer also turns breathing on at weight 1, whether or not an attack is
            // in progress.
            SetBreathe(true);
        }

        public void SetHand(Hand hand)
        {
            // Hand.LEFT gives -1, so localScale becomes (-1, 1, 1) and the rig is mirrored
            // horizontally; any earlier y or z scale on the root is reset to 1.
            var scale = (hand == Hand.RIGHT) ? 1 : -1;
            m_root.transform.localScale = new Vector3(scale, 1, 1);
        }

        /// <summary>
        /// A null skin logs and changes nothing; otherwise each part setter logs and skips only its
        /// own null part, so a skin missing just its helmet still gets everything else.
        /// </summary>
        public void SetSkin(BipedSkin skin)
        {
            if(skin != null)
            {
                SetLineage(skin.lineage, skin.sex);
                // SetLineage picks the hair sprite while SetHelmet enables or disables the hair
                // renderer; the two touch different properties, so their order does not change the
                // result.
                SetHelmet(skin.helmet);
                SetArmor(skin.armor, skin.sex);
                SetBoot(skin.boot);
                // The primary weapon fills the right-side weapon renderers and the secondary one
                // the left-side ones.
                SetPrimaryWeapon(skin.weaponPrimary);
                SetOffHandWeapon(skin.weaponSecondary);
            }
            else
                Debug.LogError("BipedModel skin null");
        }

        /// <summary>
        /// Copies head, hands and tails from the lineage; sex matters only for the hair, e.g.
        /// Sex.FEMALE picks hairFemale and MALE picks hairMale.
        /// </summary>
        public void SetLineage(BipedLineage lineage, Sex sex)
        {
            if(lineage != null)
            {
                m_head.sprite = lineage.head;
                m_hair.sprite = (sex == Sex.FEMALE) ? lineage.hairFemale : lineage.hairMale;
                m_handHoldLeft.sprite = lineage.handHoldLeft;
                m_handHoldRight.sprite = lineage.handHoldRight;
                m_handAttackLeft.sprite = lineage.handAttackLeft;
                m_handAttackRight.sprite = lineage.handAttackRight;
                m_tailA.sprite = lineage.tailA;
                m_tailB.sprite = lineage.tailB;
                m_tailC.sprite = lineage.tailC;
            }
            else
                Debug.LogError("BipedModel lineage null");
        }

        public void SetHelmet(BipedHelmet helmet)
        {
            if(helmet != null)
            {
                m_helmet.sprite = helmet.helmet;
                // Only SetHelmet changes the hair renderer's enabled state, so after a helmet with
                // showHair false the hair stays hidden until a helmet with showHair true is
                // applied.
                m_hair.enabled  = helmet.showHair;
            }
            else
                Debug.LogError("BipedModel helmet null");
        }

        /// <summary>
        /// The upper torso follows sex as the hair does in SetLineage; shoulders and arms are set
        /// per side, left sprites to left renderers.
        /// </summary>
        public void SetArmor(BipedArmor armor, Sex sex)
        {
            if(armor != null)
            {
                m_torsoLower.sprite = armor.torsoLower;
                m_torsoUpper.sprite = (sex == Sex.FEMALE) ? armor.torsoUpperFemale : armor.torsoUpperMale;
                m_shoulderLeft.sprite = armor.shoulderLeft;
                m_armUpperLeft.sprite = armor.armUpperLeft;
                m_armLowerLeft.sprite = armor.armLowerLeft;
                m_shoulderRight.sprite = armor.shoulderRight;
                m_armUpperRight.sprite = armor.armUpperRight;
                m_armLowerRight.sprite = armor.armLowerRight;
            }
            else
                Debug.LogError("BipedModel armor null");
        }

        public void SetBoot(BipedBoot boot)
        {
            if(boot != null)
            {
                m_shoeLeft.sprite = boot.legLeft;
                m_shoeRight.sprite = boot.legRight;
            }
            else
                Debug.LogError("BipedModel boot null");
        }

        /// <summary>
        /// Fills only the right-side weapon renderers; the renderer names keep their side even when
        /// SetHand mirrors the root.
        /// </summary>
        public void SetPrimaryWeapon(BipedWeapon weapon)
        {
            if(weapon != null)
            {
                m_weaponHoldAboveRight.sprite = weapon.holdAbove;
                m_weaponHoldBelowRight.sprite = weapon.holdBelow;
                m_weaponAttackAboveRight.sprite = weapon.attackAbove;
                m_weaponAttackBelowRight.sprite = weapon.attackBelow;
            }
            else
                Debug.LogError("BipedModel primary weapon null");
        }

        /// <summary>
        /// Same four sprites as SetPrimaryWeapon but onto the left-side renderers; its log calls it
        /// the secondary weapon, matching BipedSkin.weaponSecondary.
        /// </summary>
        public void SetOffHandWeapon(BipedWeapon weapon)
        {
            if(weapon != null)
            {
                m_weaponHoldAboveLeft.sprite = weapon.holdAbove;
                m_weaponHoldBelowLeft.sprite = weapon.holdBelow;
                m_weaponAttackAboveLeft.sprite = weapon.attackAbove;
                m_weaponAttackBelowLeft.sprite = weapon.attackBelow;
            }
            else
                Debug.LogError("BipedModel secondary weapon null");
        }

        // animation override

        protected override void AttackStart(string animationName)
        {
            base.AttackStart(animationName);
            // Breathing drops to weight 0 for the length of the attack, after the base has
            // recorded the attack and fired its trigger.
            SetBreathe(false);
        }

        /// <summary>
        /// Reached from the rig's AttackEnd event through OnAnimationEvent; the base clears the
        /// attack state, then breathing returns at weight 1.
        /// </summary>
        protected override void AttackEnd(string animationName)
        {
            base.AttackEnd(animationName);
            SetBreathe(true);
        }

        // layers

        private void SetBreathe(bool breathe)
        {
            // Weight 1 lets the breathe layer apply fully over the layers below it and 0 removes
            // its effect; the index is whatever Initialize found.
            animator.SetLayerWeight(m_breathingIndex, breathe ? 1f : 0f);
        }
    }

    /// <summary>
    /// Complete look for a BipedModel as passed to SetSkin; every part defaults to null and sex to
    /// MALE, so parts left unset produce the setters' null errors.
    /// </summary>
    [Serializable]
    public class BipedSkin
    {
        [SerializeField]
        private BipedLineage m_lineage = null;
        [SerializeField]
        private BipedModel.Sex m_sex = BipedModel.Sex.MALE;

        [SerializeField]
        private BipedHelmet m_helmet = null;
        [SerializeField]
        private BipedArmor m_armor = null;
        [SerializeField]
        private BipedBoot m_boot = null;
        [SerializeField]
        private BipedWeapon m_weaponPrimary = null;
        [SerializeField]
        private BipedWeapon m_weaponSecondary = null;

        public BipedLineage lineage { get { return m_lineage; } }
        public BipedModel.Sex sex { get { return m_sex; } }
        public BipedHelmet helmet { get { return m_helmet; } }
        public BipedArmor armor { get { return m_armor; } }
        public BipedBoot boot { get { return m_boot; } }
        public BipedWeapon weaponPrimary { get { return m_weaponPrimary; } }
        public BipedWeapon  weaponSecondary { get { return m_weaponSecondary; } }
    }

    /// <summary>
    /// Four sprites for one weapon in hold and attack poses; SetPrimaryWeapon and SetOffHandWeapon
    /// map them onto the right or left renderers.
    /// </summary>
    [Serializable]
    public class BipedWeapon
    {
        [SerializeField]
        Sprite m_holdBelow = null;
        [SerializeField]
        Sprite m_holdAbove = null;
        [SerializeField]
        Sprite m_attackBelow = null;
        [SerializeField]
        Sprite m_attackAbove = null;

        public Sprite holdBelow { get { return m_holdBelow; } }
        public Sprite holdAbove { get { return m_holdAbove; } }
        public Sprite attackBelow { get { return m_attackBelow; } }
        public Sprite attackAbove { get { return m_attackAbove; } }
    }
}
