/*
 * Static helpers that find a panel under any active canvas by child path and then toggle it, fetch
 * its GameObject, or fetch a component.
 */
using UnityEngine;

public class PanelManager {

	public static void ShowPanel(string panelName) {
		GameObject panel = PanelManager.GetGameObject(panelName);
		panel.SetActive(true);
	}

	public static void HidePanel(string panelName) {
		GameObject panel = PanelManager.GetGameObject(panelName);
		panel.SetActive(false);
	}

	public static T GetPanel<T>(string panelName) {
		// FindObjectsOfType skips inactive canvases, though Find still reaches inactive children.
		Canvas[] canvasse = GameObject.FindObjectsOfType<Canvas>();
		for (int i = 0 ; i < canvasse.Length ; i++) {
			Transform panel = canvasse[i].transform.Find(panelName);

			// Logs every canvas checked, including misses where panel is null.
			UnityEngine.Debug.Log("panel found : " + panel);

			if (panel != null) {
				return panel.GetComponent<T>();
			}
		}

		return default(T);
	}

	public static GameObject GetGameObject(string panelName) {
		Canvas[] canvasse = GameObject.FindObjectsOfType<Canvas>();
		for (int i = 0 ; i < canvasse.Length ; i++) {
			Transform panel = canvasse[i].transform.Find(panelName);
			if (panel != null) {
				return panel.gameObject;
			}
		}

		return null;
	}

}
