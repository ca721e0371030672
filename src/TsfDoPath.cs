/*
 * Moves this transform with DOTween along a Catmull-Rom path through the positions of allTsf, in
 * either order. Start takes a snapshot of those positions once, so later moves of the waypoints
 * leave the path unchanged.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;

public class TsfDoPath : MonoBehaviour
{
    public Transform[] allTsf;

    private Vector3[] pathPointsForward;
    private Vector3[] pathPointsBackwards;


    void Start()
    {
        pathPointsForward = new Vector3[allTsf.Length];
        for (int i = 0; i < allTsf.Length; i++)
        {
            pathPointsForward[i] = allTsf[i].position;
        }

        pathPointsBackwards = new Vector3[allTsf.Length];
        for (int i = 0; i < allTsf.Length; i++)
        {
            // Index Length-1-i reverses the order, so with three waypoints the backward path
            // visits 2, 1, 0.
            pathPointsBackwards[i] = allTsf[allTsf.Length - 1 - i].position;
        }
    }


    public void DOPlayForward(float moveTime)
    {
        // The last argument, 10, sets the path resolution for each segment of the curve.
        transform.DOPath(pathPointsForward, moveTime, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.Flash);
    }
    public void DOPlayBackwards(float moveTime)
    {
        transform.DOPath(pathPointsBackwards, moveTime, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.Flash);
    }

    private void ToLuaSendMsg(string msg)
    {
        print("移动结束发送消息:  " + msg);
        ForLuaHelper.SendMsgToLua("MainMoveEnd", msg);
    }

}
