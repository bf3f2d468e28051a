using System;
using UnityEngine;

/// <summary>
/// One friend row of SelectFriendWindow; a tap selects or unselects the friend.
/// </summary>
public class SelectFriend : MonoBehaviour
{
    /// <summary>
    /// Invite: friends not in the game get an invite. Request: in-app friends get an app request.
    /// </summary>
    public enum WindowMode
    {
        Invite,
        Request
    }

    [SerializeField]
    private tk2dUIItem _button;

    [SerializeField]
    private TextMeshController _nameText;

    [SerializeField]
    private GameObject _checkMark;

    public SocialProfile Profile { get; private set; }
    public bool IsSelected { get; private set; }

    public event Action<SelectFriend> OnSelectionChanged;

    public void Init(SocialProfile profile, bool selected)
    {
        Profile = profile;
        _nameText.Text = profile.FirstName + " " + profile.LastName;
        _nameText.Commit();
        SetSelected(selected);
    }

    public void SetSelected(bool selected)
    {
        IsSelected = selected;
        _checkMark.SetActive(selected);
    }

    private void OnEnable()
    {
        _button.OnClickUIItem += OnPressed;
    }

    private void OnDisable()
    {
        _button.OnClickUIItem -= OnPressed;
    }

    private void OnPressed(tk2dUIItem item)
    {
        SetSelected(!IsSelected);
        if (OnSelectionChanged != null)
        {
            OnSelectionChanged(this);
        }
    }
}
