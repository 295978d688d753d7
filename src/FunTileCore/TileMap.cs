/*
 * Stores a rectangular grid of cells as one ushort per cell in row-major order, with index x + y *
 * width, each packing a tile id and a rotation. The nested Bits struct does all the packing and
 * unpacking, and Cell is the unpacked form returned to callers. Single-cell getters and setters
 * bounds-check, log an error on bad input and go through Bits. Block setters clamp their rectangle
 * to the map and walk it row by row. GetRotated and GetBlock return new maps, SetBlock and
 * CopyBlock paste into this map after checking that the target fits, and Resize swaps in a new
 * array. Width and height are never below 1.
 */
using UnityEngine;
using System;
using QuareVia;

namespace FunTileCore
{
  using IntRect = QuareVia.IntRect;

  [Serializable]
  public class TileMap
  {

    [SerializeField]
    private string m_name;  
    [SerializeField]
    private int m_width;
    [SerializeField]
    private int m_height;
    /// <summary>
    /// Holds width * height packed cells; it is hidden from the Inspector but still serialized.
    /// </summary>
    [HideInInspector][SerializeField]
    private ushort[] m_map;

    //
    // Read-only data
    //

    public string    name           {get{return m_name;}}
    public int       cellWidth      {get{return m_width;}}
    public int       cellHeight     {get{return m_height;}}
    public int       cellCount      {get{return m_width * m_height;}}

    //
    // Initialization
    //

    public TileMap(string name, int width, int height, BoolReset clear)
    {
      InitializeMap(name, width, height, clear);
    }
    
    public void InitializeMap(string name, int width, int height, BoolReset clear)
    {
      // Sizes are clamped to at least 1, so the array is never empty.
      m_name = name != null ? name : string.Empty;
      m_width = Mathf.Max(width, 1);
      m_height = Mathf.Max(height, 1);
      m_map = new ushort[cellCount];
      if (clear == BoolReset.RESET)
      {
        // With RESET every cell holds TILE_EMPTY at rotation 0. Otherwise the new array stays all
        // zero bits, which reads as tile 0 at rotation 0.
        ushort empty = Bits.SetCell(TileData.TILE_EMPTY, 0f);
        for (int i = 0; i < cellCount; i++)
        {
          m_map[i] = empty;
        }
      }
    }

    //
    // Cell bits
    //

    public struct Bits
    {
    
      private ushort m_bits;

      public Bits(ushort bits)
      {
        m_bits = bits;
      }

      /// <summary>
      /// Packs the tile and rotation immediately, so the rotation is rounded to the nearest step
      /// when the struct is built.
      /// </summary>
      public Bits(uint tile, float rotation)
      {
        m_bits = SetCell(tile, rotation);
      }

      public Cell cell       {get{return GetCell(m_bits);}}
      public uint tile       {get{return GetTile(m_bits);}}
      public float rotation  {get{return GetRotation(m_bits);}}

      /// <summary>
      /// Splits a packed value: for example, bits 18439 give tile 18439 &amp; 2047 = 7 and rotation
      /// (18439 &gt;&gt; 11) * 11.25 = 9 * 11.25 = 101.25.
      /// </summary>
      public static Cell GetCell(ushort bits)
      {
        return new Cell((uint)(bits & TileData.TILE_NUMBER_MASK), ((bits >> TileData.ROTATION_SHIFT) * TileData.ROTATION_STEP));
      }
      
      public static uint GetTile(ushort bits)
      {
        return (uint)(bits & TileData.TILE_NUMBER_MASK);
      }
      
      public static float GetRotation(ushort bits)
      {
        return ((bits >> TileData.ROTATION_SHIFT) * TileData.ROTATION_STEP);
      }
      
      /// <summary>
      /// Half a step of bias rounds to the nearest step before the truncating cast. For example,
      /// rotation 100 gives (100 + 5.625) / 11.25 = 9.39, so 9 steps, stored as 9 &lt;&lt; 11 =
      /// 18432 plus the tile and read back as 101.25. Tiles wider than 11 bits are masked.
      /// </summary>
      public static ushort SetCell(uint tile, float rotation)
      {
        float bias = ((rotation < 0 ? -TileData.ROTATION_STEP : TileData.ROTATION_STEP) * 0.5f);
        ushort rotationBits = (ushort)((rotation + bias) / TileData.ROTATION_STEP);
        return (ushort)((rotationBits << TileData.ROTATION_SHIFT) + (tile & TileData.TILE_NUMBER_MASK));
      }
      
      /// <summary>
      /// Keeps the top rotation bits and replaces only the tile field.
      /// </summary>
      public static ushort SetTile(ushort bits, uint tile)
      {
        return (ushort)((bits & TileData.ROTATION_MASK) + (tile & TileData.TILE_NUMBER_MASK));
      }

      /// <summary>
      /// Uses the same rounding as SetCell, but keeps the existing tile bits.
      /// </summary>
      public static ushort SetRotation(ushort bits, float rotation)
      {
        float bias = ((rotation < 0 ? -TileData.ROTATION_STEP : TileData.ROTATION_STEP) * 0.5f);
        ushort rotationBits = (ushort)((rotation + bias) / TileData.ROTATION_STEP);
        return (ushort)((rotationBits << TileData.ROTATION_SHIFT) + (bits & TileData.TILE_NUMBER_MASK));
      }

    }

    //
    // Cell interface
    //

    public struct Cell
    {
      
      private uint m_tile;
      private float m_rotation;
      
      //
      // Initialization
      //

      public Cell(uint tile, float rotation)
      {
        m_tile = tile;
        m_rotation = rotation;
      }

      //
      // Read-only data
      //

      public uint    tile        {get{return m_tile;}}
      public float   rotation    {get{return m_rotation;}}
      public string  tileDisplay {get{return tile == TileData.TILE_EMPTY ? "<none>" : (tile <= TileData.TILE_MAXIMUM ? tile.ToString() : "<inv>");}}
      public string  rotationDisplay  {get{return rotation.ToString("f2");}}

    }

    /// <summary>
    /// Used by SetBlock: SET copies source cells as they are, while SKIP leaves destination cells
    /// untouched wherever the source cell is TILE_EMPTY.
    /// </summary>
    public enum Empties
    {
      SKIP,
      SET
    }

    public enum Rotate
    {
      LEFT,
      RIGHT
    }

    /// <summary>
    /// Used by CopyBlock as a quarter-turn count for rotating a pasted block.
    /// </summary>
    public enum Rotation
    {
      ANGLE_0,
      ANGLE_90,
      ANGLE_180,
      ANGLE_270
    }

    //
    // Get map data at indexed position
    //

    public Bits GetBits(int index)
    {
      // A bad index logs an error and yields an empty cell at rotation 0 instead of throwing.
      if (index >= 0 && index < cellCount)
      {
        return new Bits(m_map[index]);
      }
      Debug.LogError("Get bits position invalid");
      return new Bits(TileData.TILE_EMPTY, 0f);
    }

    //
    // Get map data at xy-position
    //

    public Cell GetCell(int x, int y)
    {
      // Out-of-range coordinates return an empty cell at rotation 0; GetTile and GetRotation below
      // fall back the same way.
      if (x >= 0 && x < m_width && y >= 0 && y < m_height)
      {
        return Bits.GetCell(m_map[x + (y * m_width)]);
      }
      Debug.LogError("Get cell position invalid");
      return new Cell(TileData.TILE_EMPTY, 0f);
    }
    
    public uint GetTile(int x, int y)
    {
      if (x >= 0 && x < m_width && y >= 0 && y < m_height)
      {
        return Bits.GetTile(m_map[x + (y * m_width)]);
      }
      Debug.LogError("Get tile position invalid");
      return TileData.TILE_EMPTY;
    }
    
    public float GetRotation(int x, int y)
    {
      if (x >= 0 && x < m_width && y >= 0 && y < m_height)
      {
        return Bits.GetRotation(m_map[x + (y * m_width)]);
      }
      Debug.LogError("Get rotation position invalid");
      return 0;
    }

    //
    // Set map data at xy-position without alteration to others
    //

    public void SetCell(int x, int y, uint tile, float rotation)
    {
      if (x >= 0 && x < m_width && y >= 0 && y < m_height)
      {
        // Ids above TILE_EMPTY are replaced by TILE_EMPTY, while TILE_INVALID passes through
        // unchanged.
        if (tile > TileData.TILE_EMPTY)
        {
          Debug.LogError("Set tile index invalid: " + tile);
          tile = TileData.TILE_EMPTY;
        }
        // Mathf.Repeat wraps the angle into the 0 to 360 range before packing; for example, 370
        // becomes 10.
        rotation = Mathf.Repeat(rotation, 360f);
        m_map[x + (y * m_width)] = Bits.SetCell(tile, rotation);
        return;
      }
      Debug.LogError("Set cell position invalid");
    }

    //
    // Set map data at xy-position maintaining the other, by flag
    //

    public void SetTile(int x, int y, uint tile)
    {
      if (x >= 0 && x < m_width && y >= 0 && y < m_height)
      {
        if (tile > TileData.TILE_EMPTY)
        {
          Debug.LogError("Set tile index invalid: " + tile);
          tile = TileData.TILE_EMPTY;
        }
        // Reads the existing bits first so that Bits.SetTile can keep the cell's rotation.
        int i = x + (y * m_width);
        ushort bits = m_map[i];
        m_map[i] = Bits.SetTile(bits, tile);
        return;
      }
      Debug.LogError("Set tile position invalid");
    }

    public void SetRotation(int x, int y, float rotation)
    {
      if (x >= 0 && x < m_width && y >= 0 && y < m_height)
      {
        rotation = Mathf.Repeat(rotation, 360f);
        int i = x + (y * m_width);
        ushort bits = m_map[i];
        m_map[i] = Bits.SetRotation(bits, rotation);
        return;
      }
      Debug.LogError("Set rotation position invalid");
    }

    //
    // Set map data in block without alteration to others
    //

    public void SetBlockCell(int x1, int y1, int x2, int y2, uint tile, float rotation)
    {
      if (tile > TileData.TILE_EMPTY)
      {
        Debug.LogError("Set tile index invalid: " + tile);
        tile = TileData.TILE_EMPTY;
      }
      rotation = Mathf.Repeat(rotation, 360f);
      // The rectangle built from the two corners is clamped to the map by ClampPositive; the loops
      // then walk it row by row, with srcDown holding the index of the current row's first cell.
      IntRect r = IntRect.OrderMinMax(x1, y1, x2, y2, IntRect.Inclusive.TRUE);
      r.ClampPositive(m_width, m_height);
      // The packed value is the same for every cell, but it is recomputed inside the loop for each
      // one.
      int srcDown = (r.y * m_width);
      for (int y = r.y; y < r.yEnd; y++)
      {
        for (int x = r.x; x < r.xEnd; x++)
        {
          m_map[x + srcDown] = Bits.SetCell(tile, rotation);
        }
        // Moves to the start of the next row.
        srcDown += m_width;
      }
    }
    
    //
    // Set map data in block maintaining other by flag
    //
    
    public void SetBlockTile(int x1, int y1, int x2, int y2, uint tile)
    {
      if (tile > TileData.TILE_EMPTY)
      {
        Debug.LogError("Set tile index invalid: " + tile);
        tile = TileData.TILE_EMPTY;
      }
      IntRect r = IntRect.OrderMinMax(x1, y1, x2, y2, IntRect.Inclusive.TRUE);
      r.ClampPositive(m_width, m_height);
      int srcDown = (r.y * m_width);
      for (int y = r.y; y < r.yEnd; y++)
      {
        for (int x = r.x; x < r.xEnd; x++)
        {
          // Each cell keeps its own rotation; only the tile field is replaced.
          ushort bits = m_map[x + srcDown];
          m_map[x + srcDown] = Bits.SetTile(bits, tile);
        }
        srcDown += m_width;
      }
    }
    
    public void SetBlockRotation(int x1, int y1, int x2, int y2, float rotation)
    {
      rotation = Mathf.Repeat(rotation, 360f);
      IntRect r = IntRect.OrderMinMax(x1, y1, x2, y2, IntRect.Inclusive.TRUE);
      r.ClampPositive(m_width, m_height);
      int srcDown = (r.y * m_width);
      for (int y = r.y; y < r.yEnd; y++)
      {
        for (int x = r.x; x < r.xEnd; x++)
        {
          ushort bits = m_map[x + srcDown];
          // Each cell keeps its own tile, while all cells in the block get the same rotation.
          m_map[x + srcDown] = Bits.SetRotation(bits, rotation);
        }
        srcDown += m_width;
      }
    }

    //
    // Rotate the map 90 degrees left or right
    //

    public TileMap GetRotated(Rotate rotate)
    {
      // The clone swaps width and height, and with SKIP every cell is then written by the loop.
      // With RIGHT, source (x, y) goes to clone (y, W - 1 - x) and each cell's rotation gets -90.
      // With LEFT, source (x, y) goes to (H - 1 - y, x) and each cell gets +90. Here W and H are
      // the source width and height.
      TileMap cloneMap = new TileMap(m_name, cellHeight, cellWidth, BoolReset.SKIP);
      float rotation = -90f;
      int dstCell = 0;
      int dstAdd = 1;
      // For RIGHT, each source row fills one clone column from the bottom row upward; dstCell is
      // that column and dstUp steps one row up.
      int dstDown = (cloneMap.cellHeight - 1) * cloneMap.cellWidth;
      int dstUp = -cloneMap.cellWidth;
      // For LEFT, columns are filled from the right edge leftward, each one from the top row down.
      if (rotate == Rotate.LEFT)
      {
        rotation = 90f;
        dstCell = cloneMap.cellWidth - 1;
        dstAdd = -1;
        dstDown = 0;
        dstUp = cloneMap.cellWidth;
      }
      int dstRow = dstDown;
      int srcRow = 0;
      for (int y = 0; y < cellHeight; y++)
      {
        dstDown = dstRow;
        for (int x = 0; x < cellWidth; x++)
        {
          Cell cell = Bits.GetCell(m_map[x + srcRow]);
          Debug.Log("Dst: " + (cell.rotation + rotation));
          // The new rotation is the cell's own angle plus the turn, packed by Bits.SetCell.
          cloneMap.m_map[dstCell + dstDown] = Bits.SetCell(cell.tile, cell.rotation + rotation);
          dstDown += dstUp;
        }
        srcRow += cellWidth;
        dstCell += dstAdd;
      }
      return cloneMap;
    }

    //
    // Block copy methods
    //

    public TileMap GetBlock(int x1, int y1, int x2, int y2)
    {
      // The clone matches the clamped block; since TileMap sizes are at least 1, an empty clamp
      // still yields a map of zeroed cells, at least 1x1.
      IntRect r = IntRect.OrderMinMax(x1, y1, x2, y2, IntRect.Inclusive.TRUE);
      r.ClampPositive(m_width, m_height);
      TileMap cloneMap = new TileMap(m_name, r.width, r.height, BoolReset.SKIP);
      if (r.width > 0 && r.height > 0)
      {
        int dstY = 0;
        for (int y = r.y; y < r.yEnd; y++)
        {
          // Copies one clamped source row into the next clone row; the clone's width equals
          // r.width whenever the block is non-empty.
          int src = r.x + (y * cellWidth);
          int dst = (dstY++) * cloneMap.cellWidth;
          System.Array.Copy(m_map, src, cloneMap.m_map, dst, cloneMap.cellWidth);
        }
      }
      return cloneMap;
    }

    public bool SetBlock(int px, int py, TileMap srcMap, IntRect srcRect, Empties empties)
    {
      // The source rectangle is clamped to the source map first, so only its surviving part is
      // pasted at px, py.
      srcRect.ClampPositive(srcMap.cellWidth, srcMap.cellHeight);
      if (srcRect.width > 0 && srcRect.height > 0)
      {
        IntRect dstRect = new IntRect(0, 0, cellWidth, cellHeight);
        IntRect copyRect = new IntRect(px, py, srcRect.width, srcRect.height);
        // If the pasted area does not fit inside this map according to dstRect.Contains, nothing
        // is written and false is returned.
        if (!dstRect.Contains(copyRect, IntRect.Inverse.FALSE))
        {
          return false;
        }
        int dstY = py;
        for (int y = srcRect.y; y < srcRect.yEnd; y++)
        {
          int src = srcRect.x + (y * srcMap.cellWidth);
          int dst = px + (dstY++ * cellWidth);
          // With SET, whole rows are block-copied with their packed bits unchanged.
          if (empties == Empties.SET)
          {
            System.Array.Copy(srcMap.m_map, src, m_map, dst, srcRect.width);
          }
          else
          {
            // With SKIP, cells are copied one at a time and empty source cells are left out, so
            // the existing destination cells show through.
            for (int x = 0; x < srcRect.width; x++)
            {
              Cell cell = Bits.GetCell(srcMap.m_map[src + x]);
              if (cell.tile != TileData.TILE_EMPTY)
              {
                // The cell is unpacked and repacked, which gives the same tile and rotation.
                m_map[dst + x] = Bits.SetCell(cell.tile, cell.rotation);
              }
            }
          }
        }
      }
      // Also returns true when the clamped source is empty, so true means the paste was not
      // rejected, not that any cell was written.
      return true;
    }
    
    /// <summary>
    /// Pastes srcRect rotated by a multiple of 90 degrees about its own corner, also turning each
    /// cell's rotation. At 90 and 270 degrees the pasted block is srcRect's height wide and its
    /// width tall.
    /// </summary>
    public bool CopyBlock(int px, int py, Rotation rotate, TileMap srcMap, IntRect srcRect)
    {
      // As in SetBlock, the source rectangle is clamped and the rotated footprint must fit inside
      // this map, or false is returned.
      srcRect.ClampPositive(srcMap.cellWidth, srcMap.cellHeight);
      if (srcRect.width > 0 && srcRect.height > 0)
      {
        IntRect dstRect = new IntRect(0, 0, cellWidth, cellHeight);
        bool turned = rotate == Rotation.ANGLE_90 || rotate == Rotation.ANGLE_270;
        IntRect copyRect = new IntRect(px, py, turned ? srcRect.height : srcRect.width, turned ? srcRect.width : srcRect.height);
        if (!dstRect.Contains(copyRect, IntRect.Inverse.FALSE))
        {
          return false;
        }
        float rotation;
        int dst;
        int cellStep;
        int rowStep;
        if (rotate == Rotation.ANGLE_90)
        {
          rotation = 90f;
          // At 90 degrees the first source cell lands top-right and each source row fills a
          // destination column downward; rowStep steps back up and one column left.
          dst = px + (srcRect.height - 1) + (py * cellWidth);
          cellStep = cellWidth;
          // For example, a 3-wide, 2-high source pasted at (0, 0) starts at column 1. Its first
          // row fills column 1, rows 0 to 2; rowStep then brings dst back to row 0 of column 0 for
          // the second row.
          rowStep = -(1 + (srcRect.width * cellWidth));
        }
        else if (rotate == Rotation.ANGLE_180)
        {
          rotation = 180f;
          // At 180 degrees the paste starts at the bottom-right corner and moves leftward. rowStep
          // lands one row up at the block's right edge, because a row of cellStep -1 moves have
          // already gone srcRect.width cells left.
          dst = px + (srcRect.width - 1) + ((py + srcRect.height - 1) * cellWidth);
          cellStep = -1;
          rowStep = -cellWidth + srcRect.width;
        }
        else if (rotate == Rotation.ANGLE_270)
        {
          rotation = 270f;
          // At 270 degrees the paste starts at the bottom-left corner, and each source row fills a
          // column upward; rowStep returns to the bottom one column to the right.
          dst = px + ((py + srcRect.width - 1) * cellWidth);
          cellStep = -cellWidth;
          rowStep = 1 + (srcRect.width * cellWidth);
        }
        else
        {
          rotation = 0f;
          dst = px + (py * cellWidth);
          cellStep = 1;
          // At 0 degrees it is a plain copy; rowStep skips the rest of the destination row.
          rowStep = cellWidth - srcRect.width;
        }
        // src walks the source rectangle row-major, skipping the rest of each source row at the
        // end of the inner loop.
        int src = srcRect.x + (srcRect.y * srcMap.cellWidth);
        for (int i = 0; i < srcRect.height; i++)
        {
          for (int j = 0; j < srcRect.width; j++)
          {
            Cell cell = Bits.GetCell(srcMap.m_map[src]);
            // Adds the turn to each cell's own angle before repacking, so 90 plus a cell at 270
            // gives 360.
            m_map[dst] = Bits.SetCell(cell.tile, cell.rotation + rotation);
            src++;
            dst += cellStep;
          }
          src += srcMap.cellWidth - srcRect.width;
          dst += rowStep;
        }
      }
      return true;
    }

    //
    // Determine tiles and rotations from maps (must all same size)
    //

    public static Cell[] GetSubcells(int x, int y, TileMap[] maps)
    {
      // Reads one cell from each map at the same index. Only maps[0] is bounds-checked and used
      // for the row width, so every map must have its size.
      if (maps != null && maps.Length > 0)
      {
        if (x >= 0 && x < maps[0].m_width && y >= 0 && y < maps[0].m_height)
        {
          Cell[] cells = new Cell[maps.Length];
          int index = x + (y * maps[0].m_width);
          for (int i = 0; i < maps.Length; i++)
          {
            cells[i] = Bits.GetCell(maps[i].m_map[index]);
          }
          return cells;
        }
        Debug.LogError("Get subcells position invalid");
      }
      else
      {
        Debug.LogError("Get subcells maps empty");
      }
      // Any error returns an empty array rather than null.
      return new Cell[0];    
    }

    //
    // Maintenance methods
    //

    public bool ClearTile(uint tile)
    {
      bool clearedSome = false;
      for (int i = 0; i < m_map.Length; i++)
      {
        ushort bits = m_map[i];
        // Cells holding the given id become TILE_EMPTY with their rotation kept, and ids are not
        // renumbered.
        if (Bits.GetTile(bits) == tile)
        {
          m_map[i] = Bits.SetTile(bits, TileData.TILE_EMPTY);
          clearedSome = true;
        }
      }
      return clearedSome;
    }
    
    /// <summary>
    /// Clears the given id and moves every higher real id down by one, leaving TILE_EMPTY and
    /// TILE_INVALID alone. For example, deleting 3 empties cells holding 3 and turns 5 into 4.
    /// Returns true if any cell changed.
    /// </summary>
    public bool DeleteTile(uint tile)
    {
      bool deletedSome = false;
      for (int i = 0; i < m_map.Length; i++)
      {
        ushort bits = m_map[i];
        uint t = Bits.GetTile(bits);
        if (t == tile)
        {
          m_map[i] = Bits.SetTile(bits, TileData.TILE_EMPTY);
          deletedSome = true;
        }
        else if (t > tile && t <= TileData.TILE_MAXIMUM)
        {
          m_map[i] = Bits.SetTile(bits, t - 1);
          deletedSome = true;
        }
      }
      return deletedSome;
    }

    /// <summary>
    /// Keeps the top-left overlap of the old grid and fills every other cell with TILE_EMPTY at
    /// rotation 0. For example, going from 4x3 to 2x5 copies the first 2 cells of each of the 3 old
    /// rows and fills rows 3 and 4 as empty.
    /// </summary>
    public void Resize(int newWidth, int newHeight)
    {
      //
      // Good news; whole tile problem solved by not allowing zero sizes!
      // No special handling for this rediculous case.
      //
      newWidth = Mathf.Max(newWidth, 1);
      newHeight = Mathf.Max(newHeight, 1);
      //
      // Check if required
      //
      if (newWidth == m_width && newHeight == m_height)
      {
        return;
      }
      //
      // Create bigger/smaller arrays etc
      //
      ushort[] newMap = new ushort[newWidth * newHeight];
      //
      // Copy as much as possible old data into new
      //
      int srcDown = 0;
      int dstDown = 0;
      // The overlap covers the smaller of each dimension, so shrinking crops and growing pads.
      int minWidth = Mathf.Min(m_width, newWidth);
      int minHeight = Mathf.Min(m_height, newHeight);
      for (int y = 0; y < newHeight; y++)
      {
        if (y < minHeight)
        {
          System.Array.Copy(m_map, srcDown, newMap, dstDown, minWidth);
          for (int x = minWidth; x < newWidth; x++)
          {
            // A bare TILE_EMPTY has zero rotation bits, so it matches what SetCell would pack for
            // an empty cell at angle 0.
            newMap[x + dstDown] = (ushort)TileData.TILE_EMPTY;
          }
        }
        else
        {
          for (int x = 0; x < newWidth; x++)
          {
            newMap[x + dstDown] = (ushort)TileData.TILE_EMPTY;
          }
        }
        // srcDown also advances past the old height, but it is only read while y is below
        // minHeight.
        srcDown += m_width;
        dstDown += newWidth;
      }
      //
      // Lock in the changes
      //
      m_width = newWidth;
      m_height = newHeight;
      // The size fields and the array are replaced together at the end, so the indexing stays
      // consistent.
      m_map = newMap;
    }
  }

}
