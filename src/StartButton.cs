using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class StartButton : MonoBehaviour
{
  public Button startButton;
  // Start is called before the first frame update
  void Start()
  {
    startButton.onClick.AddListener(() => {
      SoundMananger.instance.Play("ButtonPress");
      // Loads the scene at build index 1 right after the press sound is requested.
      SceneManager.LoadScene(1);
    });
  }

  // Update is called once per frame
  void Update()
  {
      
  }
}
