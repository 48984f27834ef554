// Stand-in for the Ferr2D path terrain asset script: holds the texture offset that the terrain's
// material is drawn with (no mesh is built here).
using UnityEngine;

public class Ferr2DT_PathTerrain : MonoBehaviour
{
	public Vector2 uvOffset;
}
