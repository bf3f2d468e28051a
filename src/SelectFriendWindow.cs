/*
 * Builds one row per friend from a hidden template row, with every row selected. Init picks
 * invitable or in-app friends according to the mode. Send collects the ids of the selected
 * profiles and passes them, with the message, to SocialWorker's Invite or Request. The reply
 * closes the window and reports either success with the selected profiles or a failure without
 * them. The _sendStarted flag blocks a second send and the close button while a reply is pending.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lists up to 50 friends, all selected at first: friends not in the game for an invite, in-app
/// friends for an app request. Send passes the selection to the social network; the window then
/// reports the outcome and closes. Closing it first reports a failure.
/// </summary>
public class SelectFriendWindow : WindowWithClose
{
    private const float ROW_HEIGHT = 60f;

    [SerializeField]
    private SelectFriend _friendTemplate;

    [SerializeField]
    private tk2dUIItem _sendButton;

    private SelectFriendData _data;
    private List<SelectFriend> _rows = new List<SelectFriend>();
    private bool _sendStarted;

    public event Action<SelectFriendWindowResult> OnSelectWindowFinished;

    public void Init(SelectFriendData data)
    {
        _data = data;
        SocialWorker socialWorker = AppController.GetInstance().SocialWorker;
        List<SocialProfile> friends = data.Mode == SelectFriend.WindowMode.Invite
            ? socialWorker.Get50InvitableFriends()
            : socialWorker.Get50AppFriends();

        // The template itself stays hidden and only serves as the source of the copies, each of
        // which is switched on.
        _friendTemplate.gameObject.SetActive(false);
        Vector3 start = _friendTemplate.transform.localPosition;
        for (int i = 0; i < friends.Count; i++)
        {
            SelectFriend row = Instantiate(_friendTemplate, _friendTemplate.transform.parent);
            // Rows stack downward from the template's position, so row 2 sits 120 units below it.
            row.transform.localPosition = start + new Vector3(0, -ROW_HEIGHT * i, 0);
            row.gameObject.SetActive(true);
            row.Init(friends[i], true);
            _rows.Add(row);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        _sendButton.OnClickUIItem += OnSendPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _sendButton.OnClickUIItem -= OnSendPressed;
    }

    private List<SocialProfile> GetSelected()
    {
        var selected = new List<SocialProfile>();
        foreach (SelectFriend row in _rows)
        {
            if (row.IsSelected)
            {
                selected.Add(row.Profile);
            }
        }
        return selected;
    }

    /// <summary>
    /// Nothing is sent while no friend is selected.
    /// </summary>
    private void OnSendPressed(tk2dUIItem item)
    {
        List<SocialProfile> selected = GetSelected();
        // This also returns while a send is pending, so a double tap makes only one request.
        if (_sendStarted || selected.Count == 0)
            return;
        _sendStarted = true;

        string[] userIds = new string[selected.Count];
        for (int i = 0; i < selected.Count; i++)
        {
            userIds[i] = selected[i].Uid;
        }
        var inviteData = new InviteData(userIds, _data.Message);

        SocialWorker socialWorker = AppController.GetInstance().SocialWorker;
        if (_data.Mode == SelectFriend.WindowMode.Invite)
        {
            // The lambda captures the list built at this tap, so the result names the friends
            // actually sent, even if rows are toggled while the reply is pending.
            socialWorker.Invite(inviteData, (response) => OnSendFinished(response, selected));
        }
        else
        {
            socialWorker.Request(inviteData, (response) => OnSendFinished(response, selected));
        }
    }

    private void OnSendFinished(BaseResponse response, List<SocialProfile> selected)
    {
        _sendStarted = false;
        var result = new SelectFriendWindowResult();
        // Only a response code of 10 counts as success, and any other code leaves Selected null.
        result.Success = response.Code == 10;
        if (result.Success)
        {
            result.Selected = selected;
        }
        CloseWithEvent();
        Finish(result);
    }

    protected override void tk2dOnCloseButtonPressed(tk2dUIItem item)
    {
        // While a reply is pending the close button does nothing, so the result can then come only
        // from OnSendFinished.
        if (_sendStarted)
            return;
        base.tk2dOnCloseButtonPressed(item);
        // A default result carries Success false and no selection, so closing reports a failure.
        Finish(new SelectFriendWindowResult());
    }

    private void Finish(SelectFriendWindowResult result)
    {
        Action<SelectFriendWindowResult> finished = OnSelectWindowFinished;
        // The event is cleared before it is invoked, so a later Finish, including one set off by a
        // listener, reaches no one and each subscriber hears a single result.
        OnSelectWindowFinished = null;
        if (finished != null)
        {
            finished(result);
        }
    }
}
