// Stand-in for the 2D destruction asset: shatters an object into fragments and pushes them away.
using System.Collections.Generic;
using UnityEngine;

public class Explodable : MonoBehaviour {
  public enum ShatterType { Voronoi }

  public ShatterType shatterType;
  public int extraPoints;
  public int orderInLayer;
  static System.Random random = new System.Random();
  internal static List<GameObject> pieces = new List<GameObject>();

  // Hides the object and puts a fragment at each random site inside its box: one per corner, plus
  // the extra points. Each ExplodableAddon on it gets the list.
  public void explode() {
    var box = GetComponent<Collider2D>();
    gameObject.SetActive(false);
    var fragments = new List<GameObject>();
    for (int i = 0; i < 4 + extraPoints; i++) {
      var piece = new GameObject(name + " fragment");
      piece.transform.position = transform.position
        + new Vector3(((float)random.NextDouble() - .5f) * box.size.x, ((float)random.NextDouble() - .5f) * box.size.y, 0);
      var renderer = piece.AddComponent<SpriteRenderer>();
      renderer.sprite = GetComponent<SpriteRenderer>()?.sprite;
      renderer.sortingOrder = orderInLayer;
      fragments.Add(piece);
    }
    pieces.AddRange(fragments);
    foreach (var addon in GetComponentsInChildren<ExplodableAddon>()) addon.OnFragmentsGenerated(fragments);
  }
}

public abstract class ExplodableAddon : MonoBehaviour {
  public abstract void OnFragmentsGenerated(List<GameObject> fragments);
}

public class ExplosionForce : MonoBehaviour {
  public float force = 50;

  // Moves the fragments away from the point, less the farther they are.
  public void doExplosion(Vector3 position) {
    Explodable.pieces.RemoveAll(p => p == null);
    foreach (var piece in Explodable.pieces) {
      var away = piece.transform.position - position;
      float distance = System.Math.Max(.1f, (float)System.Math.Sqrt(away.x * away.x + away.y * away.y));
      float push = force / (1 + distance * distance) / distance;
      piece.transform.position += new Vector3(away.x * push, away.y * push, 0);
    }
  }
}
