/*
 * Settings button handler that pushes the master settings scene onto the interface stack.
 */
using UnityEngine;
using QuareVia;

namespace Dungeon
{
    public class SettingsModel : MonoBehaviour
    {
        public void ButtonSettings()
        {
            InterfaceStack.PushScene(Master.instance.settingScene);
        }
    }
}
