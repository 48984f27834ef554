/*
 * Fetches the component of type T from the descendant at path.
 */
using UnityEngine;

public class UIBase : MonoBehaviour {
	

	public T GetChildComponent<T> (string path) {
		return transform.Find(path).GetComponent<T>();
	}

}
