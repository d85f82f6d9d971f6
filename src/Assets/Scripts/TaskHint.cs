using UnityEngine;

// LevelScene: a task's hint beside its icon in TaskInfo's clipped hints panel. It rests where TaskInfo puts it (outside the clip)
// and slides out to the left, into view, when its icon is clicked; it slides back when another icon is clicked.
public class TaskHint : MonoBehaviour
{
	public UILabel label;
	public float slide = 360f;

	private bool _shown = false;
	private Vector3 _rest_position;

	public void SetLabel(string text)
	{
		label.text = text;
	}

	public void TweenMe()
	{
		if (_shown)
		{
			return;
		}
		_rest_position = transform.localPosition;
		_shown = true;
		TweenPosition.Begin(gameObject, 0.3f, _rest_position - new Vector3(slide * AppConfig.Instance.dialogsMulty, 0f, 0f));
	}

	public void UntweenMe()
	{
		if (!_shown)
		{
			return;
		}
		_shown = false;
		TweenPosition.Begin(gameObject, 0.3f, _rest_position);
	}
}
