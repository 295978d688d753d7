using System;
using UnityEngine;
using QuareVia;
using FunTileCore;

namespace SpriteTile
{
	// One layer of the level
	public class LayerTile
	{
		public Sprite sprite;
		public bool opaque;
		// Tile atributes
		public bool collider;
	}

	public class TileLayer
	{
        public Vector2 scrollPos;
        /// <summary>
        /// Tile definitions are indexed by tile number. Any number at or above their length, such
        /// as 2047, counts as empty with no collider.
        /// </summary>
        private LayerTile[] m_tiles;
        private AnimationInfo[] m_anims;
        
        // Map information
        private int m_mapWidth;
        private int m_mapHeight;
        private int m_mapDepth;
        private string[] m_mapLayers;
        
        // Caching for speed
        private TileMap.Bits[] m_mapCells;
        /// <summary>
        /// One bit per depth per cell, so only depths 0 to 15 fit; more submaps would shift past
        /// the ushort.
        /// </summary>
        private UInt16[] m_mapColliders;

        // Container
        public ContainerCache container;

        // Camera components
        public LayerCamera[] cameras;

        // CONVENIENCE VARIABLES //
        public Vector3 offset;
        public Vector3 scale;

        public TileLayer(TileStack stack, TileCamera[] tileCameras, float scale, int baseDepth)
		{
			// Query Tile Defs
			m_tiles = SceneManager.InstantiateDrawSet(stack.tileSet);
            m_anims = null;

            // Cache map info
			m_mapWidth = stack.cellWidth;
			m_mapHeight = stack.cellHeight;
            m_mapDepth = stack.submapCount;

            // Map names for depths (helps find them in the sea of depths objects)
            m_mapLayers = new string[m_mapDepth];
            for (int i = 0; i < m_mapDepth; ++i)
                m_mapLayers[i] = stack.GetSubmap(i).name;

            // Map cells
			m_mapCells = new TileMap.Bits[m_mapWidth * m_mapHeight * m_mapDepth];

			// Map collider bits, max 16 depths
			m_mapColliders = new UInt16[m_mapWidth * m_mapHeight];
			
			// Tempoary holder of TileMap.Bits array
			TileMap.Bits[] bits = new TileMap.Bits[m_mapDepth];

			int col = 0;
			int mac = 0;

			// Covert Tile Map data to rendering layer data
			for (int y = 0; y < m_mapHeight; ++y)
			{
				for (int x = 0; x < m_mapWidth; ++x)
				{
					// get the tile data
					stack.GetSubmapBits(col, ref bits);

					ushort bit = 1;
                    ushort colBits = 0;
					for (int j = 0; j < m_mapDepth; ++j)
					{
						m_mapCells[mac++] = bits[j];

						// Get the bits of the collider tiles
						if (GetTileCollider(bits[j].tile))
							colBits |= bit;
						// A ushort shifted left 16 times wraps to 0, so depths above 15 get no
						// collider bit.
						bit <<= 1;
					}

					// Set the collider bits 
					m_mapColliders[col] = colBits;

					col++;
				}
			}
			
            // Create Containers
			container = ContainerCache.ContainerPool.TakeFrom("TileLayer" + baseDepth, null);
			container.Set(Vector3.zero, Vector3.zero, Vector3.one, BoolActive.ACTIVE);

            // Create Cameras
            cameras = new LayerCamera[tileCameras.Length];
            for(int i = 0; i < cameras.Length; ++i)
                cameras[i] = new LayerCamera(tileCameras[i], this);

            this.scale = new Vector3(scale, scale, 1f);
		}


        // workable map information
        public Int2 mapSize { get { return new Int2(m_mapWidth, m_mapHeight); } }
        public int mapDepth { get { return m_mapDepth; } }
        public string[] mapLayers { get { return m_mapLayers; } }


		// Game Sprite support
		public void Destroy()
		{
			// Destroy container
			if (container != null)
			{
				container.Release();
				container = null;
			}
		}


        // Layer info - get tiles
        public LayerTile GetTile(uint tile)
		{
			if(tile < m_tiles.Length)
				return m_tiles[tile];
			return null;
		}
		
		public AnimationInfo GetAnim(uint tile)
		{
			if(m_anims != null && tile < m_anims.Length)
				return m_anims[tile];
			return null;
		}


        // Layer info - get map cells
        // cells must be the length of the number of layers
        public bool GetCells(int x, int y, ref TileMap.Cell[] cache)
		{
			// More extensive error checking was done prior to this call
			if(InRange(x, y) && cache.Length == m_mapDepth)
			{
				// The cache array must be exactly mapDepth long or nothing is copied and false is
				// returned.
				int mac = (x + y * m_mapWidth) * m_mapDepth;

				for (int i = 0; i < m_mapDepth; ++i)
					cache[i] = m_mapCells[mac + i].cell;

				return true;
			}
			return false;
		}

		// Collider bits, all set when out of range
		public UInt16 GetColliders(int x, int y)
		{
			if (InRange(x, y))
				return m_mapColliders[x + y * m_mapWidth];
			// Out-of-range cells report all depths as colliders, so map edges block movement.
			return 0xffff;
		}


		// Layer Configurator
		public void SetCell(int x, int y, int depth, uint tile, float rotation)
		{
			if(InRange(x, y) && InDepth(depth))
			{
				int col = x + y * m_mapWidth;
				UInt16 bit = (UInt16)(1 << depth);

				// Set collider bits
				if (GetTileCollider(tile))
					m_mapColliders[col] |= bit;
				else
					m_mapColliders[col] &= (ushort)~bit;

				int mac = depth + col * m_mapDepth;

				// Cache
				m_mapCells[mac] = new TileMap.Bits(tile, rotation);

				// Tell Sprite to Update for new settings
				SetSprite(x, y, depth, tile, rotation);
			}
		}

		// Layer Configurator
		public void SetCellBlock(Int2 p1, Int2 p2, int depth, uint tile, float rotation)
		{
			Clamp(ref p1, ref p2);

			bool collider= GetTileCollider(tile);
			UInt16 bit = (UInt16)(1 << depth);

			for (int v = p1.y; v <= p2.y; ++v)
			{
				for (int h = p1.x; h <= p2.x; ++h)
				{
					int col = h + v * m_mapWidth;

					// Set collider bits
					if (collider)
						m_mapColliders[col] |= bit;
					else
						m_mapColliders[col] &= (ushort)~bit;

					int mac = depth + col * m_mapDepth;

					// Cache
					m_mapCells[mac] = new TileMap.Bits(tile, rotation);

					// Tell Sprite to Update for new settings
					SetSprite(h, v, depth, tile, rotation);
				}
			}
		}

		public void SetCollider(int x, int y, int depth, bool collider)
		{
			if(InRange(x, y) && InColliderDepth(depth))
			{
				int col = x + y * m_mapWidth;
				UInt16 bit = (UInt16)(1 << depth);

				if (collider)
					m_mapColliders[col] |= bit;
				else
					m_mapColliders[col] &= (ushort)~bit;
			}
		}
		
		// Layer Configurator
		public void SetColliderBlock(Int2 p1, Int2 p2, int depth, bool collider)
		{
			if (InColliderDepth(depth))
			{
				Clamp(ref p1, ref p2);
				UInt16 bit = (UInt16)(1 << depth);

				for (int v = p1.y; v <= p2.y; ++v)
				{
					for (int h = p1.x; h <= p2.x; ++h)
					{
						int col = h + v * m_mapWidth;

						if (collider)
							m_mapColliders[col] |= bit;
						else
							m_mapColliders[col] &= (ushort)~bit;
					}
				}
			}
		}

        public void SetOverlay(int x, int y, uint tile, float rotation, Color color)
        {
            foreach (LayerCamera c in cameras)
                c.SetOverlay(x, y, tile, rotation, color);
        }

        public void MoveCamera(int camNumber, Vector3 translation)
        {
            if (camNumber >= 0 && camNumber < cameras.Length)
                cameras[camNumber].MoveCamera(translation);
        }

        public void AnimateTiles()
		{
			foreach (LayerCamera c in cameras)
				c.AnimateTiles();
		}

		public bool CacheSprites(bool update, bool cameraChange)
		{
			bool changed = false;

			foreach (LayerCamera c in cameras)
				changed |= c.CacheSprites(update, cameraChange);

			return changed;
		}

		public void RefreshSprites(int camStart, int camEnd)
		{
			for (int i = camStart; i < camEnd; ++i)
				cameras[i].RefreshSprites();
		}

        public void SetScale(float newScale)
        {
            scale.x = scale.y = newScale;
            foreach(LayerCamera c in cameras)
                c.SetScale(scale);
        }

		// LAYER CONTROLS //
		public void ClearMap()
		{
			// Write Default Memory	
            Int2 p2 = mapSize - Int2.ONE;
            for (int i = 0; i < m_mapDepth; ++i)
				SetCellBlock(Int2.ZERO, p2, i, TileData.TILE_EMPTY, 0f);   // Nothing
		}

		// Clamp coordinates to map range, inclusive
		public void Clamp(ref Int2 p1, ref Int2 p2)
		{
			p1.x = Mathf.Clamp(p1.x, 0, m_mapWidth - 1);
			p1.y = Mathf.Clamp(p1.y, 0, m_mapHeight - 1);
			p2.x = Mathf.Clamp(p2.x, 0, m_mapWidth - 1);
			p2.y = Mathf.Clamp(p2.y, 0, m_mapHeight - 1);
		}

		bool InRange(int x, int y) { return x >= 0 && x < m_mapWidth && y >= 0 && y < m_mapHeight; }
		bool InDepth(int d) { return (d >= 0 && d < m_mapDepth); }
		/// <summary>
		/// Collider depth is limited by the 16 bits of the collider mask, not by mapDepth.
		/// </summary>
		bool InColliderDepth(int d) { return (d >= 0 && d < 16); }

		bool GetTileCollider(uint tile)
		{
			if(tile < m_tiles.Length)
				return m_tiles[tile].collider;
			return false;
		}

        void SetSprite(int x, int y, int depth, uint tile, float rotation)
        {
            foreach (LayerCamera c in cameras)
                c.SetSprite(x, y, depth, tile, rotation);
        }
	}
}
