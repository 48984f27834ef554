/*
 * Declares a component with no fields or behaviour; its presence on an object is all it carries.
 */
using UnityEngine;

public class ReferencedFrom : MonoBehaviour {
}
