// Stand-in for NGUI's TweenAlpha (the NGUI UI library is absent).
using UnityEngine;

/// <summary>
/// Fades the object's widget to an alpha over a time, on unscaled time.
/// </summary>
public class TweenAlpha : MonoBehaviour
{
	UIWidget widget;
	float from;
	float to;
	float duration;
	float elapsed;

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = go.GetComponent<TweenAlpha>();
		if (tween == null)
			tween = go.AddComponent<TweenAlpha>();
		tween.widget = go.GetComponent<UIWidget>();
		tween.from = tween.widget != null ? tween.widget.alpha : alpha;
		tween.to = alpha;
		tween.duration = duration;
		tween.elapsed = 0f;
		tween.enabled = true;
		if (duration <= 0f)
			tween.Finish();
		return tween;
	}

	void Update()
	{
		elapsed += Time.unscaledDeltaTime;
		if (elapsed >= duration)
		{
			Finish();
			return;
		}
		if (widget != null)
			widget.alpha = Mathf.Lerp(from, to, elapsed / duration);
	}

	void Finish()
	{
		if (widget != null)
			widget.alpha = to;
		enabled = false;
	}
}
