/*
 * Map role that creates a Stash for each placed location from its display text, tile ids and audio
 * event name, and destroys them all through Stash.
 */
using UnityEngine;
using FunTileCore;

namespace Dungeon
{
	public class RoleStash : RoleBase
	{
		[SerializeField] private string m_display;
		[SerializeField] private Sprite m_sprite;
		[SerializeField] private uint m_tileOpen;
		[SerializeField] private uint m_tileClosed;
		[SerializeField] private string m_audioEvent;

		public override Sprite sprite { get { return m_sprite; } }
		public override string baseName { get { return name; } }

		public override void CreateInstance(RoleLocation location)
		{
			// Stash takes the closed tile before the open one, the reverse of the field order.
			Stash.CreateInstance(location, m_display, m_tileClosed, m_tileOpen, m_audioEvent);
		}

		public override void DestroyInstances()
		{
			Stash.DestroyInstances();
		}

		public override TileData.Draw GetDraw()
		{
			return new TileData.Draw(sprite, 1.0f, 1.0f);
		}
	}
}
