/*
 * Shows the defeat popup: stops every playlist and starts the given defeat playlist on the music
 * controller, then either pops the current scene on exit or replaces it with the store scene from
 * the button.
 */
using QuareVia;
using UnityEngine;
using UnityEngine.UI;

namespace Dungeon
{
    public class DefeatModel : PopupOneModel
    {
        public void Initialize(string playlist)
        {
            InitializeHeading("Defeated!", ExitHandler, Close.YES);
            InitializeOne("You have been defeated by the dungeon dwellers. The Dungeoneers Academy teleport will return you safely just as you were before entering.",
                          StoreHandler, Color.green, "Go To Store", Close.YES);

            MasterAudio.StopAllPlaylists(); //first clean up whatever's playing
            Debug.Log("Play defeat: " + playlist);
            MasterAudio.StartPlaylist(Master.instance.musicController, playlist);
        }

        private void ExitHandler()
        {
            InterfaceStack.PopScene();
        }

        private void StoreHandler()
        {
            InterfaceStack.ReplaceScene(Master.instance.storeScene);
        }
    }
}
