/*
 * Places light sprites on map cells and animates them. Each placed light gets its own sprite
 * inside a shared container, and the static Update jitters every light in the active area by a
 * small random offset, giving it a random blend of two colors at random intervals. Instances live
 * in a static list until DestroyInstances empties it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QuareVia;
using FunTileCore;

namespace Dungeon
{
	public class RoleLight : RoleBase
	{
		private const string LIGHT_LAYER = "Torch";
		private const int LIGHT_ORDER = 0;

		[SerializeField] private Sprite m_sprite;
		[SerializeField] private float m_scale;
		[SerializeField] private Color m_colorA;
		[SerializeField] private Color m_colorB;
		[SerializeField] private float m_alpha;
		[SerializeField] private int m_delayMin;
		[SerializeField] private int m_delayMax;
		[SerializeField] private float m_offsetMax;

		private class Location
		{
			private RoleLight m_role;

			private Int2 m_mapPos;
			private Vector3 m_spritePos;
			private float m_rotation;

			private SpriteCache m_spriteCache;
			private TransformCache m_transformCache;

			/// <summary>
			/// Counts Animate calls made while the light is in range. Because it starts at zero,
			/// the light changes on its first call in range.
			/// </summary>
			private int m_animDelay;

			public Location(RoleLocation location, RoleLight role)
			{
				if(s_lightContainer == null)
				{
					s_lightContainer = ContainerCache.ContainerPool.TakeFrom("Lights", null);
					s_lightContainer.Set(Vector3.zero, Vector3.zero, Vector3.one, BoolActive.ACTIVE);
				}

				m_mapPos = location.position;
				m_role = role;
				m_rotation = location.rotation;
				m_spritePos = new Vector3(m_mapPos.x, m_mapPos.y, 0.0f);

				m_spriteCache = SpriteCache.SpritePool.TakeFrom(m_role.baseName + " " + m_mapPos.x + "/" + m_mapPos.y, s_lightContainer);
				m_spriteCache.Set(m_role.sprite, SpriteTile.Tile.defaultMaterial, m_role.colorA, LIGHT_LAYER, LIGHT_ORDER);
				m_spriteCache.Set(m_spritePos, new Vector3(0.0f, 0.0f, m_rotation), new Vector3(m_role.scale, m_role.scale, 1.0f), BoolActive.ACTIVE);
				// Caches the transform so Animate can change only the position and keep the
				// rotation and scale set here.
				m_spriteCache.Get(ref m_transformCache);

				s_locations.Add(this);
			}

			public void Animate(Int2 activeMin, Int2 activeMax)
			{
				// The bounds are inclusive, and lights outside them keep both their last look and
				// their countdown.
				if(m_mapPos.x < activeMin.x || m_mapPos.x > activeMax.x || m_mapPos.y < activeMin.y || m_mapPos.y > activeMax.y) return;

				if(--m_animDelay > 0) return;

				// Random.Range on ints excludes its maximum, hence the +1; delayMin 3 and delayMax
				// 5 give a wait of 3, 4 or 5 calls.
				m_animDelay = UnityEngine.Random.Range(m_role.delayMin, m_role.delayMax + 1);

				// Both offsets fall within plus or minus offsetMax of the light's base position,
				// so the sprite never drifts further from its cell.
				float offset = m_role.offsetMax;
				float offsetX = UnityEngine.Random.Range(-offset, offset);
				float offsetY = UnityEngine.Random.Range(-offset, offset);

				m_transformCache.position = new Vector3(m_spritePos.x + offsetX, m_spritePos.y + offsetY, 0.0f);
				m_spriteCache.Set(m_transformCache);

				float lerp = UnityEngine.Random.value;
				Color colorA = m_role.colorA;
				Color colorB = m_role.colorB;

				Color color;
				// Each channel is a linear blend: colorA.r 1.0, colorB.r 0.6 and lerp 0.5 give
				// 0.8. Alpha is not blended but set to the role's alpha, whereas the sprite starts
				// out with colorA's own alpha.
				color.r = (colorB.r - colorA.r) * lerp + colorA.r;
				color.g = (colorB.g - colorA.g) * lerp + colorA.g;
				color.b = (colorB.b - colorA.b) * lerp + colorA.b;
				color.a = m_role.alpha;

				m_spriteCache.color = color;
			}
		}

		private static ContainerCache s_lightContainer;
		private static List<Location> s_locations = new List<Location>();

		public float scale { get { return m_scale; } }
		public Color colorA { get { return m_colorA; } }
		public Color colorB { get { return m_colorB; } }
		public float alpha { get { return m_alpha; } }
		public int delayMin { get { return m_delayMin; } }
		public int delayMax { get { return m_delayMax; } }
		public float offsetMax { get { return m_offsetMax; } }
		public override Sprite sprite { get { return m_sprite; } }
		public override string baseName { get { return name; } }

		public override void CreateInstance(RoleLocation location)
		{
			new Location(location, this);
		}

		/// <summary>
		/// Clears the list and the container reference, so the next CreateInstance takes a new
		/// Lights container from the pool.
		/// </summary>
		public override void DestroyInstances()
		{
			s_locations.Clear();
			s_lightContainer = null;
		}

		public override TileData.Draw GetDraw()
		{
			return new TileData.Draw(sprite, scale, alpha);
		}

		public static void Update(Int2 activeMin, Int2 activeMax)
		{
			foreach(Location location in s_locations)
			{
				location.Animate(activeMin, activeMax);
			}
		}
	}
}
