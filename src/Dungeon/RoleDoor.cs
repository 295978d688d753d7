/*
 * Map role that turns each placed location into a Door built from the door sprite and the
 * left/right flags, and destroys them all through Door. GetDraw shows the role's own sprite at
 * scale 1 and alpha 1.
 */
using UnityEngine;
using QuareVia;
using FunTileCore;

namespace Dungeon
{
	public class RoleDoor : RoleBase
	{
		[SerializeField] private Sprite m_sprite;
		[SerializeField] private Sprite m_doorSprite;
		[SerializeField] private bool m_left;
		[SerializeField] private bool m_right;

		public override Sprite sprite { get { return m_sprite; } }
		public override string baseName { get { return name; } }

		public override void CreateInstance(RoleLocation location)
		{
			Door.CreateInstance(location, m_doorSprite, m_left, m_right);
		}

		public override void DestroyInstances()
		{
			Door.DestroyInstances();
		}

		public override TileData.Draw GetDraw()
		{
			return new TileData.Draw(sprite, 1.0f, 1.0f);
		}
	}
}
