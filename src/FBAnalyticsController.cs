/*
 * Reports game events to Facebook App Events. The SDK is activated in Awake and again on resume.
 * After Initialize, the class listens to social login, invite, friend request and game-service
 * auth events, and turns game types into the parameters of each logged event. Awake sets the
 * static Instance, which the login handlers use. Purchases are logged through LogPurchase and all
 * other events through LogAppEvent.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

public class FBAnalyticsController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the last instance to wake replaces any earlier one.
	/// </summary>
	public static FBAnalyticsController Instance;

	/// <summary>
	/// Social network recorded by the last Login or Logout call.
	/// </summary>
	private SocialNetworkType _lastSocialType;
	
	/// <summary>
	/// Each call adds another subscription to the social and game-service events, so call it once.
	/// </summary>
	public void Initialize()
	{
		AppController.GetInstance().SocialWorker.OnFriendsRequestFinished += OnFriendsRequestFinished;
		AppController.GetInstance().SocialWorker.OnInviteFinished += OnInviteFinished;
		AppController.GetInstance().SocialWorker.OnLoginFinishedEvent += OnLoginFinished;
		AppController.GetInstance().GameCenterInitailzer.OnAuthFinished += OnGameCenterLoginFinished;
	}
	
	public void ActivateFB()
	{
		if (FB.IsInitialized)
		{
			FB.ActivateApp();
		}
		else
		{
			// If the SDK is not initialized yet, Init runs first and activation happens in its
			// callback.
			InitDelegate callback = delegate { FB.ActivateApp(); };
			FB.Init(callback);
		}
	}
	
	public void SendThirdPartyLogin(ThirdPartyLoginType loginType)
	{
		Dictionary<string, object> details = new Dictionary<string, object>();
		string paramValue = string.Empty;
		switch (loginType)
		{
			case ThirdPartyLoginType.FB:
				paramValue = "fb";
				break;
			case ThirdPartyLoginType.OK:
				paramValue = "ok";
				break;
			case ThirdPartyLoginType.VK:
				paramValue = "vk";
				break;
			case ThirdPartyLoginType.None:
				paramValue = "none";
				break;
            case ThirdPartyLoginType.GooglePlayGameService:
                paramValue = "gp_game_service";
                break;
			// An unmapped login type logs a message, and the event is still sent with an empty
			// method string.
			default:
				Debug.Log("No implementation for " + loginType);
				break;
		}
		details.Add("fb_registration_method", paramValue);
		string eventName = "fb_mobile_complete_registration";
		SendEvent(eventName, null, details);
	}
	
	public void SendThirdPartyLogin(SocialNetworkType socialType, ThirdPartyLoginCallReason callReason)
	{
		// Logout records the network and then goes on to send a registration event for it. Login
		// only records the network and returns without sending anything.
		if (callReason == ThirdPartyLoginCallReason.Logout)
		{
			_lastSocialType = socialType;
		}
		if (callReason == ThirdPartyLoginCallReason.Login)
		{
			if (_lastSocialType != socialType)
			{
				_lastSocialType = socialType;
			}
			return;
		}
		// Networks without a case here send no event.
		switch (socialType)
		{
			case SocialNetworkType.VK:
				SendThirdPartyLogin(ThirdPartyLoginType.VK);
				break;
			case SocialNetworkType.OK:
				SendThirdPartyLogin(ThirdPartyLoginType.OK);
				break;
			case SocialNetworkType.Facebook:
				SendThirdPartyLogin(ThirdPartyLoginType.FB);
				break;
			case SocialNetworkType.None:
				SendThirdPartyLogin(ThirdPartyLoginType.None);
				break;
		}
	}
	
	public void SendAchievedLevel(int levelNumber)
	{
		Dictionary<string, object> details = new Dictionary<string, object>();
		details.Add("fb_level", levelNumber);
		string eventName = "fb_mobile_level_achieved";
		SendEvent(eventName, null, details);
	}
	
	public void SendInvite(int count)
	{
		Dictionary<string, object> details = new Dictionary<string, object>();
		details.Add("fb_number_invited", count);
		string eventName = "fb_invite";
		SendEvent(eventName, null, details);
	}
	
	public void SendRequest(int count)
	{
		Dictionary<string, object> details = new Dictionary<string, object>();
		details.Add("fb_number_request", count);
		string eventName = "fb_request";
		SendEvent(eventName, null, details);
	}
	
	public void SendPaidAd()
	{
		string eventName = "fb_paid_ad";
		SendEvent(eventName);
	}
	
	public void SendInitiatedCheckout(ShopTypes shopType, string id, string currency, float valueToSum)
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		InitiatedCheckoutType contenType = GetInitiatedCheckoutType(shopType);
		// The enum value itself is stored as the content type, not a string.
		parameters.Add("fb_content_type", contenType);
		parameters.Add("fb_content_id", id);
		parameters.Add("fb_currency", currency);
		
		string eventName = "fb_mobile_initiated_checkout";
		SendEvent(eventName, valueToSum, parameters);
	}
	
	public void SendPurchased(ShopTypes shopType, string id, string currency, float valueToSum)
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		InitiatedCheckoutType contenType = GetInitiatedCheckoutType(shopType);
		parameters.Add("fb_content_type", contenType);
		parameters.Add("fb_content_id", id);
		parameters.Add("fb_currency", currency);
		
		// Purchases carry the amount and currency through LogPurchase instead of LogAppEvent.
		SendEventForLogPurchase(valueToSum, currency, parameters);
	}
	
	/// <summary>
	/// A null value or null params are passed as they are for events that have no amount or
	/// details.
	/// </summary>
	private void SendEvent(string name, float? valueToSum = null, Dictionary<string, object> @params = null)
	{
		FB.LogAppEvent(name, valueToSum, @params);
	}
	
	private void SendEventForLogPurchase(float valueToSum, string currency, Dictionary<string, object> @params)
	{
		FB.LogPurchase(valueToSum, currency, @params);
	}
	
	private InitiatedCheckoutType GetInitiatedCheckoutType(ShopTypes shopType)
	{
		// Coins1 through Coins9 count as a bank purchase and Unlimited counts as other; every
		// remaining shop type is an offer.
		switch (shopType)
		{
			case ShopTypes.Coins1:
			case ShopTypes.Coins2:
			case ShopTypes.Coins3:
			case ShopTypes.Coins4:
			case ShopTypes.Coins5:
			case ShopTypes.Coins6:
			case ShopTypes.Coins7:
			case ShopTypes.Coins8:
			case ShopTypes.Coins9:
				return InitiatedCheckoutType.Bank;
			case ShopTypes.Unlimited:
				return InitiatedCheckoutType.Other;
			default:
				return InitiatedCheckoutType.Offer;
		}
	}
	
	private void OnFriendsRequestFinished(bool isSuccess, InviteData data)
	{
		if (isSuccess)
		{
			// Only successful requests are reported, counted by the number of user IDs in the
			// data.
			SendRequest(data.UserIds.Length);
		}
	}
	
	private void OnInviteFinished(bool isSuccess, InviteData data)
	{
		if (isSuccess)
		{
			SendInvite(data.UserIds.Length);
		}
	}
	
	private void OnLoginFinished(LoginResponse response)
	{
		if (response.Code == (int) SocialErrorCode.NoError)
		{
            // Goes through the static Instance rather than this object.
            Instance.SendThirdPartyLogin(response.Type, ThirdPartyLoginCallReason.Login);
		}
	}

    private void OnGameCenterLoginFinished(bool isSuccess)
    {
        if (isSuccess)
        {
            // A successful game-service auth is always reported as the Google Play game service
            // method.
            Instance.SendThirdPartyLogin(ThirdPartyLoginType.GooglePlayGameService);
        }
    }
	
	void Awake()
	{
		Instance = this;
		ActivateFB();
	}

	private void OnApplicationPause(bool isPaused)
	{
		// Activates again when the app comes back from pause.
		if (!isPaused)
		{
			ActivateFB();
		}
	}
}
