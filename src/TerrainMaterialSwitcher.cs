/*
 * At start, assigns the border and fill textures to their materials. It also copies the three
 * inspector colours into static fields, so other code can read them without holding a reference to
 * this component.
 */
using UnityEngine;

public class TerrainMaterialSwitcher : MonoBehaviour {
  public Texture2D borderTexture;
  public Material borderMaterial;
  public Texture2D fillTexture;
  public Material fillMaterial;

  /// <summary>
  /// These hold whatever the most recently started instance assigned, and keep default values until
  /// some instance's Start runs.
  /// </summary>
  public static Color lightMountain;
  public static Color mediumMountain;
  public static Color darkMountain;

  public Color lightMountainColor;
  public Color mediumMountainColor;
  public Color darkMountainColor;

	void Start () {
    borderMaterial.mainTexture = borderTexture;
    fillMaterial.mainTexture = fillTexture;

    lightMountain = lightMountainColor;
    mediumMountain = mediumMountainColor;
    darkMountain = darkMountainColor;
	}
	
	void Update () {
	}
}
