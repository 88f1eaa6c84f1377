/*
 * ChipMove animates a chip along a cubic Bezier curve while interpolating its scale. A caller sets
 * the path with SetPath or CloneStartMove, optionally calls SetScale and SetTargetHandler, and
 * then calls Move, which enables the component. Enabling raises the chip's sorting order, Update
 * advances along the curve until the target is reached, and StopMoving fires the handler and
 * disables the component, which restores the sorting order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChipMove : MonoBehaviour
{
	private const float MOVEMENT_ERROR = 0.0001f;
	private ChipBehavior chipBehavior;

	public float Speed = 0.2f;
    public GameObject TrailPrefab;
	
	private Vector3 _startPosition = Vector3.zero;
	private Vector3 _targetPosition = Vector3.zero;

	private Vector3 _controlPoint1 = Vector3.zero;
	private Vector3 _controlPoint2 = Vector3.zero;
	
	private Vector3 _startScale = Vector3.zero;
	private Vector3 _targetScale = Vector3.zero;
	
	private Action _targetHandler;

	private bool _isMoving;
	private float _lastTime;
	private GameObject _trail;
	private int _sortingOrder;
	private string _chip_dir;
	private float scaleOff;
	/// <summary>
	/// Local targets for CloneStartMove, indexed 0 to 2; index 1 is the centre slot.
	/// </summary>
	private List<Vector3> ClonePos = new List<Vector3> {new Vector3(-2.53f, 0.05f, 0), new Vector3(0, 0, 0), new Vector3(2.38f, 0.05f, 0)};

	private void Awake()
	{
		chipBehavior = GetComponent<ChipBehavior>();
	}

	private void OnEnable()
	{
		_isMoving = false;
		_lastTime = 0;
		// The current order is saved for OnDisable to restore; 401 draws the moving chip above the
		// board chips.
		_sortingOrder = chipBehavior.GetSortingOrder();
		chipBehavior.SetSortingOrder(401);	//constant
		_isMoving = true;
	}

	private void OnDisable()
	{	
		// Clearing the direction means each move needs a fresh SetPath or CloneStartMove to get a
		// trail.
		_chip_dir = string.Empty;
		chipBehavior.SetSortingOrder(_sortingOrder);
	}

	private void Update()
	{
		if (!_isMoving)
		{
			return;
		}

		// Speed is the fraction of the curve covered per second, so at 0.2 a move takes about five
		// seconds.
		_lastTime += Time.deltaTime * Speed;

		if (_lastTime > 1f)
		{
			_lastTime = 1f;
		}

		// At t = 1 the curve returns the target exactly, so the distance test always ends the
		// move.
		if (UpdatePositionAndScale())
		{
			StopMoving();
		}
		
	}

	private void StopMoving()
	{
		_isMoving = false;
		if (_trail != null)
		{
			Destroy(_trail);
		}
		// The handler runs before enabled is cleared, so OnDisable restores the saved sorting
		// order after the handler has run.
		if (_targetHandler != null)
		{
			_targetHandler();
		}
		enabled = false;
	}
	
	public void Move()
	{
		enabled = true;
		
		if (_chip_dir == "TRAY" || _chip_dir == "CLONE") {
			_trail = Instantiate(TrailPrefab);
	        _trail.transform.SetParent(transform, false);
		}
	}

	public void CloneStartMove(int targetPos)
	{
		transform.localScale = Vector3.one;
		_targetPosition = ClonePos[targetPos];
		_startPosition = new Vector2(transform.position.x, transform.position.y);
		_controlPoint1 = _startPosition;
		_controlPoint2 = new Vector2(_targetPosition.x, _targetPosition.y + 4f);
		_startScale = transform.localScale;
		_chip_dir = "CLONE";

		// The centre slot grows the chip to 1.2 and the side slots shrink it to 0.9.
		if (targetPos == 1)
		{
			_targetScale = new Vector2(1.2f, 1.2f);
		}
		else
		{
			_targetScale = new Vector2(0.9f, 0.9f);
		}
	}
	
	public void SetPath(string dir, Vector3 startPosition, Vector3 targetPosition, Vector3 control)
	{	
		_chip_dir = dir;
		_startPosition = startPosition;
		_targetPosition = targetPosition;
		// Both paths rise 2 units above the start. A TRAY move takes the caller's second control
		// point; any other move uses a point 2 units above the target.
		if (dir == "TRAY") {
			_controlPoint1 = new Vector3 (_startPosition.x, _startPosition.y + 2f, _startPosition.z);
			_controlPoint2 = control;
		} else {
			_controlPoint1 = new Vector3 (_startPosition.x, _startPosition.y + 2f, _startPosition.z);
			_controlPoint2 = new Vector3 (_targetPosition.x, _targetPosition.y + 2f, _targetPosition.z);
		}
	}
	
	public void SetScale(Vector3 startScale, Vector3 targetScale)
	{
		_startScale = startScale;
		_targetScale = targetScale;
	}
	
	public void SetTargetPosition(Vector3 targetPosition)
	{
		_targetPosition = targetPosition;
	}
	
	public void SetTargetHandler(Action targetHandler)
	{
		_targetHandler = targetHandler;
	}
	
	private bool UpdatePositionAndScale()
	{
			if ((transform.localPosition - _targetPosition).magnitude > MOVEMENT_ERROR)
			{
				transform.localPosition = CalculateBezierPoint (_lastTime, _startPosition, _controlPoint1, _controlPoint2, _targetPosition);
				transform.localScale = Vector3.Lerp(_startScale, _targetScale, _lastTime);
				return false;
			}
			return true;
	}

	/// <summary>
	/// Bernstein form of a cubic Bezier; at t = 0.5 the weights are 0.125, 0.375, 0.375 and 0.125.
	/// </summary>
	private Vector3 CalculateBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
	{
		float u = 1 - t;
		float tt = t*t;
		float uu = u*u;
		float uuu = uu * u;
		float ttt = tt * t;
		
		Vector3 p = uuu * p0;
		p += 3 * uu * t * p1;
		p += 3 * u * tt * p2;
		p += ttt * p3;
		
		return p;
	}
}
