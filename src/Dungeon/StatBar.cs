/*
 * Draws a horizontal stat bar from two pooled sprites: a background under the given parent, and a
 * colored bar child whose x scale shows the fill. Acquire is the only way to create one, and
 * Release returns the background to the pool. After that, SetFill and the container accessors log
 * an error.
 */
using UnityEngine;

using SpriteCache = QuareVia.SpriteCache;
using ContainerCache = QuareVia.ContainerCache;

namespace Dungeon
{
	public class StatBar
	{
		private const string STAT_LAYER = "Top";
		private const int STAT_BACK_ORDER = 1;
		private const int STAT_BAR_ORDER = 2;
		/// <summary>
		/// X scale of the bar at full fill, so SetFill maps the range 0 to 1 onto 0 to 3.625.
		/// </summary>
		private const float BAR_FRACTION = 3.625f;

		private SpriteCache m_stat;
		private SpriteCache m_bar;
		private float m_fill;

		private StatBar()
		{
		}

		public bool initialized { get { return m_stat != null && m_bar != null; } }
		public ContainerCache container { get { Usable(); return m_stat; } }
		public ContainerCache parent { get { Usable(); return m_stat.parent; } set { if(Usable()) m_stat.parent = value; } }

		public static StatBar Acquire(Vector3 pos, Color color, ContainerCache parent)
		{
			StatBar stat = new StatBar();
			stat.Initialize(pos, color, parent);

			return stat;
		}

		private void Initialize(Vector3 pos, Color color, ContainerCache parent)
		{
			if(initialized) Debug.LogWarning("StatBar already initialized");

			if(m_stat == null)
			{
				m_stat = SpriteCache.SpritePool.TakeFrom("Stat", parent);
				// Master.instance must already exist, since both sprites come from it.
				m_stat.Set(Master.instance.statBackSprite, SpriteTile.Tile.defaultMaterial, Color.white, STAT_LAYER, STAT_BACK_ORDER);
				m_stat.Set(pos, Vector3.zero, Vector3.one, QuareVia.BoolActive.ACTIVE);
			}

			if(m_stat != null && m_bar == null)
			{
				m_bar = SpriteCache.SpritePool.TakeFrom("Bar", m_stat);
				// The bar is placed at local x -0.453 inside the background and starts with zero
				// width, set a few lines below.
				m_bar.Set(new Vector3(-0.453f, 0.0f, 0.0f), Vector3.zero, Vector3.one, QuareVia.BoolActive.ACTIVE);
			}

			if(m_bar != null)
			{
				m_bar.Set(Master.instance.statBarSprite, SpriteTile.Tile.defaultMaterial, color, STAT_LAYER, STAT_BAR_ORDER);
				m_fill = 0.0f;
				m_bar.scale = new Vector3(0.0f, 1.0f, 1.0f);
			}
		}

		public void Release()
		{
			if(!initialized) Debug.LogWarning("StatBar already uninitialized");

			if(m_stat != null)
			{
				m_stat.Release();
				m_stat = null;
				m_bar = null;
			}
		}

		public void SetFill(float fill)
		{
			if(initialized)
			{
				fill = Mathf.Clamp(fill, 0.0f, 1.0f);

				// Clamping makes 1.5 and 1.0 both give the full width of 3.625, and half fill
				// gives 1.8125. An unchanged value skips the scale write.
				if(m_fill != fill)
				{
					m_fill = fill;

					m_bar.scale = new Vector3(m_fill * BAR_FRACTION, 1.0f, 1.0f);
				}
			}
			else
			{
				Debug.LogError("StatBar uninitialized");
			}
		}

		private bool Usable()
		{
			if(initialized) return true;

			Debug.LogError("StatBar uninitialized");
			return false;
		}
	}
}
