// Stand-in for the Unity engine's serialization: reads scenes, prefabs and assets from JSON files the way
// the engine reads its serialized data (public and [SerializeField] fields), and copies objects for
// Instantiate. The JSON format is described in the README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
	internal static class Serializer
	{
		private const string TYPE_KEY = "$type";
		private const string ACTIVE_KEY = "$active";
		private const string NAME_KEY = "$name";
		private const string PARENT_KEY = "$parent";
		private const string SELF_VALUE = "$self";

		private static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();
		private static readonly Dictionary<string, Object> s_placeholders = new Dictionary<string, Object>();
		private static readonly Dictionary<Type, List<FieldInfo>> s_fields = new Dictionary<Type, List<FieldInfo>>();
		private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
		private static readonly JsonElement s_empty = JsonDocument.Parse("{}").RootElement;

		internal static void Reset()
		{
			s_assets.Clear();
			s_placeholders.Clear();
		}

		internal static string resourcesPath { get { return Path.Combine(Engine.dataPath, "Resources"); } }

		/// <summary>The asset at Resources/&lt;path&gt;.json, the same instance each time; null if there is none.</summary>
		internal static Object LoadAsset(string path)
		{
			Object asset;
			if (s_assets.TryGetValue(path, out asset))
			{
				return asset;
			}
			string file = Path.Combine(resourcesPath, path + ".json");
			if (!File.Exists(file))
			{
				return null;
			}
			JsonElement json = JsonDocument.Parse(File.ReadAllText(file)).RootElement;
			string name = Path.GetFileName(path);
			Type type = json.ValueKind == JsonValueKind.Object ? TypeOf(json, typeof(GameObject)) : typeof(GameObject);
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				asset = Engine.Build(() => BuildObject(name, json, null, true, typeof(Transform)));
				s_assets[path] = asset;
			}
			else
			{
				asset = (Object)Create(type);
				asset.name = name;
				// Cached before its fields are read, so assets may refer to each other.
				s_assets[path] = asset;
				Fill(asset, json, null, 0);
			}
			return asset;
		}

		/// <summary>Every asset of a folder of Resources and of its subfolders.</summary>
		internal static List<Object> LoadFolder(string path)
		{
			List<Object> assets = new List<Object>();
			string folder = Path.Combine(resourcesPath, path);
			if (Directory.Exists(folder))
			{
				List<string> files = new List<string>(Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories));
				files.Sort(StringComparer.Ordinal);
				foreach (string file in files)
				{
					string relative = Path.GetRelativePath(resourcesPath, file).Replace('\\', '/');
					Object asset = LoadAsset(relative.Substring(0, relative.Length - ".json".Length));
					if (asset != null)
					{
						assets.Add(asset);
					}
				}
			}
			return assets;
		}

		/// <summary>A scene file: its keys name the root objects, its values list their components.</summary>
		internal static List<GameObject> BuildScene(string text)
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (JsonProperty root in JsonDocument.Parse(text).RootElement.EnumerateObject())
			{
				roots.Add(BuildObject(root.Name, root.Value, null, false, typeof(Transform)));
			}
			return roots;
		}

		/// <summary>An object with the components a JSON object or array gives, under the parent if any; an
		/// entry without a $type is a component of the fallback type.</summary>
		private static GameObject BuildObject(string name, JsonElement json, Transform parent, bool asset, Type fallback)
		{
			GameObject gameObject = new GameObject(name, asset);
			if (parent != null)
			{
				gameObject.transform.SetParent(parent, false);
			}
			List<JsonElement> entries = new List<JsonElement>();
			if (json.ValueKind == JsonValueKind.Array)
			{
				entries.AddRange(json.EnumerateArray());
			}
			else
			{
				entries.Add(json);
			}
			List<Component> components = new List<Component>();
			foreach (JsonElement entry in entries)
			{
				Type type = TypeOf(entry, fallback);
				components.Add(type == typeof(GameObject) || typeof(Transform).IsAssignableFrom(type) ? gameObject.transform : gameObject.AddComponent(type));
				JsonElement value;
				if (entry.TryGetProperty(ACTIVE_KEY, out value))
				{
					gameObject.m_activeSelf = value.GetBoolean();
				}
				if (entry.TryGetProperty(NAME_KEY, out value))
				{
					gameObject.name = value.GetString();
				}
			}
			for (int i = 0; i < entries.Count; i++)
			{
				Fill(components[i], entries[i], gameObject, 0);
			}
			return gameObject;
		}

		/// <summary>Sets the serialized fields of an object from JSON; a field left out gets the engine's
		/// default (empty string, empty list, new serializable instance), and a component or GameObject
		/// field left out is linked to a new child object named after the field.</summary>
		private static void Fill(object target, JsonElement json, GameObject owner, int depth)
		{
			List<FieldInfo> fields = Fields(target.GetType());
			if (json.ValueKind == JsonValueKind.Object)
			{
				foreach (JsonProperty property in json.EnumerateObject())
				{
					if (!property.Name.StartsWith("$") && fields.Find(f => f.Name == property.Name) == null)
					{
						Debug.LogWarning("Serialized field unknown: " + target.GetType().Name + "." + property.Name);
					}
				}
			}
			foreach (FieldInfo field in fields)
			{
				JsonElement value;
				if (json.ValueKind == JsonValueKind.Object && json.TryGetProperty(field.Name, out value))
				{
					field.SetValue(target, Read(field.FieldType, value, owner, field.Name, depth));
				}
				else
				{
					object current = field.GetValue(target);
					if (current == null || (current is Object && !(Object)current))
					{
						object fallback = Default(field.FieldType, owner, field.Name, depth);
						if (fallback != null)
						{
							field.SetValue(target, fallback);
						}
					}
				}
			}
		}

		private static object Default(Type type, GameObject owner, string fieldName, int depth)
		{
			if (type == typeof(string))
			{
				return "";
			}
			if (type.IsArray)
			{
				return Array.CreateInstance(type.GetElementType(), 0);
			}
			if (IsList(type))
			{
				return Activator.CreateInstance(type);
			}
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				// Unity leaves a component or GameObject reference that no data assigns as null.
				// This stub instead finds or builds one through Link.
				return depth < 8 ? Link(type, fieldName, owner, depth) : null;
			}
			// This stub stops nesting serializable classes at depth 8, where Unity's serializer
			// allows ten levels.
			if (!typeof(Object).IsAssignableFrom(type) && type.IsClass && !type.IsAbstract && depth < 8)
			{
				object instance = Create(type);
				Fill(instance, s_empty, owner, depth + 1);
				return instance;
			}
			return null;
		}

		/// <summary>What the editor would have linked: a component already on the owner or one of its parents,
		/// else a new child object carrying the component.</summary>
		private static object Link(Type type, string fieldName, GameObject owner, int depth)
		{
			if (type.IsAbstract || type.IsInterface)
			{
				return null;
			}
			if (type != typeof(GameObject) && !typeof(Transform).IsAssignableFrom(type) && owner != null)
			{
				for (Transform t = owner.transform; t != null; t = t.parent)
				{
					Component existing = t.gameObject.GetComponent(type);
					if (existing != null)
					{
						return existing;
					}
				}
			}
			GameObject child = new GameObject(fieldName, owner == null || owner.m_asset);
			if (owner != null)
			{
				child.transform.SetParent(owner.transform, false);
			}
			if (type == typeof(GameObject))
			{
				return child;
			}
			Component component = child.AddComponent(type);
			Fill(component, s_empty, child, depth + 1);
			return component;
		}

		private static object Read(Type type, JsonElement json, GameObject owner, string fieldName, int depth)
		{
			if (json.ValueKind == JsonValueKind.Null)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (type == typeof(string))
			{
				return json.GetString();
			}
			if (type.IsEnum)
			{
				return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt64());
			}
			if (type == typeof(bool))
			{
				return json.GetBoolean();
			}
			if (type.IsPrimitive)
			{
				return Convert.ChangeType(json.GetDouble(), type);
			}
			if (type.IsArray)
			{
				List<JsonElement> items = new List<JsonElement>(json.EnumerateArray());
				Array array = Array.CreateInstance(type.GetElementType(), items.Count);
				for (int i = 0; i < items.Count; i++)
				{
					array.SetValue(Read(type.GetElementType(), items[i], owner, fieldName, depth), i);
				}
				return array;
			}
			if (IsList(type))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (JsonElement item in json.EnumerateArray())
				{
					list.Add(Read(type.GetGenericArguments()[0], item, owner, fieldName, depth));
				}
				return list;
			}
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject gameObject;
				if (json.ValueKind == JsonValueKind.String)
				{
					gameObject = json.GetString() == SELF_VALUE && owner != null ? owner : LoadAsset(json.GetString()) as GameObject;
					if (gameObject == null)
					{
						Debug.LogError("Prefab missing: " + json.GetString());
						return null;
					}
				}
				else
				{
					Transform parent = owner != null ? owner.transform : null;
					JsonElement under;
					if (parent != null && json.ValueKind == JsonValueKind.Object && json.TryGetProperty(PARENT_KEY, out under))
					{
						parent = Find(owner.root.transform, under.GetString()) ?? parent;
					}
					gameObject = BuildObject(fieldName, json, parent, owner == null || owner.m_asset, type);
				}
				return type == typeof(GameObject) ? (object)gameObject : gameObject.GetComponent(type);
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (type == typeof(Sprite) || typeof(Texture).IsAssignableFrom(type) || type == typeof(Material) || type == typeof(Shader))
				{
					// These types are never read from files here. A blank object named by the
					// string, shared per type and name, takes the place of the real asset that
					// Unity would reference.
					return Placeholder(type, json.GetString());
				}
				Object asset = LoadAsset(json.GetString());
				if (asset == null || !type.IsInstanceOfType(asset))
				{
					Debug.LogError("Asset missing or not a " + type.Name + ": " + json.GetString());
					return null;
				}
				return asset;
			}
			object instance = Create(TypeOf(json, type));
			Fill(instance, json, owner, depth + 1);
			return instance;
		}

		/// <summary>The first object of that name in the hierarchy, depth first.</summary>
		private static Transform Find(Transform transform, string name)
		{
			if (transform.name == name)
			{
				return transform;
			}
			foreach (Transform child in transform.children)
			{
				Transform found = Find(child, name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>A blank sprite, texture or material of that name, the same one for the same name.</summary>
		internal static Object Placeholder(Type type, string name)
		{
			string key = type.Name + ":" + name;
			Object placeholder;
			if (!s_placeholders.TryGetValue(key, out placeholder))
			{
				if (type == typeof(Sprite))
				{
					placeholder = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
				}
				else if (type == typeof(Material))
				{
					placeholder = new Material(Shader.Find(name));
				}
				else
				{
					placeholder = (Object)Create(type == typeof(Texture) ? typeof(Texture2D) : type);
				}
				placeholder.name = name;
				s_placeholders[key] = placeholder;
			}
			return placeholder;
		}

		/// <summary>A copy of an object with its components and children, placed in the scene; references
		/// inside the copy point into the copy.</summary>
		internal static GameObject CloneHierarchy(GameObject original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> originals = new List<Component>();
			GameObject copy = Engine.Build(() => CloneObject(original, null, map, originals));
			Engine.Build(() =>
			{
				foreach (Component component in originals)
				{
					CopyFields(component, map[component], map);
				}
				return copy;
			});
			copy.name = original.name + "(Clone)";
			if (copy.activeInHierarchy)
			{
				Engine.Wake(copy);
			}
			return copy;
		}

		private static GameObject CloneObject(GameObject original, Transform parent, Dictionary<Object, Object> map, List<Component> originals)
		{
			GameObject copy = new GameObject(original.name, false);
			if (parent != null)
			{
				copy.transform.SetParent(parent, false);
			}
			copy.m_activeSelf = original.m_activeSelf;
			map[original] = copy;
			foreach (Component component in original.m_components)
			{
				map[component] = component is Transform ? copy.transform : copy.AddComponent(component.GetType());
				originals.Add(component);
			}
			foreach (Transform child in original.transform.children)
			{
				CloneObject(child.gameObject, copy.transform, map, originals);
			}
			return copy;
		}

		/// <summary>Copies the serialized fields; references found in the map are redirected to their copies.</summary>
		internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo field in Fields(source.GetType()))
			{
				field.SetValue(target, CopyValue(field.GetValue(source), map));
			}
		}

		private static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
			{
				return value;
			}
			if (value is Object)
			{
				Object mapped;
				return map != null && map.TryGetValue((Object)value, out mapped) ? mapped : value;
			}
			if (value is Array)
			{
				Array source = (Array)value;
				Array array = Array.CreateInstance(source.GetType().GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					array.SetValue(CopyValue(source.GetValue(i), map), i);
				}
				return array;
			}
			if (value is IList)
			{
				IList list = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in (IList)value)
				{
					list.Add(CopyValue(item, map));
				}
				return list;
			}
			object copy = Create(value.GetType());
			CopyFields(value, copy, map);
			return copy;
		}

		/// <summary>The fields the engine serializes: public or [SerializeField], not static, const or
		/// readonly, of a type it can hold.</summary>
		internal static List<FieldInfo> Fields(Type type)
		{
			List<FieldInfo> fields;
			if (!s_fields.TryGetValue(type, out fields))
			{
				fields = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if ((field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && !field.IsInitOnly && Serializable(field.FieldType))
						{
							fields.Add(field);
						}
					}
				}
				s_fields[type] = fields;
			}
			return fields;
		}

		private static bool Serializable(Type type)
		{
			// Arrays and lists nest here, so int[][] or List<List<int>> count as serializable.
			// Unity's serializer does not serialize nested arrays or lists.
			if (type.IsArray)
			{
				return Serializable(type.GetElementType());
			}
			if (IsList(type))
			{
				return Serializable(type.GetGenericArguments()[0]);
			}
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
				|| (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && !type.IsGenericType);
		}

		private static bool IsList(Type type)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
		}

		private static Type TypeOf(JsonElement json, Type fallback)
		{
			JsonElement name;
			if (json.ValueKind != JsonValueKind.Object || !json.TryGetProperty(TYPE_KEY, out name))
			{
				return fallback;
			}
			string typeName = name.GetString();
			Type type;
			if (!s_types.TryGetValue(typeName, out type))
			{
				type = FindType(typeName) ?? (LoadReferences() ? FindType(typeName) : null);
				if (type == null)
				{
					throw new InvalidDataException("Unknown type " + typeName);
				}
				s_types[typeName] = type;
			}
			return type;
		}

		private static Type FindType(string typeName)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(typeName);
				if (type != null)
				{
					return type;
				}
			}
			return null;
		}

		/// <summary>Loads the program's assemblies that are not loaded yet, so that the game's types can be
		/// found before any of its code has run.</summary>
		private static bool LoadReferences()
		{
			HashSet<string> loaded = new HashSet<string>();
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				loaded.Add(assembly.GetName().Name);
			}
			bool added = false;
			foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
			{
				if (!loaded.Contains(Path.GetFileNameWithoutExtension(file)))
				{
					try
					{
						Assembly.LoadFrom(file);
						added = true;
					}
					catch (BadImageFormatException)
					{
					}
				}
			}
			return added;
		}

		/// <summary>A new instance through its parameterless constructor, or a blank one where it has none.</summary>
		private static object Create(Type type)
		{
			if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(type, true);
			}
			return RuntimeHelpers.GetUninitializedObject(type);
		}
	}
}
