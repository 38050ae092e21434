// What the Unity editor would have made: objects, texts and buttons, and the inspector's generic fill.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Builder
{
	// Components whose scripts read another component on the same object
	static readonly Dictionary<Type, Type[]> companions = new Dictionary<Type, Type[]>
	{
		{ typeof(tk2dTextMesh), new[] { typeof(Renderer) } },
		{ typeof(SelranexButton), new[] { typeof(SpriteRenderer) } },
		{ typeof(ScrollText), new[] { typeof(tk2dTextMesh) } },
		{ typeof(StyledText), new[] { typeof(tk2dTextMesh) } },
		{ typeof(FlipText), new[] { typeof(tk2dTextMesh) } },
		{ typeof(ExpandableTooltip), new[] { typeof(NineSliceWindow) } },
		{ typeof(ChatWindow), new[] { typeof(SpriteRenderer), typeof(AudioSource) } },
		{ typeof(DeckDisplayWindow), new[] { typeof(AudioSource) } },
		{ typeof(AddCardWindow), new[] { typeof(DeckDisplayWindow) } },
		{ typeof(DeleteCardWindow), new[] { typeof(DeckDisplayWindow) } },
		{ typeof(UpgradeCardWindow), new[] { typeof(DeckDisplayWindow) } },
		{ typeof(MoveToFrontCardWindow), new[] { typeof(DeckDisplayWindow) } },
		{ typeof(SelectCardWindow), new[] { typeof(DeckDisplayWindow) } },
		{ typeof(BattleMoveToFrontCardWindow), new[] { typeof(DeckDisplayWindow) } },
		{ typeof(Card), new[] { typeof(Animator), typeof(SpriteRenderer) } },
		{ typeof(PulseShake), new[] { typeof(ObjShake) } },
	};

	public static GameObject obj(string name, Transform parent = null, float x = 0f, float y = 0f)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, 0f);
		return go;
	}

	public static GameObject obj(string name, GameObject parent, float x = 0f, float y = 0f)
	{
		return obj(name, parent == null ? null : parent.transform, x, y);
	}

	// A component with what its scripts read beside it
	public static T add<T>(GameObject go) where T : Component
	{
		return (T)add(go, typeof(T));
	}

	public static Component add(GameObject go, Type type)
	{
		for (Type t = type; t != null; t = t.BaseType)
		{
			if (!companions.ContainsKey(t)) continue;
			foreach (Type companion in companions[t])
			{
				if (go.GetComponent(companion) == null) add(go, companion);
			}
		}
		Component c = go.GetComponent(type) ?? go.AddComponent(type);
		if (c is SpriteRenderer && ((SpriteRenderer)c).sprite == null) ((SpriteRenderer)c).sprite = new Sprite();
		return c;
	}

	// Fills what the hand left empty in every component of the tree, as the editor's inspector would hold it
	public static GameObject finish(GameObject root)
	{
		foreach (Component c in root.GetComponentsInChildren<Component>(true)) fill(c);
		return root;
	}

	// A public field of a component type left empty gets a child carrying it, named after the field; a game object
	// that is not a prefab gets an empty child; art and sound get blank placeholders.
	public static void fill(Component c)
	{
		if (c.GetType().Assembly != typeof(GameManager).Assembly && !(c is tk2dTextMesh)) return;
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (f.GetValue(c) is UnityEngine.Object && (UnityEngine.Object)f.GetValue(c)) continue;
			Type t = f.FieldType;
			if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(Transform) && !setAtRunTime(t))
			{
				Component child = add(obj(f.Name, c.transform), t);
				f.SetValue(c, child);
				fill(child);
			}
			else if (t == typeof(Transform) || (t == typeof(GameObject) && !f.Name.EndsWith("Prefab")))
			{
				GameObject child = obj(f.Name, c.transform);
				f.SetValue(c, t == typeof(Transform) ? (object)child.transform : child);
			}
			else if (t == typeof(Sprite) || t == typeof(AudioClip) || t == typeof(RuntimeAnimatorController))
			{
				f.SetValue(c, Activator.CreateInstance(t));
			}
			else if (t == typeof(Sprite[]) && (f.GetValue(c) == null || ((Sprite[])f.GetValue(c)).Length == 0))
			{
				f.SetValue(c, new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite() });
			}
		}
	}

	// Pieces of the game world that the code hands to these fields while it runs, never the editor
	static bool setAtRunTime(Type t)
	{
		foreach (Type runtime in new[] { typeof(DungeonTile), typeof(Card), typeof(Enemy), typeof(LevelEvents), typeof(LevelGenerator), typeof(StatusEffectsBar), typeof(StatusEffect) })
		{
			if (runtime.IsAssignableFrom(t)) return true;
		}
		return false;
	}

	public static tk2dTextMesh text(string name, Transform parent, float x, float y, string content = "")
	{
		tk2dTextMesh mesh = add<tk2dTextMesh>(obj(name, parent, x, y));
		mesh.text = content;
		return mesh;
	}

	// A button named after the message it sends, with its label
	public static SelranexButton button(string messageName, GameObject target, Transform parent, float x, float y, string label)
	{
		GameObject go = obj(messageName, parent, x, y);
		SelranexButton b = add<SelranexButton>(go);
		b.targetObject = target;
		b.messageName = messageName;
		text("label", go.transform, 0.8f, 0f, label);
		return b;
	}

	public static Camera camera(string name, bool main)
	{
		GameObject go = obj(name);
		go.transform.localPosition = new Vector3(0f, 0f, -10f);
		if (main) go.tag = "MainCamera";
		Camera cam = go.AddComponent<Camera>();
		cam.orthographicSize = GlobalManager.SCALE_ONE_WINDOW_HEIGHT / (2f * CameraResize.PTMRatio);
		go.AddComponent<CameraResize>();
		return cam;
	}
}
