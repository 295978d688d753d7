/*
 * Computes field of view on a grid by recursive shadowcasting. SetVisibleMap stores the center,
 * range, wall and light modes, map size and two callbacks, marks the center lit, then scans eight
 * octants. CastOctant maps each octant onto one shared scan through the xx, xy, yx, yy
 * coefficients, asks the collider callback whether a cell blocks, and reports visible cells and
 * their brightness through the visible callback. The class keeps no grid of its own; it knows the
 * map only through mapSize and the callbacks, and its settings stay in fields for the recursive
 * calls of one pass.
 */
using UnityEngine;

namespace QuareVia
{
  public class FovShadow
  {
    
    public enum Walls
    {
      HIDE,
      SHOW
    }

    public enum Light
    {
      FULL,
      FALL_OFF,
    }

    public struct VisibleState
    {
      /// <summary>
      /// Brightness is 1 with FULL light, and with FALL_OFF it drops from 1 toward 0 at the edge of
      /// the range; collider is true only for blocking cells reported under Walls.SHOW.
      /// </summary>
      public float brightness;
      public bool collider;
      
      public VisibleState(float brightness, bool collider)
      {
        this.brightness = brightness;
        this.collider = collider;
      }
    }

    /// <summary>
    /// The collider callback answers whether the cell at pos blocks sight; the visible callback
    /// receives each cell found visible.
    /// </summary>
    public delegate bool ColliderDelegate(Int2 pos);
    public delegate void VisibleDelegate(Int2 pos, VisibleState state);

    //
    //  Settings
    //
    Int2 m_centerPos = new Int2();
    int m_visibleRange;
    /// <summary>
    /// Half a cell is added to the range to round the reach. With range 4 this is 20.25, so a cell
    /// 4 across and 1 up (17) is revealed, while one 4 across and 3 up (25) is not.
    /// </summary>
    double m_rangeSquare;
    Walls m_walls = Walls.HIDE;
    Light m_light = Light.FULL;
    Int2 m_mapSize;
    ColliderDelegate m_GetCollider = null;
    VisibleDelegate m_SetVisible = null;

    //
    // shadowcasting
    //

    /* our overall direction indicators */
    protected enum Octant
    {
      NNW,
      NNE,
      ENE,
      ESE,
      SSE,
      SSW,
      WSW,
      WNW,
    }
  
    /* taken from http://www.roguebasin.com/index.php?title=FOV_using_recursive_shadowcasting */
    public FovShadow() {}

    public void SetVisibleMap(Int2 center, int range, Walls walls, Light light, Int2 mapSize, ColliderDelegate GetCollider, VisibleDelegate SetVisible)
    {
      m_centerPos = center;
      m_mapSize = mapSize;
      m_visibleRange = range;
      m_rangeSquare = (m_visibleRange + 0.5) * (m_visibleRange + 0.5);
      m_walls = walls;
      m_light = light;
      m_GetCollider = GetCollider;
      m_SetVisible = SetVisible;
      // The center is always reported first, at full brightness and not as a collider.
      m_SetVisible(center, new VisibleState(1f, false));
      // Each call scans one octant from row 1 across the whole slope range from 1 to 0. Cells on
      // the borders between octants are scanned by two octants, so the visible callback can see
      // them twice.
      CastOctant(1, 1.0f, 0.0f, 0, -1, -1, 0);
      CastOctant(1, 1.0f, 0.0f, -1, 0, 0, -1);
      CastOctant(1, 1.0f, 0.0f, 0, 1, -1, 0);
      CastOctant(1, 1.0f, 0.0f, 1, 0, 0, -1);
      CastOctant(1, 1.0f, 0.0f, 0, 1, 1, 0);
      CastOctant(1, 1.0f, 0.0f, 1, 0, 0, 1);
      CastOctant(1, 1.0f, 0.0f, 0, -1, 1, 0);
      CastOctant(1, 1.0f, 0.0f, -1, 0, 0, 1);
    }

    /// <summary>
    /// Scans rows from row outward within the slope window from start down to end; the coefficients
    /// turn each local offset into map coordinates.
    /// </summary>
    void CastOctant(int row, float start, float end, int xx, int xy, int yx, int yy)
    {
      float newStart = 0;
      // An empty or inverted slope window means this slice is fully shadowed.
      if (start < end)
      {
        return;
      }
      bool blocked = false;
      Int2 newpos;
      // The scan stops at the range, or after a row that ended inside a wall run.
      for (int distance = row; distance <= m_visibleRange && !blocked; distance++)
      {
        int deltaY = -distance;
        // Within a row, cells go from the edge with the steepest slope toward the axis, so both
        // slopes fall as deltaX rises.
        for (int deltaX = -distance; deltaX <= 0; deltaX++)
        {
          newpos.x = m_centerPos.x + (deltaX * xx) + (deltaY * xy);
          newpos.y = m_centerPos.y + (deltaX * yx) + (deltaY * yy);
          // These are the slopes of the cell's two outer corners. At distance 1, the cell at
          // deltaX -1 has a left slope of 3 and a right slope of about 0.33, while the cell at
          // deltaX 0 has 1 and about -0.33.
          float leftSlope = (deltaX - 0.5f) / (deltaY + 0.5f);
          float rightSlope = (deltaX + 0.5f) / (deltaY - 0.5f);
          // Cells off the map are skipped; they neither block nor get reported.
          if (!(newpos.x >= 0 && newpos.y >= 0 && newpos.x < m_mapSize.x && newpos.y < m_mapSize.y))
          {
            continue; /* not in bounds */
          }
          // A cell whose right edge lies above start has not yet entered the window, so it is
          // skipped.
          if (start < rightSlope)
          {
            continue;
          }
          // Once a cell's left edge falls below end, the rest of the row is outside the window, so
          // the row ends.
          if (end > leftSlope)
          {
            break;
          }
          double cellDist = (deltaX * deltaX) + (deltaY * deltaY);
          float brightness = m_light == Light.FULL ? 1f : 0f;
          // With FULL lighting every visible cell is fully lit; with FALL_OFF a cell at distance
          // 3 in range 4 gets 1 - 9/20.25, about 0.56.
          if (m_light == Light.FALL_OFF && cellDist <= m_rangeSquare)
          {
            brightness = (float)(1d - (cellDist / m_rangeSquare));
          }
          if (blocked)
          {
            /* previous cell was blocked */
            if (m_GetCollider(newpos))
            {
              if (m_walls == Walls.SHOW)
              {
                m_SetVisible(newpos, new VisibleState(brightness, true));
              }
              // While still inside a wall run, the restart slope keeps moving to the right edge of
              // the latest wall.
              newStart = rightSlope;
            }
            else
            {
              m_SetVisible(newpos, new VisibleState(brightness, false));
              blocked = false;
              // The first open cell after a wall run resumes the scan with the window narrowed to
              // start at the last wall's right edge.
              start = newStart;
            }
          }
          else
          {
            // Only cells within the rounded range circle are examined outside a wall run.
            if (cellDist <= m_rangeSquare)
            {
              /* this cell is in range, so reveal it */
              if (m_GetCollider(newpos))
              {
                if (m_walls == Walls.SHOW)
                {
                  m_SetVisible(newpos, new VisibleState(brightness, true));
                }
                blocked = true;
                /* recursively scan the remainder of the current octant */
                CastOctant(distance + 1, start, leftSlope, xx, xy, yx, yy);
                // Remembers this wall's right edge for when the wall run ends.
                newStart = rightSlope;
              }
              else
              {
                m_SetVisible(newpos, new VisibleState(brightness, false));
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns the x difference over the y difference, or the reverse when invert is set.
    /// </summary>
    double GetSlope(double x1, double y1, double x2, double y2, bool invert)
    {
      if (invert)
      {
        return ((y1 - y2) / (x1 - x2));
      }
      else
      {
        return ((x1 - x2) / (y1 - y2));
      }
    }

    /// <summary>
    /// Squared distance between two points, in integer arithmetic.
    /// </summary>
    int GetDistanceSquare(int x1, int y1, int x2, int y2)
    {
      return (((x1 - x2) * (x1 - x2)) + ((y1 - y2) * (y1 - y2)));
    }

  }

}
