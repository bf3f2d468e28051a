/*
 * One purchasable package inside an offer window. Init passes the type to the button, sets the
 * discount text and writes each reward count into the label with the same reward type. While
 * enabled, it passes the button's click on as OnOfferButtonClicked, and RefreshPrice forwards the
 * price text to the button. Any serialized reference may be left empty, and missing parts are
 * skipped.
 */
using UnityEngine;
using System.Collections.Generic;

public class PurchaseSection : MonoBehaviour
{
    public event System.Action<PurchaseType>                OnOfferButtonClicked;

    [SerializeField]
    private PurchaseOfferButton         offerButton;
    [SerializeField]
    private TextMeshController          discountLabel;
    [SerializeField]
    private RewardLabel[]               rewardLabels;

    public void Init(PurchaseType type, string discountString, Dictionary<RewardType, int> rewards)
    {
        if (offerButton != null)
        {
            offerButton.Init(type);
        }

        if (discountLabel != null)
        {
            discountLabel.SetText(discountString);
        }

        // Rewards without a matching label, or whose label has no text mesh, are skipped without
        // an error.
        if (rewards != null)
        {
            foreach (KeyValuePair<RewardType, int> reward in rewards)
            {
                RewardLabel rewardLabel = System.Array.Find<RewardLabel>(rewardLabels,
                                                                        (x) => { return x.type == reward.Key; });
                if (rewardLabel != null && rewardLabel.rewardCountLabel != null)
                {
                    // For example, a Coins reward of 500 writes "500".
                    rewardLabel.rewardCountLabel.SetText(reward.Value.ToString());
                }
            }
        }
    }

    #region Unity Events

    private void OnEnable()
    {
        if (offerButton != null)
        {
            offerButton.OnButtonPressed += FireOnOfferButtonClicked;
        }
    }

    private void OnDisable()
    {
        if (offerButton != null)
        {
            offerButton.OnButtonPressed -= FireOnOfferButtonClicked;
        }
    }

    #endregion

    private void FireOnOfferButtonClicked(PurchaseType type)
    {
        if (OnOfferButtonClicked != null)
        {
            OnOfferButtonClicked(type);
        }
    }

    public void RefreshPrice(string priceString)
    {
        if (offerButton != null)
        {
            offerButton.RefreshPrice(priceString);
        }
    }

    [System.Serializable]
    public class RewardLabel
    {
        public RewardType               type;
        public TextMeshController       rewardCountLabel;
    }
}
