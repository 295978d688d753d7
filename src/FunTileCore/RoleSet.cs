/*
 * Keeps a palette of roles as a ScriptableObject. m_roles holds roles by id, and a deleted role
 * leaves a null slot that AddRole reuses, so an id stays fixed while its role is present. m_orders
 * is a separate list of ids giving their display order. AddRole and DeleteRole update both lists
 * together, the order methods edit only m_orders, and RefreshOrder rebuilds m_orders to match the
 * roles after outside changes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FunTileCore
{

  public class RoleSet : ScriptableObject
  {

    //
    // Lists
    //

    [SerializeField]
    private List<RoleBase> m_roles = new List<RoleBase>();
    /// <summary>
    /// Ids in display order; an id indexes m_roles and should appear here at most once, which
    /// RefreshOrder enforces.
    /// </summary>
    [SerializeField]
    private List<uint> m_orders = new List<uint>();

    /// <summary>
    /// Counts order entries, not role slots, so null holes in m_roles are not counted.
    /// </summary>
    public int roleCount     {get{return m_orders.Count;}}

    //
    // Role Subset Queries
    //

    public uint GetOrderRole(int order)
    {
      // Out-of-range positions yield TILE_INVALID rather than throwing.
      return (order >= 0 && order < m_orders.Count) ? m_orders[order] : TileData.TILE_INVALID;
    }
    
    //
    // Role Subset Modification
    //

    public bool RemoveOrder(int order)
    {
      if (order >= 0 && order < m_orders.Count)
      {
        m_orders.RemoveAt(order);
        return true;
      }
      return false;
    }
    
    /// <summary>
    /// The id only has to index a slot, which may be null, and an order equal to Count appends at
    /// the end.
    /// </summary>
    public bool AddOrder(int order, uint id)
    {
      if (id < m_roles.Count && order >= 0 && order <= m_orders.Count)
      {
        if (order >= 0 && order <= m_orders.Count)
        {
          m_orders.Insert(order, id);
        }
        return true;
      }
      return false;
    }

    //
    // Role Set Queries
    //

    public bool RoleExists(uint id)
    {
      return id < m_roles.Count && m_roles[(int)id] != null;
    }
    
    /// <summary>
    /// TILE_EMPTY counts as valid so that a cell may hold no tile at all.
    /// </summary>
    public bool RoleValid(uint id)
    {
      return id == TileData.TILE_EMPTY || RoleExists(id);
    }
    
    public RoleBase GetRoleBase(uint id)
    {
      return id < m_roles.Count ? m_roles[(int)id] : null;
    }
    
    public TileData.Draw GetRoleDraw(uint id)
    {
      if (id < m_roles.Count && m_roles[(int)id] != null)
      {
        return m_roles[(int)id].GetDraw();
      }
      // A missing role still yields a usable untextured draw of unit size and full alpha.
      return new TileData.Draw(null, 1f, 1f);
    }
    
    public bool RoleBaseExists(RoleBase role)
    {
      // Roles are matched by their GameObject, not by component reference; AddRole uses the same
      // test.
      for (int i = 0; i < m_roles.Count; i++)
      {
        if (m_roles[i] != null && m_roles[i].gameObject == role.gameObject)
        {
          return true;
        }
      }
      return false;
    }
    
    //
    // Role Set Modification
    //

    public uint AddRole(RoleBase role)
    {
      // TILE_EMPTY acts as the "no free slot found" marker; ids never reach it because AddRole
      // caps the list below TILE_MAXIMUM.
      uint newID = TileData.TILE_EMPTY;
      if (role != null)
      {
        // One pass finds both a duplicate and the first null hole. For example, with roles [A,
        // null, B], adding C reuses id 1, while adding A again warns and returns 0 without
        // touching m_orders.
        for (int i = 0; i < m_roles.Count; i++)
        {
          if (m_roles[i] != null && m_roles[i].gameObject == role.gameObject)
          {
            Debug.LogWarning("Add role exists");
            return (uint)i;
          }
          else if (newID == TileData.TILE_EMPTY && m_roles[i] == null)
          {
            newID = (uint)i;
          }
        }
        if (newID != TileData.TILE_EMPTY)
        {
          m_roles[(int)newID] = role;
        }
        else if (m_roles.Count < TileData.TILE_MAXIMUM)
        {
          m_roles.Add(role);
          newID = (uint)(m_roles.Count - 1);
        }
        else
        {
          Debug.LogError("Role set limit reached: " + TileData.TILE_MAXIMUM);
          return TileData.TILE_INVALID;
        }
        // Each new or reused id is appended to the end of the display order.
        m_orders.Add(newID);
      }
      else
      {
        Debug.LogError("Add role null");
      }
      return newID;
    }

    /// <summary>
    /// Returns true if a live role was removed, even when its id was missing from m_orders; returns
    /// false for an empty slot or an out-of-range id.
    /// </summary>
    public bool DeleteRole(uint id)
    {
      if (id < m_roles.Count)
      {
        if (m_roles[(int)id] != null)
        {
          // The slot is nulled rather than removed, so later ids keep their numbers and AddRole
          // can fill the hole.
          m_roles[(int)id] = null;
          
          for (int i = 0; i < m_orders.Count; i++)
          {
            if (id == m_orders[i])
            {
              m_orders.RemoveAt(i);
              return true;
            }
          }
          Debug.LogWarning("Delete role not in order: " + id);
          return true;
        }
        else
        {
          Debug.LogWarning("Delete role already deleted: " + id);
        }
      }
      else
      {
        Debug.LogError("Delete role invalid: " + id);
      }
      return false;
    }

    /// <summary>
    /// Only the role slots are cleared; m_orders keeps its ids, which a later RefreshOrder drops
    /// because no slot matches them.
    /// </summary>
    public void ClearList()
    {
      m_roles.Clear();
    }
    
    public Sprite GetSprite(uint id)
    {
      return (id < m_roles.Count && m_roles[(int)id] != null) ? m_roles[(int)id].sprite : null;
    }
    
    /// <summary>
    /// Returns true if m_orders changed, and log turns the warnings on. For example, with three
    /// roles that all have sprites and orders [2, 0, 2, 5], id 5 and the first 2 are dropped and
    /// the unlisted role 1 is appended, giving [0, 2, 1].
    /// </summary>
    public bool RefreshOrder(QuareVia.BoolLog log)
    {
      bool changed = false;
      // Marks which role ids have already been seen in m_orders; ids at or past the role count
      // have no entry.
      bool[] exists = new bool[m_roles.Count];
      //
      // Remove sprites no longer in roles
      //
      for (int i = m_orders.Count - 1; i >= 0; i--)
      {
        // The walk runs from the end so that RemoveAt only shifts entries already visited, and so
        // the last occurrence of a duplicate is the one kept.
        uint id = m_orders[i];
        // An id seen for the first time is marked even if it is then dropped for lacking a sprite,
        // so the second loop does not add it back.
        if (id >= exists.Length || !exists[id])
        {
          if (id < exists.Length)
            exists[id] = true;
          // An id past the roles, a deleted role or a role whose sprite is null is dropped from
          // the order.
          if (GetSprite(id) == null)
          {
            if (log == QuareVia.BoolLog.ON)
            {
              Debug.LogWarning("Role subsets role deleted: " + id);
            }
            m_orders.RemoveAt(i);
            changed = true;
          }
        }
        else
        {
          if (log == QuareVia.BoolLog.ON)
          {
            Debug.LogError("Role order duplicate: " + id);
          }
          m_orders.RemoveAt(i);
          changed = true;
        }
      }
      //
      // Add sprite references not in order
      //
      for (uint i = 0; i < exists.Length; i++)
      {
        // Every live role that is not yet ordered is appended in id order.
        if (!exists[i] && m_roles[(int)i] != null)
        {
          m_orders.Add(i);
          changed = true;
        }
      }
      return changed;
    }
  }

}
