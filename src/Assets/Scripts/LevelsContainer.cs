/*
 * Gathers the scene's GameObjects whose names begin with "Level Placeholder" into a dictionary
 * keyed by object name, built once when the component starts.
 */
using UnityEngine;

using System;
using System.Collections.Generic; 


public class LevelsContainer : MonoBehaviour {
	
	private Dictionary<string, GameObject> levels; //GAMEOBJECTS are levels on map
	
	void Start () 
	{	
		levels = new Dictionary<string, GameObject>();
		
		string levName=string.Empty;
		object[] scene_objects = UnityEngine.Object.FindSceneObjectsOfType (typeof(GameObject));
		
		foreach(object obj in scene_objects)
		{
			GameObject level_go = (GameObject)obj;
			levName = level_go.name;
			
			if(levName.StartsWith("Level Placeholder"))
			{
				// Dictionary.Add throws on a repeated key, so two placeholders with the same name
				// would stop Start here.
				levels.Add(levName,level_go);
			}
			
		}			
	}

	// Update is called once per frame
	void Update () 
	{
	
	}
}
