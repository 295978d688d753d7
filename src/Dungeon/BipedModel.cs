using System;
using UnityEngine;

namespace Dungeon {
/// <summary>
/// Sprites that depend on a humanoid's lineage: the head, hair for each sex, each hand in a holding
/// and an attacking pose, and three tail pieces.
/// </summary>
[Serializable]
public class BipedLineage {
  [SerializeField]
  private Sprite m_head;
  [SerializeField]
  private Sprite m_hairMale;
  [SerializeField]
  private Sprite m_hairFemale;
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
/// Armour sprites for the torso and arms. The upper torso has a male and a female version, and the
/// left and right arm parts are set separately.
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
/// Helmet sprite, plus whether the wearer's hair stays visible under it.
/// </summary>
[Serializable]
public class BipedHelmet {
  [SerializeField]
  private Sprite m_helmet;
  [SerializeField]
  private bool m_showHair;

  public Sprite helmet {
    get { return m_helmet; } }

  public bool showHair {
    get { return m_showHair; } }
} // class BipedHelmet

/// <summary>
/// Boot sprites, one for each leg.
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
