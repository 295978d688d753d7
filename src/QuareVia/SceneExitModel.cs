/*
 * Exit button handler that pops the scene stack, which either returns to the previous scene or
 * quits.
 */
using UnityEngine;

namespace QuareVia
{
	public class SceneExitModel : MonoBehaviour
	{
		public void ButtonExit()
		{
			InterfaceStack.PopScene();
		}
	}
}
