// Stand-in for NGUI's TypewriterEffect (the NGUI UI library is absent).
using UnityEngine;

/// <summary>
/// Types a label out letter by letter on screen; only switched on and off here.
/// </summary>
public class TypewriterEffect : MonoBehaviour
{
}
