// Part of the engine stand-in (UnityEngine): a prefab read from a ".prefab" file of JSON, the plainest form of the
// engine's prefab asset:
//   {"name": "Dialog", "active": true, "layer": 5, "localPosition": [0, 0, 0], "localScale": [1, 1, 1],
//    "components": [{"$type": "Zenmetor.ContractKiller3.SomeDialog", "title": "#Title"}],
//    "children": [{"name": "Title", "components": [{"$type": "UILabel", "text": "..."}]}]}
// Component fields follow the engine's serialization rules (AssetJson); a reference to an object inside the prefab is
// written "#path" (the root itself is "#"), one to another asset as its Resources path; a layer may be given by its
// name. The prefab is an asset: its scripts don't run until it is instantiated.
using System;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	internal static class Prefab
	{
		internal static GameObject Load(string json, string name)
		{
			JObject root = JObject.Parse(json);
			GameObject prefab = Build(root, null, name);
			GameObject previous = AssetJson.PrefabRoot;
			AssetJson.PrefabRoot = prefab;
			try
			{
				Populate(root, prefab);
			}
			finally
			{
				AssetJson.PrefabRoot = previous;
			}
			return prefab;
		}

		/// <summary>The object at path under root ("" is root), as the asked type: GameObject, Transform or a component.</summary>
		internal static Object Find(GameObject root, string path, Type type)
		{
			Transform found = path.Length == 0 ? root.transform : root.transform.Find(path);
			if ((object)found == null) throw new InvalidOperationException("Prefab " + root.name + " has no object at '" + path + "'");
			if (type == typeof(GameObject)) return found.gameObject;
			if (type == typeof(Transform) || type == typeof(Object)) return found;
			return found.gameObject.GetComponent(type);
		}

		static GameObject Build(JObject node, Transform parent, string name)
		{
			GameObject go = new GameObject((string)node["name"] ?? name, true);
			if (node["active"] != null) go.SetActiveSilently((bool)node["active"]);
			if (node["layer"] != null) go.layer = node["layer"].Type == JTokenType.String ? LayerMask.NameToLayer((string)node["layer"]) : (int)node["layer"];
			if (node["tag"] != null) go.tag = (string)node["tag"];
			Transform t = go.transform;
			if ((object)parent != null)
			{
				t._parent = parent;
				parent._children.Add(t);
			}
			if (node["localPosition"] != null) t.localPosition = Vector(node["localPosition"]);
			if (node["localScale"] != null) t.localScale = Vector(node["localScale"]);
			if (node["localEulerAngles"] != null) t.localEulerAngles = Vector(node["localEulerAngles"]);
			JArray components = node["components"] as JArray;
			if (components != null)
			{
				foreach (JObject c in components)
				{
					Type type = AssetJson.FindType((string)c["$type"]);
					if (type == null || !typeof(Component).IsAssignableFrom(type))
						throw new InvalidOperationException("Prefab " + name + ": '" + c["$type"] + "' is not a component type");
					Component component = (Component)Activator.CreateInstance(type, true);
					GameObject.CreateSerializedFields(component, 0);
					component._gameObject = go;
					go._components.Add(component);
				}
			}
			JArray children = node["children"] as JArray;
			if (children != null)
			{
				foreach (JObject child in children)
					Build(child, t, "GameObject");
			}
			return go;
		}

		// fields are read after the whole hierarchy exists, so references inside the prefab resolve
		static void Populate(JObject node, GameObject go)
		{
			JArray components = node["components"] as JArray;
			if (components != null)
			{
				for (int i = 0; i < components.Count; i++)
				{
					JObject fields = (JObject)components[i].DeepClone();
					fields.Remove("$type");
					if (fields.Count > 0)
						AssetJson.Populate(go._components[i + 1], fields);
				}
			}
			JArray children = node["children"] as JArray;
			if (children != null)
			{
				for (int i = 0; i < children.Count; i++)
					Populate((JObject)children[i], go.transform._children[i].gameObject);
			}
		}

		static Vector3 Vector(JToken value)
		{
			return new Vector3((float)value[0], (float)value[1], (float)value[2]);
		}
	}
}
