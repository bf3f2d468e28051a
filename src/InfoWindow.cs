/*
 * Message box with a localized header, a body and a close button; closing it raises OnWindowClosed
 * with this window.
 */
using UnityEngine;

public class InfoWindow : BaseWindow 
{
	public event System.Action<InfoWindow> OnWindowClosed;

	public tk2dUIItem CloseButton;
	public TextMeshController Header, Message;

	public void Init(LangElement header, LangElement message)
	{
		// Both elements are resolved through LangManager and passed to the string overload, which
		// also applies the current language's font.
		Init(LangManager.GetText(header), LangManager.GetText(message));
	}

	public void Init(string header, string message)
	{
		Header.Text = header;
		Header.ChangeFont(LangManager.GetCurrentFont());
		Header.Commit();

		Message.Text = message;
		Message.ChangeFont(LangManager.GetCurrentFont());
		Message.Commit();
	}

	private void OnEnable()
	{
		CloseButton.OnClickUIItem += OnCloseButtonPressed;
	}

	private void OnDisable()
	{
		CloseButton.OnClickUIItem -= OnCloseButtonPressed;
	}

	protected override void OnBackPressed()
	{
		// Back is routed through the close handler, so OnWindowClosed listeners are notified
		// either way.
		OnCloseButtonPressed(CloseButton);
	}

	private void OnCloseButtonPressed(tk2dUIItem obj)
	{
		OnWindowClose();
		if (OnWindowClosed != null)
			OnWindowClosed (this);
	}
}
