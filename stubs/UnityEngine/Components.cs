// Stand-in for Unity's built-in components and assets: renderers, sprites, animator, audio, camera and 2D colliders.
// Drawing and sound do nothing visible; each keeps the values the scripts set so that they can be read back.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Sprite : Object
	{
		/// <summary>
		/// Every sprite is 1 by 1 unit about its pivot here, where Unity sizes it from its texture
		/// rect and pixels per unit.
		/// </summary>
		public Bounds bounds = new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));
	}

	public class TextAsset : Object
	{
		public string text;
		public TextAsset(string text) { this.text = text; }
	}

	public class AudioClip : Object
	{
		/// <summary>
		/// Each clip lasts 1 second here, where Unity's length is the sound's real duration.
		/// </summary>
		public float length = 1f;
	}

	public class RuntimeAnimatorController : Object
	{
		// The host's side: each state's animation events, the methods sent to the animated object at their times
		public Dictionary<string, List<KeyValuePair<float, string>>> events = new Dictionary<string, List<KeyValuePair<float, string>>>();
	}

	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingLayerID;
		public string sortingLayerName = "Default";
		public int sortingOrder;
		protected Material _material;

		public Material material
		{
			get { return _material ?? (_material = new Material()); }
			set { _material = value; }
		}

		/// <summary>
		/// Unity's material gives the renderer its own copy of the shared one; here both properties
		/// read and write one object, so a change through either shows through the other.
		/// </summary>
		public Material sharedMaterial
		{
			get { return material; }
			set { material = value; }
		}

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;

		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return base.bounds;
				return new Bounds(transform.TransformPoint(sprite.bounds.center), Vector3.Scale(sprite.bounds.size, transform.lossyScale));
			}
		}
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public string state;
		public Dictionary<string, object> parameters = new Dictionary<string, object>();

		internal float _stateTime;
		internal int _nextEvent;

		public void Play(string stateName)
		{
			state = stateName;
			_stateTime = 0f;
			_nextEvent = 0;
			Engine.animate(this);
		}

		internal List<KeyValuePair<float, string>> stateEvents
		{
			get
			{
				List<KeyValuePair<float, string>> list;
				return runtimeAnimatorController != null && state != null && runtimeAnimatorController.events.TryGetValue(state, out list) ? list : null;
			}
		}
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public void SetTrigger(string name) { parameters[name] = true; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float pitch = 1f;
		public bool playOnAwake = true;
		public float volume = 1f;
		protected bool _playing;
		protected float _startTime;
		protected float _pausedTime;

		public float time
		{
			get { return _playing ? Time.realtimeSinceStartup - _startTime : _pausedTime; }
			set
			{
				_pausedTime = value;
				_startTime = Time.realtimeSinceStartup - value;
			}
		}

		public bool isPlaying { get { return _playing && clip != null && (loop || time < clip.length); } }

		public void Play()
		{
			time = 0f;
			_playing = true;
		}

		public void Pause()
		{
			_pausedTime = time;
			_playing = false;
		}

		public void Stop()
		{
			_playing = false;
			_pausedTime = 0f;
		}

		public void PlayOneShot(AudioClip oneShot) { }
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public float aspect { get { return Screen.width / (float)Screen.height; } }

		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 screen)
		{
			Vector3 p = transform.position;
			return new Vector3(
				p.x + (screen.x / Screen.width * 2f - 1f) * orthographicSize * aspect,
				p.y + (screen.y / Screen.height * 2f - 1f) * orthographicSize,
				p.z + screen.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Vector3 p = transform.position;
			return new Vector3(
				((world.x - p.x) / (orthographicSize * aspect) + 1f) / 2f * Screen.width,
				((world.y - p.y) / orthographicSize + 1f) / 2f * Screen.height,
				world.z - p.z);
		}
	}

	public class Collider2D : Behaviour
	{
		/// <summary>
		/// Only BoxCollider2D overrides this, so every other 2D collider never overlaps a point
		/// here.
		/// </summary>
		public virtual bool OverlapPoint(Vector2 point) { return false; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public Vector2 offset;

		public override bool OverlapPoint(Vector2 point)
		{
			if (!enabled || !gameObject.activeInHierarchy) return false;
			Vector3 local = transform.InverseTransformPoint(point);
			return Mathf.Abs(local.x - offset.x) <= size.x / 2f && Mathf.Abs(local.y - offset.y) <= size.y / 2f;
		}
	}

	public static class Physics2D
	{
		public static Collider2D OverlapPoint(Vector2 point)
		{
			Collider2D[] all = OverlapPointAll(point);
			return all.Length > 0 ? all[0] : null;
		}

		public static Collider2D[] OverlapPointAll(Vector2 point)
		{
			List<Collider2D> found = new List<Collider2D>(Object.FindObjectsOfType<Collider2D>());
			found.RemoveAll(c => !c.OverlapPoint(point));
			found.Sort((a, b) => a.transform.position.z.CompareTo(b.transform.position.z));
			return found.ToArray();
		}
	}
}
