/*
 * An empty component that also runs in edit mode; it holds no fields or behavior.
 */
using UnityEngine;

[ExecuteInEditMode]
public class xARMProxy : MonoBehaviour {

}
