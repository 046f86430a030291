/*
 * Fades a full-screen GUITexture between fully transparent and a chosen colour. Fading picks the
 * direction, enables the texture and arms a start flag. The next Update stamps the start time and
 * then interpolates every frame until the duration passes. Awake must run before Fading, because
 * Fading uses the cached texture and AppState.
 */
using UnityEngine;
using Mage.Effects;

public class MgScreenFader : MonoBehaviour
{
	public FadingParams _fading = null;
	
	GUITexture _guiTexture = null;
	bool      _suspend = false;
	bool      _isDone = false;
	bool      _start = false;
	float	  _startTime  = 0.0f;
	float 	  _endTime	= 0.0f;
	float	  _duration = 0.0f;
	Color	  _colorFadeStart = Color.clear;
	Color 	  _colorFadeEnd   = Color.clear;
	AppState  _appState = null;
	
	public void Fading(FadingParams fadingParam)
	{
		_fading = fadingParam.ShallowCopy();
		Color from = _fading.color;
		from.a = 0f;
		// Out modes fade from transparent to the colour; every other mode fades from the colour to
		// transparent.
		if(_fading.mode == CyreDorFadingMode.Out || _fading.mode == CyreDorFadingMode.OutContinued)
		{
			_colorFadeStart = from;
			_colorFadeEnd = _fading.color;
			_guiTexture.color = from;
		}
		else
		{
			_colorFadeStart = _fading.color;
			_colorFadeEnd = from;
			_guiTexture.color = _fading.color;
		}
		
		if(_guiTexture.enabled == false) _guiTexture.enabled = true;
		
		if(_fading.isAutoSetUIViewMode)
		{
			_appState.uiViewMode |= CyreDorUIViewMode.FadingView;
		}				
		
		_suspend = false;
		_start = true;
	}
	
	void Awake()
	{
		_guiTexture = gameObject.GetComponent<GUITexture>();
		_guiTexture.pixelInset = new Rect(0,0,Screen.width,Screen.height);
		_guiTexture.color = Color.clear;
		_guiTexture.enabled = false;
		_suspend = true;
		_isDone = false;
		_appState = GlobalSingletonBehaviour<AppState>.instance;
	}
	
	void Update()
	{
		if(_suspend == true) return;
		
		if(_start == true)
		{
			_start = false;
			_startTime = Time.time;
			_endTime = _startTime + _fading.duration;
			_duration = _endTime - _startTime;
		}
		
		float currentTime = Time.time;
		// Example: a 0.5 s fade started at t=10 lerps at 0.5 (half alpha) in an Update at t=10.25.
		// After t=10.5 the end colour is set and updates stop.
		if(currentTime > _endTime)
		{
			_guiTexture.color = _colorFadeEnd;
			_suspend = true;
			if(_fading.isAutoSetUIViewMode)
			{
				_appState.uiViewMode &= ~CyreDorUIViewMode.FadingView;
			}
			
			// Continued modes leave the texture enabled at its end colour, so the screen stays
			// covered. In and Out disable it just below.
			if(_fading.mode == CyreDorFadingMode.In || _fading.mode == CyreDorFadingMode.Out)
			{
				_isDone = true;
			}
		}
		else
		{
			_guiTexture.color = Color.Lerp(_colorFadeStart, _colorFadeEnd, (currentTime - _startTime) / _duration);
		}
		
		if(_isDone == true)
		{
			_guiTexture.enabled = false;
			_isDone = false;
		}
	}
}
