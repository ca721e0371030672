/*
 * On a 2D collision, this forwards "MiniGameOver" for objects tagged "wall" or "MiniGameWin" for
 * objects tagged "win" to Lua with the other object's name; other tags are ignored.
 */
using UnityEngine;
using UnityEngine.UI;


public class MiniGamePlayerCollision : MonoBehaviour
{
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.transform.tag== "wall")
        {
            ForLuaHelper.SendMsgToLua("MiniGameOver", collision.transform.name);
        }
        else if(collision.transform.tag == "win")
        {
            ForLuaHelper.SendMsgToLua("MiniGameWin", collision.transform.name);
        }

    }
}
