using System;
using System.Collections.Generic;
using UnityEngine;
using QuareVia;
using FunTileCore;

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
			bool updateCam = (cameraInitialized && tileCameras != null);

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
			string magicString = string.Empty;
			// A single camera gets an empty name; with several, each is named by its index.
			for(int i = 0; i < tileCameras.Length; ++i)
			{
				if (tileCameras.Length > 1)
					magicString = "Camera " + i;
				tileCameras[i] = new TileCamera(magicString, cameras[i], border);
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
			TileStack tile = null;

			// Clear first
			if (s_loadedLevel != null)
				UnloadLevel();

			// Get new level
			s_loadedLevel = level;

			// Initialize static tile components
			tile = InitializeLevel();

			// Fill member list (requires layers)
			CacheSprites(false, false);

			// Initialize role locations
			InitializeRoles(tile);

			// Update camera sprites on screen
			UpdateScreenSprites();

			// Force a camera update other wise we miss the 1st sprite update
			ForceCameraUpdate();

			return tile;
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
			TileStack t = null;

			// No map data, all edge
			if (s_loadedLevel.blockWidth == 0 || s_loadedLevel.blockHeight == 0)
			{
				t = s_loadedLevel.tileStack;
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
				t = ScriptableObject.CreateInstance<TileStack>();
				// Name doesn't matter, this isn't official
				t.InitializeStack(loadedStack, mapWidth * blockSize, mapHeight * blockSize);

				// Fill in the edge blocks
				for (int x = 1; x < mapWidth - 1; ++x)
				{
					IntRect tileRect;
					TileMap.Rotation tileRotation;

					// Generate top edge
					GetRandomEdge(out tileRect, out tileRotation);
					SetLevelBlock(x, 0, tileRotation, tileRect, t);

					GetRandomEdge(out tileRect, out tileRotation);
					SetLevelBlock(x, mapHeight - 1, tileRotation, tileRect, t);
				}

				for (int y = 1; y < mapHeight - 1; ++y)
				{
					IntRect tileRect;
					TileMap.Rotation tileRotation;

					// Generate left edge
					GetRandomEdge(out tileRect, out tileRotation);
					SetLevelBlock(0, y, tileRotation, tileRect, t);

					// Generate inner blocks
					for (int x = 1; x < mapWidth - 1; ++x)
					{
						GetRandomTile(out tileRect, out tileRotation);
						SetLevelBlock(x, y, tileRotation, tileRect, t);
					}

					// Generate right edge
					GetRandomEdge(out tileRect, out tileRotation);
					SetLevelBlock(mapWidth - 1, y, tileRotation, tileRect, t);
				}
			}

			tileLayer = new TileLayer(t, tileCameras, defaultScale, 0);

			return t;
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
			SetTile(p, layer, 2047, 0);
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
			SetTileBlock(p1, p2, layer, 2047, 0);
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
