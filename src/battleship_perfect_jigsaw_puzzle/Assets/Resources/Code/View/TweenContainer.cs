using UnityEngine;

/// <summary>
/// Plain holder of a tween's target object, card, position and face flag.
/// </summary>
public class TweenContainer : MonoBehaviour 
{
  public GameObject needed_go;
  public Card needed_card;
  public Vector3 needed_position;
  public bool show_face;
  // Use this for initialization
  void Start () 
  {
	    
  }
  
  // Update is called once per frame
  void Update ()
  {
  }
}
