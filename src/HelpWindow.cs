/*
 * Help window that shows a localized support message with the device identifier and app version,
 * and opens an email draft on request. Without a network connection, the send button shows a
 * no-internet info window instead.
 */
using UnityEngine;

public class HelpWindow : WindowWithClose
{
	[SerializeField]
	private tk2dUIItem _sendMailButton;

	[SerializeField]
	private TextMeshController _message;

	private void Start()
	{
		string message = string.Empty;
		// Android uses the ID from the analytics bridge, and other platforms use
		// SystemInfo.deviceUniqueIdentifier. Both go into the same template together with the
		// bundle version.
		if (Application.platform ==  RuntimePlatform.Android)
		{
			string baseMessage = LangManager.GetText(LangElement.HelpWindowMessage3);
			message = string.Format(baseMessage, AppController.GetInstance().AnalyticsSender.IdBridge.GetAndroidID(), AppController.GetInstance().AnalyticsSender.bundle_version);
		}
		else
		{
			string baseMessage = LangManager.GetText(LangElement.HelpWindowMessage3);
			message = string.Format(baseMessage, SystemInfo.deviceUniqueIdentifier, AppController.GetInstance().AnalyticsSender.bundle_version);
		}

		_message.Text = message;
		_message.Commit();
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();
		_sendMailButton.OnClickUIItem += OnSendButtonPressed;
	}

	protected override void OnDisable ()
	{
		base.OnDisable ();
		_sendMailButton.OnClickUIItem -= OnSendButtonPressed;
	}

	private void OnSendButtonPressed(tk2dUIItem obj)
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			string message, subject;
			LangType currLang = LangManager.GetCurrentLanguage();
			// Subject and body are chosen by the current language, and anything other than Russian
			// falls back to English.
			switch (currLang)
			{
				case LangType.EN:
					message = "Describe your problem: ";
					subject = "Mermaid - Technical support";
					break;
				case LangType.RU:
					message = "Опишите вашу проблему: ";
					subject = "Mermaid - Техническая поддержка";
					break;
				default:
					message = "Describe your problem: ";
					subject = "Mermaid - Technical support";
					break;
			}

			EmailHelper.SendEmail(subject, message);
		}
		else
		{
			// The window is cast to InfoWindow, and Init fills it with the no-internet texts.
			InfoWindow infoWindow = _windowsController.ShowWindow(WindowType.Info) as InfoWindow;
			infoWindow.Init(LangElement.NoInternetHeader, LangElement.NoInternetMessage);
		}
	}

	private void RefreshHelpText()
	{
	}
}
