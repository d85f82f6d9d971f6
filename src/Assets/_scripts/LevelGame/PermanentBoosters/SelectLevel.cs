/*
 * Raises MouseClick with level_id when clicked, if any listener is subscribed; SetDepth records a
 * depth range of four values starting at the given depth.
 */
using UnityEngine;

public class SelectLevel : MonoBehaviour
{
	public GameObject label_go;
	
	public int min_depth;
	public int max_depth;
	
	public int level_id;
	
	public UILabel ui_label;
	
	public delegate void SendClick(int level_id);
	public event SendClick MouseClick;

	void Awake()
	{
	}
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	void OnClick() {
		if (MouseClick != null) {
			MouseClick(level_id);
		}
	}
	
	public void SetDepth(int my_depth)
	{
		min_depth = my_depth;
		max_depth = min_depth + 3;
	}
}
