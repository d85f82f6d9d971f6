/*
 * Scrolls a horizontal row of GameObjects by dragging. A press on this object (OnPress) or on any
 * element's ClickSender (OnCardPress) starts a drag, and the release ends it. While a drag is
 * active, Update moves every element by the pointer's horizontal change since the previous frame
 * and rescales each one by its distance from x = 0. Movement is clamped so the first element never
 * passes x = 0 going right and the last never passes x = 0 going left. AddScroll fakes a single
 * frame of drag. Init must run after carousel_elements is filled.
 */
using System.Collections.Generic;
using UnityEngine;

public class Carousel : MonoBehaviour
{
	public List<GameObject> carousel_elements;

	public List<int> element_positions;

	private float _start_x;

	private float _prev_x;

	private float _fin_x;

	private bool _drag_me;

	private float _pressed_time;

	private int _division;

	private bool removeDrag;

	public float max_scale = 1.2f;

	private void Start()
	{
		_drag_me = false;
		_division = 100;
		BoxCollider boxCollider = base.gameObject.GetComponent<BoxCollider>();
		// The collider is sized to the full screen (in screen pixels as local units), so a press
		// anywhere can reach this object's OnPress.
		boxCollider.size = new Vector3(Screen.width, Screen.height, 1f);
	}

	/// <summary>
	/// Each call adds another Press subscription for every element currently in the list. A call
	/// made while the list is empty subscribes nothing.
	/// </summary>
	public void Init()
	{
		for (int i = 0; i < carousel_elements.Count; i++)
		{
			ClickSender clickSender = carousel_elements[i].GetComponent<ClickSender>();
			clickSender.Press += OnCardPress;
		}
	}

	/// <summary>
	/// The touch x is left unchanged, so the next Update sees deltaX = -160 * direction *
	/// dialogsMulty. For example, with direction 1 and multiplier 1, deltaX is -160 and the row
	/// moves left. removeDrag stops the drag after that one frame.
	/// </summary>
	public void AddScroll(int direction)
	{
		_drag_me = true;
		removeDrag = true;
		_pressed_time = 0.5f;
		_prev_x = UICamera.lastTouchPosition.x + (160 * direction) * AppConfig.Instance.dialogsMulty;
	}

	private void Update()
	{
		if (_drag_me)
		{
			_pressed_time += Time.deltaTime;
			float x = UICamera.lastTouchPosition.x;
			// Pointer movement is floored to whole units. For example, a move of 3.7 becomes 3 and
			// a move of -0.2 becomes -1.
			int deltaX = Mathf.FloorToInt(x - _prev_x);
			// A rightward drag is applied only while the first element is still left of center. If
			// the step would overshoot, it is trimmed so the first element lands exactly at 0. For
			// example, at -100 with deltaX 150, deltaX becomes 100.
			if (carousel_elements[0].transform.localPosition.x < 0f && deltaX > 0)
			{
				if (carousel_elements[0].transform.localPosition.x + deltaX > 0f)
				{
					deltaX = (int)Mathf.Abs(carousel_elements[0].transform.localPosition.x);
				}
				for (int i = 0; i < carousel_elements.Count; i++)
				{
					GameObject element = carousel_elements[i];
					Vector3 localPosition = element.transform.localPosition;
					localPosition.x += deltaX;
					element.transform.localPosition = localPosition;
					// Scale falls linearly with distance and reaches max_scale - 1 at six slot
					// widths from center. For example, with card_width 100 the slot is 125, the
					// distance is 750, and a card at -750 gets scale 0.2.
					float scaleDistance = 6f * (AppConfig.Instance.card_width * max_scale + 5f);
					Vector3 localScale = element.transform.localScale;
					localScale.x = max_scale - Mathf.Abs(localPosition.x / scaleDistance);
					localScale.y = localScale.x;
					element.transform.localScale = localScale;
				}
				// _prev_x advances only when the row actually moves. While movement is blocked,
				// the pending delta keeps growing relative to the last applied position.
				_prev_x = x;
			}
			else if (carousel_elements[carousel_elements.Count - 1].transform.localPosition.x > 0f && deltaX < 0)
			{
				if (carousel_elements[carousel_elements.Count - 1].transform.localPosition.x + deltaX < 0f)
				{
					deltaX = (int)carousel_elements[carousel_elements.Count - 1].transform.localPosition.x * -1;
				}
				for (int j = 0; j < carousel_elements.Count; j++)
				{
					GameObject element = carousel_elements[j];
					Vector3 localPosition2 = element.transform.localPosition;
					localPosition2.x += deltaX;
					element.transform.localPosition = localPosition2;
					float scaleDistance = 6f * (AppConfig.Instance.card_width * max_scale + 5f);
					Vector3 localScale2 = element.transform.localScale;
					localScale2.x = max_scale - Mathf.Abs(localPosition2.x / scaleDistance);
					localScale2.y = localScale2.x;
					element.transform.localScale = localScale2;
				}
				_prev_x = x;
			}
			// This set is made only by AddScroll, and it ends the synthetic drag after a single
			// frame.
			if (removeDrag)
			{
				removeDrag = false;
				_drag_me = false;
			}
		}
	}

	/// <summary>
	/// NGUI press message on the full-screen collider. The press start is recorded as both start
	/// and previous x so the first Update delta is measured from it.
	/// </summary>
	private void OnPress(bool isDown)
	{
		if (isDown)
		{
			_drag_me = true;
			_start_x = UICamera.lastTouchPosition.x;
			_prev_x = _start_x;
		}
		else
		{
			_fin_x = UICamera.lastTouchPosition.x;
			_drag_me = false;
		}
	}

	/// <summary>
	/// Same bookkeeping as OnPress, so a drag that begins on a card also scrolls the row.
	/// </summary>
	private void OnCardPress(ClickSenderEvent cse)
	{
		if (cse.is_down)
		{
			_drag_me = true;
			_start_x = UICamera.lastTouchPosition.x;
			_prev_x = _start_x;
		}
		else
		{
			_fin_x = UICamera.lastTouchPosition.x;
			_drag_me = false;
		}
	}

	private void CreateTween()
	{
		int deltaX = Mathf.FloorToInt(_fin_x - _prev_x);
		int speedFactor = 4;
		GameObject element = carousel_elements[0];
		Vector3 localPosition = element.transform.localPosition;
		localPosition.x += (deltaX * speedFactor) / _pressed_time;
		if (deltaX > 0 && localPosition.x >= 0f)
		{
			deltaX = Mathf.FloorToInt(0f - localPosition.x);
		}
		element = carousel_elements[carousel_elements.Count - 1];
		localPosition = element.transform.localPosition;
		localPosition.x += (deltaX * speedFactor) / _pressed_time;
		if (deltaX < 0 && localPosition.x <= 0f)
		{
			deltaX = Mathf.FloorToInt(0f - localPosition.x);
		}
		for (int i = 0; i < carousel_elements.Count; i++)
		{
			element = carousel_elements[i];
			localPosition = element.transform.localPosition;
			localPosition.x += (deltaX * speedFactor) / _pressed_time;
			TweenPosition.Begin(element, 0.5f, localPosition);
			element.transform.localPosition = localPosition;
		}
		_pressed_time = 0f;
	}
}
