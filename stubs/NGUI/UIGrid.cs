// Stand-in for NGUI's UIGrid (the NGUI UI library is absent).
using UnityEngine;

/// <summary>
/// Lays its active children out in cells, in sibling order, when asked.
/// </summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	// Cells on a line before the next line starts; 0 keeps them all on one line.
	public int maxPerLine = 0;
	public bool repositionNow = false;

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		int index = 0;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf)
				continue;

			int line = maxPerLine > 0 ? index / maxPerLine : 0;
			int place = maxPerLine > 0 ? index % maxPerLine : index;
			float z = child.localPosition.z;
			if (arrangement == Arrangement.Horizontal)
				child.localPosition = new Vector3(place * cellWidth, -line * cellHeight, z);
			else
				child.localPosition = new Vector3(line * cellWidth, -place * cellHeight, z);
			index++;
		}
	}
}
