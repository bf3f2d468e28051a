/*
 * Button for a bonus package. Init stores the package type, writes a localized "buy for" label
 * with that package's coin price, and then recentres the label's renderers. Clicks are raised
 * again with the button itself, so listeners can read its type through GetPackageType.
 */
using UnityEngine;

/// <summary>
/// Bonus package button.
/// </summary>
public class BonusPackageButton : MonoBehaviour
{
	public event System.Action<BonusPackageButton> OnButtonPressed;
	//the main button
	[SerializeField] private tk2dUIItem _mainButton;
	protected BonusPackageType _type;
	[SerializeField] protected TextMeshController _buyForText;
	
	[SerializeField] private MultipleRendererCenterFormatter _centerFormatter;
	
	public void Init(BonusPackageType type)
	{
		_type = type;
		LocalizeButtonsText(BonusPackageDataHolder.GetDataForPackage(type).CoinsPrice);
	}
	
	private void OnEnable()
	{
		_mainButton.OnClickUIItem += OnMainButtonPressed;
	}
	
	private void OnDisable()
	{
		_mainButton.OnClickUIItem -= OnMainButtonPressed;
	}
	
	private void OnMainButtonPressed(tk2dUIItem obj)
	{
		if (OnButtonPressed != null)
		{
			OnButtonPressed(this);
		}
	}
	
	public BonusPackageType GetPackageType()
	{
		return _type;
	}

	/// <summary>
	/// The overload without parameters uses a different text key. It fills the placeholder with an
	/// empty string instead of a price and does not recentre.
	/// </summary>
	protected virtual void LocalizeButtonsText()
	{
		string buyFor = LangManager.GetText(LangElement.BuyForButtonLabel);
		string toprint = string.Format(buyFor, string.Empty);
		_buyForText.Text = toprint;
		_buyForText.ChangeFont(LangManager.GetCurrentFont());
		_buyForText.Commit();
	}
	
	protected virtual void LocalizeButtonsText(int price)
	{
		string buyFor = LangManager.GetText(LangElement.BuyFor);
		string toprint = string.Format(buyFor, price);
		_buyForText.Text = toprint;
		_buyForText.ChangeFont(LangManager.GetCurrentFont());
		_buyForText.Commit();
		
		// Runs after Commit, so the formatter measures the renderer bounds of the updated text.
		_centerFormatter.FormatCenter();
	}

}
