/*
 * Abstract Unity component for a placeable role; subclasses supply the sprite, name, instancing
 * and draw data, and texture is derived from the sprite.
 */
using UnityEngine;

namespace FunTileCore
{
  [System.Serializable]
  public abstract class RoleBase : MonoBehaviour
  {
    public Texture texture   {get{return sprite != null ? sprite.texture : null;}}
    public abstract Sprite sprite     {get;}
    public abstract string baseName   {get;}
    public abstract void CreateInstance(RoleLocation location);
    public abstract void DestroyInstances();
    public abstract TileData.Draw GetDraw();
  }

}
