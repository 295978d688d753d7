using UnityEngine;

namespace FunTileCore
{

  /// <summary>
  /// A texture of a stack's size, one pixel per cell with pixel (x, y) at cell (x, y), shown as a
  /// sprite. Cells start clear and take a colour once visited.
  /// </summary>
  public class TileMiniMap
  {

    private Texture2D m_texture;
    private Sprite m_sprite;
    private bool[] m_visited;

    //
    // Initialization
    //

    public TileMiniMap(TileStack stack)
    {
      int width = stack.cellWidth;
      int height = stack.cellHeight;
      m_texture = new Texture2D(width, height);
      for (int y = 0; y < height; y++)
      {
        for (int x = 0; x < width; x++)
        {
          m_texture.SetPixel(x, y, Color.clear);
        }
      }
      m_texture.Apply();
      m_sprite = Sprite.Create(m_texture, new Rect(0f, 0f, width, height), new Vector2(0.5f, 0.5f));
      m_visited = new bool[width * height];
    }

    //
    // Read-only data
    //

    public int width        {get{return m_texture.width;}}
    public int height       {get{return m_texture.height;}}
    public Sprite sprite    {get{return m_sprite;}}

    //
    // Visited cells
    //

    /// <summary>
    /// Marks the cell visited and colours its pixel; the sprite shows it after ApplyVisitedCells.
    /// </summary>
    public void SetVisitedCell(int x, int y, Color color)
    {
      m_visited[x + (y * width)] = true;
      m_texture.SetPixel(x, y, color);
    }

    public bool GetVisitedCell(int x, int y)
    {
      return m_visited[x + (y * width)];
    }

    public void ApplyVisitedCells()
    {
      m_texture.Apply();
    }
  }

}
