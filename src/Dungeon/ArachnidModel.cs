/*
 * Eight-legged model that colours, layers and skins eighteen sprite renderers: two body parts plus
 * an upper and lower segment for each of eight legs, while AnimationModel handles the Animator and
 * events. ArachnidSkin supplies four sprites, and the two leg sprites are shared by all eight
 * legs. None of the setters checks for unassigned renderers, and Validate is not overridden, so
 * the base checks never look at these sprites.
 */
using System;
using UnityEngine;


namespace Dungeon {
/// <summary>
/// Movement and attacks need no extra handling here; the Initialize, AttackStart and AttackEnd
/// overrides only call the base versions.
/// </summary>
public class ArachnidModel : AnimationModel {
  [Header("Sprites")]
  [SerializeField]
  private SpriteRenderer m_bodyFront;
  [SerializeField]
  private SpriteRenderer m_bodyBack;
  [SerializeField]
  private SpriteRenderer m_legUpperLeft1;
  [SerializeField]
  private SpriteRenderer m_legLowerLeft1;
  [SerializeField]
  private SpriteRenderer m_legUpperLeft2;
  [SerializeField]
  private SpriteRenderer m_legLowerLeft2;
  [SerializeField]
  private SpriteRenderer m_legUpperLeft3;
  [SerializeField]
  private SpriteRenderer m_legLowerLeft3;
  [SerializeField]
  private SpriteRenderer m_legUpperLeft4;
  [SerializeField]
  private SpriteRenderer m_legLowerLeft4;
  [SerializeField]
  private SpriteRenderer m_legUpperRight1;
  [SerializeField]
  private SpriteRenderer m_legLowerRight1;
  [SerializeField]
  private SpriteRenderer m_legUpperRight2;
  [SerializeField]
  private SpriteRenderer m_legLowerRight2;
  [SerializeField]
  private SpriteRenderer m_legUpperRight3;
  [SerializeField]
  private SpriteRenderer m_legLowerRight3;
  [SerializeField]
  private SpriteRenderer m_legUpperRight4;
  [SerializeField]
  private SpriteRenderer m_legLowerRight4;

  public override void Initialize(EventHandler eventHandler) {
    base.Initialize(eventHandler);
  }

  /// <summary>
  /// Applies one tint to all eighteen renderers; an unassigned renderer stops it with an exception
  /// partway through, leaving the parts before it already recoloured.
  /// </summary>
  public override void SetColor(Color color) {
    m_bodyFront.color = color;
    m_bodyBack.color = color;
    m_legUpperLeft1.color = color;
    m_legLowerLeft1.color = color;
    m_legUpperLeft2.color = color;
    m_legLowerLeft2.color = color;
    m_legUpperLeft3.color = color;
    m_legLowerLeft3.color = color;
    m_legUpperLeft4.color = color;
    m_legLowerLeft4.color = color;
    m_legUpperRight1.color = color;
    m_legLowerRight1.color = color;
    m_legUpperRight2.color = color;
    m_legLowerRight2.color = color;
    m_legUpperRight3.color = color;
    m_legLowerRight3.color = color;
    m_legUpperRight4.color = color;
    m_legLowerRight4.color = color;
  }

  /// <summary>
  /// Moves every renderer to the named sorting layer exactly as given; unlike the biped version, no
  /// default replaces an empty name.
  /// </summary>
  public void SetLayer(string layer) {
    m_bodyFront.sortingLayerName = layer;
    m_bodyBack.sortingLayerName = layer;
    m_legUpperLeft1.sortingLayerName = layer;
    m_legLowerLeft1.sortingLayerName = layer;
    m_legUpperLeft2.sortingLayerName = layer;
    m_legLowerLeft2.sortingLayerName = layer;
    m_legUpperLeft3.sortingLayerName = layer;
    m_legLowerLeft3.sortingLayerName = layer;
    m_legUpperLeft4.sortingLayerName = layer;
    m_legLowerLeft4.sortingLayerName = layer;
    m_legUpperRight1.sortingLayerName = layer;
    m_legLowerRight1.sortingLayerName = layer;
    m_legUpperRight2.sortingLayerName = layer;
    m_legLowerRight2.sortingLayerName = layer;
    m_legUpperRight3.sortingLayerName = layer;
    m_legLowerRight3.sortingLayerName = layer;
    m_legUpperRight4.sortingLayerName = layer;
    m_legLowerRight4.sortingLayerName = layer;
  }

  /// <summary>
  /// Every upper leg segment gets skin.legUpper and every lower one skin.legLower, so all eight
  /// legs look alike; a null skin throws on the first assignment.
  /// </summary>
  public void SetSkin(ArachnidSkin skin) {
    m_bodyFront.sprite = skin.bodyFront;
    m_bodyBack.sprite = skin.bodyBack;
    m_legUpperLeft1.sprite = skin.legUpper;
    m_legLowerLeft1.sprite = skin.legLower;
    m_legUpperLeft2.sprite = skin.legUpper;
    m_legLowerLeft2.sprite = skin.legLower;
    m_legUpperLeft3.sprite = skin.legUpper;
    m_legLowerLeft3.sprite = skin.legLower;
    m_legUpperLeft4.sprite = skin.legUpper;
    m_legLowerLeft4.sprite = skin.legLower;
    m_legUpperRight1.sprite = skin.legUpper;
    m_legLowerRight1.sprite = skin.legLower;
    m_legUpperRight2.sprite = skin.legUpper;
    m_legLowerRight2.sprite = skin.legLower;
    m_legUpperRight3.sprite = skin.legUpper;
    m_legLowerRight3.sprite = skin.legLower;
    m_legUpperRight4.sprite = skin.legUpper;
    m_legLowerRight4.sprite = skin.legLower;
  }

  // animation handler for event that pertain to basic attack animation start transition
  protected override void AttackStart(string animationName) {
    base.AttackStart(animationName);
  }

  // animation handler for event that pertain to basic attack animation end transition
  protected override void AttackEnd(string animationName) {
    base.AttackEnd(animationName);
  }
} // class ArachnidModel

/// <summary>
/// Serializable sprite set read by ArachnidModel.SetSkin; the properties are read-only, so the
/// values come only from the serialized fields.
/// </summary>
[Serializable]
public class ArachnidSkin {
  [SerializeField]
  private Sprite m_bodyFront;
  [SerializeField]
  private Sprite m_bodyBack;
  [SerializeField]
  private Sprite m_legUpper;
  [SerializeField]
  private Sprite m_legLower;

  public Sprite bodyFront {
    get { return m_bodyFront; } }

  public Sprite bodyBack {
    get { return m_bodyBack; } }

  public Sprite legUpper {
    get { return m_legUpper; } }

  public Sprite legLower {
    get { return m_legLower; } }
} // class ArachnidSkin
} // namespace Dungeon
