using UnityEngine;

// One item of the promotion list: shows its game, is scaled up while selected, and passes NGUI's OnClick/OnPress on as events.
public class GamePromotionView : MonoBehaviour {

	public delegate void ItemEvent(GamePromotionView item);
	public event ItemEvent onClick;
	public event ItemEvent onPress;

	public UILabel 		nameLabel;
	public float 		selectedScale = 1.2f;

	private GamePromotionData _data;
	private bool 		_isSelected;

	public GamePromotionData Data {
		get { return _data; }
		set {
			_data = value;
			if (nameLabel != null) {
				nameLabel.text = _data != null ? _data.Id : string.Empty;
			}
		}
	}

	public bool IsSelected {
		get { return _isSelected; }
		set {
			_isSelected = value;
			transform.localScale = Vector3.one * (_isSelected ? selectedScale : 1f);
		}
	}

	void OnClick() {
		if (onClick != null) {
			onClick(this);
		}
	}

	void OnPress(bool isDown) {
		if (isDown && onPress != null) {
			onPress(this);
		}
	}
}
