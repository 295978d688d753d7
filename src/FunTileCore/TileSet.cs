using UnityEngine;
using System;
using System.Collections.Generic;

namespace FunTileCore
{

  /// <summary>
  /// Keeps tile definitions by tile number, where the list index is the number a map cell holds.
  /// </summary>
  public class TileSet : ScriptableObject
  {

    /// <summary>
    /// One tile: its sprite, whether it draws with the opaque material, and whether it blocks.
    /// </summary>
    [Serializable]
    public class Tile
    {
      [SerializeField]
      private Sprite m_sprite;
      [SerializeField]
      private bool m_useNonTransparent;
      [SerializeField]
      private bool m_useCollider;

      public Sprite sprite            {get{return m_sprite;}}
      public bool useNonTransparent   {get{return m_useNonTransparent;}}
      public bool useCollider         {get{return m_useCollider;}}
    }

    //
    // Lists
    //

    [SerializeField]
    private List<Tile> m_tiles = new List<Tile>();

    public int tileCount     {get{return m_tiles.Count;}}

    //
    // Tile Queries
    //

    public Tile GetTileData(int index)
    {
      return m_tiles[index];
    }
  }

}
