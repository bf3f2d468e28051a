/*
 * Shows the progress and result of a share action over the share controls. StartShare hides the
 * controls and shows a progress group; OnShareFinished swaps that for a success or failure icon,
 * which Update blinks by fading alpha down and back up. After the blinks, success notifies the
 * IShareReciever and leaves the controls hidden, while failure restores the controls and hides the
 * optional ControllsCover.
 */
using UnityEngine;

public class ShareIndication : MonoBehaviour
{
	public GameObject Controlls;
	public GameObject ProgressGroup;
	public tk2dSprite Success;
	public tk2dSprite Failed;
	public GUILocalizedText CancelText;

	private bool _isSuccessAnimation = false;
	private bool _isFailedAnimation = false;
	private bool _addAlpha = false;
	/// <summary>
	/// Counts completed fade-out-and-in cycles; the animation stops when it reaches REPEATS.
	/// </summary>
	private int _animationCounter = 0;
	
	private const int REPEATS = 2;
	/// <summary>
	/// Alpha units per second: a fade from 1 to 0 takes about half a second, so two cycles last
	/// roughly two seconds.
	/// </summary>
	private const float ALPHA_SPEED = 2f;
	
	private IShareReciever _reciever;
	
	// Use this for initialization
	public void Init(IShareReciever reciever)
	{
		_reciever = reciever;
	}
	
	public void StartShare()
	{
		Controlls.SetActive(false);
		// The progress group stays hidden while a result icon from an earlier share is still on
		// screen.
		if (!Success.gameObject.activeInHierarchy && !Failed.gameObject.activeInHierarchy)
			ProgressGroup.SetActive(true);
		if (CancelText != null)
			CancelText.UpdateText();
	    if (ControllsCover != null)
	        ControllsCover.SetActive(true);
	}

    public void OnShareFinished(bool result)
    {
        // Each result starts by fading out from full white.
        _addAlpha = false;
        if (result)
        {
            Success.gameObject.SetActive(true);
            Success.color = Color.white;
            _animationCounter = 0;
            _isSuccessAnimation = true;
        }
        else
        {
            Failed.gameObject.SetActive(true);
            Failed.color = Color.white;
            _animationCounter = 0;
            _isFailedAnimation = true;
        }
        
        ProgressGroup.SetActive(false);
    }
	
	// Update is called once per frame
	void Update ()
	{
        SuccessAnimation();
        FailedAnimation();
	}

	private void SuccessAnimation()
	{
		if (_isSuccessAnimation)
		{
			if (!_addAlpha)
			{
				if (Success.color.a > 0)
					Success.color -= new Color(0, 0, 0, ALPHA_SPEED) * Time.deltaTime;
				else
					_addAlpha = true;
			}
			else
			{
				if (Success.color.a < 1)
					Success.color += new Color(0, 0, 0, ALPHA_SPEED) * Time.deltaTime;
				else
				{
					_animationCounter++;
					// The counter grows only once alpha is back at 1, so every cycle ends on a
					// fully visible icon before the next fade-out.
					if (_animationCounter == REPEATS)
					{
						_isSuccessAnimation = false;
						OnSuccessAnimationFinished();
					}
					else
						_addAlpha = false;
				}
			}
		}
	}
    
    private void FailedAnimation()
    {
        if (_isFailedAnimation)
        {
            if (!_addAlpha)
            {
                if (Failed.color.a > 0)
                    Failed.color -= new Color(0, 0, 0, ALPHA_SPEED) * Time.deltaTime;
                else
                    _addAlpha = true;
            }
            else
            {
                if (Failed.color.a < 1)
                    Failed.color += new Color(0, 0, 0, ALPHA_SPEED) * Time.deltaTime;
                else
                {
                    _animationCounter++;
                    if (_animationCounter == REPEATS)
                    {
                        _isFailedAnimation = false;
                        OnFailedAnimationFinished();
                    }
                    else
                        _addAlpha = false;
                }
            }
        }
    }
	
	private void OnSuccessAnimationFinished()
	{
		if (_reciever != null)
			_reciever.OnShareEnds();
		
		Success.gameObject.SetActive(false);
	}
    
    private void OnFailedAnimationFinished()
    {
        Failed.gameObject.SetActive(false);
        Controlls.SetActive(true);
        if (ControllsCover != null)
            ControllsCover.SetActive(false);
    }

    /// <summary>
    /// Optional overlay over the controls; every use checks it for null.
    /// </summary>
    public GameObject ControllsCover;
}
