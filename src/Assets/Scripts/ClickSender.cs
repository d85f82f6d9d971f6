/*
 * Turns NGUI press and click messages on its object into three events: Press on every down and up,
 * MouseHold once a press lasts past TIME_BORDER, and MouseClick for shorter presses unless
 * is_locked is set. Every handler receives the same ClickSenderEvent instance, so fields such as
 * action, is_down and id_int carry over between events. Label text given to SetLabel before Start
 * is stored and applied once the labels are found.
 */
using UnityEngine;
 
public class ClickSender : MonoBehaviour //Send event when gameobject is clicked
{
	public GameObject label_go;
	public GameObject label_2_go;
	public GameObject colliding_sprite;
	public delegate void SendClick(ClickSenderEvent cse);
	public event SendClick MouseClick;
	public delegate void SendHold(ClickSenderEvent cse);
	public event SendHold MouseHold;
	public delegate void SendPress(ClickSenderEvent cse);
	public event SendPress Press;
	/// <summary>
	/// Shared by all three events, so a handler that changes a field changes it for later events
	/// too.
	/// </summary>
	public ClickSenderEvent click_sender_event = new ClickSenderEvent();
	public string id;
	public int id_int;
	public bool is_locked;
	UILabel _label;
	UILabel _label_2;
	string _label_value;
	string _label_value_2;
	float _pressed_time;
	bool _is_down;
	/// <summary>
	/// Press duration in seconds that separates a click from a hold.
	/// </summary>
	const float TIME_BORDER = 0.6f; 
	bool _hold_sent;
	
	void Start()
	{
		_pressed_time = 0;
		_is_down = false;
		_hold_sent = false;
		// The event points at this object unless another object was assigned before Start.
		if (click_sender_event.clicked_game_object == null) 
		{
			click_sender_event.clicked_game_object = this.gameObject;
		}
		if (label_go != null) 
		{
			_label = label_go.GetComponent<UILabel>();
			_label.text = _label_value;
			_label.MakePixelPerfect();
		}
		if (label_2_go != null) 
		{
			_label_2 = label_2_go.GetComponent<UILabel>();
			_label_2.text = _label_value_2;
		}
		if (colliding_sprite != null) 	//поставить коллизию по спрайту
		{
			BoxCollider box_collider = this.gameObject.GetComponent<BoxCollider>();
			box_collider.size = colliding_sprite.transform.localScale;
			// The hit box matches the sprite's scale and sits one unit behind it on z.
			box_collider.center = colliding_sprite.transform.localPosition - new Vector3(0, 0, 1);
		}
	}
	
	void Update()
	{
		if (_is_down) 
		{
			_pressed_time += Time.deltaTime;
			// The _hold_sent flag makes MouseHold fire only once per press, however long the press
			// lasts.
			if (_pressed_time > TIME_BORDER && !_hold_sent) 
			{
				_hold_sent = true;
				if (MouseHold != null) 
				{ //Send down 
					MouseHold(click_sender_event);
				}
			}
		}
	}
	
	public void SetLabel(string text, string text_2 = "")
	{
		_label_value = text;
		_label_value_2 = text_2;
		if (_label != null) 
		{
			_label.text = text;
		}
		if (_label_2 != null) 
		{
			_label_2.text = text_2;
		}
	}	
	
	public void SetHitArea(Vector3 scale, Vector3 position)
	{
		BoxCollider box_collider = this.gameObject.GetComponent<BoxCollider>();
		box_collider.size = scale;
		box_collider.center = position;
	}
	
	public void DoubleHitArea()
	{
		BoxCollider box_collider = this.gameObject.GetComponent<BoxCollider>();
		box_collider.size = 2.0f * box_collider.size;
	}

	void OnClick()
	{
		// The id is copied into the event only while the event does not already hold a positive
		// id.
		if (id_int > 0 && click_sender_event.id_int < 1) 
		{
			click_sender_event.id_int = id_int;
		}
		// Released after 0.4 s this is a click, while after 0.8 s Update has already sent the
		// hold, so no click follows.
		if (_pressed_time < TIME_BORDER) 
		{
			if (MouseClick != null && !is_locked)
			{ //Send click (send gameObject of clicked element)
				MouseClick(click_sender_event);
			}
		} 
			else if (MouseHold != null && ! _hold_sent) 
			{ //Send down 
				click_sender_event.action = "up";
				MouseHold(click_sender_event);
			}
			// Timer and hold flag are reset so that the next press is measured from zero.
			_pressed_time = 0;
		_hold_sent = false;
	}
	
	void OnPress(bool isDown)
	{
		_is_down = isDown;
		if (isDown)
		{
			_pressed_time = 0;
			_hold_sent = false;
		}
		click_sender_event.is_down = isDown;
		if (Press != null) 
		{
			Press(click_sender_event);
		}
		
	}
}
