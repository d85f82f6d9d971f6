using UnityEngine;

// What the scene setups share: children named as the scripts look them up, labels, buttons and blank art.
public static class SceneBuilder
{
	public static GameObject Add(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
		}
		return go;
	}

	public static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Add(parent, name).AddComponent<T>();
	}

	// An object that its scripts show later: its components wake when it becomes active.
	public static GameObject AddInactive(GameObject parent, string name)
	{
		GameObject go = Add(parent, name);
		go.SetActive(false);
		return go;
	}

	public static UILabel Label(GameObject parent, string name, string text)
	{
		UILabel label = Add<UILabel>(parent, name);
		label.text = text;
		return label;
	}

	public static UISprite Sprite(GameObject parent, string name, string sprite_name)
	{
		UISprite sprite = Add<UISprite>(parent, name);
		sprite.spriteName = sprite_name;
		return sprite;
	}

	// A button as NGUI's camera clicks it: a collider, a ClickSender and its label.
	public static ClickSender Button(GameObject parent, string name)
	{
		GameObject go = Add(parent, name);
		go.AddComponent<BoxCollider>();
		ClickSender click_sender = go.AddComponent<ClickSender>();
		click_sender.label_go = Label(go, "Label", "").gameObject;
		return click_sender;
	}

	public static Texture2D Texture(string name, int width, int height)
	{
		Texture2D texture = new Texture2D(width, height);
		texture.name = name;
		return texture;
	}
}
