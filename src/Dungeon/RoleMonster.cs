/*
 * Map role that hands each placed location to Monster to create an instance and tears them all
 * down through Monster. Its draw is the role sprite at scale 1 and alpha 1.
 */
using UnityEngine;
using FunTileCore;

namespace Dungeon
{
	public class RoleMonster : RoleBase
	{
		[SerializeField] private Sprite m_sprite;

		public override Sprite sprite { get { return m_sprite; } }
		public override string baseName { get { return name; } }

		public override void CreateInstance(RoleLocation location)
		{
			Monster.CreateInstance(location);
		}

		public override void DestroyInstances()
		{
			Monster.DestroyInstances();
		}

		public override TileData.Draw GetDraw()
		{
			return new TileData.Draw(sprite, 1.0f, 1.0f);
		}
	}
}
