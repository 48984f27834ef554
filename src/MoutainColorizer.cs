/*
 * Colours this sprite once at start with one of three mountain shades held as statics on
 * TerrainMaterialSwitcher. The shade is picked by themeColor, which is set in the inspector.
 */
using UnityEngine;

public class MoutainColorizer : MonoBehaviour {


	public enum ThemeColor{light,medium,dark};

	public ThemeColor themeColor;

	// Use this for initialization
	void Start () {
	
	
		SpriteRenderer sr = GetComponent<SpriteRenderer>();

		switch(themeColor){
		
		case ThemeColor.light:
			
			sr.color = TerrainMaterialSwitcher.lightMountain;
			break;
		
		case ThemeColor.medium:
			
			sr.color = TerrainMaterialSwitcher.mediumMountain;
			break;
			
			case ThemeColor.dark:
			
			sr.color = TerrainMaterialSwitcher.darkMountain;
			break;
		}
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
