// The frame loop of the Unity stand-in (the Unity engine is absent): the scene's objects, the order of
// Awake/OnEnable/Start/Update/OnDisable/OnDestroy, coroutines, Invoke and the end-of-frame destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public float time;
		}

		internal static List<Transform> roots = new List<Transform>();
		internal static List<Invocation> invokes = new List<Invocation>();
		private static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		private static List<Coroutine> coroutines = new List<Coroutine>();
		private static List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();

		// Exceptions thrown by scripts are logged and kept here, as the engine's console keeps them.
		public static List<Exception> errors = new List<Exception>();

		public static int frameCount { get; private set; }

		// Empties the scene and the clocks, for a fresh start.
		public static void Reset()
		{
			foreach(Transform t in roots.ToArray())
				DestroyNow(t.owner);
			roots.Clear();
			invokes.Clear();
			behaviours.Clear();
			coroutines.Clear();
			toDestroy.Clear();
			errors.Clear();
			frameCount = 0;
			Time.Reset();
			Input.Reset();
			Resources.Clear();
		}

		internal static List<GameObject> SceneObjects()
		{
			List<GameObject> all = new List<GameObject>();
			foreach(Transform t in roots)
				Collect(t, all);
			return all;
		}

		private static void Collect(Transform t, List<GameObject> all)
		{
			if(t.destroyed)
				return;
			all.Add(t.owner);
			foreach(Transform c in t.children)
				Collect(c, all);
		}

		internal static void Report(Exception e)
		{
			if(e is TargetInvocationException && e.InnerException != null)
				e = e.InnerException;
			errors.Add(e);
			Console.Error.WriteLine("Exception: " + e);
		}

		internal static void Call(MonoBehaviour b, string message)
		{
			MethodInfo m = Messages.Find(b.GetType(), message);
			if(m == null || m.GetParameters().Length != 0)
				return;
			try
			{
				object result = m.Invoke(b, null);
				if(result is IEnumerator)
					StartCoroutine(b, (IEnumerator)result, null);
			}
			catch(Exception e)
			{
				Report(e);
			}
		}

		// Puts a detached hierarchy into the scene (or takes it out) without activating it.
		internal static void SetInScene(GameObject go, bool inScene)
		{
			foreach(GameObject g in go.transform.Subtree())
				g.inScene = inScene;
		}

		// Adds a detached root to the scene and wakes what is active in it.
		internal static void AddToScene(GameObject go)
		{
			SetInScene(go, true);
			roots.Add(go.transform);
			Wake(go);
		}

		// Awake and OnEnable for what is active under the root.
		internal static void Wake(GameObject root)
		{
			foreach(GameObject go in root.transform.Subtree())
			{
				if(!go.activeInHierarchy || go.destroyed)
					continue;
				foreach(Component c in go.components.ToArray())
					Activate(c);
			}
		}

		internal static void Activate(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if(b == null || b.destroyed || !b.gameObject.activeInHierarchy)
				return;
			if(!b.awoken)
			{
				b.awoken = true;
				behaviours.Add(b);
				Call(b, "Awake");
			}
			if(b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
				Call(b, "OnEnable");
		}

		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			if(!go.inScene)
				return;
			bool isActive = go.activeInHierarchy;
			if(isActive == wasActive)
				return;
			if(isActive)
				Wake(go);
			else
			{
				foreach(GameObject g in go.transform.Subtree())
				{
					if(!g.active && g != go)
						continue;
					Deactivate(g);
				}
			}
		}

		private static void Deactivate(GameObject g)
		{
			foreach(Component c in g.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if(b == null || !b.awoken)
					continue;
				if(b.enabled)
					Call(b, "OnDisable");
				StopCoroutines(b, (string)null);
			}
		}

		internal static void EnabledChanged(Behaviour c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if(b == null || !b.gameObject.inScene || !b.gameObject.activeInHierarchy)
				return;
			if(b.enabled)
				Activate(b);
			else if(b.awoken)
				Call(b, "OnDisable");
		}

		internal static void QueueDestroy(Object obj, float time)
		{
			toDestroy.Add(new KeyValuePair<Object, float>(obj, time));
		}

		internal static void DestroyNow(Object obj)
		{
			if(Object.IsNull(obj))
				return;
			GameObject go = obj as GameObject;
			if(go != null)
			{
				bool wasActive = go.activeInHierarchy;
				foreach(GameObject g in go.transform.Subtree())
				{
					if(wasActive && g.activeInHierarchy && g.inScene)
						Deactivate(g);
				}
				foreach(GameObject g in go.transform.Subtree())
					foreach(Component c in g.components.ToArray())
						if(c is MonoBehaviour && ((MonoBehaviour)c).awoken)
							Call((MonoBehaviour)c, "OnDestroy");
				go.transform.Detach();
				foreach(GameObject g in go.transform.Subtree())
					Kill(g);
				return;
			}
			Component comp = obj as Component;
			if(comp != null)
			{
				if(comp is Transform)
					return;
				MonoBehaviour b = comp as MonoBehaviour;
				if(b != null && b.awoken)
				{
					if(b.enabled && b.gameObject.activeInHierarchy)
						Call(b, "OnDisable");
					StopCoroutines(b, (string)null);
					Call(b, "OnDestroy");
				}
				comp.destroyed = true;
				comp.owner.components.Remove(comp);
				return;
			}
			obj.destroyed = true;
		}

		private static void Kill(GameObject g)
		{
			g.destroyed = true;
			foreach(Component c in g.components)
			{
				c.destroyed = true;
				if(c is MonoBehaviour)
					StopCoroutines((MonoBehaviour)c, (string)null);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if(routine == null)
				return null;
			if(!owner.gameObject.activeInHierarchy)
			{
				// This is only a plain log here and nothing is added to errors, whereas Unity
				// reports it as an error.
				Debug.Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, methodName = methodName, root = routine };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach(Coroutine co in coroutines)
				if(co.owner == (object)owner && (methodName == null || co.methodName == methodName))
					co.done = true;
		}

		internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
		{
			foreach(Coroutine co in coroutines)
				if(co.owner == (object)owner && co.root == routine)
					co.done = true;
		}

		// Runs a coroutine until its next wait.
		private static void Advance(Coroutine co)
		{
			co.waitingOn = null;
			co.frame = frameCount;
			while(!co.done)
			{
				if(co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
				{
					co.done = true;
					break;
				}
				IEnumerator top = co.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch(Exception e)
				{
					Report(e);
					co.done = true;
					break;
				}
				if(!more)
				{
					co.stack.Pop();
					if(co.stack.Count == 0)
						co.done = true;
					continue;
				}
				object y = top.Current;
				if(y is IEnumerator)
				{
					co.stack.Push((IEnumerator)y);
					continue;
				}
				if(y is WaitForSeconds)
					co.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
				co.waitingOn = y == null ? (object)co : y;
				break;
			}
		}

		private static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.waitingOn;
			if(w is WaitForEndOfFrame)
				return endOfFrame;
			if(endOfFrame || co.frame == frameCount)
				return false;
			if(w is WaitForSeconds)
				return Time.time >= co.resumeAt;
			if(w is Coroutine && w != co)
				return ((Coroutine)w).done;
			if(w is WWW)
				return ((WWW)w).isDone;
			// Any other yielded object counts here as a wait of one frame, whereas Unity keeps a
			// coroutine waiting on an AsyncOperation until that operation is done.
			return true;
		}

		private static void RunCoroutines(bool endOfFrame)
		{
			foreach(Coroutine co in coroutines.ToArray())
			{
				if(co.done || co.waitingOn == null || !Ready(co, endOfFrame))
					continue;
				Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// One frame of the game, deltaTime seconds of unscaled time long.
		public static void Step(float deltaTime)
		{
			// This loop never sends FixedUpdate or OnGUI and runs no physics step, whereas Unity
			// calls FixedUpdate on its fixed timestep.
			frameCount++;
			Time.Advance(deltaTime);
			foreach(MonoBehaviour b in behaviours.ToArray())
			{
				if(b.started || b.destroyed || !b.enabled || !b.gameObject.activeInHierarchy)
					continue;
				b.started = true;
				Call(b, "Start");
			}
			foreach(MonoBehaviour b in behaviours.ToArray())
			{
				if(b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy)
					Call(b, "Update");
			}
			foreach(Invocation i in invokes.ToArray())
			{
				if(Time.time < i.time || !invokes.Contains(i))
					continue;
				invokes.Remove(i);
				if(!i.target.destroyed)
					Call(i.target, i.method);
			}
			RunCoroutines(false);
			foreach(MonoBehaviour b in behaviours.ToArray())
			{
				if(b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy)
					Call(b, "LateUpdate");
			}
			RunCoroutines(true);
			DestroyDue();
			Input.EndFrame();
		}

		// The end-of-frame destruction; the host also calls it after acting between frames, as input
		// handled inside a frame would be followed by it.
		internal static void DestroyDue()
		{
			foreach(KeyValuePair<Object, float> d in toDestroy.ToArray())
			{
				if(Time.time < d.Value)
					continue;
				toDestroy.Remove(d);
				DestroyNow(d.Key);
			}
			behaviours.RemoveAll(b => b.destroyed);
		}
	}
}
