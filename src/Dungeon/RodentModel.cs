/*
 * Drives a figure drawn by thirteen separate sprite renderers, setting colour, sorting layer or a
 * full sprite set on all of them in one call. RodentSkin is a serializable bundle of thirteen
 * sprites, and SetSkin copies each of them onto the matching renderer. The class derives from
 * AnimationModel, and its initialization and attack hooks only forward to the base class.
 * SetColor, SetLayer and SetSkin each change a different renderer property, so they can be called
 * in any order without overwriting one another.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

namespace Dungeon
{
    public class RodentModel : AnimationModel
    {
        /// <summary>
        /// These renderer fields are assigned in the Inspector, and the methods below use each one
        /// without a null check, so every one must be assigned before any of those methods is
        /// called.
        /// </summary>
        [SerializeField]
        [Header("Sprites")]
        private SpriteRenderer m_head = null;
        [SerializeField]
        private SpriteRenderer m_bodyFront = null;
        [SerializeField]
        private SpriteRenderer m_shoulderFrontLeft = null;
        [SerializeField]
        private SpriteRenderer m_footFrontLeft = null;
        [SerializeField]
        private SpriteRenderer m_shoulderFrontRight = null;
        [SerializeField]
        private SpriteRenderer m_footFrontRight = null;
        [SerializeField]
        private SpriteRenderer m_bodyBack = null;
        [SerializeField]
        private SpriteRenderer m_shouolderBackLeft = null;
        [SerializeField]
        private SpriteRenderer m_footBackLeft = null;
        [SerializeField]
        private SpriteRenderer m_shoulderBackRight = null;
        [SerializeField]
        private SpriteRenderer m_footBackRight = null;
        [SerializeField]
        private SpriteRenderer m_tail = null;
        [SerializeField]
        private SpriteRenderer m_swipe = null;

        /// <summary>
        /// Only forwards to the base class, so initialization behaves exactly as in AnimationModel.
        /// </summary>
        public override void Initialize(EventHandler eventHandler)
        {
            base.Initialize(eventHandler);
        }

        /// <summary>
        /// Writes the same tint to every part, swipe included; Unity multiplies it with each
        /// sprite's own colours, so Color.white shows the sprites unchanged and an alpha of 0.5
        /// makes the whole figure half transparent.
        /// </summary>
        public override void SetColor(Color color)
        {
            m_head.color = color;
            m_bodyFront.color = color;
            m_shoulderFrontLeft.color = color;
            m_footFrontLeft.color = color;
            m_shoulderFrontRight.color = color;
            m_footFrontRight.color = color;
            m_bodyBack.color = color;
            m_shouolderBackLeft.color = color;
            m_footBackLeft.color = color;
            m_shoulderBackRight.color = color;
            m_footBackRight.color = color;
            m_tail.color = color;
            m_swipe.color = color;
        }

        /// <summary>
        /// Moves every part to the same named sorting layer at once, so the figure is never split
        /// across layers; drawing order inside that layer still comes from each renderer's own
        /// order-in-layer value, which this method does not touch.
        /// </summary>
        public void SetLayer(string layer)
        {
            m_head.sortingLayerName = layer;
            m_bodyFront.sortingLayerName = layer;
            m_shoulderFrontLeft.sortingLayerName = layer;
            m_footFrontLeft.sortingLayerName = layer;
            m_shoulderFrontRight.sortingLayerName = layer;
            m_footFrontRight.sortingLayerName = layer;
            m_bodyBack.sortingLayerName = layer;
            m_shouolderBackLeft.sortingLayerName = layer;
            m_footBackLeft.sortingLayerName = layer;
            m_shoulderBackRight.sortingLayerName = layer;
            m_footBackRight.sortingLayerName = layer;
            m_tail.sortingLayerName = layer;
            m_swipe.sortingLayerName = layer;
        }

        /// <summary>
        /// Replaces only the images, so colour and layer set earlier stay in place; a null sprite
        /// in the skin leaves that part drawing nothing.
        /// </summary>
        public void SetSkin(RodentSkin skin)
        {
            m_head.sprite = skin.head;
            m_bodyFront.sprite = skin.bodyFront;
            m_shoulderFrontLeft.sprite = skin.shoulderFrontLeft;
            m_footFrontLeft.sprite = skin.footFrontLeft;
            m_shoulderFrontRight.sprite = skin.shoulderFrontRight;
            m_footFrontRight.sprite = skin.footFrontRight;
            m_bodyBack.sprite = skin.bodyBack;
            m_shouolderBackLeft.sprite = skin.shouolderBackLeft;
            m_footBackLeft.sprite = skin.footBackLeft;
            m_shoulderBackRight.sprite = skin.shoulderBackRight;
            m_footBackRight.sprite = skin.footBackRight;
            m_tail.sprite = skin.tail;
            m_swipe.sprite = skin.swipe;
        }

        // animation override

        protected override void AttackStart(string animationName)
        {
            // Both attack hooks pass the animation name straight to the base class, so attacks
            // play exactly as AnimationModel defines them.
            base.AttackStart(animationName);
        }

        protected override void AttackEnd(string animationName)
        {
            base.AttackEnd(animationName);
        }
    }

    /// <summary>
    /// Marked Serializable so a skin can be stored and edited as a field in the Inspector; its
    /// sprite fields are private and exposed only through getters, so code can read a skin but not
    /// change it.
    /// </summary>
    [Serializable]
    public class RodentSkin
    {
        [SerializeField]
        Sprite m_head = null;
        [SerializeField]
        Sprite m_bodyFront = null;
        [SerializeField]
        Sprite m_shoulderFrontLeft = null;
        [SerializeField]
        Sprite m_footFrontLeft = null;
        [SerializeField]
        Sprite m_shoulderFrontRight = null;
        [SerializeField]
        Sprite m_footFrontRight = null;
        [SerializeField]
        Sprite m_bodyBack = null;
        [SerializeField]
        Sprite m_shouolderBackLeft = null;
        [SerializeField]
        Sprite m_footBackLeft = null;
        [SerializeField]
        Sprite m_shoulderBackRight = null;
        [SerializeField]
        Sprite m_footBackRight = null;
        [SerializeField]
        Sprite m_tail = null;
        [SerializeField]
        Sprite m_swipe = null;

        /// <summary>
        /// Each property matches the renderer field of the same name in RodentModel, and SetSkin
        /// depends on that one-to-one pairing.
        /// </summary>
        public Sprite head { get { return m_head; } }
        public Sprite bodyFront { get { return m_bodyFront; } }
        public Sprite shoulderFrontLeft { get { return m_shoulderFrontLeft; } }
        public Sprite footFrontLeft { get { return m_footFrontLeft; } }
        public Sprite shoulderFrontRight { get { return m_shoulderFrontRight; } }
        public Sprite footFrontRight { get { return m_footFrontRight; } }
        public Sprite bodyBack { get { return m_bodyBack; } }
        public Sprite shouolderBackLeft { get { return m_shouolderBackLeft; } }
        public Sprite footBackLeft { get { return m_footBackLeft; } }
        public Sprite shoulderBackRight { get { return m_shoulderBackRight; } }
        public Sprite footBackRight { get { return m_footBackRight; } }
        public Sprite tail { get { return m_tail; } }
        public Sprite swipe { get { return m_swipe; } }
    }
}
