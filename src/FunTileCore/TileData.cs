/*
 * Holds the shared constants for tile ids and the packed cell format used by TileMap, plus Draw,
 * which turns a sprite into the sizes, offsets and texture rectangle needed to draw it inside one
 * cell.
 */
using UnityEngine;

namespace FunTileCore
{
  public class TileData
  {

    /// <summary>
    /// TILE_EMPTY equals the 11-bit tile mask, so an empty cell fills the whole tile field.
    /// TILE_INVALID and TILE_MAXIMUM sit just below it, and real role ids stay under TILE_MAXIMUM.
    /// </summary>
    public const uint TILE_EMPTY = 2047;
    public const uint TILE_INVALID = 2046;
    public const uint TILE_MAXIMUM = 2045;
    
    //
    // Constants
    //

    public const float ROTATION_STEP = 11.25f; //360 / 32
    public const ushort TILE_NUMBER_MASK = 2047; //(1 << (16 - 5)) - 1; bits 0000 0111 1111 1111
    public const ushort ROTATION_MASK = 63488; //((1 << 5) - 1) << (16 - 5);
    /// <summary>
    /// A cell packs its tile number into the low 11 bits and its rotation into the top 5 bits,
    /// counted in steps of ROTATION_STEP.
    /// </summary>
    public const int ROTATION_SHIFT = 11; //16 - 5;

    

    /// <summary>
    /// Draw data for one sprite: size and pivot come from the sprite bounds, offset and scale fit
    /// it into a unit cell, rect is the sprite's normalized region within its texture, and alpha is
    /// passed through.
    /// </summary>
    public struct Draw
    {
      public Texture2D texture;
      public Vector2 size;
      public Vector2 pivot;
      public Vector2 offset;
      public Vector2 scale;
      public Rect rect;
      public float alpha;
      
      public Draw(Sprite sprite, float spriteScale, float spriteAlpha)
      {
        if (sprite != null && sprite.texture != null)
        {
          texture = sprite.texture;
          float textureWidth = texture.width;
          float textureHeight = texture.height;
          // Only the shorter texture side is scaled down, keeping the aspect ratio. For a 64x32
          // texture with spriteScale 1, scale is (1, 0.5) and offset (0, 0.25), which centers it
          // vertically.
          float cellScaleX = textureWidth < textureHeight ? textureWidth / textureHeight : 1f;
          float cellScaleY = textureHeight < textureWidth ? textureHeight / textureWidth : 1f;
          cellScaleX *= spriteScale;
          cellScaleY *= spriteScale;
          float cellOffsetX = (1f - cellScaleX) * 0.5f;
          float cellOffsetY = (1f - cellScaleY) * 0.5f;
          size = new Vector2(sprite.bounds.size.x * spriteScale, sprite.bounds.size.y * spriteScale);
          pivot = new Vector2(sprite.bounds.center.x * spriteScale, sprite.bounds.center.y * spriteScale);
          offset = new Vector2(cellOffsetX, cellOffsetY);
          scale = new Vector2(cellScaleX, cellScaleY);
          // Dividing by the texture size turns the sprite's pixel rectangle into 0..1 texture
          // coordinates.
          rect = new Rect(sprite.rect.x / textureWidth, sprite.rect.y / textureHeight, sprite.rect.width / textureWidth, sprite.rect.height / textureHeight);
        }
        else
        {
          // Without a sprite or texture, the result is an untextured square of spriteScale
          // covering the full 0..1 rectangle.
          texture = null;
          size = new Vector2(spriteScale, spriteScale);
          pivot = Vector2.zero;
          offset = Vector2.zero;
          scale = new Vector2(spriteScale, spriteScale);
          rect = new Rect(0f, 0f, 1f, 1f);
        }
        alpha = spriteAlpha;
      }
    }

  }

}
