/*
 * Stores a rectangular tile map as a flat row-major array of MapItem cells, where cell (x, y) sits
 * at index x + y * mapSize.x. Accessors read and write single cells, tile indices and rotations.
 * Block methods fill, copy, paste, rotate or flip rectangles of cells. A tile below zero is
 * treated as empty, and -1 is what clearing writes. Single-cell methods do no bounds checking.
 */
using System;
using UnityEngine;
using QuareVia;

namespace SpriteTile
{
    public class MapData
    {
        public const int missingTile = -3;
        public const int tempTile = -99;

        public Int2 mapSize;
        public MapItem[] data;

    // Constructor ---------------------------------

        public MapData( Int2 size, bool clear )
        {
            InitializeMap( size, clear );
        }

    // Size ---------------------------------

        public int tileSize
        {
            get { return mapSize.x * mapSize.y; }
        }

    // Interface ---------------------------------

        public void InitializeMap( Int2 size, bool clear )
        {
            // Dimensions below 1 are raised to 1, so a requested 0 x 5 map becomes 1 x 5 and the
            // array is never empty.
            if ( size.x < 1 )
                size.x = 1;
            if ( size.y < 1 )
                size.y = 1;

            mapSize = size;
            data = new MapItem[ tileSize ];

            // Without clear, cells keep MapItem's default values; with clear, every tile becomes
            // -1.
            if ( clear )
            {
                for ( int i = 0 ; i < tileSize ; ++i )
                {
                    data[i].tile = -1;
                }
            }
        }

    // Item ---------------------------------

        public MapItem GetMapItem( Int2 p )
        {
            // An x past the row end is not caught and lands in a later row: (5, 0) on a 4-wide map
            // reads cell (1, 1).
            return data[ p.x + p.y * mapSize.x ];
        }

        public MapItem GetMapItem( int x, int y )
        {
            return data[ x + y * mapSize.x ];
        }

        public MapElement GetMapElement( Int2 p )
        {
            return new MapElement( p, ref data[ p.x + p.y * mapSize.x ] );
        }

        public void SetMapElement( ref MapElement b )
        {
            data[ b.position.x + b.position.y * mapSize.x ] = b.item;
        }

    // Tile ---------------------------------

        public short GetTile( int x, int y ) 
        {
            return data[ x + y * mapSize.x ].tile;
        }

        public short GetTile( Int2 p ) 
        {
            return data[ p.x + p.y * mapSize.x ].tile;
        }

        public void SetTile( Int2 p, short t ) 
        {
            int index = p.x + p.y * mapSize.x;
            data[ index ].tile = t;
        }

        public void SetTile( Int2 p, short t, float rotation ) 
        {
            int index = p.x + p.y * mapSize.x;
            data[ index ].Set( t, rotation );
        }

        public void SetTileBlock( Int2 p1, Int2 p2, short t )
        {
            // Both corners are clamped into the map and the range is inclusive; if p1 is beyond p2
            // on an axis, no cells change.
            Clamp( ref p1, ref p2 );

            for ( int y = p1.y; y <= p2.y; ++y )
            {
                for ( int x = p1.x; x <= p2.x; ++x )
                {
                    data[ x + y * mapSize.x ].tile = t;
                }
            }
        }

        public void SetTileBlock( Int2 p1, Int2 p2, short t, float rotation )
        {
            Clamp( ref p1, ref p2 );

            for ( int y = p1.y; y <= p2.y; ++y )
            {
                for ( int x = p1.x; x <= p2.x; ++x )
                {
                    int index = x + y * mapSize.x;
                    data[ index ].Set( t, rotation );
                }
            }
        }

        /// <summary>
        /// Source corners are used unclamped, while destination cells outside dest are skipped:
        /// with destPos.x = -2 and source columns 0..4, columns 0 and 1 are dropped and column 2
        /// lands in dest column 0.
        /// </summary>
        public void CopyBlockTo( Int2 p1, Int2 p2, MapData dest, Int2 destPos, bool skipEmpties, bool delete )
        {
            int dy = destPos.y-1;
            for ( int sy = p1.y; sy <= p2.y; ++sy )
            {
                if ( ++dy < 0 )
                    continue;
                if ( dy >= dest.mapSize.y )
                    break;

                int dx = destPos.x-1;
                for ( int sx = p1.x; sx <= p2.x; ++sx )
                {
                    if ( ++dx < 0 )
                        continue;
                    if ( dx >= dest.mapSize.x )
                        break;

                    int sindex = sx + sy * mapSize.x;
                    int dindex = dx + dy * dest.mapSize.x;

                    // The empty test reads the source even in delete mode, so with skipEmpties
                    // only cells under non-empty source cells are cleared.
                    if ( skipEmpties && data[ sindex ].tile < 0 )
                        continue;

                    if ( !delete )
                        dest.data[ dindex ] = data[ sindex ];
                    else
                        dest.data[ dindex ].Set( -1, 0f );
                    
                }
            }
        }

        /// <summary>
        /// Returns a new map with width and height swapped and adds 90 (left) or -90 (right) to
        /// each cell's rotation. Left sends (x, y) to (y, mapSize.x-1-x), and right sends it to
        /// (mapSize.y-1-y, x). On a 3 x 2 map, left moves (2, 0) to (0, 0) and right moves (0, 0)
        /// to (1, 0).
        /// </summary>
        public MapData GetRotated( bool left )
        {
            float rotation = left ? 90 : -90;

            var rotated = new MapData( new Int2( mapSize.y, mapSize.x ), false );

            int tx = left ? 0 : rotated.mapSize.x-1;
            int txStep = left ? 1 : -1;
            for ( int y = 0; y < mapSize.y; ++y )
            {
                int sxx = left ? rotated.mapSize.y-1 : 0;
                int sxxStep = left ? -1 : 1;

                for ( int x = 0; x < mapSize.x; ++x )
                {
                    int sindex = x + y * mapSize.x;
                    int dindex = tx + sxx * rotated.mapSize.x;

                    MapItem tile = data[ sindex ];
                    rotated.data[ dindex ].Set( tile.tile, tile.GetRotation() + rotation );

                    sxx += sxxStep;
                }
                
                tx += txStep;
            }

            return rotated;
        }

        public float GetRotation( Int2 p )
        {
            return GetRotation( p.x, p.y );
        }

        public float GetRotation( int x, int y )
        {
            return data[ x + y * mapSize.x ].GetRotation();
        }

        public void SetRotation( Int2 p, float rotation )
        {
            SetRotation( p.x, p.y, rotation );
        }

        public void SetRotation( int x, int y, float rotation )
        {
            data[ x + y * mapSize.x ].SetRotation( rotation );
        }

        public void SetRotationBlock( Int2 p1, Int2 p2, float rotation )
        {
            Clamp( ref p1, ref p2 );

            for ( int y = p1.y; y <= p2.y; ++y )
            {
                for ( int x = p1.x; x <= p2.x; ++x )
                {
                    data[ x + y * mapSize.x ].SetRotation( rotation );
                }
            }
        }

        public MapData GetBlock( Int2 p1, Int2 p2 )
        {
            // Corners are not clamped and p2 is inclusive, so (1, 1) to (3, 2) gives a 3 x 2
            // block, copied one row at a time.
            MapData block = new MapData( p2 - p1 + Int2.ONE, false );
            int id = 0;
            for ( int y = p1.y; y <= p2.y; ++y )
            {
                int index1 = p1.x + y * mapSize.x;
                int index2 = (id++) * block.mapSize.x;
                Array.Copy( data, index1, block.data, index2, block.mapSize.x );
            }

            return block;
        }

        /// <summary>
        /// Pastes all of mapData with its top-left at p, without clamping; a block wider than the
        /// rest of the row runs on into the next row.
        /// </summary>
        public void SetBlock( Int2 p, MapData mapData )
        {
            int p2ey = p.y + mapData.mapSize.y;
            int id = 0;
            for ( int y = p.y; y < p2ey; ++y )
            {
                int index1 = p.x + y * mapSize.x;
                int index2 = (id++) * mapData.mapSize.x;
                Array.Copy( mapData.data, index2, data, index1, mapData.mapSize.x );
            }
        }

        /// <summary>
        /// Removes one tile index and renumbers the rest so the indices stay contiguous. Removing 3
        /// turns 3 into -1, turns 5 into 4 and leaves 2 alone. Returns true if any cell changed,
        /// including cells that were only renumbered.
        /// </summary>
        public bool RemoveTile( short tile )
        {
            bool deleted = false;
            int cellCount = data.Length;
            for ( int i = 0; i < cellCount; ++i )
            {
                if ( data[ i ].tile == tile )
                {
                    data[ i ].tile = -1;
                    deleted = true;
                }
                else if ( data[ i ].tile > tile )
                {
                    data[ i ].tile--;
                    deleted = true;
                }
            }

            return deleted;
        }

        public void DeleteSpriteSetTiles()
        {
            int cellCount = data.Length;
            for ( int i = 0; i < cellCount; ++i )
            {
                data[ i ].tile = -1;
            }
        }

        /// <summary>
        /// Each corner is clamped on its own and the two are not put in order, so the fill loops
        /// run zero times when p1 exceeds p2.
        /// </summary>
        public void Clamp( ref Int2 p1, ref Int2 p2 )
        {
            p1.x = Mathf.Clamp( p1.x, 0, mapSize.x-1 );
            p1.y = Mathf.Clamp( p1.y, 0, mapSize.y-1 );
            
            p2.x = Mathf.Clamp( p2.x, 0, mapSize.x-1 );
            p2.y = Mathf.Clamp( p2.y, 0, mapSize.y-1 );
        }

        /// <summary>
        /// Flips the map vertically, so on a 3-row map rows 0, 1, 2 become rows 2, 1, 0; rotations
        /// are copied unchanged.
        /// </summary>
        public void Invert()
        {
            var val = new MapItem[ data.Length ];

            int j = data.Length - mapSize.x;
            for ( int i = 0; i < data.Length; i += mapSize.x, j -= mapSize.x )
            {
                Array.Copy( data, i, val, j, mapSize.x );
            }

            // Copying through a separate array keeps rows that are still to be read from being
            // overwritten.
            Array.Copy( val, data, data.Length );
        }
    }
}
