using UnityEngine;
using System.Collections.Generic;
using QuareVia;
using FunTileCore;
using System;

namespace SpriteTile 
{
	/// <summary>
	/// One grid cell: a container holding a sprite for each map depth plus one overlay sprite. All
	/// start inactive with no sprite.
	/// </summary>
	public class LayerSprites
	{
		//Static objects
		private QuareVia.ContainerCache m_container = null;
		private QuareVia.SpriteCache[] m_caches = null;

		//One dynamic layer gets special treatment
		private QuareVia.SpriteCache m_overlay = null;
		private const string OVERLAY_LAYER = "Overlay";

		private const int TILE_ORDER = 0;
		
		//Managing Sprites for a Layer
		public LayerSprites(string[] layers, Vector3 scale, ContainerCache container)
		{
			m_container = ContainerCache.ContainerPool.TakeFrom("Cell", container);
			m_container.Set(Vector3.zero, Vector3.zero, scale, QuareVia.BoolActive.ACTIVE);

			//Add the static items
			m_caches = new QuareVia.SpriteCache[layers.Length];
			for(int i = 0;i < layers.Length;i++)
			{
				var sprites = SpriteCache.SpritePool.TakeFrom(layers[i], m_container);

				sprites.Set(null, Tile.defaultMaterial, Color.white, layers[i], TILE_ORDER);
				sprites.Set(Vector3.zero, Vector3.zero, Vector3.one, QuareVia.BoolActive.INACTIVE);

				m_caches[i] = sprites;
			}

			//Add the dynamic item
			m_overlay = SpriteCache.SpritePool.TakeFrom(OVERLAY_LAYER, m_container);
			m_overlay.Set(null, Tile.defaultMaterial, Color.white, OVERLAY_LAYER, TILE_ORDER);
			m_overlay.Set(Vector3.zero, Vector3.zero, Vector3.one, QuareVia.BoolActive.INACTIVE);
		}

		public bool active
		{
			get
			{
				return m_container.active;
			}

			set
			{
				m_container.active = value;
			}
		}

		public Vector3 position
		{
			get
			{
				return m_container.position;
			}
			
			set
			{
				m_container.position = value;
			}
		}

		public Vector3 scale
		{
			get
			{
				return m_container.scale;
			}
			
			set
			{
				m_container.scale = value;
			}
		}

		/// <summary>
		/// Depths outside the cache range are ignored without error. A null sprite hides that
		/// depth.
		/// </summary>
		public void SetSprite(int depth, Sprite sprite, float rotation, bool opaque)
		{
			if(depth >= 0 && depth < m_caches.Length)
			{
				if(sprite != null)
				{
					QuareVia.SpriteCache selected = m_caches[depth];

					selected.sprite = sprite;
					selected.material = opaque ? Tile.opaqueMaterial : Tile.defaultMaterial;
					selected.eulerAngles = new Vector3(0, 0, rotation);

					selected.active = true;
				}
				else
				{
					m_caches[depth].active = false;
				}
			}
		}

		/// <summary>
		/// A null sprite hides the overlay. Otherwise its color is taken from the caller.
		/// </summary>
		public void SetOverlay(Sprite sprite, float rotation, bool opaque, Color color)
		{
			if(sprite != null)
			{
				m_overlay.sprite = sprite;
				m_overlay.material = opaque ? Tile.opaqueMaterial : Tile.defaultMaterial;
				m_overlay.color = color;
				m_overlay.eulerAngles = new Vector3(0, 0, rotation);

				m_overlay.active = true;
			}
			else
			{
				m_overlay.active = false;
			}
		}

	} //class LayerSprites

	//Layer Specific Stuff
    public class LayerCamera
    {
		//Caches a grid of sprites sized to the camera view, and recycles them
		//as the camera moves over the level by wrapping indices around the cache.

		//Visible map range (inclusive) covered by the cache
		public QuareVia.Int2 pLowerLeft;
		public QuareVia.Int2 pUpperRight;

		private List<List<LayerSprites>> m_sprites = new List<List<LayerSprites>>();

        TileLayer m_layer;
        TileCamera cam;

		TileMap.Cell[] m_getCache = null;

		//Size of the cached view in tiles
        QuareVia.Int2 m_viewSize;

		//Camera position memory, to use when camera moves...
        QuareVia.Int2 m_lastCamPos;
        private float m_lastCameraZ;
        private float m_lastCameraSize;

		//Camera position before the layer offset was applied
		private Vector3 m_camPosCache;

		//Initialize cache data memory
        public LayerCamera(TileCamera camera, TileLayer layer)
        {
            m_layer = layer;
			m_getCache = new TileMap.Cell[m_layer.mapDepth];

            cam = camera;

            m_lastCameraZ = cam.camTransform.position.z;
            m_lastCameraSize = cam.cam.orthographicSize;
        }

		//Sizes the sprite cache to the camera view and positions all sprites.
		//On update, returns false without changes if the view size is unchanged.
        public bool CacheSprites(bool update, bool cameraChange)
        {
			bool resize = false;

			//Cache off current position of camera temporarily
		    Vector3 cachePos = cam.camTransform.position;

		    Vector3 camPosCache = cam.camTransform.position;
		    
		    if(m_layer.offset != Vector3.zero)
		        cam.camTransform.position -= new Vector3(m_layer.offset.x, m_layer.offset.y, 0);

		    float ndcZ = -cam.camTransform.position.z;

			//World corners of the camera view rectangle
			Vector3 lowerLeft = cam.cam.ScreenToWorldPoint(new Vector3(Screen.width * cam.cam.rect.x, 
					Screen.height * cam.cam.rect.y, ndcZ));
			Vector3 upperRight = cam.cam.ScreenToWorldPoint(new Vector3(Screen.width * cam.cam.rect.x + Screen.width * cam.cam.rect.width, 
					Screen.height * cam.cam.rect.y + Screen.height * cam.cam.rect.height, ndcZ));

		    // The bounds are padded by 1 below and 2 above plus the camera border, so the tiles at
		    // the edges of the view are covered.
		    int lowerLeftX = (int)Mathf.Round(lowerLeft.x - 1f) - cam.addBorder;
		    int upperRightX = (int)Mathf.Round(upperRight.x + 2f) + cam.addBorder;

		    int lowerLeftY = (int)Mathf.Round(lowerLeft.y - 1f) - cam.addBorder;
		    int upperRightY = (int)Mathf.Round(upperRight.y + 2f) + cam.addBorder;

		    QuareVia.Int2 newViewSize = new QuareVia.Int2(upperRightX - lowerLeftX, upperRightY - lowerLeftY);

			// On an update with an unchanged size, nothing is rebuilt. The camera is restored
			// before the early return.
			if(update && newViewSize == m_viewSize)
			{
		        cam.camTransform.position = camPosCache;
				return resize;
			}
			else
			{
				resize = true;
			}
		
			m_viewSize = newViewSize;
		    
		    int mapSizeX = m_layer.mapSize.x;
		    int mapSizeY = m_layer.mapSize.y;
		    
		    m_lastCamPos = new QuareVia.Int2(lowerLeftX, lowerLeftY);
		    
		    //Nested loop generates all objects needed to display the cached view
		    int depthWise = 0;
			for(int yy = lowerLeftY; yy < upperRightY; ++yy)
		    {			
		        List<LayerSprites> depthList;
		        if(update && depthWise < m_sprites.Count)
		        {
		            depthList = m_sprites[depthWise];
		        }
		        else
		        {
		            depthList = new List<LayerSprites>();
		            m_sprites.Add(depthList);
		        }
		        
				int listWise = 0;
				for(int xx= lowerLeftX; xx < upperRightX; ++xx)
		        {	
		            // On an update, existing cells are reused and new cells are created only to
		            // grow the cache. A full build always creates new cells.
		            if(!update || (update && listWise >= depthList.Count))
		            {
		                LayerSprites tileObj = new LayerSprites(m_layer.mapLayers, m_layer.scale, m_layer.container);
						
		                depthList.Add(tileObj);
		            }
		            else
		            {
						//Keep the extra sprites around and make sure they are re-activated,
						//they will get updated later, during refresh sprites...
		                depthList[listWise].active = true;
		            }

		            listWise++;
		        }
		        
		        //Deactivate sprites beyond the new (smaller) cache width
				if(listWise < depthList.Count)
		        {
					for(int j = listWise; j < depthList.Count; j++)
		            {
		                depthList[j].active = false;
		            }
		        }
		        
		        depthWise++;
		    }
		    
			//Deactivate rows beyond the new (smaller) cache height
		    if(update && depthWise < m_sprites.Count)
		    {
		        for(int i = depthWise; i < m_sprites.Count; i++)
		        {
		            List<LayerSprites> depthList = m_sprites[i];
		            
		            for(int j = 0; j < depthList.Count; j++)
		            {
		                depthList[j].active = false;
		            }
		        }
		    }

		    float spriteIterationY = lowerLeftY;
		    // Cells are indexed by map coordinate modulo the view size, so a tile keeps the same
		    // cell while scrolling. Mathf.Repeat keeps negative coordinates in range.
		    QuareVia.Int2 spritePos = new QuareVia.Int2(0,
		                        (int)Mathf.Repeat(lowerLeftY, m_viewSize.y));

		    Vector3 worldTransform = Vector3.zero;
		    for(int yy = lowerLeftY; yy < upperRightY; ++yy)
		    {
		        float spriteIterationX = lowerLeftX;
		        spritePos.x = (int)Mathf.Repeat(lowerLeftX, m_viewSize.x);
		        
		        for(int xx= lowerLeftX; xx < upperRightX; ++xx)
		        {            
		            LayerSprites sprite = m_sprites[spritePos.y][spritePos.x];
		            spritePos.x = ( ++spritePos.x == m_viewSize.x ) ? 0 : spritePos.x;
		            
		            worldTransform.x = spriteIterationX;
		            worldTransform.y = spriteIterationY;
		            sprite.position = worldTransform;
		            
		            spriteIterationX++;
		        }

				spriteIterationY++;

		        spritePos.y = ( ++spritePos.y == m_viewSize.y ) ? 0 : spritePos.y;
		    }

			m_layer.container.position = new Vector3(m_layer.offset.x, 
					m_layer.offset.y, 
					m_layer.container.position.z);
		    
			// The visible range is clamped to the map, inclusive at both ends.
			pLowerLeft = new QuareVia.Int2(Mathf.Max(lowerLeftX, 0), Mathf.Max(lowerLeftY, 0));
		    pUpperRight = new QuareVia.Int2(
				Mathf.Min(upperRightX - 1, mapSizeX - 1), 
				Mathf.Min(upperRightY - 1, mapSizeY - 1));

		    m_camPosCache = camPosCache;
		    cam.camTransform.position = cachePos;
			
			return resize;
        } //void CacheSprites()
        
		/// <summary>
		/// A zoom or depth change rebuilds the cache first. Then only the rows and columns newly
		/// entering the cached window are redrawn.
		/// </summary>
		public void MoveCamera(Vector3 translation)
        {
            //If the camera zoom changed then update the cache
			//Note - m_lastCameraSize/Z are updated here
            float newCameraZ = cam.camTransform.position.z;
            float newCameraSize = cam.cam.orthographicSize;
            if(newCameraZ != m_lastCameraZ || newCameraSize!= m_lastCameraSize)
            {
                m_lastCameraZ = newCameraZ;
                m_lastCameraSize = newCameraSize;
                
                if( CacheSprites(true, false) )
                    RefreshSprites();
            }

			//CacheSprites moves the camera by the layer offset, so do the same
			//(temporarily) when measuring the new lower left position
            Vector3 camPosCache = cam.camTransform.position;
            cam.camTransform.position -= m_layer.offset;

			Vector3 lowerLeft = cam.cam.ScreenToWorldPoint(new Vector3(Screen.width * cam.cam.rect.x, 
					Screen.height * cam.cam.rect.y, -cam.camTransform.position.z));

			int newLowerLeftX = (int)Mathf.Round(lowerLeft.x - 1f) - cam.addBorder;
			int newLowerLeftY = (int)Mathf.Round(lowerLeft.y - 1f) - cam.addBorder;

            cam.camTransform.position = camPosCache;
            
            //Nothing to do if the cache position hasn't changed
            if(newLowerLeftX == m_lastCamPos.x && newLowerLeftY == m_lastCamPos.y)    
                return;
    
            int mapSizeX = m_layer.mapSize.x;
            int mapSizeY = m_layer.mapSize.y;
    
            pLowerLeft.x = Mathf.Max(newLowerLeftX, 0);
            pLowerLeft.y = Mathf.Max(newLowerLeftY, 0);

            pUpperRight.x = Mathf.Min(newLowerLeftX + m_viewSize.x - 1, mapSizeX - 1);
            pUpperRight.y = Mathf.Min(newLowerLeftY + m_viewSize.y - 1, mapSizeY - 1);
    
            int topY = newLowerLeftY + m_viewSize.y - 1;
            int topX = newLowerLeftX + m_viewSize.x - 1;
    
            int oldTopY = m_lastCamPos.y + m_viewSize.y;
            int oldTopX = m_lastCamPos.x + m_viewSize.x;

			//Update only the sprites that came onto the screen
            Vector3 worldTransform = Vector3.zero;
            worldTransform.y = newLowerLeftY;
            
            // The <= checks on the old lower edges mean those rows and columns are redrawn as well.
            // They count as new.
            for(int yy = newLowerLeftY; yy <= topY; ++yy)
            {
                //Is this a row of sprites that was already on screen
                bool yIsValid = (yy <= m_lastCamPos.y || yy >= oldTopY) ? false : true;
                
                worldTransform.x = newLowerLeftX;
        
                for(int xx = newLowerLeftX; xx <= topX; ++xx)
                {
                    bool xIsValid = (xx <= m_lastCamPos.x || xx >= oldTopX) ? false : true;
        
                    // Cells outside the map are not touched, but the x position still advances.
                    if( xx < 0 || xx >= mapSizeX || yy < 0 || yy >= mapSizeY )
                    {
                        worldTransform.x = worldTransform.x + 1;
                        continue;
                    }
        
                    if(xIsValid && yIsValid) 
                    { 
                        worldTransform.x = worldTransform.x + 1; 
                        continue;
                    }
                    
                    // The index uses plain %, which assumes non-negative coordinates. The bounds
                    // check above guarantees that here.
                    LayerSprites sprite = m_sprites[yy % m_viewSize.y][xx % m_viewSize.x];
            
                    UpdateTileObject(xx, yy, sprite);
                    
                    sprite.position = worldTransform;
            
                    worldTransform.x = worldTransform.x + 1;
                }
        
                worldTransform.y = worldTransform.y + 1;
            }
    
            m_lastCamPos.x = newLowerLeftX;
            m_lastCamPos.y = newLowerLeftY;
        } //void MoveCamera()

		//Redraws every sprite in the visible range
        public void RefreshSprites()
        {
            int topY = pUpperRight.y;
            int topX = pUpperRight.x;
            
            for(int yy = pLowerLeft.y; yy <= topY; ++yy)
            {
                for(int xx = pLowerLeft.x; xx <= topX; ++xx)
                {
                    LayerSprites sprite = m_sprites[yy % m_viewSize.y][xx % m_viewSize.x];

                    UpdateTileObject(xx, yy, sprite);
                }
            }
        }
        
		public void SetScale(Vector3 scale)
		{
			for(var depthWise = 0;depthWise < m_sprites.Count; depthWise++)
			{
				for(var listWise = 0;listWise < m_sprites[depthWise].Count; listWise++)
				{
					var sprite = m_sprites[depthWise][listWise];
					sprite.scale = scale;
				}
			}
		}

		//Called from the level data when it has a change in a single tile
		public void SetSprite(int x, int y, int depth, uint tile, float rotation)
		{
			//Get the bounded cache tile placeholder
            Int2 spritePos;
            if(GetSpritePos(x, y, out spritePos))
			{
				LayerSprites sprites = m_sprites[spritePos.y][spritePos.x];

				LayerTile tileInfo = m_layer.GetTile(tile);
				
				if(tileInfo != null && tileInfo.sprite != null)
				{
					sprites.SetSprite(depth, tileInfo.sprite, rotation, tileInfo.opaque);
				}
				else
				{
					sprites.SetSprite(depth, null, 0, false);	
				}
			}
		}

		//Called from the level data when it has a change in a single tile
		public void SetOverlay(int x, int y, uint tile, float rotation, Color color)
		{
			//Get the bounded cache tile placeholder
            Int2 spritePos;
            if(GetSpritePos(x, y, out spritePos))
			{
				LayerSprites sprites = m_sprites[spritePos.y][spritePos.x];

				LayerTile tileInfo = m_layer.GetTile(tile);
				
				if(tileInfo != null && tileInfo.sprite != null)
				{
					sprites.SetOverlay(tileInfo.sprite, rotation, tileInfo.opaque, color);
				}
				else
				{
					sprites.SetOverlay(null, 0, false, Color.clear);	
				}
			}
		}

		public void AnimateTiles()
		{
		}

		// UpdateTileObject
		void UpdateTileObject(int x, int y, LayerSprites sprites)
		{
			m_layer.GetCells(x, y, ref m_getCache);

			//Iterate through the depths and update sprites at each level
			for(int depthWise = 0; depthWise < m_layer.mapDepth; depthWise++)
			{
				Sprite sprite = null;
				LayerTile tileInfo = m_layer.GetTile(m_getCache[depthWise].tile);

                if(tileInfo != null)
				{
					//If the tile is animated then use the current animation frame's tile,
					//falling back to the tile's own sprite on a missing frame tile
					var animData = m_layer.GetAnim(m_getCache[depthWise].tile);
					if(animData != null)
					{
						var animTileInfo = m_layer.GetTile(animData.tileInfoArray[animData.frame]);
						sprite = (animTileInfo != null) ? animTileInfo.sprite : tileInfo.sprite;
					}
					else
					{
						sprite = tileInfo.sprite;
					}
				}
	            
	            if(sprite != null)
				{
					sprites.SetSprite(depthWise, sprite, m_getCache[depthWise].rotation, tileInfo.opaque);
				}
				else
				{
					sprites.SetSprite(depthWise, null, 0, false);
				}
		    }
		}

		//Test a map position against the visible cache area
		private bool GetSpritePos(int x, int y, out Int2 spritePos)
		{
			if(x >= pLowerLeft.x && x <= pUpperRight.x &&
				y >= pLowerLeft.y && y <= pUpperRight.y)
			{
				spritePos.x = x % m_viewSize.x;
				spritePos.y = y % m_viewSize.y;

				return true;
			}

			//Get a default null
			spritePos.x = spritePos.y = 0;
			return false;
		}

    } //class LayerCamera
} //namespace SpriteTile

namespace SpriteTile
{
    //Represents the item at a specific layer with position...
    public struct MapItem
    {
        /// <summary>
        /// The low 11 bits hold rotation in fifths of a degree. 359.8 degrees times 5 gives 1799,
        /// which fits under 2047. The high 5 bits are kept untouched.
        /// </summary>
        const ushort ROTATIONBITS      = 2047;//0x07FF;
        const ushort ROTATIONBITSINVERSE = 63488;//0xF800;

		public short tile;
        public ushort info;

        public void Set(short tile, float rotation)
        {
            this.tile = tile;
            
            SetRotation(rotation);
        }
        
        public float GetRotation()
        {
            return ( info & ROTATIONBITS ) / 5.0f;
        }
        
        public void SetRotation(float rotation)
        {
			//Clear rotation bits, set rotation in properly scaled to clear bits
			info &= ROTATIONBITSINVERSE;
			// The angle is wrapped into 0 to 360 and truncated to a fifth of a degree. Example:
			// -90 becomes 270, stored as 1350.
			info |= (ushort)(Mathf.Repeat(rotation, 360.0f) * 5.0f);
        }

    } //struct MapItem

    //Used for saving and loading state of map, or network transmission of map data
    public struct MapElement
    {
        public Int2 position;
        public MapItem item;
        
        public MapElement(Int2 position, ref MapItem item)
        {
            this.position = position;
            this.item = item;
        }
    } //struct MapElement

} //namespace SpriteTile

namespace SpriteTile
{
	// Static Class to handle Sprite Based Tiles
	public class Tile
	{
		public const int FIXED_SET = 0;
		public const int TRIGGERNUMBER = 256;

		static TileCamera[] tileCameras;
		static SceneManager sceneManager = null;
		static float defaultScale = 1.0f;
		
		// Level
		public static TileLayer tileLayer;
		static LevelData s_loadedLevel = null;
		
		// Cache
		static bool spritesInitialized = false;
		static bool cameraInitialized = false;
		static List<List<MapData>> groupSets = null;

		// Animation
		static List<short> animatedTiles = new List<short>();
		static int tileAnimationCount = 0;

		// Materials
		public static Material defaultMaterial;
		public static Material opaqueMaterial;


		// MODIFIERS //


		public static void SetCamera(Camera[] cameras, int border)
		{
			// If we're resetting the camera, don't go all the way back to level origin
			bool updateCam = (cameraInitialized && tileCameras != null && tileLayer != null);

			if (cameras == null || cameras.Length < 1)
			{
				Debug.LogError("Tile.SetCamera: Cameras array must not be null");
				return;
			}

			for(int i = 0; i < cameras.Length; ++i)
			{
				if(cameras[i] == null)
				{
					Debug.LogError("Tile.SetCamera: Camera must not be null");
					return;
				}
			}

			// Allocate List
			tileCameras = new TileCamera[cameras.Length];

			// Create internal camera class
			string camName = string.Empty;
			// A single camera gets an empty name; with several, each is named by its index.
			for(int i = 0; i < tileCameras.Length; ++i)
			{
				if (tileCameras.Length > 1)
					camName = "Camera " + i;
				tileCameras[i] = new TileCamera(camName, cameras[i], border);
			}

			cameraInitialized = true;

			if (sceneManager != null)
				sceneManager.SetCamera(tileCameras);

			// Materials are created once; if the opaque material is missing this returns early and
			// the next call tries again.
			if(!spritesInitialized)
			{
				// Create graph selection material
				defaultMaterial = new Material(Shader.Find("Sprites/Default"));

				// Load opaque tile material
				opaqueMaterial = Resources.Load("DefaultNonTransparent") as Material;

				if (opaqueMaterial == null)
				{
					Debug.LogError("DefaultNonTransparent material not found in Resources");
					return;
				}

				spritesInitialized = true;
			}

			if (updateCam)
				UpdateCamera();
		}


		// MODIFIERS //
		static void UpdateCamera()
		{		
			CacheSprites(true, true);
			UpdateScreenSprites();
		}

		/// <summary>
		/// The scene manager is created lazily on first caching and given UpdateCamera as its
		/// callback, so it needs tileCameras to be set already.
		/// </summary>
		static bool CacheSprites(bool update, bool cameraChange)
		{
			// Create scene manager if necessary
			if (sceneManager == null)
			{
				// Create SceneManager if non-existent and initialize it with the first camera system
				sceneManager = (new GameObject("SpriteTileSceneManager")).AddComponent<SceneManager>();
				sceneManager.SetCamera(tileCameras, UpdateCamera);
			}

			bool changed = false;

			changed |= tileLayer.CacheSprites(update, cameraChange);

			return changed;
		}

		public static void ForceCameraUpdate()
		{
			sceneManager.ForceUpdate();
		}

		public static TileLayer GetLayer()
		{
			if (tileLayer == null)
			{
				Debug.LogError("GetLayer: Layer is out of bounds...must be >= 0 and < the number of layers (1)");
				return null;
			}
			return tileLayer;
		}

		/// <summary>
		/// Requires SetCamera first. Any loaded level is unloaded before the new one is built, and
		/// the steps run in order: build layer, cache sprites, place roles, draw, then force a
		/// camera update.
		/// </summary>
		public static TileStack LoadLevel(LevelData level)
		{
			if (level == null)
			{
				Debug.LogError("Level data null");
				return null;
			}
			if (level.tileStack == null)
			{
				Debug.LogError("Level stack null");
				return null;
			}
			if (level.tileStack.tileSet == null)
			{
				Debug.LogError("Level tile Set null");
				return null;
			}
			if (!cameraInitialized)
			{
				Debug.LogError("Level camera missing: call SetCamera first");
				return null;
			}

			// Setup static members
			TileStack levelStack;

			// Clear first, keeping the cameras that SetCamera gave
			if (s_loadedLevel != null)
			{
				TileCamera[] cameras = tileCameras;
				UnloadLevel();
				tileCameras = cameras;
				cameraInitialized = true;
			}

			// Get new level
			s_loadedLevel = level;

			// Initialize static tile components
			levelStack = InitializeLevel();

			// Fill member list (requires layers)
			CacheSprites(false, false);

			// Initialize role locations
			InitializeRoles(levelStack);

			// Update camera sprites on screen
			UpdateScreenSprites();

			// Force a camera update other wise we miss the 1st sprite update
			ForceCameraUpdate();

			return levelStack;
		}

		/// <summary>
		/// Negating offset after zeroing the container position leaves offset holding the opposite
		/// of its old value.
		/// </summary>
		static void ResetLayerContainers()
		{
			// Put Layer Containers back to level space if they are not in their default position
			if(tileLayer.offset != Vector3.zero)
			{
				tileLayer.container.position = Vector3.zero;
				tileLayer.offset = -tileLayer.offset;
			}

			// Slide the local position correctly to match the new layer container positions
			CacheSprites(true, false);
		}

		/// <summary>
		/// The map is the requested block count plus one edge block on each side, scaled by
		/// blockSize. For example, 3x2 blocks of size 8 give a 5x4 block map, which is 40x32 cells.
		/// </summary>
		static TileStack InitializeLevel()
		{
			// Request Size
			TileStack levelStack;

			// No map data, all edge
			if (s_loadedLevel.blockWidth == 0 || s_loadedLevel.blockHeight == 0)
			{
				levelStack = s_loadedLevel.tileStack;
			}
			// Fill edges
			else
			{
				// Borrow the loaded tile stack
				TileStack loadedStack = s_loadedLevel.tileStack;

				// Get block multiplier
				int blockSize = loadedStack.blockSize;

				// +1 for edge
				int mapWidth = s_loadedLevel.blockWidth + 2;
				int mapHeight = s_loadedLevel.blockHeight + 2;

				// Create a new tile stack
				levelStack = ScriptableObject.CreateInstance<TileStack>();
				// Name doesn't matter, this isn't official
				levelStack.InitializeStack(loadedStack, mapWidth * blockSize, mapHeight * blockSize);

				// Fill in the edge blocks
				for (int x = 1; x < mapWidth - 1; ++x)
				{
					IntRect tileRect;
					TileMap.Rotation tileRotation;

					// Generate top edge
					GetRandomEdge(out tileRect, out tileRotation);
					SetLevelBlock(x, 0, tileRotation, tileRect, levelStack);

					GetRandomEdge(out tileRect, out tileRotation);
					SetLevelBlock(x, mapHeight - 1, tileRotation, tileRect, levelStack);
				}

				for (int y = 1; y < mapHeight - 1; ++y)
				{
					IntRect tileRect;
					TileMap.Rotation tileRotation;

					// Generate left edge
					GetRandomEdge(out tileRect, out tileRotation);
					SetLevelBlock(0, y, tileRotation, tileRect, levelStack);

					// Generate inner blocks
					for (int x = 1; x < mapWidth - 1; ++x)
					{
						GetRandomTile(out tileRect, out tileRotation);
						SetLevelBlock(x, y, tileRotation, tileRect, levelStack);
					}

					// Generate right edge
					GetRandomEdge(out tileRect, out tileRotation);
					SetLevelBlock(mapWidth - 1, y, tileRotation, tileRect, levelStack);
				}
			}

			tileLayer = new TileLayer(levelStack, tileCameras, defaultScale, 0);

			return levelStack;
		}

		/// <summary>
		/// The source stack keeps its edge blocks as the last edgeTiles indices. Inner tiles come
		/// from [0, blockCount-edgeTiles) and edges from the remaining range, so edgeTiles must be
		/// below blockCount for this range to be non-empty.
		/// </summary>
		static void GetRandomTile(out IntRect tileRect, out TileMap.Rotation rotation)
		{
			TileStack loadedStack = s_loadedLevel.tileStack;
			int tileIndex = UnityEngine.Random.Range(0, loadedStack.blockCount - s_loadedLevel.edgeTiles);

			GetTileRect(tileIndex, out tileRect);
			rotation = GetRandomRotation();
		}

		static void GetRandomEdge(out IntRect edgeRect, out TileMap.Rotation rotation)
		{
			TileStack loadedStack = s_loadedLevel.tileStack;
			int tileIndex = UnityEngine.Random.Range(loadedStack.blockCount - s_loadedLevel.edgeTiles, loadedStack.blockCount);

			GetTileRect(tileIndex, out edgeRect);
			rotation = GetRandomRotation();
		}

		/// <summary>
		/// Indices run row-major across the source stack, blockWidth blocks per row. For example,
		/// with blockWidth 4 and blockSize 8, index 6 is block (2,1), which is rect (16,8,8,8).
		/// </summary>
		static void GetTileRect(int tileIndex, out IntRect tileRect)
		{
			TileStack loadedStack = s_loadedLevel.tileStack;
			int blockSize = loadedStack.blockSize;

			int tileIndexY = tileIndex / loadedStack.blockWidth;
			int tileIndexX = tileIndex - (tileIndexY * loadedStack.blockWidth);

			tileRect = new IntRect(tileIndexX * blockSize, tileIndexY * blockSize, blockSize, blockSize);
		}

		static TileMap.Rotation GetRandomRotation()
		{
			switch(UnityEngine.Random.Range(0, 4))
			{
				case 1: return TileMap.Rotation.ANGLE_90;
				case 2: return TileMap.Rotation.ANGLE_180;
				case 3: return TileMap.Rotation.ANGLE_270;
				default: return TileMap.Rotation.ANGLE_0;
			}
		}

		// Block from tile stack to level stack
		static void SetLevelBlock(int blockX, int blockY, TileMap.Rotation rotation, IntRect blockRect, TileStack levelStack)
		{
			TileStack loadedStack = s_loadedLevel.tileStack;
			int blockSize = loadedStack.blockSize;

			// The loop runs one step past submapCount so the roles map is copied with the same
			// rotation as the tile layers, keeping roles aligned with their tiles.
			for (int i = 0; i <= loadedStack.submapCount; ++i)
			{
				TileMap loadedMap;
				TileMap levelMap;
				if (i < loadedStack.submapCount)
				{
					loadedMap = loadedStack.GetSubmap(i);
					levelMap = levelStack.GetSubmap(i);
				}
				else
				{
					loadedMap = loadedStack.roles;
					levelMap = levelStack.roles;
				}
				
				// Copy tile block from original block to level block
				levelMap.CopyBlock(blockX * blockSize, blockY * blockSize, rotation, loadedMap, blockRect);
			}
		}

		/// <summary>
		/// Roles are created only inside an edgeCells-wide margin, so cells in the border ring
		/// never spawn roles.
		/// </summary>
		static void InitializeRoles(TileStack stack)
		{
			// Add roles
			if (stack.roleSet != null && stack.roles != null)
			{
				RoleSet roleSet = stack.roleSet;
				TileMap roleMap = stack.roles;

				// Look at edgeCells spaces from each side
				int edgeCells = s_loadedLevel.edgeCells;

				// If edgeCells is half the map size or more, the scan range is empty and no roles
				// are created.
				for (int y = edgeCells; y < roleMap.cellHeight - edgeCells; ++y)
				{
					for (int x = edgeCells; x < roleMap.cellWidth - edgeCells; ++x)
					{
						TileMap.Cell cell = roleMap.GetCell(x, y);

						// Get Role Base from tile
						RoleBase roleBase = roleSet.GetRoleBase(cell.tile);

						// If exists instantiate
						if (roleBase != null)
						{
							roleBase.CreateInstance(new RoleLocation(x, y, cell.rotation));
						}
					}
				}
			}
		}

		// CALL BEFORE THE TRANSFORM CONTAINERS ARE DESTROYED
		static void UninitializeRoles()
		{
			// Remove roles
			TileStack stack = s_loadedLevel.tileStack;
			if (stack.roleSet != null)
			{
				for (int i = 0; i < stack.roleSet.roleCount; ++i)
				{
					RoleBase roleBase = stack.roleSet.GetRoleBase((uint)i);

					if (roleBase != null)
					{
						// Kill off Destructors
						roleBase.DestroyInstances();
					}
				}
			}
		}

		/// <summary>
		/// This also clears the camera array and the camera flag, so SetCamera must be called again
		/// before the next LoadLevel.
		/// </summary>
		public static void UnloadLevel()
		{
			if (s_loadedLevel != null)
			{
				// Remove roles
				UninitializeRoles();

				// Destroy remaining thing instances
				Dungeon.Thing.DestroyThings();

				// Render memory free to layers
				if (tileLayer.container != null)
				{
					tileLayer.container.Release();
					tileLayer.container = null;
				}

				tileLayer = null;

				// Reset Level Data
				Resources.UnloadUnusedAssets();
				tileCameras = null;
				s_loadedLevel = null;
				cameraInitialized = false;
				groupSets = null;

				// Save memory
				animatedTiles.Clear();
				tileAnimationCount = 0;
			}
		}

		static void UpdateScreenSprites()
		{
			tileLayer.RefreshSprites(0, tileCameras.Length);
		}


		// BULK ACTIONS //

		public static void EraseLevel()
		{
			if (s_loadedLevel == null)
			{
				Debug.LogError("No level exists");
				return;
			}

			// Clear all tile layer
			tileLayer.ClearMap();
		}


		// TILE FUNCTIONS //
		
		// Delete a tile
		public static void DeleteTile(QuareVia.Int2 p, int layer)
		{
			// max tile number
			SetTile(p, layer, TileData.TILE_EMPTY, 0);
		}

		// Set a tile
		public static void SetTile(QuareVia.Int2 p, int depth, uint tile, float rotation)
		{
			tileLayer.SetCell(p.x, p.y, depth, tile, rotation);
		}


		// TILE BLOCK FUNCTIONS //

		// Delete a block
		public static void DeleteTileBlock(Int2 p1, Int2 p2, int layer)
		{
			// max tile number
			SetTileBlock(p1, p2, layer, TileData.TILE_EMPTY, 0);
		}

		// Set all the tiles in a block
		public static void SetTileBlock(Int2 p1, Int2 p2, int depth, uint tile, float rotation)
		{
			Int2 thisP1, thisP2;
			OrderP1P2(out thisP1, out thisP2, p1, p2, tileLayer.mapSize);

			tileLayer.SetCellBlock(thisP1, thisP2, depth, tile, rotation);
		}

		// Both map points are clamped to the map sz
		static void OrderP1P2(out Int2 thisP1, out Int2 thisP2, Int2 p1, Int2 p2, Int2 mapSize)
		{
			thisP1 = new Int2(Mathf.Max(0, p1.x < p2.x ? p1.x : p2.x), Mathf.Max(0, p1.y < p2.y ? p1.y : p2.y));
			thisP2 = new Int2(Mathf.Min(mapSize.x - 1, p1.x < p2.x ? p2.x : p1.x), Mathf.Min(mapSize.y - 1, p1.y < p2.y ? p2.y : p1.y));
		}


		// Get Tile
		// Copies the data in the map cells
		public static bool GetMapCells(int x, int y, ref TileMap.Cell[] cells)
		{
			return tileLayer.GetCells(x, y, ref cells);
		}

		public static UInt16 GetColliders(Int2 p)
		{
			return tileLayer.GetColliders(p.x, p.y);
		}

		public static void SetCollider(Int2 p, int depth, bool collider)
		{
			tileLayer.SetCollider(p.x, p.y, depth, collider);
		}

		public static void SetColliderBlock(QuareVia.Int2 p1, QuareVia.Int2 p2, int depth, bool collider)
		{
			Int2 thisP1, thisP2;
			OrderP1P2(out thisP1, out thisP2, p1, p2, tileLayer.mapSize);

			tileLayer.SetColliderBlock(thisP1, thisP2, depth, collider);
		}

		public static QuareVia.Int2 GetMapSize()
		{
			return tileLayer.mapSize;
		}


		// LAYER FUNCTIONS //

		public static int GetNumberOfLayers()
		{
			int ret = 0;

			if (tileLayer != null)
				ret = 1;

			return ret;
		}

		public static void SetLayerActive(bool active)
		{
			tileLayer.container.active = active;
		}

		// CONVENIENCE FUNCTIONS //

		// Get the map position of a world position
		public static QuareVia.Int2 GetMapPosition(Vector2 p)
		{
			// Rounding means a world point maps to the nearest cell center, so a cell covers plus
			// or minus 0.5 around its integer position.
			return new QuareVia.Int2((int)Mathf.Round(p.x - tileLayer.offset.x), (int)Mathf.Round(p.y - tileLayer.offset.y));
		}

		public static Vector3 GetWorldPosition(Int2 p)
		{
			return new Vector3(p.x + tileLayer.offset.x, p.y + tileLayer.offset.y, 0f);
		}

		// Get the map position of a screen position
		public static bool ScreenToMapPosition(Vector2 p, out Int2 mapPos, int camNumber)
		{
			if(camNumber < 0 || camNumber >= tileCameras.Length)
			{
				Debug.LogError("Tile.ScreenToMapPosition: camNumber " + camNumber + " out of range");
				mapPos = QuareVia.Int2.ZERO;
				return false;
			}

			TileCamera tileCamera = tileCameras[camNumber];
			if (tileCamera == null)
			{
				Debug.LogError("Camera not set up");
				mapPos = QuareVia.Int2.ZERO;
				return false;
			}

			// The camera's own z is passed as the depth, so the result depends on the projection
			// in use.
			mapPos = GetMapPosition(tileCamera.cam.ScreenToWorldPoint(new Vector3(p.x, p.y, tileCamera.camTransform.position.z)));

			// mapPos is still written when the point is off the map; the return value alone says
			// whether it is valid.
			if (mapPos.x < 0 || mapPos.y < 0 || mapPos.x >= tileLayer.mapSize.x || mapPos.y >= tileLayer.mapSize.y)
				return false;
			return true;
		}
	}
}
