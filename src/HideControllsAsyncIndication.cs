/*
 * Async indication that hides its controls while an operation runs. An optional stub, with
 * optional text, takes their place until the animation ends.
 */
using UnityEngine;

public class HideControllsAsyncIndication : BaseAsyncIndication
{
	[SerializeField] protected GameObject _controlls;
	
	[SerializeField] protected GameObject _stub;
	
	[SerializeField] protected GUILocalizedText _stubText;
	
	public override void Init()
	{
		base.Init();
		if (_stub != null)
		{
			// Both Init and Start hide the stub, so it is hidden whichever of the two runs first.
			_stub.SetActive(false);		
		}
	}
	
	// Use this for initialization
	protected override void Start ()
	{
		base.Start();
		if (_stub != null)
		{
			_stub.SetActive(false);		
		}
	}

	public override void ReportOperationStart()
	{
		base.ReportOperationStart();
		_controlls.SetActive(false);
		if (_stub != null)
		{
			_stub.SetActive(true);
		}
		if (_stubText != null)
		{
			_stubText.UpdateText(null);
		}
	}
	
	protected override void OnAnimationEnds(bool result)
	{
		_controlls.SetActive(true);
		if (_stub != null)
		{
			_stub.SetActive(false);
		}
		// Controls are shown again and the stub hidden before the base class handles the end of
		// the animation.
		base.OnAnimationEnds(result);
	}
}
