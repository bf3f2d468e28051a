using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows what the player has just been given; the rewards are already granted when it opens.
/// </summary>
public class RewardWindow : WindowWithClose
{
    [SerializeField] private TextMeshController _headerText;
    [SerializeField] private RewardPanel _rewardPanel;
    [SerializeField] private tk2dUIItem _takeButton;

    public void Initialze(List<RewardNodeItem> rewards)
    {
        _rewardPanel.RefreshPanel(rewards);
    }

    public void SetRewardHeaderText(LangElement header)
    {
        _headerText.SetText(header);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        _takeButton.OnClickUIItem += OnTakeButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _takeButton.OnClickUIItem -= OnTakeButtonPressed;
    }

    private void OnTakeButtonPressed(tk2dUIItem obj)
    {
        CloseWithEvent();
    }
}
