// Stand-in for the Unity engine (the player loop: objects, messages, coroutines, Invoke, Destroy, level loads): a plain host that lets the scripts run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class World
	{
		internal static List<GameObject> s_objects = new List<GameObject>();
		static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static List<Coroutine> s_coroutines = new List<Coroutine>();
		static List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
		internal static string s_pendingLevel;
		static Dictionary<(Type, string), MethodInfo[]> s_methods = new Dictionary<(Type, string), MethodInfo[]>();

		class InvokeEntry
		{
			public MonoBehaviour target;
			public string method;
			public float due;
			public float rate;
		}

		// ---- registry ----

		internal static void Register(GameObject go) { s_objects.Add(go); }

		internal static List<GameObject> SceneObjects()
		{
			var list = new List<GameObject>();
			foreach (GameObject g in s_objects)
				if (!g.m_destroyed && !g.IsAsset) list.Add(g);
			return list;
		}

		internal static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject g in SceneObjects())
				{
					if (g.transform.parent != null || g.name != parts[0] || !g.activeInHierarchy) continue;
					Transform t = g.transform.Find(parts[1]);
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject g in SceneObjects())
				if (g.name == name && g.activeInHierarchy) return g;
			return null;
		}

		internal static List<Object> FindObjects(Type type)
		{
			var list = new List<Object>();
			if (typeof(GameObject).IsAssignableFrom(type) || type == typeof(Object))
			{
				foreach (GameObject g in SceneObjects()) if (g.activeInHierarchy) list.Add(g);
				if (type != typeof(Object)) return list;
			}
			foreach (GameObject g in SceneObjects())
			{
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.m_components)
					if (!c.m_destroyed && type.IsInstanceOfType(c)) list.Add(c);
			}
			return list;
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name, false);
				if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
			}
			return null;
		}

		// ---- components and activation ----

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent: cannot add " + type);
				return null;
			}
			if (type == typeof(Transform)) return go.transform;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && !req.IsAbstract && go.GetComponent(req) == null) AddComponent(go, req);
			Component c = Create(go, type);
			if (!go.IsAsset && go.activeInHierarchy) Awaken(c);
			return c;
		}

		static Component Create(GameObject go, Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			InitSerialized(c, 0);
			c.m_gameObject = go;
			go.m_components.Add(c);
			if (c is MonoBehaviour) s_behaviours.Add((MonoBehaviour)c);
			c.OnAttach();
			return c;
		}

		static void Awaken(Component c)
		{
			if (c.m_awoken || c.m_destroyed) return;
			c.m_awoken = true;
			var b = c as Behaviour;
			if (c is MonoBehaviour)
			{
				b.m_inAwake = true;
				Call(c, "Awake");
				b.m_inAwake = false;
			}
			else c.OnAwake();
			if (b != null && b.isActiveAndEnabled) Call(b, "OnEnable");
		}

		internal static List<KeyValuePair<GameObject, bool>> ActiveSnapshot(Transform t)
		{
			var list = new List<KeyValuePair<GameObject, bool>>();
			foreach (Transform x in t.Walk()) list.Add(new KeyValuePair<GameObject, bool>(x.gameObject, x.gameObject.activeInHierarchy));
			return list;
		}

		internal static void SetActive(GameObject go, bool value)
		{
			var before = ActiveSnapshot(go.transform);
			go.m_activeSelf = value;
			ApplyActiveChanges(before);
		}

		internal static void ApplyActiveChanges(List<KeyValuePair<GameObject, bool>> before)
		{
			foreach (var kv in before)
			{
				GameObject g = kv.Key;
				if (g.m_destroyed || g.IsAsset) continue;
				bool now = g.activeInHierarchy;
				if (now == kv.Value) continue;
				foreach (Component c in g.m_components.ToArray())
				{
					if (c.m_destroyed || g.activeInHierarchy != now) continue;
					if (now)
					{
						if (!c.m_awoken) Awaken(c);
						else if (c is Behaviour && ((Behaviour)c).enabled) Call(c, "OnEnable");
					}
					else
					{
						if (c.m_awoken && c is Behaviour && ((Behaviour)c).enabled) Call(c, "OnDisable");
						if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, null);
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!b.IsLive || b.m_inAwake) return;
			Call(b, b.enabled ? "OnEnable" : "OnDisable");
		}

		// ---- destruction ----

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (t <= 0f) obj.m_destroyPending = true;
			s_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				List<Transform> all = go.transform.Walk();
				foreach (Transform t in all)
				{
					GameObject g = t.gameObject;
					bool wasActive = g.activeInHierarchy;
					foreach (Component c in g.m_components.ToArray())
						if (wasActive && c.m_awoken && c is Behaviour && ((Behaviour)c).enabled && !c.m_destroyed) Call(c, "OnDisable");
				}
				foreach (Transform t in all)
					foreach (Component c in t.gameObject.m_components.ToArray())
						if (c.m_awoken && c is MonoBehaviour && !c.m_destroyed) Call(c, "OnDestroy");
				if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
				foreach (Transform t in all)
				{
					foreach (Component c in t.gameObject.m_components) Forget(c);
					t.gameObject.m_destroyed = true;
					s_objects.Remove(t.gameObject);
				}
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				if (comp is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + comp.name + "'.");
					return;
				}
				if (comp.m_awoken && comp is Behaviour && ((Behaviour)comp).isActiveAndEnabled) Call(comp, "OnDisable");
				if (comp.m_awoken && comp is MonoBehaviour) Call(comp, "OnDestroy");
				comp.m_gameObject.m_components.Remove(comp);
				Forget(comp);
				return;
			}
			obj.m_destroyed = true;
		}

		static void Forget(Component c)
		{
			if (c.m_destroyed) return;
			c.OnDetach();
			c.m_destroyed = true;
			var mb = c as MonoBehaviour;
			if (mb != null)
			{
				s_behaviours.Remove(mb);
				StopCoroutines(mb, null);
				CancelInvoke(mb, null);
			}
		}

		// ---- Instantiate ----

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
			{
				Debug.LogError("The Object you want to instantiate is null.");
				return null;
			}
			GameObject srcGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (srcGo == null)
			{
				Object copy = original.CloneObject();
				copy.m_id = NewId();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = null;
			foreach (Transform st in srcGo.transform.Walk())
			{
				GameObject s = st.gameObject;
				var d = new GameObject(s == srcGo ? s.name + "(Clone)" : s.name, false);
				d.tag = s.tag; d.layer = s.layer; d.isStatic = s.isStatic;
				d.m_activeSelf = s.m_activeSelf;
				map[s] = d; map[st] = d.transform;
				if (root == null) root = d;
				else
				{
					var p = (Transform)map[st.m_parent];
					d.transform.m_parent = p;
					p.m_children.Add(d.transform);
				}
				d.transform.m_localPosition = st.m_localPosition;
				d.transform.m_localRotation = st.m_localRotation;
				d.transform.m_localScale = st.m_localScale;
				foreach (Component sc in s.m_components)
				{
					if (sc is Transform || sc.m_destroyed) continue;
					var dc = (Component)Activator.CreateInstance(sc.GetType(), true);
					dc.m_gameObject = d;
					d.m_components.Add(dc);
					map[sc] = dc;
					pairs.Add(new KeyValuePair<Component, Component>(sc, dc));
				}
			}
			foreach (var kv in pairs) CopyFields(kv.Key, kv.Value, map);
			foreach (var kv in pairs)
			{
				if (kv.Value is MonoBehaviour) s_behaviours.Add((MonoBehaviour)kv.Value);
				kv.Value.OnAttach();
			}
			if (position.HasValue) root.transform.m_localPosition = position.Value;
			if (rotation.HasValue) root.transform.m_localRotation = rotation.Value;
			var before = new List<KeyValuePair<GameObject, bool>>();
			foreach (Transform t in root.transform.Walk()) before.Add(new KeyValuePair<GameObject, bool>(t.gameObject, false));
			ApplyActiveChanges(before);
			return original is Component ? map[original] : root;
		}

		// as the serializer leaves them: a serialized string is never null, an array or list is empty, a serializable class is there
		static void InitSerialized(object o, int depth)
		{
			if (depth > 7) return;
			for (Type t = o.GetType(); t != null && t.Assembly != typeof(World).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f) || f.GetValue(o) != null) continue;
					Type ft = f.FieldType;
					if (ft == typeof(string)) f.SetValue(o, "");
					else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
					else if ((UserSerializable(ft) || EngineSerializable(ft)) && !ft.IsAbstract && ft != o.GetType())
					{
						object v = Activator.CreateInstance(ft, true);
						InitSerialized(v, depth + 1);
						f.SetValue(o, v);
					}
				}
		}

		static bool UserSerializable(Type t)
		{
			return t.IsClass && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
				&& t.Assembly != typeof(object).Assembly && !t.Assembly.GetName().Name.StartsWith("System") && t.Assembly != typeof(World).Assembly;
		}

		static bool EngineSerializable(Type t)
		{
			return t.IsClass && t.Assembly == typeof(World).Assembly && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);
		}

		static int NewId() { return new Object().m_id; }

		static readonly object Skip = new object();

		static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsNotSerialized) return false;
			if (f.DeclaringType.Assembly == typeof(World).Assembly) return true;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f)) continue;
					object v = CloneValue(f.GetValue(src), map);
					if (v != Skip) f.SetValue(dst, v);
				}
			}
		}

		static object CloneValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null) return null;
			var o = v as Object;
			if (o != null)
			{
				Object m;
				return map.TryGetValue(o, out m) ? m : o;
			}
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (t.IsArray)
			{
				var a = (Array)v;
				var n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e = CloneValue(a.GetValue(i), map);
					if (e != Skip) n.SetValue(e, i);
				}
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var l = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v)
				{
					object c = CloneValue(e, map);
					l.Add(c == Skip ? null : c);
				}
				return l;
			}
			bool engineType = t.Assembly == typeof(World).Assembly;
			if (!engineType && !UserSerializable(t)) return Skip;
			if (typeof(Delegate).IsAssignableFrom(t)) return Skip;
			object copy;
			try { copy = Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(t); }
			CopyFields(v, copy, map);
			return copy;
		}

		// ---- messages ----

		static MethodInfo[] Methods(Type type, string name)
		{
			var key = (type, name);
			MethodInfo[] ms;
			if (s_methods.TryGetValue(key, out ms)) return ms;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition() && x.GetParameters().Length == m.GetParameters().Length))
						list.Add(m);
			ms = list.ToArray();
			s_methods[key] = ms;
			return ms;
		}

		internal static MethodInfo FindMethod(Type type, string name, bool oneArg)
		{
			MethodInfo zero = null, one = null;
			foreach (MethodInfo m in Methods(type, name))
			{
				if (m.GetParameters().Length == 0) { if (zero == null) zero = m; }
				else if (one == null) one = m;
			}
			return oneArg ? (one ?? zero) : (zero ?? one);
		}

		// calls a message with no argument on a live component; true when the method exists
		internal static bool Call(Component c, string name)
		{
			if (!(c is MonoBehaviour)) return false;
			foreach (MethodInfo m in Methods(c.GetType(), name))
				if (m.GetParameters().Length == 0)
				{
					Run((MonoBehaviour)c, m, null);
					return true;
				}
			return false;
		}

		internal static bool Call(Component c, string name, object arg)
		{
			if (!(c is MonoBehaviour)) return false;
			MethodInfo m = Pick(c.GetType(), name, arg, true);
			if (m == null) return false;
			Run((MonoBehaviour)c, m, Args(m, arg));
			return true;
		}

		static MethodInfo Pick(Type type, string name, object arg, bool hasArg)
		{
			MethodInfo zero = null, match = null, other = null;
			foreach (MethodInfo m in Methods(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { if (zero == null) zero = m; }
				else if (Accepts(ps[0].ParameterType, arg)) { if (match == null) match = m; }
				else if (other == null) other = m;
			}
			if (hasArg) return match ?? zero ?? other;
			return zero ?? match ?? other;
		}

		static bool Accepts(Type p, object arg)
		{
			if (arg == null) return !p.IsValueType || Nullable.GetUnderlyingType(p) != null;
			if (p.IsInstanceOfType(arg)) return true;
			return p.IsPrimitive && arg.GetType().IsPrimitive;
		}

		static object[] Args(MethodInfo m, object arg)
		{
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 0) return null;
			Type p = ps[0].ParameterType;
			if (arg == null) return new object[] { p.IsValueType ? Activator.CreateInstance(p) : null };
			if (!p.IsInstanceOfType(arg))
			{
				try { arg = Convert.ChangeType(arg, p); }
				catch (Exception)
				{
					Debug.LogError("Failed to call function " + m.Name + " of class " + m.DeclaringType.Name + ": parameter type mismatch");
					return null;
				}
			}
			return new object[] { arg };
		}

		static void Run(MonoBehaviour target, MethodInfo m, object[] args)
		{
			if (m.GetParameters().Length != (args == null ? 0 : args.Length)) return;
			object r;
			try { r = m.Invoke(target, args); }
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return;
			}
			var routine = r as IEnumerator;
			if (routine != null) StartCoroutine(target, routine, null);
		}

		internal static void SendMessage(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options)
		{
			if (!Deliver(go, name, arg, hasArg) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static void BroadcastMessage(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options)
		{
			bool any = false;
			foreach (Transform t in go.transform.Walk())
				if (Deliver(t.gameObject, name, arg, hasArg)) any = true;
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + name + " has no receiver!");
		}

		static bool Deliver(GameObject go, string name, object arg, bool hasArg)
		{
			if (go.m_destroyed || !go.activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in go.m_components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null || mb.m_destroyed) continue;
				MethodInfo m = Pick(mb.GetType(), name, arg, hasArg);
				if (m == null) continue;
				any = true;
				object[] args = m.GetParameters().Length == 0 ? null : Args(m, arg);
				Run(mb, m, args);
			}
			return any;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (owner.m_destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { m_owner = owner, m_routine = routine, m_name = name };
			s_coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			if (c.m_done) return;
			bool more;
			try { more = c.m_routine.MoveNext(); }
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (c.m_done) return;
			if (!more)
			{
				Finish(c);
				return;
			}
			object y = c.m_routine.Current;
			c.m_frame = Time.frameCount;
			c.m_wait = y;
			if (y is WaitForSeconds) c.m_resumeAt = Time.time + ((WaitForSeconds)y).m_seconds;
		}

		static void Finish(Coroutine c)
		{
			c.m_done = true;
			s_coroutines.Remove(c);
			foreach (Coroutine w in s_coroutines.ToArray())
				if (w.m_wait == c && !w.m_done) Step(w);
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
				if (c.m_owner == (object)owner && (name == null || c.m_name == name))
				{
					c.m_done = true;
					s_coroutines.Remove(c);
				}
		}

		static bool Ready(Coroutine c, int phase)
		{
			object y = c.m_wait;
			if (y is WaitForFixedUpdate) return phase == 1;
			if (y is WaitForEndOfFrame) return phase == 2;
			if (phase != 0) return false;
			if (y is Coroutine) return ((Coroutine)y).m_done;
			if (y is WaitForSeconds) return Time.time >= c.m_resumeAt && Time.frameCount > c.m_frame;
			var d = y as IAsyncDone;
			if (d != null) return d.IsDone;
			return Time.frameCount > c.m_frame;
		}

		static void ResumeCoroutines(int phase)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_done) continue;
				if (c.m_owner.m_destroyed || !c.m_owner.gameObject.activeInHierarchy)
				{
					c.m_done = true;
					s_coroutines.Remove(c);
					continue;
				}
				if (Ready(c, phase)) Step(c);
			}
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour target, string method, float time, float rate)
		{
			s_invokes.Add(new InvokeEntry { target = target, method = method, due = Time.time + time, rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			s_invokes.RemoveAll(e => e.target == (object)target && (method == null || e.method == method));
		}

		static void RunInvokes()
		{
			var due = s_invokes.FindAll(e => e.due <= Time.time);
			due.Sort((a, b) => a.due.CompareTo(b.due));
			foreach (InvokeEntry e in due)
			{
				if (!s_invokes.Contains(e)) continue;
				if (e.target.m_destroyed)
				{
					s_invokes.Remove(e);
					continue;
				}
				if (e.rate > 0f) e.due += e.rate;
				else if (e.rate == 0f) e.due = Time.time + Time.deltaTime;
				else s_invokes.Remove(e);
				MethodInfo m = null;
				foreach (MethodInfo x in Methods(e.target.GetType(), e.method))
					if (x.GetParameters().Length == 0) { m = x; break; }
				if (m == null)
				{
					Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
					continue;
				}
				try { m.Invoke(e.target, null); }
				catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
			}
		}

		// ---- the frame ----

		static MonoBehaviour[] Live()
		{
			var list = new List<MonoBehaviour>();
			foreach (MonoBehaviour mb in s_behaviours)
				if (mb.isActiveAndEnabled && !mb.gameObject.IsAsset) list.Add(mb);
			return list.ToArray();
		}

		static void CallStarts()
		{
			foreach (MonoBehaviour mb in Live())
			{
				if (mb.m_started || !mb.isActiveAndEnabled) continue;
				mb.m_started = true;
				Call(mb, "Start");
			}
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in Live())
				if (mb.m_started && mb.isActiveAndEnabled) Call(mb, message);
		}

		internal static void SendToAll(string message, object arg)
		{
			foreach (MonoBehaviour mb in Live())
			{
				if (!mb.isActiveAndEnabled) continue;
				if (arg == null) Call(mb, message);
				else Call(mb, message, arg);
			}
		}

		static void TickEngineComponents(float dt)
		{
			foreach (GameObject g in s_objects.ToArray())
			{
				if (g.m_destroyed || !g.activeInHierarchy || g.IsAsset) continue;
				foreach (Component c in g.m_components.ToArray())
					if (!c.m_destroyed && !(c is MonoBehaviour)) c.EngineTick(dt);
			}
		}

		static float s_fixedAccumulator;

		internal static void Frame(float dt)
		{
			Time.s_frameCount++;
			Time.s_unscaledDeltaTime = dt;
			// Real time here advances by the step passed in rather than by the wall clock, unlike
			// Unity, whose realtimeSinceStartup measures real elapsed time.
			Time.s_realtime += dt;
			// The step is used as given, with no cap, unlike Unity, which limits deltaTime, and
			// with it the number of fixed steps run in one frame, by Time.maximumDeltaTime.
			Time.s_deltaTime = dt * Time.timeScale;
			Time.s_time += Time.s_deltaTime;
			CallStarts();
			s_fixedAccumulator += Time.s_deltaTime;
			float frameDelta = Time.s_deltaTime;
			while (s_fixedAccumulator >= Time.fixedDeltaTime * 0.999f && Time.fixedDeltaTime > 0f)
			{
				s_fixedAccumulator -= Time.fixedDeltaTime;
				Time.s_deltaTime = Time.fixedDeltaTime;
				CallAll("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
				ResumeCoroutines(1);
				CallStarts();
			}
			Time.s_deltaTime = frameDelta;
			CallAll("Update");
			RunInvokes();
			ResumeCoroutines(0);
			TickEngineComponents(Time.s_deltaTime);
			CallAll("LateUpdate");
			// OnGUI runs once per frame in this stub, unlike Unity, which calls it once for each
			// GUI event, so at least for layout and for repaint in every frame.
			CallAll("OnGUI");
			GUI.EndFrame();
			Input.EndFrame();
			ResumeCoroutines(2);
			RunDestroys();
			LoadPendingLevel();
		}

		static void RunDestroys()
		{
			var due = s_destroys.FindAll(kv => kv.Value <= Time.time || kv.Key.m_destroyPending);
			s_destroys.RemoveAll(kv => due.Contains(kv));
			foreach (var kv in due)
				if (!kv.Key.m_destroyed) DestroyNow(kv.Key);
		}

		static void LoadPendingLevel()
		{
			if (s_pendingLevel == null) return;
			string level = s_pendingLevel;
			s_pendingLevel = null;
			foreach (GameObject g in SceneObjects())
				if (g.transform.parent == null && !g.m_dontDestroy && !g.m_destroyed) DestroyNow(g);
			Application.SetLoadedLevel(level);
			SendToAll("OnLevelWasLoaded", Application.loadedLevel);
		}

		// every object of the scene destroyed with its callbacks
		internal static void DestroyScene()
		{
			foreach (GameObject g in SceneObjects())
				if (g.transform.parent == null && !g.m_destroyed) DestroyNow(g);
		}

		// ends the world: what is left (the prefabs) destroyed, then a clean slate
		internal static void Clear()
		{
			foreach (GameObject g in s_objects.ToArray())
				if (!g.m_destroyed && g.transform.parent == null) DestroyNow(g);
			s_objects.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_destroys.Clear();
			s_pendingLevel = null;
			s_fixedAccumulator = 0f;
		}
	}

	internal interface IAsyncDone
	{
		bool IsDone { get; }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_name;
		internal bool m_done;
		internal object m_wait;
		internal int m_frame;
		internal float m_resumeAt;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class WaitForEndOfFrame : YieldInstruction { }
}
