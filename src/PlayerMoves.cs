/*
 * Moves the object along its own x axis at moveSpeed units per second and turns it 90 degrees
 * about z on F1 or F2, so it travels in its new facing. It prints the name of whatever it hits,
 * plus a message for objects tagged wall or win.
 */
using UnityEngine;

public class PlayerMoves : MonoBehaviour
{
    public BoxCollider2D collider;
    public float moveSpeed = 0.5f;
    private void Start()
    {
        collider.size = new Vector2(0,0);
    }

    private void Update(){
        transform.Translate(new Vector3(moveSpeed,0,0) * Time.deltaTime);        
        if (Input.GetKeyDown(KeyCode.F1)) {
            transform.localEulerAngles += new Vector3(0, 0, 90);
        }
        if (Input.GetKeyDown(KeyCode.F2)) {
            transform.localEulerAngles += new Vector3(0, 0, -90);
        }
    }
    private void OnCollisionEnter2D(Collision2D collision) {
        print(collision.transform.name);
        if (collision.transform.tag == "wall") {
            print("碰撞");
        }else if (collision.transform.tag == "win") {
            print("过关");
        }
    }
}
