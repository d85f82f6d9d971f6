using System;
using System.IO;
using UnityEngine;

public class LevelsPlaceholdersSaver : MonoBehaviour
{
  public LevelsPlaceholdersSaver()
  {
  }
  public void SaveLevels()
  {
    GameObject gameObject = GameObject.Find("Levels Container");
    if ((UnityEngine.Object) gameObject == (UnityEngine.Object) null)
    {
      Debug.LogError((object) "Cannot find container");
    }
    else
    {
      JSONObject entries = new JSONObject(JSONObject.Type.ARRAY);
      LevelPlaceholder[] componentsInChildren = gameObject.GetComponentsInChildren<LevelPlaceholder>();
      int number = 1;
      foreach (LevelPlaceholder levelPlaceholder in componentsInChildren)
      {
        JSONObject entry = new JSONObject(JSONObject.Type.OBJECT);
        entry.AddField("num", number);
        entry.AddField("x", Mathf.RoundToInt(((Component) levelPlaceholder).gameObject.transform.localPosition.x));
        entry.AddField("y", Mathf.RoundToInt(((Component) levelPlaceholder).gameObject.transform.localPosition.y));
        entries.Add(entry);
        ++number;
      }
      JSONObject root = new JSONObject(JSONObject.Type.OBJECT);
      root.AddField("levels", entries);
      string persistentDataPath = Application.persistentDataPath;
      string path = Path.Combine(persistentDataPath, "levels.txt");
      File.WriteAllText(path, root.print());
    }
  }
  public void SaveGates()
  {
    GameObject gameObject = GameObject.Find("Gates Container");
    if ((UnityEngine.Object) gameObject == (UnityEngine.Object) null)
    {
      Debug.LogError((object) "Cannot find container");
    }
    else
    {
      JSONObject entries = new JSONObject(JSONObject.Type.ARRAY);
      Gate[] componentsInChildren = gameObject.GetComponentsInChildren<Gate>();
      int number = 1;
      foreach (Gate gate in componentsInChildren)
      {
        JSONObject entry = new JSONObject(JSONObject.Type.OBJECT);
        entry.AddField("num", number);
        entry.AddField("x", Mathf.RoundToInt(((Component) gate).gameObject.transform.localPosition.x));
        entry.AddField("y", Mathf.RoundToInt(((Component) gate).gameObject.transform.localPosition.y));
        entry.AddField("sprite", gate.gate.GetComponent<UISprite>().spriteName);
        entries.Add(entry);
        ++number;
      }
      JSONObject root = new JSONObject(JSONObject.Type.OBJECT);
      root.AddField("gates", entries);
      string persistentDataPath = Application.persistentDataPath;
      string path = Path.Combine(persistentDataPath, "gates.txt");
      File.WriteAllText(path, root.print());
    }
  }
  public void SaveChests()
  {
    GameObject gameObject = GameObject.Find("Chests Container");
    if ((UnityEngine.Object) gameObject == (UnityEngine.Object) null)
    {
      Debug.LogError((object) "Cannot find container");
    }
    else
    {
      JSONObject entries = new JSONObject(JSONObject.Type.ARRAY);
      Chest[] componentsInChildren = gameObject.GetComponentsInChildren<Chest>();
      int number = 1;
      foreach (Chest chest in componentsInChildren)
      {
        JSONObject entry = new JSONObject(JSONObject.Type.OBJECT);
        entry.AddField("num", number);
        entry.AddField("x", Mathf.RoundToInt(((Component) chest).gameObject.transform.localPosition.x));
        entry.AddField("y", Mathf.RoundToInt(((Component) chest).gameObject.transform.localPosition.y));
        entries.Add(entry);
        ++number;
      }
      JSONObject root = new JSONObject(JSONObject.Type.OBJECT);
      root.AddField("chests", entries);
      string persistentDataPath = Application.persistentDataPath;
      string path = Path.Combine(persistentDataPath, "chests.txt");
      File.WriteAllText(path, root.print());
    }
  }
}
