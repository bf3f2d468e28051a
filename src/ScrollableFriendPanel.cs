/*
 * Shows the friends' progress from SocialWorker as a pooled list, sorted by level with the highest
 * first. Initailze subscribes to the worker's sync event once and then refreshes. Each finished
 * sync, whether it succeeded or not, rebuilds the sorted copy and redraws the rows. OnDestroy
 * removes the subscription.
 */
using System.Collections.Generic;
using SocialArea;

/// <summary>
/// Map panel of the in-app friends, furthest on the map first. It follows every sync.
/// </summary>
public class ScrollableFriendPanel : ScrollableAreaWithPool
{
    private List<FriendProgress> _friends = new List<FriendProgress>();
    private SocialWorker _socialWorker;

    public void Initailze()
    {
        // The null check stops repeated calls from subscribing the handler twice.
        if (_socialWorker == null)
        {
            _socialWorker = AppController.GetInstance().SocialWorker;
            _socialWorker.OnSyncFinished += OnSyncFinished;
        }
        Refresh();
    }

    private void OnDestroy()
    {
        if (_socialWorker != null)
        {
            _socialWorker.OnSyncFinished -= OnSyncFinished;
        }
    }

    private void OnSyncFinished(bool success)
    {
        Refresh();
    }

    private void Refresh()
    {
        // The list is copied before sorting, so the worker's own list keeps its order.
        _friends = new List<FriendProgress>(_socialWorker.GetFriendsProgress());
        _friends.Sort((a, b) => b.Level.CompareTo(a.Level));
        _maxCount = _friends.Count;
        InitArea();
    }

    protected override object GetDataObject(int index)
    {
        if (index < _maxCount)
        {
            // Each row expects a list of persons, and this panel puts exactly one friend in each
            // row.
            return new List<PersonDispalyData>()
            {
                new PersonDispalyData(_friends[index].profile)
            };
        }
        return null;
    }
}
