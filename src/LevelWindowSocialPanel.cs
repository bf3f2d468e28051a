/*
 * Social panel in a level window that switches content by LevelWindowSocialMode and resizes its
 * background to fit. RefreshPanel takes the LevelWindowSocialPanelLayout for the mode and turns
 * _layoutItems on or off from its State flags. It moves _layoutItems[1], used as the invite
 * button, to the layout's height. It then fills content for the mode: reward icons, score and a
 * language-specific layout when Offline, and the mini top when Online. Clicks on the login and
 * invite buttons are passed on as the OnLoginPressed and OnInvitePressed events. Handlers are
 * added in OnEnable and removed in OnDisable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelWindowSocialPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject[] _layoutItems;

    [SerializeField]
    private LevelWindowSocialPanelLayout[] _layouts;

    [SerializeField]
    private tk2dSlicedSprite _background;

    [SerializeField]
    private TextMeshController _scoreTextMesh;

    [SerializeField]
    private GameObject[] _localizedLayouts;

    [SerializeField]
    private MiniTopController _miniTopController;

    [SerializeField]
    private tk2dUIItem[] _ruAuthButtons;

    [SerializeField]
    private tk2dUIItem _enAuthButton;

    private tk2dUIItem _inviteButton;

    [SerializeField]
    private GameObject[] _rewardIcons;

    [SerializeField]
    private float _scoreOffset = 50;

    private LevelWindowSocialMode _mode;

    /// <summary>
    /// Records which localized layouts have already been shifted up, so that each one is shifted at
    /// most once.
    /// </summary>
    private readonly HashSet<GameObject> _raisedLayouts = new HashSet<GameObject>();

    public event Action<bool> OnInvitePressed;

    public event Action<SocialNetworkType> OnLoginPressed;

    public void RefreshPanel(LevelWindowSocialMode mode, List<FriendProgress> progress, SocialProfile player, int score, bool isRewardAvaliable = false)
    {
        // Change to the background height; it stays zero except when Offline mode has no score.
        float additionalLength = 0;
        _mode = mode;
        int modeIndex = (int)mode;
        ApplyLayout(modeIndex);

        if (mode == LevelWindowSocialMode.Offline)
        {
            for (int i = 0; i < _rewardIcons.Length; i++)
            {
                _rewardIcons[i].SetActive(isRewardAvaliable);
            }

            if (score > 0)
            {
                _scoreTextMesh.gameObject.SetActive(true);
                _scoreTextMesh.Text = LangManager.GetText(LangElement.TopPlayerStub) + ": " + score.ToString();
                _scoreTextMesh.Commit();
            }
            else
            {
                _scoreTextMesh.gameObject.SetActive(false);
                // For example, with BackgroundLength 300 and _scoreOffset 50, an offline panel
                // with no score gets a background 250 tall.
                additionalLength = -_scoreOffset;
            }


            LangType currentLang = LangManager.GetCurrentLanguage();
            bool isRussian = currentLang == LangType.RU;
            // Entry 0 shows for Russian and entry 1 for any other language. Both are still raised
            // when there is no score, even the hidden one.
            ChangeLocalizedLayout(_localizedLayouts[0], ( isRussian ) , score > 0);
            ChangeLocalizedLayout(_localizedLayouts[1], ( ! isRussian ), score > 0);
        }
        else if (mode == LevelWindowSocialMode.Online)
        {
            _miniTopController.RefreshMiniTop(progress, player, score);
        }

        // Keeps the current width and only changes the height.
        _background.dimensions = new Vector2(_background.dimensions.x, _layouts[modeIndex].BackgroundLength + additionalLength);
    }
    
    /// <summary>
    /// The first call without a score moves the object up by _scoreOffset in world space; repeated
    /// refreshes leave it there.
    /// </summary>
    private void ChangeLocalizedLayout(GameObject obj, bool active, bool scoreEnabled)
    {
        obj.SetActive(active);
        // HashSet.Add returns false for an object that is already present, so no second shift is
        // applied. A later refresh that has a score does not move the object back down.
        if (!scoreEnabled && _raisedLayouts.Add(obj))
        {
            obj.GetComponent<Transform>().position += new Vector3(0, _scoreOffset, 0);
        }
    }

    private void ApplyLayout(int index)
    {
        int layoutCount = _layoutItems.Length;
        for (int i = 0; i < layoutCount; i++)
        {
            // Each layout's State must have at least as many entries as _layoutItems.
            _layoutItems[i].SetActive(_layouts[index].State[i]);
        }
        // Index 1 of _layoutItems is treated as the invite button both here and in OnEnable and
        // OnDisable.
        Transform inviteButtonTransform = _layoutItems[1].GetComponent<Transform>();
        inviteButtonTransform.localPosition = new Vector3(inviteButtonTransform.localPosition.x,
            _layouts[index].InvitePosition, inviteButtonTransform.localPosition.z);
    }


    private void OnEnable()
    {
        int count = _ruAuthButtons.Length;
        for (int i = 0; i < count; i++)
        {
            _ruAuthButtons[i].OnClickUIItem += RuAuthButtonOnClick;
        }

        _enAuthButton.OnClickUIItem += EnAuthButtonClick;


        // The invite button component is looked up once and cached, so the same instance is
        // subscribed and unsubscribed.
        if (_inviteButton == null)
        {
            _inviteButton = _layoutItems[1].GetComponent<tk2dUIItem>();
        }
        _inviteButton.OnClickUIItem += OnInviteButttonPressed;
    }

    private void OnDisable()
    {
        int count = _ruAuthButtons.Length;
        for (int i = 0; i < count; i++)
        {
            _ruAuthButtons[i].OnClickUIItem -= RuAuthButtonOnClick;
        }

        _enAuthButton.OnClickUIItem -= EnAuthButtonClick;


        if (_inviteButton == null)
        {
            _inviteButton = _layoutItems[1].GetComponent<tk2dUIItem>();
        }
        _inviteButton.OnClickUIItem -= OnInviteButttonPressed;
    }

    private void OnInviteButttonPressed(tk2dUIItem obj)
    {
        if (OnInvitePressed != null)
        {
            // Passes true only when the panel is in Invite mode.
            OnInvitePressed(_mode == LevelWindowSocialMode.Invite);
        }
    }

    private void RuAuthButtonOnClick(tk2dUIItem obj)
    {
        int index = 0;
        int count = _ruAuthButtons.Length;
        for (int i = 0; i < count; i++)
        {
            if (_ruAuthButtons[i] == obj)
            {
                // A button at array position i maps to SocialNetworkType value i + 1; for example,
                // the second button gives 2. A sender that is not in the array gives 0.
                index = i + 1;
                break;
            }
        }

        SocialNetworkType type = (SocialNetworkType)index;
        FireLoginPressedEvent(type);
    }

    private void FireLoginPressedEvent(SocialNetworkType type)
    {
        if (OnLoginPressed != null)
        {
            OnLoginPressed(type);
        }
    }

    private void EnAuthButtonClick(tk2dUIItem obj)
    {
        // The single non-Russian login button always requests Facebook.
        FireLoginPressedEvent(SocialNetworkType.Facebook);
    }
}


/// <summary>
/// Per-mode settings: one State flag for each panel item, the background height, and the invite
/// button's local y position.
/// </summary>
[Serializable]
public class LevelWindowSocialPanelLayout
{
    public bool[] State;
    public float BackgroundLength;
    public float InvitePosition;
}
