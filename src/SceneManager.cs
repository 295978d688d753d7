/*
 * Keeps sprite tile layers in step with the scene cameras, runs an optional per-frame animation
 * callback and caches instantiated tile sets. `Awake` destroys any instance that finds another one
 * already present, and keeps the remaining one across scene loads. `SetCamera` records each
 * camera's position and orthographic size. Each frame, `LateUpdate` compares the cameras against
 * those snapshots: it calls the camera callback when the screen or orthographic size changes and
 * sends position changes to the tile layer.
 */
using UnityEngine;

// In charge of animations and cameras.

public class SceneManager : MonoBehaviour
{
	public delegate void	AnimationFunction( float deltaTime );
	public delegate void	CameraUpdateFunction();

	static System.Collections.Generic.Dictionary<FunTileCore.TileSet, SpriteTile.LayerTile[]>	s_drawSets = new System.Collections.Generic.Dictionary<FunTileCore.TileSet, SpriteTile.LayerTile[]>();
	/// <summary>
	/// Cached per tile set, so later calls return the same array. Tiles whose sprite is missing
	/// stay null in the array. If no sprite is present, null is returned and nothing is cached, so
	/// a later call tries again. Each sprite is copied with `Object.Instantiate`.
	/// </summary>
	public static SpriteTile.LayerTile[]	InstantiateDrawSet( FunTileCore.TileSet tileSet )
	{
		if ( tileSet == null )
		{
			Debug.LogError( "Draw tile set null" );
			return null;
		}
		if ( s_drawSets.ContainsKey( tileSet ) )
			return s_drawSets[ tileSet ];
		SpriteTile.LayerTile[] tileList = new SpriteTile.LayerTile[ tileSet.tileCount ];
		int goodCount = 0;
		for ( int xI = 0; xI < tileSet.tileCount; xI++ )
		{
			FunTileCore.TileSet.Tile tileData = tileSet.GetTileData( xI );
			if ( !tileData.sprite )
				Debug.LogWarning( "Sprite "+xI+" is missing" );
			else
			{
				SpriteTile.LayerTile drawTile = new SpriteTile.LayerTile();
				drawTile.sprite = Object.Instantiate( tileData.sprite );
				drawTile.opaque = tileData.useNonTransparent;
				drawTile.collider = tileData.useCollider;
				tileList[ xI ] = drawTile;
				goodCount++;
			}
		}
		if ( goodCount < 1 )
		{
			Debug.LogError( "Draw tile set is empty" );
			return null;
		}
		s_drawSets[ tileSet ] = tileList;
		return tileList;
	}

	void Awake()
	{
		var objs = Object.FindObjectsOfType(typeof(SceneManager));

		if (objs.Length > 1)
		{
			Destroy(this.gameObject);
			return;
		}

		DontDestroyOnLoad(this.gameObject);
		previousScreenSize = new QuareVia.Int2( Screen.width, Screen.height );
	}

	public void SetCamera( SpriteTile.TileCamera[] tileCams, CameraUpdateFunction cameraUpdateFunction )
	{
		this.cameraUpdateFunction = cameraUpdateFunction;
		SetCamera( tileCams );
	}

	public void SetCamera( SpriteTile.TileCamera[] tileCams )
	{
		cams = tileCams;
		// These arrays are indexed in step with `cams`. The same index is passed to the tile layer
		// as the camera number.
		previousPos = new Vector3[ tileCams.Length ];
		isOrthographic = new bool[ tileCams.Length ];
		previousOrthoSize = new float[ tileCams.Length ];
		for ( int xI = 0; xI < tileCams.Length; xI++ )
		{
			previousPos[ xI ] = cams[ xI ].camTransform.position;
			isOrthographic[ xI ] = cams[ xI ].cam.orthographic;
			previousOrthoSize[ xI ] = cams[ xI ].cam.orthographicSize;
		}
	}

	public void SetAnimation( bool animate )
	{
		doAnimation = animate;
	}

	private void LateUpdate()
	{
		if ( cams == null )
			return;
		// Because we need our tilemaps to update first before physics
		// in order to work, we'll do our normal camera update code here
		for ( int xI = 0; xI < cams.Length; xI++ )
		{
			if ( cams[ xI ].camTransform == null )
				return;
			// check if screen size changes
			if ( Screen.width != previousScreenSize.x || Screen.height != previousScreenSize.y )
			{
				previousScreenSize.x = Screen.width;
				previousScreenSize.y = Screen.height;
				if ( cameraUpdateFunction != null )
					cameraUpdateFunction();
			}
			// check if orthoSize changes
			else if ( isOrthographic[ xI ] && cams[ xI ].cam.orthographicSize != previousOrthoSize[ xI ] ) 
			{
				previousOrthoSize[ xI ] = cams[ xI ].cam.orthographicSize;
				if ( cameraUpdateFunction != null )
					cameraUpdateFunction();
			}
			// Only translate if the camera has moved, otherwise it's silly
			cams[ xI ].camTransform.eulerAngles = Vector3.zero;
			// Example: a camera moving from (0,0,-10) to (1.5,0,-10) sends (1.5,0,0) for its
			// index, and then the snapshot takes the new position.
			if ( cams[ xI ].camTransform.position != previousPos[ xI ] )
			{
				MoveTileCamera( cams[ xI ].camTransform.position - previousPos[ xI ], xI );
				previousPos[ xI ] = cams[ xI ].camTransform.position;
			}
		}
		if ( doAnimation && animationFunction != null )
			animationFunction( Time.deltaTime );
	}

	/// <summary>
	/// Pushes the current offset even when it is zero, and resets the snapshot. `SetCamera` must
	/// have been called first.
	/// </summary>
	public void ForceUpdate()
	{
		if ( cams == null )
			return;
		// Force the camera to update the tilemaps
		for ( int xI = 0; xI < cams.Length; xI++ )
		{
			if ( cams[ xI ] == null )
				return;
			MoveTileCamera( cams[ xI ].camTransform.position - previousPos[ xI ], xI );
			previousPos[ xI ] = cams[ xI ].camTransform.position;
		}
	}

	void MoveTileCamera( Vector3 translation, int camNumber )
	{
		// `camNumber` is the index into the array given to `SetCamera`.
		SpriteTile.Tile.tileLayer.MoveCamera( camNumber, translation );
	}

	SpriteTile.TileCamera[]	cams;
	Vector3[]		previousPos;
	CameraUpdateFunction	cameraUpdateFunction;
	AnimationFunction	animationFunction;
	QuareVia.Int2		previousScreenSize;
	bool[]			isOrthographic;
	float[]			previousOrthoSize;
	bool			doAnimation;
}
