/*
 * Holds the header, bottom label, two buttons and attribute cells of a skip-time popup; its Init
 * currently does nothing.
 */
using UnityEngine;
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Data;

namespace GameCore.UI.CharacterSelection
{
    public class UICharacterSelection_Parametr_PopupSkipTime : MonoBehaviour
    {
        public UILabel headerLabel;
        public UILabel bottomLabel;

        public UIButton btnWatchAds;
        public UIButton btnSkipTime;

        public UICharacterSelection_Parametr_InvetarCell[] cells;

        public void Init()
        {

        }
    }
}
