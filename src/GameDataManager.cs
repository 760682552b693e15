/*
 * Holds a serialized array of game names and versions on a singleton; duplicate managers destroy
 * their GameObject on Awake.
 */
using UnityEngine;

[System.Serializable]
public class GameData
{
    public string gameName;
    public string version = "1.0.0";
}

public class GameDataManager : MonoBehaviour
{
  public GameData[] data;
  public static GameDataManager instance;
  private void Awake() {
        

    if (instance == null) {
      instance = this;
    }
    else {
      Destroy(gameObject);
      return;
    }

  }
}
