// Stand-in for the Unity player's run loop (it has no Unity counterpart the scripts call): the host registers
// scenes and prefabs and runs frames; the engine calls the life cycle messages, coroutines and invokes in Unity's
// order, copies objects for Instantiate and destroys them at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		class Invocation
		{
			public MonoBehaviour owner;
			public string methodName;
			public float time;
		}

		static List<GameObject> _objects = new List<GameObject>();
		static List<GameObject> _assets = new List<GameObject>();
		static List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		static List<Coroutine> _coroutines = new List<Coroutine>();
		static List<Animator> _animators = new List<Animator>();
		static List<Invocation> _invokes = new List<Invocation>();
		static List<Object> _toDestroy = new List<Object>();
		static List<Component> _built = new List<Component>();
		static List<string> _sceneNames = new List<string>();
		static Dictionary<string, Action> _sceneBuilders = new Dictionary<string, Action>();
		static Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
		internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static int _building;
		static bool _cloning;
		static string _pendingScene;

		public static int frameCount;
		public static string sceneName;
		public static bool quitRequested;
		public static List<string> errors = new List<string>();

		public static int sceneIndex { get { return _sceneNames.IndexOf(sceneName); } }

		// The host's side: scenes by name (the first registered is index 0), prefabs by Resources path, frames.
		public static void registerScene(string name, Action build)
		{
			if (!_sceneBuilders.ContainsKey(name)) _sceneNames.Add(name);
			_sceneBuilders[name] = build;
		}

		internal static string sceneAt(int index) { return index < _sceneNames.Count ? _sceneNames[index] : "#" + index; }

		public static void registerPrefab(string path, GameObject prefab) { prefabs[path] = makePrefab(prefab); }

		public static IEnumerable<string> registeredPrefabs { get { return prefabs.Keys; } }

		// Marks an object tree as an asset, as the editor's prefabs are: it gets no life cycle and is never destroyed.
		public static GameObject makePrefab(GameObject prefab)
		{
			foreach (GameObject go in tree(prefab, true))
			{
				go._isAsset = true;
				_objects.Remove(go);
				_assets.Add(go);
				foreach (Component c in go._components) if (c is MonoBehaviour) _behaviours.Remove((MonoBehaviour)c);
			}
			return prefab;
		}

		// Runs a builder as the editor's scenes are loaded: what it creates is awoken when it is done.
		public static void build(Action builder)
		{
			_building++;
			try { builder(); }
			finally { _building--; }
			if (_building > 0) return;
			List<Component> built = new List<Component>(_built);
			_built.Clear();
			foreach (Component c in built) serializeDefaults(c);
			foreach (MonoBehaviour b in _behaviours.ToArray()) awaken(b);
		}

		public static void loadScene(string name)
		{
			if (!_sceneBuilders.ContainsKey(name))
			{
				error("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			foreach (GameObject go in _objects.ToArray())
			{
				if (go._transform._parent == null && !go._keepOnLoad) destroyNow(go);
			}
			sceneName = name;
			build(_sceneBuilders[name]);
		}

		internal static void requestScene(string name) { _pendingScene = name; }

		public static void frame()
		{
			frameCount++;
			Time.advance();
			// What a Start creates starts in the same frame, as the player's startup pass does
			List<MonoBehaviour> starting;
			while ((starting = _behaviours.FindAll(b => runnable(b) && !b._started)).Count > 0)
			{
				foreach (MonoBehaviour b in starting)
				{
					if (b._started) continue;
					b._started = true;
					call(b, "Start");
				}
			}
			MonoBehaviour[] behaviours = _behaviours.ToArray();
			// Only Start, Update and LateUpdate run each frame here: there is no FixedUpdate,
			// physics step, collision or trigger message, or OnGUI, all of which Unity's loop
			// sends.
			foreach (MonoBehaviour b in behaviours) if (runnable(b) && b._started) call(b, "Update");
			resumeCoroutines(false);
			runInvokes();
			runAnimationEvents();
			foreach (MonoBehaviour b in behaviours) if (runnable(b) && b._started) call(b, "LateUpdate");
			resumeCoroutines(true);
			while (_toDestroy.Count > 0)
			{
				Object[] doomed = _toDestroy.ToArray();
				_toDestroy.Clear();
				foreach (Object o in doomed) destroyNow(o);
			}
			if (_pendingScene != null)
			{
				string next = _pendingScene;
				_pendingScene = null;
				loadScene(next);
			}
			Input.endFrame();
		}

		// Forgets every object, scene, prefab and pending call; what was there compares equal to null afterwards.
		public static void reset()
		{
			foreach (GameObject go in _objects) markDestroyed(go);
			foreach (GameObject go in _assets) markDestroyed(go);
			_objects.Clear();
			_assets.Clear();
			_behaviours.Clear();
			_coroutines.Clear();
			_animators.Clear();
			_invokes.Clear();
			_toDestroy.Clear();
			_built.Clear();
			_sceneNames.Clear();
			_sceneBuilders.Clear();
			prefabs.Clear();
			Resources.clear();
			errors.Clear();
			_building = 0;
			_pendingScene = null;
			sceneName = null;
			quitRequested = false;
			frameCount = 0;
			Time.reset();
			Input.endFrame();
		}

		static void markDestroyed(GameObject go)
		{
			go._destroyed = true;
			foreach (Component c in go._components) c._destroyed = true;
		}

		internal static void error(string message)
		{
			errors.Add(message);
			Console.Error.WriteLine("Error: " + message);
		}

		internal static List<GameObject> liveObjects() { return new List<GameObject>(_objects); }

		internal static void register(GameObject go) { _objects.Add(go); }

		internal static void componentAdded(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && !c._gameObject._isAsset) _behaviours.Add(b);
			if (_cloning) return;
			if (_building > 0) _built.Add(c);
			else if (b != null) awaken(b);
		}

		static bool runnable(MonoBehaviour b)
		{
			return !b._destroyed && b._awoken && b._enabled && b._gameObject.activeInHierarchy;
		}

		static void awaken(MonoBehaviour b)
		{
			if (b._destroyed || !b._gameObject.activeInHierarchy) return;
			if (!b._awoken)
			{
				b._awoken = true;
				call(b, "Awake");
			}
			if (b._enabled && !b._onEnableCalled && !b._destroyed && b._gameObject.activeInHierarchy)
			{
				b._onEnableCalled = true;
				call(b, "OnEnable");
			}
		}

		static void disable(MonoBehaviour b)
		{
			if (!b._onEnableCalled) return;
			b._onEnableCalled = false;
			call(b, "OnDisable");
		}

		internal static void enabledChanged(Behaviour behaviour)
		{
			MonoBehaviour b = behaviour as MonoBehaviour;
			if (b == null) return;
			if (!b._enabled) disable(b);
			else if (_building == 0) awaken(b);
		}

		internal static void hierarchyActivated(GameObject go, bool nowActive)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in tree(go, false))
			{
				foreach (Component c in g._components) if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
			}
			foreach (MonoBehaviour b in list)
			{
				if (!nowActive) disable(b);
				else if (_building == 0) awaken(b);
			}
			if (nowActive) return;
			foreach (Coroutine co in _coroutines) if (list.Contains(co.owner)) co.done = true;
			_coroutines.RemoveAll(co => co.done);
		}

		// The objects of a tree, parents first; without inactive children (and theirs) unless asked.
		static List<GameObject> tree(GameObject root, bool includeInactive)
		{
			List<GameObject> list = new List<GameObject>();
			Stack<Transform> todo = new Stack<Transform>();
			todo.Push(root._transform);
			while (todo.Count > 0)
			{
				Transform t = todo.Pop();
				list.Add(t._gameObject);
				for (int i = t._children.Count - 1; i >= 0; i--)
				{
					if (includeInactive || t._children[i]._gameObject._activeSelf) todo.Push(t._children[i]);
				}
			}
			return list;
		}

		internal static List<Component> componentsInTree(GameObject root, Type type, bool includeInactive, bool firstOnly)
		{
			// A search from an inactive object looks through it and its own active children, as from an active one
			List<Component> found = new List<Component>();
			foreach (GameObject go in tree(root, includeInactive))
			{
				foreach (Component c in go._components)
				{
					if (!type.IsInstanceOfType(c) || c._destroyed) continue;
					found.Add(c);
					if (firstOnly) return found;
				}
			}
			return found;
		}

		static MethodInfo findMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo found;
			if (_methods.TryGetValue(key, out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (m.Name == name && (ps.Length == 0 || (ps.Length == 1 && ps[0].HasDefaultValue))) found = m;
				}
			}
			_methods[key] = found;
			return found;
		}

		static bool call(Component target, string name)
		{
			MethodInfo m = findMethod(target.GetType(), name);
			if (m == null) return false;
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { m.GetParameters()[0].DefaultValue };
			try
			{
				IEnumerator routine = m.Invoke(target, args) as IEnumerator;
				if (routine != null) startCoroutine((MonoBehaviour)target, routine);
			}
			catch (TargetInvocationException e)
			{
				exception(e.InnerException);
			}
			return true;
		}

		internal static void exception(Exception e) { error(e.ToString()); }

		internal static void sendMessage(GameObject go, string name, bool requireReceiver)
		{
			bool received = false;
			if (go.activeInHierarchy)
			{
				// Only methods with no parameters or one optional parameter are found, so a method
				// that needs an argument never receives the message here, where Unity's
				// SendMessage can pass it one.
				foreach (Component c in go._components.ToArray()) if (c is MonoBehaviour && !c._destroyed) received |= call(c, name);
			}
			if (!received && requireReceiver) error("SendMessage " + name + " has no receiver! (" + go.name + ")");
		}

		internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner._gameObject.activeInHierarchy)
			{
				error("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.owner = owner;
			co.routine = routine;
			_coroutines.Add(co);
			step(co);
			return co;
		}

		static void step(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e)
			{
				exception(e);
				more = false;
			}
			if (!more || co.done)
			{
				co.done = true;
				_coroutines.Remove(co);
				return;
			}
			object waitingOn = co.routine.Current;
			if (waitingOn is IEnumerator) waitingOn = startCoroutine(co.owner, (IEnumerator)waitingOn);
			if (waitingOn is WaitForSeconds) co.resumeTime = Time.time + ((WaitForSeconds)waitingOn).seconds;
			co.waitingOn = waitingOn;
			co.queuedFrame = frameCount;
		}

		static void resumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in _coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner._destroyed)
				{
					co.done = true;
					_coroutines.Remove(co);
					continue;
				}
				object w = co.waitingOn;
				bool ready;
				// Any yielded value other than these three waits just one frame here, where Unity
				// waits on some, such as an asynchronous operation, until they finish.
				if (endOfFrame || w is WaitForEndOfFrame) ready = endOfFrame && w is WaitForEndOfFrame;
				else if (co.queuedFrame >= frameCount) ready = false;
				else if (w is WaitForSeconds) ready = Time.time >= co.resumeTime;
				else if (w is Coroutine) ready = ((Coroutine)w).done;
				else ready = true;
				if (ready) step(co);
			}
		}

		internal static void invoke(MonoBehaviour owner, string methodName, float delay)
		{
			Invocation inv = new Invocation();
			inv.owner = owner;
			inv.methodName = methodName;
			inv.time = Time.time + delay;
			_invokes.Add(inv);
		}

		static void runInvokes()
		{
			foreach (Invocation inv in _invokes.ToArray())
			{
				if (inv.owner._destroyed) _invokes.Remove(inv);
				else if (Time.time >= inv.time)
				{
					_invokes.Remove(inv);
					if (!call(inv.owner, inv.methodName)) error("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.methodName + " couldn't be called.");
				}
			}
		}

		internal static void animate(Animator animator)
		{
			if (!_animators.Contains(animator)) _animators.Add(animator);
		}

		// The animation events of each playing state, sent as their times pass
		static void runAnimationEvents()
		{
			foreach (Animator a in _animators.ToArray())
			{
				List<KeyValuePair<float, string>> events = a.stateEvents;
				if (a._destroyed || events == null || a._nextEvent >= events.Count)
				{
					_animators.Remove(a);
					continue;
				}
				if (!a._enabled || !a._gameObject.activeInHierarchy) continue;
				a._stateTime += Time.deltaTime;
				// Each state's events fire once per Play, in order, and the state changes only
				// through Play; in Unity a looping state sends its events again every loop, and
				// parameters can move the Animator to another state.
				while (a._nextEvent < events.Count && events[a._nextEvent].Key <= a._stateTime && a.stateEvents == events)
				{
					sendMessage(a._gameObject, events[a._nextEvent++].Value, true);
				}
			}
		}

		internal static void destroy(Object obj)
		{
			if (obj == null) return;
			GameObject go = obj is Component ? ((Component)obj)._gameObject : (GameObject)obj;
			if (go._isAsset || obj is Transform) error("Can't destroy " + obj.name + ": an asset or a Transform");
			else _toDestroy.Add(obj);
		}

		static void destroyNow(Object obj)
		{
			if (obj._destroyed) return;
			GameObject go = obj as GameObject;
			List<Component> comps = new List<Component>();
			if (go == null) comps.Add((Component)obj);
			else foreach (GameObject g in tree(go, true)) comps.AddRange(g._components);
			foreach (Component c in comps) if (c is MonoBehaviour) disable((MonoBehaviour)c);
			foreach (Component c in comps) if (c is MonoBehaviour && ((MonoBehaviour)c)._awoken) call(c, "OnDestroy");
			if (go == null)
			{
				((Component)obj)._gameObject._components.Remove((Component)obj);
			}
			else
			{
				if (go._transform._parent != null) go._transform._parent._children.Remove(go._transform);
				foreach (GameObject g in tree(go, true))
				{
					g._destroyed = true;
					_objects.Remove(g);
				}
			}
			foreach (Component c in comps)
			{
				c._destroyed = true;
				if (c is MonoBehaviour) _behaviours.Remove((MonoBehaviour)c);
			}
		}

		internal static Object instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original is Component ? ((Component)original)._gameObject : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			_cloning = true;
			GameObject copy;
			try
			{
				copy = cloneTree(source, map);
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					if (pair.Key is Component) copyFields((Component)pair.Key, (Component)pair.Value, map);
				}
			}
			finally { _cloning = false; }
			copy._name = source._name + "(Clone)";
			copy._transform._localPosition = position ?? source._transform.position;
			copy._transform._localRotation = rotation ?? source._transform.rotation;
			if (_building > 0) return map[original];
			foreach (GameObject g in tree(copy, false))
			{
				foreach (Component c in g._components.ToArray()) if (c is MonoBehaviour) awaken((MonoBehaviour)c);
			}
			return map[original];
		}

		static GameObject cloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source._name);
			map[source] = copy;
			map[source._transform] = copy._transform;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy._activeSelf = source._activeSelf;
			copy._transform._localPosition = source._transform._localPosition;
			copy._transform._localRotation = source._transform._localRotation;
			copy._transform._localScale = source._transform._localScale;
			foreach (Component c in source._components)
			{
				if (c is Transform || c._destroyed) continue;
				map[c] = copy.AddComponent(c.GetType());
			}
			foreach (Transform child in source._transform._children)
			{
				GameObject childCopy = cloneTree(child._gameObject, map);
				childCopy._transform._parent = copy._transform;
				copy._transform._children.Add(childCopy._transform);
			}
			return copy;
		}

		// Copies what Unity would serialize: public fields of the game's types, every field of the engine's own.
		static void copyFields(Component source, Component copy, Dictionary<Object, Object> map)
		{
			if (source is Transform) return;
			for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType)
			{
				if (t == typeof(MonoBehaviour)) continue;
				bool engineType = t.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					// Private fields marked SerializeField, which Unity's Instantiate copies, keep
					// the new component's initial values here, as do public fields of the game's
					// own serializable classes and structs.
					if (f.IsInitOnly || (!engineType && !(f.IsPublic && serialized(f.FieldType)))) continue;
					f.SetValue(copy, remap(f.GetValue(source), f.FieldType, map, !engineType));
				}
			}
		}

		static bool serialized(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && serialized(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return serialized(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsValueType && t.Assembly == typeof(Engine).Assembly);
		}

		static object remap(object value, Type type, Dictionary<Object, Object> map, bool normalize)
		{
			if (value == null) return normalize ? emptyValue(type) : null;
			Object o = value as Object;
			if (o != null) return map.ContainsKey(o) ? map[o] : o;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(remap(array.GetValue(i), type.GetElementType(), map, normalize), i);
				return copy;
			}
			if (value is IList || value is IDictionary)
			{
				IEnumerable items = (IEnumerable)value;
				IEnumerable copy = (IEnumerable)Activator.CreateInstance(value.GetType());
				if (copy is IDictionary) foreach (DictionaryEntry e in (IDictionary)items) ((IDictionary)copy)[e.Key] = e.Value;
				else foreach (object item in items) ((IList)copy).Add(remap(item, value.GetType().GetGenericArguments()[0], map, normalize));
				return copy;
			}
			return value;
		}

		static object emptyValue(Type type)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			return null;
		}

		// A component made in a scene or prefab holds what Unity's serializer gives it: no null strings, arrays or lists.
		static void serializeDefaults(Component c)
		{
			if (c._destroyed || c.GetType().Assembly == typeof(Engine).Assembly) return;
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (!f.IsInitOnly && f.GetValue(c) == null && serialized(f.FieldType)) f.SetValue(c, emptyValue(f.FieldType));
			}
		}
	}
}
