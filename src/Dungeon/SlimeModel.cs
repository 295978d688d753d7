/*
 * Drives a figure drawn by three sprite renderers, setting colour, sorting layer or a three-sprite
 * SlimeSkin on all of them at once; initialization and the attack hooks only forward to
 * AnimationModel.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

namespace Dungeon
{
    public class SlimeModel : AnimationModel
    {
        [SerializeField]
        [Header("Sprites")]
        private SpriteRenderer m_head = null;
        [SerializeField]
        private SpriteRenderer m_bodyFront = null;
        [SerializeField]
        private SpriteRenderer m_bodyBack = null;

        public override void Initialize(EventHandler eventHandler)
        {
            base.Initialize(eventHandler);
        }

        /// <summary>
        /// None of the three renderers is null-checked, so all must be assigned in the Inspector
        /// before this call or the two below.
        /// </summary>
        public override void SetColor(Color color)
        {
            m_head.color = color;
            m_bodyFront.color = color;
            m_bodyBack.color = color;
        }

        public void SetLayer(string layer)
        {
            m_head.sortingLayerName = layer;
            m_bodyFront.sortingLayerName = layer;
            m_bodyBack.sortingLayerName = layer;
        }

        /// <summary>
        /// A null skin throws on the first line, before any sprite has changed.
        /// </summary>
        public void SetSkin(SlimeSkin skin)
        {
            m_head.sprite = skin.head;
            m_bodyFront.sprite = skin.bodyFront;
            m_bodyBack.sprite = skin.bodyBack;
        }

        // animation override

        protected override void AttackStart(string animationName)
        {
            base.AttackStart(animationName);
        }

        protected override void AttackEnd(string animationName)
        {
            base.AttackEnd(animationName);
        }
    }

    /// <summary>
    /// Serializable so it can be edited in the Inspector; its getters map one-to-one onto
    /// SlimeModel's renderer fields.
    /// </summary>
    [Serializable]
    public class SlimeSkin
    {
        [SerializeField]
        Sprite m_head = null;
        [SerializeField]
        Sprite m_bodyFront = null;
        [SerializeField]
        Sprite m_bodyBack = null;

        public Sprite head { get { return m_head; } }
        public Sprite bodyFront { get { return m_bodyFront; } }
        public Sprite bodyBack { get { return m_bodyBack; } }
    }
}
