/// <summary>
/// An empty MonoBehaviour whose Start and Update methods do nothing.
/// </summary>
public class MapBg : 
UnityEngine.MonoBehaviour
{

	private void Start () 
	{
	
	}
	

	private void Update () 
	{
	
	}
}
