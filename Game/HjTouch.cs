/*
 * Holds one pointer's state, either the mouse or one touch, as fed in by its owner. Mouse
 * instances use initMouse, then setMouse, which moves the previous position into lastPos. Touch
 * instances copy position, finger id and phase from a Unity Touch through initTouch. worldPoint is
 * computed on each read through the shared camera in HjTouchBase.
 */
using UnityEngine;

public class HjTouch
{
	bool _isMouse;
	Touch _touch;

	public Vector3 startPos;
	Vector3 _lastPos;
	Vector3 _worldPoint;
	Vector3 _position;

	TouchPhase _phase;
	/// <summary>
	/// Mouse instances never overwrite this, so it stays 1 for them.
	/// </summary>
	int _fingerId = 1;

	public HjTouch(bool isMouse)
	{
		_isMouse = isMouse;
	}

	public bool isMouse
	{
		get { return _isMouse; }
	}

	public Touch touch
	{
		get { return _touch; }
	}

	public Vector3 lastPos
	{
		get { return _lastPos; }
	}

	public Vector3 worldPoint
	{
		get 
		{
			return  HjTouchBase.camera.ScreenToWorldPoint(new Vector3(_position.x, _position.y,0));
		}
	}

	public Vector3 position
	{
		get { return _position; }
	}

	public int fingerId
	{
		get { return _fingerId; }
	}

	public TouchPhase phase
	{
		get { return _phase; }
		set { _phase = value; }
	}

	public void initMouse(Vector3 pos)
	{
		if (_isMouse)
		{
			startPos = pos;
			_lastPos = pos;
			_position = pos;
		}
	}

	public void setMouse(Vector3 pos)
	{
		if (_isMouse)
		{
			_lastPos = _position;
			_position = pos;
		}
	}

	public void initTouch(Touch touch)
	{
		if (!_isMouse)
		{
			_touch = touch;
            _position = touch.position;
			_fingerId = touch.fingerId;
			_phase = touch.phase;
		}
	}
}
