using UnityEngine;

/// <summary>
/// A reward slot of a panel: the reward's icon and quantity. Deactivate hides an unused slot.
/// </summary>
public abstract class BaseRewardNode : MonoBehaviour
{
    [SerializeField] protected TextMeshController _quantityMesh;
    [SerializeField] protected tk2dBaseSprite _icon;

    public virtual void RefreshNode(RewardNodeItem item)
    {
        gameObject.SetActive(true);
        _icon.SetSprite(SpriteHelper.GetRewardSpriteName(item.Type));
        _quantityMesh.SetText(item.Quantity.ToString());
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
