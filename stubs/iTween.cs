// Stand-in for the iTween tweening library (absent): the tweens the scripts start, run frame by frame.
using UnityEngine;
using System.Collections;

/// <summary>
/// One running tween on an object. The static calls add one, set from a hash of named values;
/// each frame moves it on, and at the end it removes itself. Every ease runs as linear here.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeOutQuad,
		easeInOutQuad,
		easeOutQuart,
		easeOutExpo,
		easeOutBounce,
		easeOutElastic,
		punch
	}

	enum Kind
	{
		Move,
		Scale,
		PunchScale,
		Rotate,
		Shake,
		Value
	}

	Kind kind;
	Hashtable args;
	string tweenName;
	float duration;
	// Kept in double so that a sum of equal frame steps reaches the duration on the frame it should.
	double elapsed;
	bool ignoreTimeScale;
	bool isLocal;
	string loopType = "none";
	bool backwards;
	bool stopped;
	Vector3 startVector;
	Vector3 endVector;
	float fromValue;
	float toValue;
	bool wholeNumbers;
	float shakeSign = 1f;

	/// <summary>
	/// A hash from name, value pairs.
	/// </summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Move);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Scale);
	}

	public static void PunchScale(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.PunchScale);
	}

	public static void RotateBy(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Rotate);
	}

	public static void ShakePosition(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Shake);
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Value);
	}

	/// <summary>
	/// Stops the object's tweens of that name where they are.
	/// </summary>
	public static void StopByName(GameObject target, string name)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			if (tween.tweenName == name)
				tween.Stop();
		}
	}

	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		// A new tween of the object's transform takes over from one of the same kind; value tweens
		// run side by side.
		if (kind != Kind.Value)
		{
			foreach (iTween other in target.GetComponents<iTween>())
			{
				if (other.kind == kind)
					other.Stop();
			}
		}

		iTween tween = target.AddComponent<iTween>();
		tween.Setup(kind, args);
	}

	void Setup(Kind kind, Hashtable args)
	{
		this.kind = kind;
		this.args = args;
		tweenName = args["name"] as string;
		ignoreTimeScale = args.ContainsKey("ignoretimescale") && (bool)args["ignoretimescale"];
		isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
		if (args.ContainsKey("looptype"))
			loopType = args["looptype"].ToString();
		duration = args.ContainsKey("time") ? ToFloat(args["time"]) : 1f;

		switch (kind)
		{
		case Kind.Move:
			startVector = isLocal ? transform.localPosition : transform.position;
			endVector = startVector;
			if (args.ContainsKey("x"))
				endVector.x = ToFloat(args["x"]);
			if (args.ContainsKey("y"))
				endVector.y = ToFloat(args["y"]);
			if (args.ContainsKey("z"))
				endVector.z = ToFloat(args["z"]);
			break;
		case Kind.Scale:
			startVector = transform.localScale;
			endVector = (Vector3)args["scale"];
			break;
		case Kind.PunchScale:
			startVector = transform.localScale;
			endVector = (Vector3)args["amount"];
			break;
		case Kind.Shake:
			startVector = transform.localPosition;
			endVector = (Vector3)args["amount"];
			break;
		case Kind.Rotate:
			// The amounts are whole turns; a speed is in degrees a second.
			startVector = transform.localEulerAngles;
			endVector = startVector + new Vector3(0f, 0f, args.ContainsKey("z") ? ToFloat(args["z"]) * 360f : 0f);
			if (args.ContainsKey("speed"))
				duration = Vector3.Distance(startVector, endVector) / ToFloat(args["speed"]);
			break;
		case Kind.Value:
			fromValue = ToFloat(args["from"]);
			toValue = ToFloat(args["to"]);
			wholeNumbers = args["from"] is int && args["to"] is int;
			break;
		}
	}

	void Update()
	{
		if (stopped)
			return;

		elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (elapsed < duration)
		{
			Apply((float)(backwards ? 1.0 - elapsed / duration : elapsed / duration));
			return;
		}

		if (loopType == "loop" || loopType == "pingpong")
		{
			elapsed -= duration;
			if (loopType == "pingpong")
				backwards = !backwards;
			Apply((float)(backwards ? 1.0 - elapsed / duration : elapsed / duration));
			return;
		}

		Apply(1f);
		Stop();
		if (args.ContainsKey("oncomplete"))
			gameObject.SendMessage((string)args["oncomplete"], SendMessageOptions.DontRequireReceiver);
	}

	// Sets the tweened thing to the point t (0 to 1) of the way.
	void Apply(float t)
	{
		switch (kind)
		{
		case Kind.Move:
			if (isLocal)
				transform.localPosition = Vector3.Lerp(startVector, endVector, t);
			else
				transform.position = Vector3.Lerp(startVector, endVector, t);
			break;
		case Kind.Scale:
			transform.localScale = Vector3.Lerp(startVector, endVector, t);
			break;
		case Kind.PunchScale:
			// Swings about the start scale, dying away to it at the end.
			transform.localScale = startVector + endVector * (Mathf.Sin(t * Mathf.PI * 4f) * (1f - t));
			break;
		case Kind.Shake:
			// Jumps to either side of the start each frame, less and less, and back at the end.
			shakeSign = -shakeSign;
			transform.localPosition = startVector + endVector * (shakeSign * (1f - t));
			break;
		case Kind.Rotate:
			transform.localEulerAngles = Vector3.Lerp(startVector, endVector, t);
			break;
		case Kind.Value:
			if (args.ContainsKey("onupdate"))
			{
				GameObject receiver = args.ContainsKey("onupdatetarget") ? (GameObject)args["onupdatetarget"] : gameObject;
				receiver.SendMessage((string)args["onupdate"], CurrentValue(t), SendMessageOptions.DontRequireReceiver);
			}
			break;
		}
	}

	// Whole numbers count from the start value towards the end one and reach it only at the end.
	object CurrentValue(float t)
	{
		if (t >= 1f)
			return wholeNumbers ? (object)(int)toValue : toValue;
		if (wholeNumbers)
			return (int)fromValue + (int)((toValue - fromValue) * t);
		return fromValue + (toValue - fromValue) * t;
	}

	void Stop()
	{
		stopped = true;
		Destroy(this);
	}

	static float ToFloat(object value)
	{
		return System.Convert.ToSingle(value);
	}
}
