/*
 * Scroll-area item that adds a score and a place cup to the named-person display. RefreshTexts
 * lets the base fill its texts first. For MiniTopPersonData it then writes the score into the
 * slot's text mesh and sets the cup. _scoreTextMesh and _placeSprite are indexed by the same slot
 * index passed in by the caller.
 */
using UnityEngine;

namespace SocialArea
{
    public class ScrollableMiniTopItem : ScrollableAreaNamedPersonItem
    {
        [SerializeField]
        private TextMeshController[] _scoreTextMesh;

        [SerializeField]
        private tk2dSprite[] _placeSprite;

        protected override void RefreshTexts(PersonDispalyData data, int index)
        {
            base.RefreshTexts(data,index);
            MiniTopPersonData miniTopData = data as MiniTopPersonData;
            if (miniTopData != null)
            {
                _scoreTextMesh[index].Text = miniTopData.Score.ToString();
                _scoreTextMesh[index].Commit();
                ApplyPlace(miniTopData, index);
            }
        }

        private void ApplyPlace(MiniTopPersonData miniTopData, int index)
        {
            if (miniTopData.Place > 0)
            {
                _placeSprite[index].gameObject.SetActive(true);
                // Places 1 to 3 choose cup_01 to cup_03. A place above 3 shows the sprite but
                // keeps whatever sprite it had before.
                switch (miniTopData.Place)
                {
                    case 1:
                        _placeSprite[index].SetSprite("cup_01");
                        break;
                    case 2:
                        _placeSprite[index].SetSprite("cup_02");
                        break;
                    case 3:
                        _placeSprite[index].SetSprite("cup_03");
                        break;
                }
            }
            else
            {
                // A place of 0 or below hides the cup.
                _placeSprite[index].gameObject.SetActive(false);
            }
        }
    }
}
