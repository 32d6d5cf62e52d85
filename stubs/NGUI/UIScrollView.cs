// Stand-in for NGUI's UIScrollView (the NGUI UI library is absent).
using UnityEngine;

/// <summary>
/// A dragged list; the level select listens for the start of a drag.
/// </summary>
public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	public OnDragNotification onDragStarted;
}
