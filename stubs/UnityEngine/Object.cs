// Stand-in for the Unity engine: objects, components and the transform hierarchy, plain.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public class Object {
    public string name;
    internal bool destroyed;

    // A destroyed object equals null, as in the engine.
    static bool Gone(Object o) => o is null || o.destroyed;
    public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || Gone(a) && Gone(b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !Gone(o);
    public override bool Equals(object o) => base.Equals(o);
    public override int GetHashCode() => base.GetHashCode();

    // Destroyed at the end of the frame.
    public static void Destroy(Object obj) => Engine.doomed.Add(obj);

    public static T FindObjectOfType<T>() where T : Object => Engine.Live<T>().FirstOrDefault();

    // Clones the hierarchy with each component's field values; Awake runs at once.
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
      var copy = Clone(original, null);
      copy.name += "(Clone)";
      copy.transform.position = position;
      foreach (var m in copy.GetComponentsInChildren<MonoBehaviour>()) Engine.Send(m, "Awake");
      return copy;
    }

    static GameObject Clone(GameObject original, Transform parent) {
      var copy = new GameObject(original.name) { active = original.active };
      copy.transform.parent = parent;
      copy.transform.localPosition = original.transform.localPosition;
      copy.transform.localScale = original.transform.localScale;
      foreach (var part in original.parts.Where(p => !(p is Transform))) {
        var c = (Component)part.MemberwiseClone();
        c.gameObject = copy;
        if (c is Renderer r && r.own != null) r.own = (Material)r.own.MemberwiseClone();
        if (c is MonoBehaviour m) m.started = false;
        copy.parts.Add(c);
      }
      foreach (var kid in original.transform.kids) Clone(kid.gameObject, copy.transform);
      return copy;
    }
  }

  public class GameObject : Object {
    internal List<Component> parts = new List<Component>();
    internal bool active = true;
    public Transform transform;

    public GameObject(string name) {
      this.name = name;
      transform = AddComponent<Transform>();
      Engine.objects.Add(this);
    }

    public bool activeSelf => active;
    internal bool Live => active && !destroyed && (transform.parent is null || transform.parent.gameObject.Live);

    public void SetActive(bool value) => active = value;

    public T GetComponent<T>() => parts.OfType<T>().FirstOrDefault();
    public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
    // The object itself first, then its children, inactive ones too.
    public T[] GetComponentsInChildren<T>() =>
      parts.OfType<T>().Concat(transform.kids.SelectMany(k => k.gameObject.GetComponentsInChildren<T>())).ToArray();

    public T AddComponent<T>() where T : Component, new() {
      var c = new T { gameObject = this };
      parts.Add(c);
      if (!Engine.loading && c is MonoBehaviour m) Engine.Send(m, "Awake");
      return c;
    }
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
  }

  // World position is the parent's plus the local one; no rotation or scale.
  public class Transform : Component {
    public Vector3 localPosition;
    public Vector3 localScale = new Vector3(1, 1, 1);
    Transform up;
    internal List<Transform> kids = new List<Transform>();

    public Vector3 position {
      get => up is null ? localPosition : up.position + localPosition;
      set => localPosition = up is null ? value : value - up.position;
    }

    // Keeps the world position.
    public Transform parent {
      get => up;
      set {
        var p = position;
        up?.kids.Remove(this);
        up = value;
        up?.kids.Add(this);
        position = p;
      }
    }

    public Transform GetChild(int index) => kids[index];
    public int childCount => kids.Count;
  }

  public class MonoBehaviour : Component {
    internal bool started;

    // Runs to the first yield now, then on the frame loop.
    public void StartCoroutine(IEnumerator routine) => Engine.Step(this, routine);
  }
}
