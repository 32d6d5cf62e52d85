// Stand-in for NGUI's EventDelegate (the NGUI UI library is absent).
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

/// <summary>
/// One handler of a button or toggle: a callback, or a method named on a target component with an
/// optional string argument, as the menus' data wire them.
/// </summary>
[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	public string argument;

	Callback callback;

	// Used when a copied object gets its own copy of the handler.
	EventDelegate()
	{
	}

	public EventDelegate(Callback callback)
	{
		this.callback = callback;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	public EventDelegate(MonoBehaviour target, string methodName, string argument)
	{
		this.target = target;
		this.methodName = methodName;
		this.argument = argument;
	}

	/// <summary>
	/// Replaces the list's handlers with the one callback.
	/// </summary>
	public static void Set(List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		list.Add(new EventDelegate(callback));
	}

	/// <summary>
	/// Runs every handler of the list, in order. A handler may change the list while it runs.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate handler in new List<EventDelegate>(list))
		{
			handler.Execute();
		}
	}

	public void Execute()
	{
		if (callback != null)
		{
			callback();
			return;
		}

		if (target == null)
			return;

		MethodInfo method = FindMethod();
		if (method == null)
		{
			Debug.LogWarning("EventDelegate: no method " + methodName + " on " + target.GetType().Name);
			return;
		}

		object[] values = null;
		ParameterInfo[] parameters = method.GetParameters();
		if (parameters.Length == 1)
		{
			System.Type type = parameters[0].ParameterType;
			// A GameObject argument is named by its path, as GameObject.Find takes it.
			if (argument == null)
				values = new object[] { null };
			else if (type == typeof(GameObject))
				values = new object[] { GameObject.Find(argument) };
			else
				values = new object[] { System.Convert.ChangeType(argument, type, CultureInfo.InvariantCulture) };
		}

		method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, values, null);
	}

	// The method of that name on the target's class or a base class, any access level; one that
	// takes an argument is preferred when there is an argument.
	MethodInfo FindMethod()
	{
		int wanted = argument == null ? 0 : 1;
		MethodInfo found = null;
		for (System.Type type = target.GetType(); type != null; type = type.BaseType)
		{
			foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				int count = method.GetParameters().Length;
				if (method.Name != methodName || count > 1)
					continue;
				if (count == wanted)
					return method;
				if (found == null)
					found = method;
			}
		}
		return found;
	}
}
