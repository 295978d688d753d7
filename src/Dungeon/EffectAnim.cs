using QuareVia;
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon
{
    /// <summary>
    /// Wraps a particle effect prefab: Create instantiates it under a parent at a local position
    /// and sets each particle renderer's sorting layer and order. When m_playOnAwake is set, every
    /// system is restarted and played, and m_playing makes OnEnable replay them after reactivation.
    /// The owner polls UpdateCheck each frame with a ref to its field; once the effect has stopped,
    /// the object is destroyed and the field nulled, while Release destroys it at once.
    /// </summary>
    public class EffectAnim : MonoBehaviour
    {
        [Header("Effect")]
        [SerializeField]
        private bool m_playOnAwake;
        [SerializeField]
        private List<ParticleSystem> m_particleSystems;

        private bool m_playing;

        public static EffectAnim Create(Int2 pos, EffectAnim prefab, string layer, int order, Transform parent) 
        {
            EffectAnim fxAnim = Object.Instantiate<EffectAnim>(prefab);
            fxAnim.Initialize(pos, layer, order, parent);
            return fxAnim;
        }

        private void Initialize(Int2 pos, string layer, int order, Transform parent)
        {
            gameObject.transform.parent = parent;
            // pos is in the parent's local space, in whole units from Int2.
            gameObject.transform.localPosition = new Vector3(pos.x, pos.y, 0);
            gameObject.transform.localScale = Vector3.one;

            foreach (ParticleSystem pSystem in m_particleSystems)
            {
                ParticleSystemRenderer renderer = pSystem.GetComponent<ParticleSystemRenderer>();
                if (renderer != null)
                {
                    renderer.sortingLayerName = layer;
                    renderer.sortingOrder = order;
                }
                else
                {
                    Debug.LogError(gameObject.name + " particle renderer missing");
                }
                if (m_playOnAwake)
                {
                    // Simulate with time 0 and restart true resets the system before Play so it
                    // starts fresh.
                    pSystem.Simulate(0, false, true);
                    pSystem.Play();
                    m_playing = true;
                }
            }
        }

        /// <summary>
        /// Unity stops particle playback when an object is disabled, so re-enabling needs an
        /// explicit Play; m_playing stays false until Initialize plays something.
        /// </summary>
        private void OnEnable()
        {
            if (m_playing)
            {
                foreach (ParticleSystem pSystem in m_particleSystems)
                {
                    pSystem.Play();
                }
            }
        }

        //Cleanup method
        public static bool UpdateCheck(ref EffectAnim effectAnim)
        {
            if (effectAnim != null)
            {
                // Only the first particle system decides when the effect is done; an empty list
                // counts as done and destroys the object at the first check.
                if (effectAnim.m_particleSystems.Count > 0 && !effectAnim.m_particleSystems[0].isStopped)
                {
                    return true;
                }
                //Everything is done, destroy gameObject
                else
                {
                    Object.DestroyImmediate(effectAnim.gameObject);
                    effectAnim = null;
                }
            }
            return false;
        }

        public static void Release(ref EffectAnim effectAnim)
        {
            if (effectAnim != null)
            {
                Object.DestroyImmediate(effectAnim.gameObject);
                effectAnim = null;
            }
        }

        /// <summary>
        /// True if any system loops; per Unity's particle system, a looping one keeps playing until
        /// stopped, so its owner would rely on Release rather than UpdateCheck.
        /// </summary>
        public bool HasLoop()
        {
            foreach (ParticleSystem pSystem in m_particleSystems)
            {
                if (pSystem.loop)
                {
                    return true;
                }
            }
            return false;
        }

        public void SetOrder(string layer, int order)
        {
            foreach (ParticleSystem pSystem in m_particleSystems)
            {
                ParticleSystemRenderer renderer = pSystem.GetComponent<ParticleSystemRenderer>();
                if (renderer != null)
                {
                    renderer.sortingLayerName = layer;
                    renderer.sortingOrder = order;
                }
                else
                {
                    Debug.LogError(gameObject.name + " particle renderer missing");
                }
            }
        }

        private void SetVisual()
        {
        }
    }
}
