// Stand-in for the Unity engine, the host the game's scripts run in (not rebuilt): only the types
// and members that src/, the scene stand-in and the console host call. Engine.Frame runs one frame
// of a fixed length: due Invokes, Start once before the first Update, then Update.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public string name;
		internal bool destroyed;

		// A destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b) {
			bool aNull=(object)a==null || a.destroyed;
			bool bNull=(object)b==null || b.destroyed;
			return aNull || bNull ? aNull && bNull : (object)a==(object)b;
		}

		public static bool operator !=(Object a, Object b) {
			return !(a==b);
		}

		/// <summary>
		/// This is plain reference equality, so a destroyed object does not Equals null here,
		/// whereas Unity's Equals treats a destroyed object as == does.
		/// </summary>
		public override bool Equals(object other) {
			return (object)this==other;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		/// <summary>
		/// A fresh copy of a prefab and all its children. Public fields are copied, references into
		/// the prefab are pointed at the copy, and OnEnable runs once they are set. Prefabs are kept
		/// inactive so that they never play; their copies are active.
		/// </summary>
		public static Object Instantiate(Object original) {
			Dictionary<Object, Object> copies=new Dictionary<Object, Object>();
			GameObject copy=Copy((GameObject)original, null, copies);
			foreach(KeyValuePair<Object, Object> pair in copies) {
				if(pair.Key is Component) {
					// Only public fields are copied here. Unity also copies private fields marked
					// SerializeField.
					foreach(FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
						field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), copies));
					}
				}
			}
			// The copy is always activated here. Unity keeps the original's active state, so an
			// inactive prefab gives an inactive copy there.
			copy.SetActive(true);
			return copy;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject copy=(GameObject)Instantiate(original);
			// The rotation argument is ignored here, while Unity applies it to the copy.
			copy.transform.position=position;
			return copy;
		}

		static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> copies) {
			// The copy keeps the original's name here. Unity appends "(Clone)" to the root copy's
			// name.
			GameObject copy=new GameObject(original.name);
			copy.activeSelf=original.activeSelf;
			copy.transform.parent=parent;
			copies[original]=copy;
			copies[original.transform]=copy.transform;
			foreach(Component component in original.components) {
				if(!(component is Transform)) {
					copies[component]=copy.AddComponent(component.GetType());
				}
			}
			foreach(Transform child in original.transform.children) {
				Copy(child.gameObject, copy.transform, copies);
			}
			return copy;
		}

		static object Remap(object value, Dictionary<Object, Object> copies) {
			Object copy;
			if(value is Object && copies.TryGetValue((Object)value, out copy)) {
				return copy;
			}
			System.Array array=value as System.Array;
			if(array!=null) {
				array=(System.Array)array.Clone();
				for(int i=0;i<array.Length;i++) {
					array.SetValue(Remap(array.GetValue(i), copies), i);
				}
				return array;
			}
			return value;
		}

		/// <summary>
		/// Runs OnDisable and OnDestroy on the object and its children, drops their pending Invokes
		/// and takes them out of the scene.
		/// </summary>
		public static void DestroyImmediate(Object obj) {
			GameObject gameObject=(GameObject)obj;
			if(gameObject.activeInHierarchy) {
				gameObject.Broadcast("OnDisable");
			}
			gameObject.Kill();
			gameObject.transform.parent=null;
		}
	}

	public class GameObject : Object {
		internal static List<GameObject> all=new List<GameObject>();
		internal List<Component> components=new List<Component>();
		public Transform transform;
		public bool activeSelf=true;

		public GameObject(string name) {
			this.name=name;
			transform=(Transform)AddComponent(typeof(Transform));
			all.Add(this);
		}

		public bool activeInHierarchy {
			get { return activeSelf && (transform.parent==null || transform.parent.gameObject.activeInHierarchy); }
		}

		public Component AddComponent(System.Type type) {
			Component component=(Component)System.Activator.CreateInstance(type);
			component.gameObject=this;
			components.Add(component);
			return component;
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public T GetComponent<T>() where T : Component {
			foreach(Component component in components) {
				if(component is T) {
					return (T)component;
				}
			}
			return null;
		}

		public static GameObject Find(string name) {
			foreach(GameObject gameObject in all) {
				if(gameObject.name==name && gameObject.activeInHierarchy) {
					return gameObject;
				}
			}
			return null;
		}

		public void SetActive(bool value) {
			bool was=activeInHierarchy;
			activeSelf=value;
			if(was!=activeInHierarchy) {
				Broadcast(value ? "OnEnable" : "OnDisable");
			}
		}

		/// <summary>
		/// Calls the named method, private ones too, on every component that has it.
		/// </summary>
		public void SendMessage(string methodName) {
			// A name that no component has is skipped silently here. Unity's SendMessage logs an
			// error by default when there is no receiver.
			foreach(Component component in components.ToArray()) {
				Call(component, methodName);
			}
		}

		internal static void Call(Component component, string methodName) {
			MethodInfo method=component.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if(method!=null) {
				method.Invoke(component, null);
			}
		}

		internal void Broadcast(string methodName) {
			SendMessage(methodName);
			foreach(Transform child in transform.children.ToArray()) {
				if(child.gameObject.activeSelf) {
					child.gameObject.Broadcast(methodName);
				}
			}
		}

		internal void Kill() {
			foreach(Transform child in transform.children.ToArray()) {
				child.gameObject.Kill();
			}
			SendMessage("OnDestroy");
			destroyed=true;
			foreach(Component component in components) {
				component.destroyed=true;
			}
			all.Remove(this);
			Engine.invokes.RemoveAll(invoke => (object)invoke.target.gameObject==this);
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public Transform transform {
			get { return gameObject.transform; }
		}

		public AudioSource audio {
			get { return GetComponent<AudioSource>(); }
		}

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}

		/// <summary>
		/// Inactive children are searched too. Unity's overload without arguments leaves them out.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : Component {
			List<T> found=new List<T>();
			T own=GetComponent<T>();
			if(own!=null) {
				found.Add(own);
			}
			foreach(Transform child in transform.children) {
				found.AddRange(child.GetComponentsInChildren<T>());
			}
			return found.ToArray();
		}

		public void SendMessage(string methodName) {
			gameObject.SendMessage(methodName);
		}
	}

	public class Transform : Component {
		Transform parentTransform;
		internal List<Transform> children=new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale=new Vector3(1, 1, 1);
		public Quaternion rotation;

		public Vector3 position {
			get { return parentTransform==null ? localPosition : parentTransform.position+localPosition; }
			// The parent's rotation and scale are ignored here. Unity applies both.
			set { localPosition=parentTransform==null ? value : value-parentTransform.position; }
		}

		/// <summary>
		/// Setting the parent keeps the world position.
		/// </summary>
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 world=position;
				if(parentTransform!=null) {
					parentTransform.children.Remove(this);
				}
				parentTransform=value;
				if(value!=null) {
					value.children.Add(this);
				}
				position=world;
			}
		}

		public Transform Find(string name) {
			foreach(Transform child in children) {
				if(child.gameObject.name==name) {
					return child;
				}
			}
			return null;
		}
	}

	public class MonoBehaviour : Component {
		internal bool started;

		public void Invoke(string methodName, float time) {
			InvokeRepeating(methodName, time, 0);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate) {
			Engine.invokes.Add(new Engine.Invocation { target=this, methodName=methodName, time=Time.time+time, repeatRate=repeatRate });
		}

		public void CancelInvoke(string methodName) {
			Engine.invokes.RemoveAll(invoke => invoke.target==this && invoke.methodName==methodName);
		}
	}

	/// <summary>
	/// The host's side: the frame loop and what it reports. Sounds have no device here; what is
	/// played is listed in played.
	/// </summary>
	public static class Engine {
		public const float frameLength=0.02f;
		public static List<string> played=new List<string>();
		internal static List<Invocation> invokes=new List<Invocation>();

		internal class Invocation {
			public MonoBehaviour target;
			public string methodName;
			public float time;
			public float repeatRate;
		}

		// Unloads the scene that is playing: what is active is destroyed, the rest dropped.
		public static void Reset() {
			foreach(GameObject gameObject in GameObject.all.ToArray()) {
				if(gameObject.transform.parent==null && gameObject.activeInHierarchy) {
					Object.DestroyImmediate(gameObject);
				}
			}
			GameObject.all.Clear();
			invokes.Clear();
			played.Clear();
			Input.keys.Clear();
			Time.time=0;
			Time.timeScale=1;
		}

		public static void Frame() {
			Time.deltaTime=frameLength*Time.timeScale;
			Time.time+=Time.deltaTime;
			for(Invocation due;(due=invokes.Find(invoke => invoke.time<=Time.time))!=null;) {
				if(due.repeatRate>0) {
					due.time+=due.repeatRate;
				} else {
					invokes.Remove(due);
				}
				GameObject.Call(due.target, due.methodName);
			}
			for(bool more=true;more;) {
				more=false;
				foreach(MonoBehaviour behaviour in Playing()) {
					if(!behaviour.started && Live(behaviour)) {
						behaviour.started=more=true;
						GameObject.Call(behaviour, "Start");
					}
				}
			}
			foreach(MonoBehaviour behaviour in Playing()) {
				if(Live(behaviour)) {
					GameObject.Call(behaviour, "Update");
				}
			}
		}

		public static void Run(float seconds) {
			for(int i=0;i<seconds/frameLength;i++) {
				Frame();
			}
		}

		static bool Live(MonoBehaviour behaviour) {
			return !behaviour.destroyed && behaviour.gameObject.activeInHierarchy;
		}

		static List<MonoBehaviour> Playing() {
			List<MonoBehaviour> playing=new List<MonoBehaviour>();
			foreach(GameObject gameObject in GameObject.all.ToArray()) {
				if(gameObject.activeInHierarchy) {
					playing.AddRange(gameObject.components.FindAll(component => component is MonoBehaviour).ConvertAll(component => (MonoBehaviour)component));
				}
			}
			return playing;
		}
	}

	public static class Time {
		public static float deltaTime;
		public static float time;
		public static float timeScale=1;
	}

	public enum KeyCode { Escape }

	public static class Input {
		public static HashSet<KeyCode> keys=new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key) {
			return keys.Contains(key);
		}
	}

	public static class Random {
		static System.Random random=new System.Random();

		public static int Range(int min, int max) {
			return random.Next(min, max);
		}
	}

	/// <summary>
	/// Settings kept in a file as key=value lines, written at every change.
	/// </summary>
	public static class PlayerPrefs {
		static string file;
		static Dictionary<string, string> values;

		public static void Open(string path) {
			file=path;
			values=new Dictionary<string, string>();
			if(System.IO.File.Exists(path)) {
				foreach(string line in System.IO.File.ReadAllLines(path)) {
					int split=line.IndexOf('=');
					values[line.Substring(0, split)]=line.Substring(split+1);
				}
			}
		}

		public static int GetInt(string key, int defaultValue) {
			return int.Parse(GetString(key, defaultValue.ToString()));
		}

		public static string GetString(string key, string defaultValue) {
			string value;
			return values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value) {
			SetString(key, value.ToString());
		}

		/// <summary>
		/// Every change is written to the file at once. Unity writes on PlayerPrefs.Save or when
		/// the application quits.
		/// </summary>
		public static void SetString(string key, string value) {
			values[key]=value;
			List<string> lines=new List<string>();
			foreach(KeyValuePair<string, string> pair in values) {
				lines.Add(pair.Key+"="+pair.Value);
			}
			System.IO.File.WriteAllLines(file, lines);
		}
	}

	public static class Resources {
		internal static Dictionary<string, Object> assets=new Dictionary<string, Object>();

		public static Object Load(string path) {
			// A missing path throws here, while Unity returns null.
			return assets[path];
		}
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Component {
		public AudioClip clip;
		public bool loop;
		public bool isPlaying;

		public void Play() {
			isPlaying=true;
			Engine.played.Add(clip.name);
		}

		public void Stop() {
			isPlaying=false;
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) {
			Engine.played.Add(clip.name);
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x=x;
			this.y=y;
			this.z=z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) {
			return new Vector3(a.x+b.x, a.y+b.y, a.z+b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b) {
			return new Vector3(a.x-b.x, a.y-b.y, a.z-b.z);
		}

		public static implicit operator Vector2(Vector3 v) {
			return new Vector2(v.x, v.y);
		}
	}

	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y) {
			this.x=x;
			this.y=y;
		}

		public static Vector2 operator -(Vector2 a, Vector2 b) {
			return new Vector2(a.x-b.x, a.y-b.y);
		}

		public static float Distance(Vector2 a, Vector2 b) {
			return Mathf.Sqrt((a.x-b.x)*(a.x-b.x)+(a.y-b.y)*(a.y-b.y));
		}
	}

	public struct Quaternion {
	}

	public struct Color {
		public float r, g, b;

		public Color(float r, float g, float b) {
			this.r=r;
			this.g=g;
			this.b=b;
		}
	}

	public static class Mathf {
		public const float PI=(float)System.Math.PI;

		public static float Abs(float f) {
			return System.Math.Abs(f);
		}

		public static float Sqrt(float f) {
			return (float)System.Math.Sqrt(f);
		}

		public static float Atan2(float y, float x) {
			return (float)System.Math.Atan2(y, x);
		}
	}
}
