/*
 * Loops the sprite's alpha along a curve about once a second and keeps its red, green and blue
 * channels unchanged.
 */
using UnityEngine;

public class AlphaChangeIndicator : MonoBehaviour
{
	[SerializeField] AnimationCurve _alphaCurve;
	
	private tk2dBaseSprite _mainSprite;
	
	private float _timer;
	
	void Start ()
	{
		_mainSprite = GetComponent<tk2dBaseSprite>();
	}

	void OnEnable()
	{
		_timer = 0.0f;
	}
	
	void Update () 
	{
		// When the timer passes 1 it resets to 0, so the curve repeats; that frame leaves alpha
		// unchanged.
		if (_timer < 1.0f)
		{
			_timer += Time.deltaTime;
			_mainSprite.color = new Color(_mainSprite.color.r, _mainSprite.color.g, _mainSprite.color.b, _alphaCurve.Evaluate(_timer));
		}
		else
		{
			_timer = 0.0f;
		}
	}
}
