using UnityEngine;

// The "Promo" and "PromoNoLives" scenes (the cross-promotion): the PromotionPanel with its sliding container, the title texture and
// text, the close button, the draggable panel with its centring grid, and the game item (GamePromotionView) that the panel adds for
// each game, kept under an inactive "Prefabs" holder. "PromoNoLives" is the same panel in its no-lives mode.
public static class PromoScene
{
	public static void Setup()
	{
		Build(false);
	}

	public static void SetupNoLives()
	{
		Build(true);
	}

	static void Build(bool no_lives_mode)
	{
		// built inactive, so that each script wakes with its fields set, as a loaded scene's do
		GameObject root = SceneBuilder.AddInactive(null, "UI Root (2D)");
		// Outside the root, so activating the root leaves the item template asleep.
		GameObject prefabs = SceneBuilder.AddInactive(null, "Prefabs");

		PromotionPanel promotion = SceneBuilder.Add<PromotionPanel>(root, "PromotionPanel");
		// This flag is the only difference between "Promo" and "PromoNoLives".
		promotion.noLivesMode = no_lives_mode;
		TweenPosition container = SceneBuilder.Add<TweenPosition>(promotion.gameObject, "Container");
		// started by the panel when it slides in
		container.enabled = false;
		promotion.container = container.gameObject;
		promotion.titleTexture = SceneBuilder.Add<UITexture>(container.gameObject, "Title");
		promotion.titleText = SceneBuilder.Add<TextMesh>(container.gameObject, "TitleText");
		// the close button calls the panel's OnClickClose, as NGUI's button message does
		UIButtonMessage close = SceneBuilder.Add<UIButtonMessage>(container.gameObject, "Close");
		close.gameObject.AddComponent<BoxCollider>();
		close.target = promotion.gameObject;
		close.functionName = "OnClickClose";
		promotion.closeButton = close.gameObject;

		promotion.panel = SceneBuilder.Add<UIDraggablePanel>(container.gameObject, "Panel");
		promotion.panel.gameObject.AddComponent<UIPanel>();
		promotion.grid = SceneBuilder.Add<UIGrid>(promotion.panel.gameObject, "Grid");
		promotion.grid.gameObject.AddComponent<UICenterOnChild>();

		// a game of the list: its name; a press on it ends a drag of the panel, which then centres the nearest game
		GameObject item_pf = SceneBuilder.Prefab(prefabs, "game");
		GamePromotionView item = item_pf.AddComponent<GamePromotionView>();
		item.nameLabel = SceneBuilder.Label(item_pf, "Name", "");
		// UIDragPanelContents only gets presses through this collider.
		item_pf.AddComponent<BoxCollider>();
		item_pf.AddComponent<UIDragPanelContents>();
		// The template on the inactive prefab; the panel adds the shown items.
		promotion.itemView = item;

		root.SetActive(true);
	}
}
