using UnityEngine;

public class Player : MonoBehaviour
{
  public GameController controller;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnCollisionEnter2D(Collision2D col) {
      GameObject block = col.collider.gameObject;

      // canCollide is cleared before the controller is told, so each block reports at most one
      // player collision.
      if(block.GetComponent<Block>() != null && block.GetComponent<Block>().canCollide) {
        block.GetComponent<Block>().canCollide = false;
        controller.onPlayerCollision(block);
      }
    }

}
