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

	private bool removeDrug;

	public float max_scale = 1.2f;

	private void Start()
	{
		_drag_me = false;
		_division = 100;
		BoxCollider component = base.gameObject.GetComponent<BoxCollider>();
		component.size = new Vector3(Screen.width, Screen.height, 1f);
	}

	public void Init()
	{
		for (int i = 0; i < carousel_elements.Count; i++)
		{
			ClickSender component = carousel_elements[i].GetComponent<ClickSender>();
			component.Press += OnCardPress;
		}
	}

	public void AddScroll(int direction)
	{
		_drag_me = true;
		removeDrug = true;
		_pressed_time = 0.5f;
		_prev_x = UICamera.lastTouchPosition.x + (float)(160 * direction) * AppConfig.Instance.dialogsMulty;
	}

	private void Update()
	{
		if (_drag_me)
		{
			_pressed_time += Time.deltaTime;
			float x = UICamera.lastTouchPosition.x;
			int num = Mathf.FloorToInt(x - _prev_x);
			if (carousel_elements[0].transform.localPosition.x < 0f && num > 0)
			{
				if (carousel_elements[0].transform.localPosition.x + (float)num > 0f)
				{
					num = (int)Mathf.Abs(carousel_elements[0].transform.localPosition.x);
				}
				for (int i = 0; i < carousel_elements.Count; i++)
				{
					GameObject gameObject = carousel_elements[i];
					Vector3 localPosition = gameObject.transform.localPosition;
					localPosition.x += num;
					gameObject.transform.localPosition = localPosition;
					float num2 = 6f * (AppConfig.Instance.card_width * max_scale + 5f);
					Vector3 localScale = gameObject.transform.localScale;
					localScale.x = max_scale - Mathf.Abs(localPosition.x / num2);
					localScale.y = localScale.x;
					gameObject.transform.localScale = localScale;
				}
				_prev_x = x;
			}
			else if (carousel_elements[carousel_elements.Count - 1].transform.localPosition.x > 0f && num < 0)
			{
				if (carousel_elements[carousel_elements.Count - 1].transform.localPosition.x + (float)num < 0f)
				{
					num = (int)carousel_elements[carousel_elements.Count - 1].transform.localPosition.x * -1;
				}
				for (int j = 0; j < carousel_elements.Count; j++)
				{
					GameObject gameObject2 = carousel_elements[j];
					Vector3 localPosition2 = gameObject2.transform.localPosition;
					localPosition2.x += num;
					gameObject2.transform.localPosition = localPosition2;
					float num3 = 6f * (AppConfig.Instance.card_width * max_scale + 5f);
					Vector3 localScale2 = gameObject2.transform.localScale;
					localScale2.x = max_scale - Mathf.Abs(localPosition2.x / num3);
					localScale2.y = localScale2.x;
					gameObject2.transform.localScale = localScale2;
				}
				_prev_x = x;
			}
			if (removeDrug)
			{
				removeDrug = false;
				_drag_me = false;
			}
		}
	}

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
		int num = Mathf.FloorToInt(_fin_x - _prev_x);
		int num2 = 4;
		GameObject gameObject = carousel_elements[0];
		Vector3 localPosition = gameObject.transform.localPosition;
		localPosition.x += (float)(num * num2) / _pressed_time;
		if (num > 0 && localPosition.x >= 0f)
		{
			num = Mathf.FloorToInt(0f - localPosition.x);
		}
		gameObject = carousel_elements[carousel_elements.Count - 1];
		localPosition = gameObject.transform.localPosition;
		localPosition.x += (float)(num * num2) / _pressed_time;
		if (num < 0 && localPosition.x <= 0f)
		{
			num = Mathf.FloorToInt(0f - localPosition.x);
		}
		for (int i = 0; i < carousel_elements.Count; i++)
		{
			gameObject = carousel_elements[i];
			localPosition = gameObject.transform.localPosition;
			localPosition.x += (float)(num * num2) / _pressed_time;
			TweenPosition tweenPosition = TweenPosition.Begin(gameObject, 0.5f, localPosition);
			gameObject.transform.localPosition = localPosition;
		}
		_pressed_time = 0f;
	}
}
