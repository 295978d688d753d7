/*
 * Value type pairing an integer grid position with a rotation; both constructors set the same two
 * fields, and the accessors only read them.
 */
using UnityEngine;
using QuareVia;

namespace FunTileCore
{

  /*
   * RoleLocation
   */

  public struct RoleLocation
  {
    Int2 m_position;
    float m_rotation;
    public RoleLocation(int x, int y, float rotation)
    {
      m_position = new Int2(x, y);
      m_rotation = rotation;
    }
    public RoleLocation(Int2 position, float rotation)
    {
      m_position = position;
      m_rotation = rotation;
    }
    public Int2 position   {get{return m_position;}}
    public float rotation  {get{return m_rotation;}}
  }

}
