/*
 * Each frame, this places a player icon and a map panel in UI local space from world X/Z positions
 * scaled by beisu. The icon sits at the player's scaled position. The map is shifted by the
 * negated, clamped and scaled position of the view transform, so it scrolls opposite to the view.
 * Start looks up both transforms by object name, and Update does nothing until a player is set. F5
 * and F6 only print debug values.
 */
using UnityEngine;

public class MapText : MonoBehaviour {
	public Transform player;
	public RectTransform typeIcon;
	public RectTransform map;
	public Transform cameraTsf;
	float cameraX;
	float cameraY;
	public Vector2 cameraClampX;
	public Vector2 cameraClampY;
	public float beisu=6.2f;
    // Use this for initialization
    void Start()
    {
        // These name lookups replace whatever was assigned in the inspector.
        player = GameObject.Find("0").transform;
        cameraTsf = GameObject.Find("AudioListener").transform;
     
    }

    // Update is called once per frame
    void Update()
    {
		if(player==null){return;}
		if(Input.GetKeyDown(KeyCode.F5)){
             print("目标X轴位置:  " + player.position.x);
            print("目标Z轴位置:  " + player.position.z);
            print("视野位置X:  " + cameraTsf.position.x);
            print("视野位置Z:  " + cameraTsf.position.z);

			cameraX=Mathf.Clamp(cameraTsf.position.x,cameraClampX.x,cameraClampX.y);
			cameraY=Mathf.Clamp(cameraTsf.position.z,cameraClampY.x,cameraClampY.y);
			typeIcon.localPosition=new Vector3(player.position.x*beisu,player.position.z*beisu,0);
			map.localPosition=new Vector3(-cameraX*beisu,-cameraY*beisu,0);
		}
		// Clamping limits how far the map can scroll: with cameraClampX (-10, 10) and a view x of
		// 15, cameraX becomes 10 and the map's x becomes -10 * 6.2 = -62.
		cameraX=Mathf.Clamp(cameraTsf.position.x,cameraClampX.x,cameraClampX.y);
		cameraY=Mathf.Clamp(cameraTsf.position.z,cameraClampY.x,cameraClampY.y);
		//试点击全屏时用的
        if (Input.GetKeyDown(KeyCode.F6))
        {
            print("视野位置X:  " + cameraX);
            print("视野位置Z:  " + cameraY);
            Vector3 p1 = new Vector3(player.position.x * beisu, player.position.z * beisu, 0);
            Vector3 p2 = new Vector3(0, 0, 0);
            // This is the direction from the map origin to the icon, stretched to length 130; it
            // is only printed.
            Vector3 d = (p1 - p2).normalized * 130;
            print(d);
        }



			// This runs every frame regardless of keys, so it also overwrites what the F5 branch
			// set.
			typeIcon.localPosition=new Vector3(player.position.x*beisu,player.position.z*beisu,0);
			map.localPosition=new Vector3(-cameraX*beisu,-cameraY*beisu,0);
        
    }
}
