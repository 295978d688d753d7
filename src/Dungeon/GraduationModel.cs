/*
 * Shows the graduation popup with the player's name, using the given handler for both exit and
 * Continue, and hands out the diploma as soon as it is initialized, not when Continue is pressed.
 */
using QuareVia;
using UnityEngine;
using UnityEngine.UI;

namespace Dungeon
{
    public class GraduationModel : PopupOneModel
    {
        public void Initialize(PopupModel.PopupHandler handler)
        {
            InitializeHeading("Graduation!", handler, Close.YES);
            InitializeOne(Master.instance.GetPlayerName(), handler, Color.green, "Continue", Close.YES);
            Master.instance.HandOutDiploma();
        }
    }
}
