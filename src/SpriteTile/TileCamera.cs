using UnityEngine;

namespace SpriteTile
{
	//TileCamera is a helper object for holding some convienence info on the tilemap cameras
	public class TileCamera  {
		public string camName;					//Name of camera for debugging purposes
		public Camera cam;						//The actual camera object
		public Transform camTransform;			//The tranform component of the camera
		public int addBorder;					//For cameras with border, this is the amount of tilemap border it captures

		public TileCamera(string name, Camera camera, int border) {
			camName = name;
			cam = camera;
			// Cached once at construction, so camera must not be null here.
			camTransform = cam.transform;
			addBorder = border;
		}
	}
}
