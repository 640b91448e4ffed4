/*
 * Shows one character portrait and level number. Init loads the image, sets the level and stages
 * scale tweens through UILevelUp.InitTween: the root in stage 1, the circle in stage 1 plus 0.15 s
 * and the level label's parent in stage 2. It then activates the object.
 */
using GameCore.UI.CharacterSelection;
using GameCore.UI.Lobby;
using ResourceCollection;
using UnityEngine;

namespace GameCore.UI.LevelUp
{
    public class UILevelUp_Character : MonoBehaviour
    {
        public TweenScale circleTS;
        public UI2DSprite sprCharacter;
        public UILabel labelLevelNum;

        public void Init(int charId, int level)
        {
            MainResourcesCollection.GetCharacterImageHd(charId, sprCharacter);
            labelLevelNum.text = level.ToString();
            UILevelUp.InitTween(gameObject.GetComponent<TweenScale>(), 1);
            UILevelUp.InitTween(labelLevelNum.transform.parent.GetComponent<TweenScale>(), 2);
            UILevelUp.InitTween(circleTS, 1, 0.15f);

            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
