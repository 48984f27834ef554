/*
 * Adds the shared parallax speed times frame time to a running total each frame, and writes that
 * total to the terrain as its horizontal UV offset.
 */
using UnityEngine;

public class ParallaxOffset : MonoBehaviour {
  private Ferr2DT_PathTerrain terrain;
  private float px;
  private Vector2 uvOffset = new Vector2();

	void Start () {
    terrain = GetComponent<Ferr2DT_PathTerrain>();
	}
	
	void Update () {
    px += ParallaxItem.SPEED * Time.deltaTime;

    uvOffset.x = px;


    Debug.Log(px + "    " + uvOffset);
    terrain.uvOffset = uvOffset;
	}
}
