/*
 * Exports editor layouts to JSON. Each Save method finds a named container in the scene, numbers
 * the matching components under it from 1, and records their rounded local x and y (gates also get
 * a sprite name). The result goes to a text file in persistent data. When the container is
 * missing, an error is logged and nothing is written.
 */
using System;
using System.IO;
using UnityEngine;

public class LevelsPlaceholdersSaver : MonoBehaviour
{
  public void SaveLevels()
  {
    GameObject container = GameObject.Find("Levels Container");
    if (container == null)
    {
      Debug.LogError("Cannot find container");
    }
    else
    {
      JSONObject entries = new JSONObject(JSONObject.Type.ARRAY);
      // By default inactive objects are skipped. Results come in hierarchy order, and "num"
      // follows that order.
      LevelPlaceholder[] placeholders = container.GetComponentsInChildren<LevelPlaceholder>();
      int number = 1;
      foreach (LevelPlaceholder levelPlaceholder in placeholders)
      {
        JSONObject entry = new JSONObject(JSONObject.Type.OBJECT);
        entry.AddField("num", number);
        // Positions are rounded to whole units, so 123.6 becomes 124.
        entry.AddField("x", Mathf.RoundToInt(levelPlaceholder.gameObject.transform.localPosition.x));
        entry.AddField("y", Mathf.RoundToInt(levelPlaceholder.gameObject.transform.localPosition.y));
        entries.Add(entry);
        ++number;
      }
      JSONObject root = new JSONObject(JSONObject.Type.OBJECT);
      root.AddField("levels", entries);
      string path = Path.Combine(Application.persistentDataPath, "levels.txt");
      // Overwrites any earlier file. The shape is {"levels":[{"num":1,"x":..,"y":..},...]}.
      File.WriteAllText(path, root.print());
    }
  }
  public void SaveGates()
  {
    GameObject container = GameObject.Find("Gates Container");
    if (container == null)
    {
      Debug.LogError("Cannot find container");
    }
    else
    {
      JSONObject entries = new JSONObject(JSONObject.Type.ARRAY);
      Gate[] gates = container.GetComponentsInChildren<Gate>();
      int number = 1;
      foreach (Gate gate in gates)
      {
        JSONObject entry = new JSONObject(JSONObject.Type.OBJECT);
        entry.AddField("num", number);
        entry.AddField("x", Mathf.RoundToInt(gate.gameObject.transform.localPosition.x));
        entry.AddField("y", Mathf.RoundToInt(gate.gameObject.transform.localPosition.y));
        // Takes the sprite name from the UISprite on the gate's gate object.
        entry.AddField("sprite", gate.gate.GetComponent<UISprite>().spriteName);
        entries.Add(entry);
        ++number;
      }
      JSONObject root = new JSONObject(JSONObject.Type.OBJECT);
      root.AddField("gates", entries);
      string path = Path.Combine(Application.persistentDataPath, "gates.txt");
      File.WriteAllText(path, root.print());
    }
  }
  public void SaveChests()
  {
    GameObject container = GameObject.Find("Chests Container");
    if (container == null)
    {
      Debug.LogError("Cannot find container");
    }
    else
    {
      JSONObject entries = new JSONObject(JSONObject.Type.ARRAY);
      Chest[] chests = container.GetComponentsInChildren<Chest>();
      int number = 1;
      foreach (Chest chest in chests)
      {
        JSONObject entry = new JSONObject(JSONObject.Type.OBJECT);
        entry.AddField("num", number);
        entry.AddField("x", Mathf.RoundToInt(chest.gameObject.transform.localPosition.x));
        entry.AddField("y", Mathf.RoundToInt(chest.gameObject.transform.localPosition.y));
        entries.Add(entry);
        ++number;
      }
      JSONObject root = new JSONObject(JSONObject.Type.OBJECT);
      root.AddField("chests", entries);
      string path = Path.Combine(Application.persistentDataPath, "chests.txt");
      // Writes {"chests":[...]}, replacing the previous file.
      File.WriteAllText(path, root.print());
    }
  }
}
