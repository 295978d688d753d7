using UnityEngine;
using System.Collections.Generic;
using QuareVia;

namespace FunTileCore
{

  /// <summary>
  /// A level's maps: one submap per tile depth plus a roles map, all the same size, drawn with one
  /// tile set and placing roles from one role set. A source stack is also a sheet of square blocks
  /// of blockSize cells, blockWidth blocks per row, blockCount blocks in all.
  /// </summary>
  public class TileStack : ScriptableObject
  {

    [SerializeField]
    private TileSet m_tileSet;
    [SerializeField]
    private RoleSet m_roleSet;
    [SerializeField]
    private List<TileMap> m_submaps = new List<TileMap>();
    [SerializeField]
    private TileMap m_roles;
    [SerializeField]
    private int m_blockSize;
    [SerializeField]
    private int m_blockWidth;
    [SerializeField]
    private int m_blockCount;

    //
    // Read-only data
    //

    public TileSet tileSet   {get{return m_tileSet;}}
    public RoleSet roleSet   {get{return m_roleSet;}}
    /// <summary>
    /// Each cell's tile number is a role id in roleSet; TILE_EMPTY places no role.
    /// </summary>
    public TileMap roles     {get{return m_roles;}}
    // The submaps share one size, so the first one gives it.
    public int cellWidth     {get{return m_submaps[0].cellWidth;}}
    public int cellHeight    {get{return m_submaps[0].cellHeight;}}
    public int submapCount   {get{return m_submaps.Count;}}
    public int blockSize     {get{return m_blockSize;}}
    public int blockWidth    {get{return m_blockWidth;}}
    public int blockCount    {get{return m_blockCount;}}

    //
    // Initialization
    //

    /// <summary>
    /// Makes this an empty stack of the given size shaped like source: its tile set, role set,
    /// block size and submap names, every cell TILE_EMPTY. The blocks are counted over the new
    /// size.
    /// </summary>
    public void InitializeStack(TileStack source, int cellWidth, int cellHeight)
    {
      m_tileSet = source.m_tileSet;
      m_roleSet = source.m_roleSet;
      m_blockSize = source.m_blockSize;
      m_blockWidth = m_blockSize > 0 ? cellWidth / m_blockSize : 0;
      m_blockCount = m_blockSize > 0 ? m_blockWidth * (cellHeight / m_blockSize) : 0;
      m_submaps = new List<TileMap>(source.m_submaps.Count);
      for (int i = 0; i < source.m_submaps.Count; i++)
      {
        m_submaps.Add(new TileMap(source.m_submaps[i].name, cellWidth, cellHeight, BoolReset.RESET));
      }
      m_roles = new TileMap(source.m_roles.name, cellWidth, cellHeight, BoolReset.RESET);
    }

    //
    // Submap Queries
    //

    public TileMap GetSubmap(int index)
    {
      return m_submaps[index];
    }

    /// <summary>
    /// Fills bits with the packed cell at cellIndex (x + y * cellWidth) of each submap, in depth
    /// order; bits must hold submapCount entries.
    /// </summary>
    public void GetSubmapBits(int cellIndex, ref TileMap.Bits[] bits)
    {
      for (int i = 0; i < m_submaps.Count; i++)
      {
        bits[i] = m_submaps[i].GetBits(cellIndex);
      }
    }
  }

}
