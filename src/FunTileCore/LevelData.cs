/*
 * Serializable container for a level's tile stack and four integer settings, exposed through
 * read-only accessors.
 */
using UnityEngine;
using System;

namespace FunTileCore
{

  [Serializable]
  public class LevelData
  {
    //
    // Details (serialized)
    //
    [SerializeField] [Header("Level")]
    private TileStack m_tileStack;
    /// <summary>
    /// Nothing here writes these fields, so their values come only from Unity serialization or the
    /// Inspector.
    /// </summary>
    [SerializeField]
    private int m_edgeTiles;
    [SerializeField]
    private int m_edgeCells;
    [SerializeField]
    private int m_blockWidth;
    [SerializeField]
    private int m_blockHeight;

    //
    // Accessors
    //

    public TileStack tileStack     {get{return m_tileStack;}}
    public int edgeTiles           {get{return m_edgeTiles;}}
    public int edgeCells           {get{return m_edgeCells;}}
    public int blockWidth          {get{return m_blockWidth;}}
    public int blockHeight         {get{return m_blockHeight;}}

  }

}
