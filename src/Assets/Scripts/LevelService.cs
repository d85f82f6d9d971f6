using UnityEngine;

using System;
using System.Collections.Generic; 


public class LevelsContainer : MonoBehaviour {
	
	private Dictionary<string, GameObject> levels; //GAMEOBJECTS are levels on map
	
	void Start () 
	{	
		levels = new Dictionary<string, GameObject>();
		
		string levName=string.Empty;
		object[] levS = UnityEngine.Object.FindSceneObjectsOfType (typeof(GameObject));
		
		foreach(object obj in levS)
		{
			GameObject lv = (GameObject)obj;
			levName = lv.name;
			
			if(levName.StartsWith("Level Placeholder"))
			{
				levels.Add(levName,lv);
			}
			
		}			
	}

	// Update is called once per frame
	void Update () 
	{
	
	}
}
