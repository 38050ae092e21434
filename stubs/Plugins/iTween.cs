// Stand-in for the iTween asset: MoveTo, MoveBy and RotateTo move an object over "time" seconds after "delay" with
// the ease named, then send "oncomplete" to "oncompletetarget" (or to the moved object). Each tween is a component
// on the moved object, as in iTween; a new tween of the same kind ends the one running there.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only eight of iTween's ease names are here; iTween also has others, such as easeInQuad or
	/// spring, and any such name makes Enum.Parse in launch throw here.
	/// </summary>
	public enum EaseType { linear, easeInExpo, easeOutExpo, easeInOutExpo, easeOutCirc, easeInOutSine, easeInOutQuad, easeInOutCubic }

	protected string _method;
	protected Hashtable _args;
	protected float _time = 1f;
	protected float _delay;
	protected float _elapsed;
	protected bool _running;
	protected bool _stopped;
	protected bool _isLocal;
	protected EaseType _ease = EaseType.easeOutExpo;
	protected Vector3 _from;
	protected Vector3 _to;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		// An odd last argument is dropped silently here, where iTween logs an error for an odd
		// count.
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args) { launch(target, "MoveTo", args); }
	public static void MoveBy(GameObject target, Hashtable args) { launch(target, "MoveBy", args); }
	public static void RotateTo(GameObject target, Hashtable args) { launch(target, "RotateTo", args); }

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in tweensOn(target))
		{
			tween._stopped = true;
			Destroy(tween);
		}
	}

	public static int Count(GameObject target) { return tweensOn(target).Count; }

	static ArrayList tweensOn(GameObject target)
	{
		ArrayList tweens = new ArrayList();
		foreach (iTween tween in target.GetComponentsInChildren<iTween>(true))
		{
			if (tween.gameObject == target && !tween._stopped) tweens.Add(tween);
		}
		return tweens;
	}

	static void launch(GameObject target, string method, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween._method = method;
		tween._args = args;
		if (args.Contains("time")) tween._time = Convert.ToSingle(args["time"]);
		if (args.Contains("delay")) tween._delay = Convert.ToSingle(args["delay"]);
		if (args.Contains("islocal")) tween._isLocal = (bool)args["islocal"];
		// Only time, delay, islocal and easetype are read at launch, and x, y, z, oncomplete and
		// oncompletetarget are read later; keys iTween also honours, such as position, amount,
		// speed, looptype and oncompleteparams, are ignored here.
		if (args.Contains("easetype")) tween._ease = (EaseType)Enum.Parse(typeof(EaseType), args["easetype"].ToString());
	}

	void Update()
	{
		if (_stopped) return;
		if (_args == null)
		{
			Destroy(this);
			return;
		}
		if (!_running)
		{
			_delay -= Time.deltaTime;
			if (_delay > 0f) return;
			begin();
		}
		_elapsed += Time.deltaTime;
		float t = _time <= 0f ? 1f : Mathf.Clamp01(_elapsed / _time);
		apply(t >= 1f ? _to : _from + (_to - _from) * ease(t));
		if (t >= 1f) complete();
	}

	void begin()
	{
		_running = true;
		foreach (iTween other in tweensOn(gameObject))
		{
			if (other != this && other._running && other._method == _method)
			{
				other._stopped = true;
				Destroy(other);
			}
		}
		if (_method == "RotateTo")
		{
			_from = _isLocal ? transform.localRotation.eulerAngles : transform.eulerAngles;
			_to = replaced(_from);
			_to = new Vector3(nearestAngle(_from.x, _to.x), nearestAngle(_from.y, _to.y), nearestAngle(_from.z, _to.z));
		}
		else if (_method == "MoveBy")
		{
			_from = transform.position;
			_to = _from + transform.rotation * replaced(Vector3.zero);
		}
		else
		{
			_from = _isLocal ? transform.localPosition : transform.position;
			_to = replaced(_from);
		}
	}

	Vector3 replaced(Vector3 v)
	{
		if (_args.Contains("x")) v.x = Convert.ToSingle(_args["x"]);
		if (_args.Contains("y")) v.y = Convert.ToSingle(_args["y"]);
		if (_args.Contains("z")) v.z = Convert.ToSingle(_args["z"]);
		return v;
	}

	static float nearestAngle(float from, float to)
	{
		float diff = ((to - from) % 360f + 540f) % 360f - 180f;
		return from + diff;
	}

	void apply(Vector3 v)
	{
		if (_method == "RotateTo")
		{
			Quaternion r = Quaternion.Euler(v.x, v.y, v.z);
			if (_isLocal) transform.localRotation = r;
			else transform.rotation = r;
		}
		else if (_isLocal && _method == "MoveTo") transform.localPosition = v;
		else transform.position = v;
	}

	float ease(float t)
	{
		switch (_ease)
		{
			case EaseType.easeInExpo: return (float)Math.Pow(2, 10 * (t - 1));
			case EaseType.easeOutExpo: return 1f - (float)Math.Pow(2, -10 * t);
			case EaseType.easeInOutExpo: return t < 0.5f ? 0.5f * (float)Math.Pow(2, 10 * (2 * t - 1)) : 0.5f * (2f - (float)Math.Pow(2, -10 * (2 * t - 1)));
			case EaseType.easeOutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
			case EaseType.easeInOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
			default: return t;
		}
	}

	void complete()
	{
		_stopped = true;
		GameObject target = _args["oncompletetarget"] as GameObject ?? gameObject;
		if (_args.Contains("oncomplete")) target.SendMessage((string)_args["oncomplete"], null, SendMessageOptions.DontRequireReceiver);
		Destroy(this);
	}
}
