/*
 * Records every start location placed on the map, and GetStartCell returns one of them at random.
 * With none recorded, it returns cell (0, 0) with zero rotation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QuareVia;
using FunTileCore;

namespace Dungeon
{
	public class RoleStart : RoleBase
	{
		[SerializeField] private Sprite m_sprite;

		private static List<RoleLocation> s_locations = new List<RoleLocation>();

		public override Sprite sprite { get { return m_sprite; } }
		public override string baseName { get { return "Start"; } }

		public override void CreateInstance(RoleLocation location)
		{
			s_locations.Add(location);
		}

		public override void DestroyInstances()
		{
			s_locations.Clear();
		}

		public override TileData.Draw GetDraw()
		{
			return new TileData.Draw(sprite, 1.0f, 1.0f);
		}

		/// <summary>
		/// Every recorded location is equally likely, since the int Random.Range excludes Count.
		/// </summary>
		public static RoleLocation GetStartCell()
		{
			if(s_locations.Count > 0)
			{
				int index = UnityEngine.Random.Range(0, s_locations.Count);

				return s_locations[index];
			}

			return new RoleLocation(new Int2(0, 0), 0.0f);
		}
	}
}
