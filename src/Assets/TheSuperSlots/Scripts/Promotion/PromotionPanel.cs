/*
 * Shows a horizontally scrolling carousel of promoted games that slides in from the right edge of
 * the screen. Start sizes the clip area, runs the slide-in and sets the title. It then hooks the
 * snap and centering callbacks and builds the items, either at once or when the controller's games
 * list finishes loading. SelectItemByIdx springs the panel to centre an item, and each finished
 * snap or centering calls UpdateList. UpdateList moves the item at one end to the other end, so a
 * list of three or more wraps around. In no-lives mode a coroutine fetches a suggested game id and
 * title from the server and selects the matching item once items exist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PromotionPanel : MonoBehaviour {

	public bool noLivesMode = false;

	public GameObject 		container;
	public GameObject 		bgBlocker;
	public GamePromotionView itemView;
	public UIDraggablePanel panel;
	public UIGrid 			grid;
	public GameObject 		closeButton;
	public UITexture 		titleTexture;
	public TextMesh 		titleText;

	public SpringPanel.OnFinished onFinished;

	private UICenterOnChild _centering;
	private int 			_selectedIdx = 0;
	protected Vector3 	_fromPos;

	protected IList<GamePromotionView> _items = new List<GamePromotionView>();

	private string selectGameId = string.Empty;
	private string panelTitle = string.Empty;

	protected void Start() {
		// The start x is the screen width in world units, so the container begins just off-screen
		// to the right. For example, a width of 1280 with PIXEL_SIZE 0.5 gives 640.
		_fromPos = new Vector3(Mathf.RoundToInt(Screen.width * SceneStartPoint.PIXEL_SIZE), 0, 0);
		ResizeList();
		ShowTransitionIn();
		
		PromotionController.Instance.IsShown = true;

		if (titleTexture != null) {
			Texture2D titleTex = (Texture2D) Resources.Load("Graphics/" + DeviceSupportInfo.GraphicPrefix + "/more-games", typeof(Texture2D));

			// In no-lives mode the second texture replaces the first; a material is created only
			// if the chosen texture was found.
			if (noLivesMode) {
				titleTex = (Texture2D) Resources.Load("Graphics/" + DeviceSupportInfo.GraphicPrefix + "/no_lives", typeof(Texture2D));
			}

			if (titleTex != null) {
				titleTexture.material = new Material(Shader.Find("Unlit/Transparent Colored"));
				titleTexture.material.mainTexture = titleTex;
			}

			if (noLivesMode){
				titleTexture.MakePixelPerfect();
				Debug.Log("titleTexture.transform.localScale = " + titleTexture.transform.localScale + " | AppConfig.Instance.dialogsMulty = " + AppConfig.Instance.dialogsMulty);

				// The scale is doubled and multiplied by dialogsMulty, and the position is a fixed
				// offset scaled by the same factor. The device-name checks below then shrink both
				// scale and position together, by 0.4 or 0.5.
				titleTexture.transform.localScale *= 2.0f*AppConfig.Instance.dialogsMulty;
				titleTexture.transform.localPosition = new Vector3(-1000, -350, -1)*AppConfig.Instance.dialogsMulty;

				Debug.Log("retinaProAtlasController.currentDeviceName = " + retinaProAtlasController.currentDeviceName);
				if(retinaProAtlasController.currentDeviceName == "android720"){
					titleTexture.transform.localScale *= 0.4f;
					titleTexture.transform.localPosition *= 0.4f;
				}

				if(retinaProAtlasController.currentDeviceName == "android600" 
					|| retinaProAtlasController.currentDeviceName == "android1080")
				{
					titleTexture.transform.localScale *= 0.5f;
					titleTexture.transform.localPosition *= 0.5f;
				}

				Debug.Log("titleTexture.transform.localScale = " + titleTexture.transform.localScale);
				Debug.Log("titleTexture.transform.localPosition = " + titleTexture.transform.localPosition);
			}
		}

		if (grid != null) {
			// onFinished is handed to every SpringPanel started by SelectItemByIdx, so each
			// finished snap runs UpdateList.
			onFinished += OnSnapFinished;

			_centering = grid.GetComponent<UICenterOnChild>();
			if (_centering != null) {
				_centering.onFinished += OnCenteringFinished;
			}
		}

		// An empty list means the data has not arrived yet, so building waits for onLoadGamesList;
		// OnDisable removes that subscription.
		if (PromotionController.Instance.GamesList.Count == 0) {
			PromotionController.Instance.onLoadGamesList += OnDataSynchronized;
		} else {
			OnDataSynchronized();
		}


		if (noLivesMode) {
			string url = AppConfig.livesXpromoUrl;
			url += "android";
			Debug.Log("request url = " + url);
			WWW www = new WWW (url);
			StartCoroutine (WaitForXpromoNolives (www));
		}
	}
		

	/// <summary>
	/// The request for the suggested game and title is read here. An empty reply sets the id to
	/// "error" and leaves the title unchanged. A JSON null sets "error" and the default title.
	/// Otherwise each field falls back separately when it is missing or is not a string.
	/// </summary>
	IEnumerator WaitForXpromoNolives(WWW www) {
		yield return www;
		
		Debug.Log("[WaitForXpromoNolives] www answer = " + www.text);
		
		if (string.IsNullOrEmpty (www.text)) {
			selectGameId = "error";
			yield break;
		}
		
		JSONObject data = new JSONObject (www.text);
		
		if (data.type == JSONObject.Type.NULL) {
			selectGameId = "error";
			panelTitle = "Try Another Game!";
		} else {
			if(data.HasField("game_name") && data["game_name"].type == JSONObject.Type.STRING){
				selectGameId = data["game_name"].str;
			}else{
				selectGameId = "error";
			}
			if(data.HasField("text") && data["text"].type == JSONObject.Type.STRING){
				panelTitle = data["text"].str;
			}else{
				panelTitle = "Try Another Game!";
			}
		}
		
		if (titleText != null) {
			titleText.text = panelTitle;
		}

		Debug.Log("this.selectGameId = " + selectGameId);
		
		// Wait for xpromo scenes loaded
		while (_items.Count == 0) {
			yield return new WaitForSeconds(0.2f);
		}
		
		// The first item whose id matches is selected; an "error" id or an unknown id leaves the
		// current selection as it is.
		for (int i = 0; i < _items.Count; i++) {
			if (_items[i].Data.Id == selectGameId) {
				SelectItemByIdx(i);
				break;
			}
		}
	}

	private void OnDisable() {
		PromotionController.Instance.onLoadGamesList -= OnDataSynchronized;
	}

	private void OnDestroy() {
		// Item handlers are removed and the item objects destroyed before the list reference is
		// dropped.
		RemoveAllItems();

		_items = null;

		onFinished -= OnSnapFinished;

		if (_centering != null) {
			_centering.onFinished -= OnCenteringFinished;
			_centering = null;
		}
	}

	private void ResizeList() {
		if (panel != null) {
			UIPanel panelComponent = panel.gameObject.GetComponent<UIPanel>();
			if (panelComponent != null) {
				Vector4 clipRange = panelComponent.clipRange;
				// clipRange.z is the clip width; setting it to the screen width in world units
				// makes the visible window span the screen.
				clipRange.z = Mathf.Round(Screen.width * SceneStartPoint.PIXEL_SIZE);
				panelComponent.clipRange = clipRange;
			}
		}
	}

	private void OnDataSynchronized() {
		CreateList();

		// The initial selection runs 0.2 seconds later through Invoke, which finds the method by
		// its name string.
		Invoke("SetInitialPosition", 0.2f);
	}

	private void RemoveAllItems() {
		for (int i = 0; i < _items.Count; i++) {
			_items[i].onClick -= OnClickItem;
			_items[i].onPress -= OnPressItem;
			NGUITools.Destroy(_items[i].gameObject);
		}

		_items.Clear();
	}

	private void CreateList() {
		IList<GamePromotionData> gamesList = PromotionController.Instance.GamesList;
		for (int i = 0; i < gamesList.Count; i++) {
			CreateItem(gamesList[i]);
		}
	}

	private void CreateItem(GamePromotionData data) {
		if (data == null) {
			return;
		}

		if (grid == null || itemView == null || panel == null) {
			return;
		}

		// Each item is a clone of the itemView template placed under the grid and switched on. A
		// clone without a GamePromotionView is still created but is not tracked in _items.
		GameObject item_go = NGUITools.AddChild(grid.gameObject, itemView.gameObject);
		if (item_go != null) {
			NGUITools.SetActive(item_go, true);

			GamePromotionView item = item_go.GetComponent<GamePromotionView>();
			if (item != null) {
				item.Data = data;
				item.onClick += OnClickItem;
				item.onPress += OnPressItem;
				_items.Add(item);
			}

			UIDragPanelContents contents = item_go.GetComponent<UIDragPanelContents>();
			if (contents != null) {
				contents.draggablePanel = panel;
			}
		}

		grid.Reposition();
	}

	private void SetInitialPosition() {
		// With three or more items, index 1 is selected so that an item sits on each side of the
		// centred one.
		if (_items.Count < 3) {
			SelectItemByIdx(0);
		} else {
			SelectItemByIdx(1);
		}
	}

	private void OnSnapFinished() {
		UpdateList();
	}

	private void OnCenteringFinished() {
		if (_centering != null && _centering.centeredObject != null) {
			GamePromotionView item = _centering.centeredObject.GetComponent<GamePromotionView>();
			if (item != null) {
				// If the centred object is not in _items, IndexOf returns -1, and SelectItemByIdx
				// clamps that to 0.
				SelectItemByIdx(_items.IndexOf(item));
			}

			UpdateList();
		}
	}

	/// <summary>
	/// This gives the wrap-around. For example, with 5 items and index 0 selected, the last item
	/// moves to the front; with index 4 selected, the first item moves to the back. Any other
	/// selection, including none (-1), leaves the list unchanged.
	/// </summary>
	private void UpdateList() {
		if (_items.Count < 3) {
			return;
		}

		if (grid == null) {
			return;
		}

		int selIdx = -1;
		int i;
		for (i = 0; i < _items.Count; i++) {
			if (_items[i].IsSelected) {
				selIdx = i;
				break;
			}
		}

		// Both ends are captured before the list is reordered, so they still refer to the old
		// first and last items.
		GamePromotionView leftItem = _items[_items.Count - 1];
		GamePromotionView rightItem = _items[0];

		if (selIdx == 0) {
			_items.Remove(leftItem);
			_items.Insert(0, leftItem);

			Vector3 leftPos = leftItem.gameObject.transform.localPosition;
			Vector3 rightPos = rightItem.gameObject.transform.localPosition;
			// The moved item is placed one cell left of the old first item: a first item at x=0
			// with cellWidth 300 puts it at -300.
			leftPos.x = rightPos.x - grid.cellWidth;
			leftItem.gameObject.transform.localPosition = leftPos;
		} else if (selIdx == _items.Count - 1) {
			_items.Remove(rightItem);
			_items.Add(rightItem);

			Vector3 rightPos = rightItem.gameObject.transform.localPosition;
			rightPos.x = leftItem.gameObject.transform.localPosition.x + grid.cellWidth;
			rightItem.gameObject.transform.localPosition = rightPos;
		}
	}

	private void SelectItemByIdx(int idx) {
		if (_items.Count == 0) {
			return;
		}

		// The index is clamped into range: -1 becomes 0, and 7 becomes 4 when there are 5 items.
		idx = Mathf.Max(idx, 0);
		idx = Mathf.Min(idx, _items.Count - 1);
		_selectedIdx = idx;

		int i;
		for (i = 0; i < _items.Count; i++) {
			_items[i].IsSelected = (i == _selectedIdx);
		}

		Vector3 panelPos = panel.gameObject.transform.localPosition;
		// The target x moves the chosen item to the origin, assuming items sit one cellWidth apart
		// in list order. For example, with the first item at -300, cellWidth 300 and idx 2, the
		// result is -600 + 300 = -300, which brings the item at +300 to 0.
		panelPos.x = -_selectedIdx * grid.cellWidth - _items[0].gameObject.transform.localPosition.x;
		SpringPanel spring = SpringPanel.Begin(panel.gameObject, panelPos, 8f);
		// Reassigning the callback on each new spring means UpdateList always runs when the latest
		// snap ends.
		spring.onFinished = onFinished;
	}

	private void OnClickItem(GamePromotionView item) {
		if (item == null) {
			return;
		}

		// Only a click on the item already centred opens its game; a click on any other item just
		// scrolls to it.
		if (_centering != null && _centering.centeredObject != null && _centering.centeredObject.Equals(item.gameObject)) {
			PromotionController.Instance.OpenGame(item.Data);

			OnClose();
		} else {
			SelectItemByIdx(_items.IndexOf(item));
		}
	}

	private void OnPressItem(GamePromotionView item) {
		if (item == null) {
			return;
		}

		// A press marks the item as selected without moving the panel, so UpdateList can wrap the
		// list ahead of a drag past either end.
		int selIdx = _items.IndexOf(item);

		int i;
		for (i = 0; i < _items.Count; i++) {
			_items[i].IsSelected = (i == selIdx);
		}

		UpdateList();
	}

	public void OnClickClose() {

		if (closeButton != null) {
			NGUITools.SetActive(closeButton, false);
		}

		OnClose();
	}

	/////////////////////////////////////
	// transition animation
	/////////////////////////////////////

	protected void ShowTransitionIn() {
		// The slide runs for 0.5 seconds from _fromPos to the origin. Without a TweenPosition, the
		// container is not moved and the finish handler is called directly with null.
		if (container != null) {
			TweenPosition tween = container.GetComponent<TweenPosition>();
			if (tween != null) {
				tween.duration = 0.5f;
				tween.from = _fromPos;
				tween.to = new Vector3(0, 0, 0);
				tween.onFinished += OnFinishedTransitionIn;

				tween.Reset();
				tween.enabled = true;
			} else {
				OnFinishedTransitionIn(null);
			}
		}
	}

	protected void OnFinishedTransitionIn(UITweener tween) {
		if (tween != null) {
			// The handler is removed so that a later replay of the same tween does not call it
			// again.
			tween.onFinished -= OnFinishedTransitionIn;
		}
	}

	protected void OnClose() {
		// Loading the map scene replaces the current scene, which ends this panel.
		Application.LoadLevel("MapScene");
	}
}
