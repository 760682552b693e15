// Stand-in for the Unity engine: UI texts, images, buttons and their events.
namespace UnityEngine.Events {
  public delegate void UnityAction();

  public class UnityEvent {
    UnityAction calls;
    public void AddListener(UnityAction call) => calls += call;
    public void Invoke() => calls?.Invoke();
  }
}

namespace UnityEngine.UI {
  using UnityEngine.Events;

  public class Text : Component {
    public string text;
  }

  public class Image : Component {
    public Color color = new Color(1, 1, 1);
    public float fillAmount = 1;
  }

  public class Button : Component {
    public UnityEvent onClick = new UnityEvent();
  }
}
