// Stand-in for the Unity engine: the components the scripts use, with no rendering, sound or physics.
using System;
using System.Collections.Generic;

namespace UnityEngine {
  // Art is blank.
  public class Sprite : Object { }

  public class Material : Object {
    public Color color = new Color(1, 1, 1);
  }

  public class Renderer : Component {
    public int sortingOrder;
    internal Material own;
    // Each renderer has its own material.
    public Material material => own ??= new Material();
  }

  public class SpriteRenderer : Renderer {
    public Color color = new Color(1, 1, 1);
    public Sprite sprite;
  }

  public class TextMesh : Component {
    public string text;
  }

  public class ParticleSystem : Component {
    public TextureSheetAnimationModule textureSheetAnimation = new TextureSheetAnimationModule();

    public class TextureSheetAnimationModule {
      internal Dictionary<int, Sprite> sprites = new Dictionary<int, Sprite>();
      public void SetSprite(int index, Sprite sprite) => sprites[index] = sprite;
    }
  }

  public class Camera : Component {
    public static Camera main => Object.FindObjectOfType<Camera>();

    // The screen shows ten world units across its 1920 pixels of height, centred on the camera.
    public Vector3 ScreenToWorldPoint(Vector3 position) =>
      new Vector3(transform.position.x + (position.x - 540) / 192, transform.position.y + (position.y - 960) / 192, position.z);
  }

  public class AudioClip : Object { }

  // Prints the clip's name where the device would play it.
  public class AudioSource : Component {
    public AudioClip clip;
    public float volume = 1;
    public float pitch = 1;
    public bool loop;
    public void Play() => Console.WriteLine("sound: " + clip.name);
    public void PlayOneShot(AudioClip clip) => Console.WriteLine("sound: " + clip.name);
    public void Stop() { }
  }

  // A box of this size, centred on its object.
  public class Collider2D : Component {
    public Vector2 size = new Vector2(1, 1);
  }

  public class Collision2D {
    public Collider2D collider;
  }

  public class WaitForSeconds {
    internal float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
  }
}
