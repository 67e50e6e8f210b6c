// Stand-in for the Unity engine: JsonUtility and the serialization rules shared by assets, prefabs and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}

	public static class JsonUtility
	{
		public static string ToJson(object obj) { return ToJson(obj, false); }

		public static string ToJson(object obj, bool prettyPrint)
		{
			if(obj == null) { return ""; }
			MemoryStream stream = new MemoryStream();
			using(Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint }))
			{
				Serialization.WriteObject(writer, obj, 0);
			}
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

		/// <summary>
		/// A ScriptableObject type is built through ScriptableObject.Create and filled here,
		/// whereas Unity's FromJson throws an ArgumentException for types derived from
		/// UnityEngine.Object, such as ScriptableObject and MonoBehaviour.
		/// </summary>
		public static object FromJson(string json, Type type)
		{
			if(string.IsNullOrEmpty(json)) { return null; }
			object obj = Serialization.Create(type);
			FromJsonOverwrite(json, obj);
			return obj;
		}

		// Fields the text holds are set; the others keep their values.
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if(string.IsNullOrEmpty(json)) { return; }
			try
			{
				using(JsonDocument doc = JsonDocument.Parse(json))
				{
					Serialization.ReadObject(objectToOverwrite, doc.RootElement, null);
				}
			}
			catch(JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message);
			}
		}
	}

	// Which fields the engine serializes, and how they are copied, read and written.
	internal static class Serialization
	{
		private const int MaxDepth = 10;
		private static readonly object Skip = new object();
		private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static object Create(Type type)
		{
			if(typeof(ScriptableObject).IsAssignableFrom(type)) { return ScriptableObject.Create(type); }
			if(type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(type, true);
			}
			return RuntimeHelpers.GetUninitializedObject(type);
		}

		// Public or [SerializeField] instance fields of a serializable type, base classes included.
		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] cached;
			if(fieldCache.TryGetValue(type, out cached)) { return cached; }
			List<FieldInfo> list = new List<FieldInfo>();
			for(Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
			{
				foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if(f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) { continue; }
					if(!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) { continue; }
					if(IsSerializable(f.FieldType)) { list.Add(f); }
				}
			}
			cached = list.ToArray();
			fieldCache[type] = cached;
			return cached;
		}

		internal static bool IsSerializable(Type t)
		{
			if(t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) { return true; }
			Type elem = ElementType(t);
			if(elem != null) { return ElementType(elem) == null && IsSerializable(elem); }
			if(typeof(Delegate).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly || t.IsAbstract) { return false; }
			if(t.IsValueType && t.Assembly == typeof(Object).Assembly) { return true; }
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		// The element type of an array or List<T>, else null.
		private static Type ElementType(Type t)
		{
			if(t.IsArray) { return t.GetArrayRank() == 1 ? t.GetElementType() : null; }
			if(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) { return t.GetGenericArguments()[0]; }
			return null;
		}

		private static bool IsPlainObject(Type t)
		{
			return !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && ElementType(t) == null;
		}

		//____________________________________________________________________ Copy (Instantiate)

		// Copies the serialized fields; references to objects in the map point at their copies.
		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach(FieldInfo f in Fields(src.GetType()))
			{
				object value = Copy(f.GetValue(src), f.FieldType, map, 0);
				if(value != Skip) { f.SetValue(dst, value); }
			}
		}

		private static object Copy(object value, Type type, Dictionary<Object, Object> map, int depth)
		{
			if(value == null) { return null; }
			Object o = value as Object;
			if(o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			if(value is string || type.IsPrimitive || type.IsEnum) { return value; }
			if(depth > MaxDepth) { return Skip; }
			Type elem = ElementType(type);
			if(elem != null)
			{
				IList source = (IList)value;
				IList list = type.IsArray ? (IList)Array.CreateInstance(elem, source.Count) : (IList)Activator.CreateInstance(type);
				for(int i = 0; i < source.Count; i++)
				{
					object item = Copy(source[i], elem, map, depth + 1);
					if(type.IsArray) { list[i] = item == Skip ? null : item; }
					else { list.Add(item == Skip ? null : item); }
				}
				return list;
			}
			if(type.IsValueType) { return value; }
			object copy = Create(value.GetType());
			foreach(FieldInfo f in Fields(value.GetType()))
			{
				object v = Copy(f.GetValue(value), f.FieldType, map, depth + 1);
				if(v != Skip) { f.SetValue(copy, v); }
			}
			return copy;
		}

		//____________________________________________________________________ Read

		// Resolves a string given for an object reference (a Resources path, or "#Path" in a prefab).
		internal delegate Object RefResolver(string text, Type type);

		internal static void ReadObject(object obj, JsonElement json, RefResolver refs)
		{
			if(json.ValueKind != JsonValueKind.Object) { return; }
			Type type = obj.GetType();
			FieldInfo[] fields = Fields(type);
			foreach(JsonProperty prop in json.EnumerateObject())
			{
				FieldInfo field = Array.Find(fields, f => f.Name == prop.Name);
				if(field != null)
				{
					object value = Read(prop.Value, field.FieldType, field.GetValue(obj), refs, 0);
					if(value != Skip) { field.SetValue(obj, value); }
					continue;
				}
				// Engine components take their values by property too (Text.text and the like).
				PropertyInfo p = type.Assembly == typeof(Object).Assembly ? type.GetProperty(prop.Name) : null;
				if(p != null && p.CanWrite && IsSerializable(p.PropertyType))
				{
					object value = Read(prop.Value, p.PropertyType, null, refs, 0);
					if(value != Skip) { p.SetValue(obj, value); }
				}
			}
			ISerializationCallbackReceiver receiver = obj as ISerializationCallbackReceiver;
			if(receiver != null) { receiver.OnAfterDeserialize(); }
		}

		private static object Read(JsonElement json, Type type, object existing, RefResolver refs, int depth)
		{
			JsonValueKind kind = json.ValueKind;
			if(type == typeof(string)) { return kind == JsonValueKind.String ? json.GetString() : kind == JsonValueKind.Null ? null : Skip; }
			if(type == typeof(bool)) { return kind == JsonValueKind.True ? true : kind == JsonValueKind.False ? (object)false : Skip; }
			if(type.IsPrimitive || type.IsEnum)
			{
				if(kind != JsonValueKind.Number) { return Skip; }
				if(type == typeof(float) || type == typeof(double)) { return Convert.ChangeType(json.GetDouble(), type); }
				long whole;
				if(!json.TryGetInt64(out whole)) { whole = (long)json.GetDouble(); }
				return type.IsEnum ? Enum.ToObject(type, whole) : Convert.ChangeType(whole, type);
			}
			if(typeof(Object).IsAssignableFrom(type))
			{
				JsonElement id;
				if(kind == JsonValueKind.Object && json.TryGetProperty("instanceID", out id)) { return Object.FindById(id.GetInt32()); }
				if(kind != JsonValueKind.String || refs == null) { return kind == JsonValueKind.Null ? null : Skip; }
				return refs(json.GetString(), type);
			}
			if(depth > MaxDepth) { return Skip; }
			Type elem = ElementType(type);
			if(elem != null)
			{
				if(kind != JsonValueKind.Array) { return Skip; }
				List<object> items = new List<object>();
				foreach(JsonElement item in json.EnumerateArray())
				{
					object v = Read(item, elem, null, refs, depth + 1);
					items.Add(v == Skip ? (elem.IsValueType ? Activator.CreateInstance(elem) : null) : v);
				}
				IList list = type.IsArray ? (IList)Array.CreateInstance(elem, items.Count) : (IList)Activator.CreateInstance(type);
				for(int i = 0; i < items.Count; i++)
				{
					if(type.IsArray) { list[i] = items[i]; }
					else { list.Add(items[i]); }
				}
				return list;
			}
			if(kind != JsonValueKind.Object) { return Skip; }
			object obj = existing ?? Create(type);
			ReadObject(obj, json, refs);
			return obj;
		}

		// After an asset is read, as the engine's serializer leaves them: no null strings, lists, arrays or nested objects.
		internal static void FillNulls(object obj, int depth)
		{
			if(depth > MaxDepth) { return; }
			foreach(FieldInfo f in Fields(obj.GetType()))
			{
				Type t = f.FieldType;
				object value = f.GetValue(obj);
				if(value == null)
				{
					if(t == typeof(string)) { value = ""; }
					else if(t.IsArray) { value = Array.CreateInstance(t.GetElementType(), 0); }
					else if(ElementType(t) != null) { value = Activator.CreateInstance(t); }
					else if(IsPlainObject(t) && !t.IsValueType && depth < MaxDepth - 1) { value = Create(t); }
					if(value != null) { f.SetValue(obj, value); }
				}
				if(value != null && IsPlainObject(t) && !t.IsValueType) { FillNulls(value, depth + 1); }
				Type elem = ElementType(t);
				if(value != null && elem != null && IsPlainObject(elem) && !elem.IsValueType)
				{
					foreach(object item in (IList)value) { if(item != null) { FillNulls(item, depth + 1); } }
				}
			}
		}

		//____________________________________________________________________ Write

		internal static void WriteObject(Utf8JsonWriter writer, object obj, int depth)
		{
			ISerializationCallbackReceiver receiver = obj as ISerializationCallbackReceiver;
			if(receiver != null) { receiver.OnBeforeSerialize(); }
			writer.WriteStartObject();
			foreach(FieldInfo f in Fields(obj.GetType()))
			{
				writer.WritePropertyName(f.Name);
				WriteValue(writer, f.GetValue(obj), f.FieldType, depth);
			}
			writer.WriteEndObject();
		}

		private static void WriteValue(Utf8JsonWriter writer, object value, Type type, int depth)
		{
			if(type == typeof(string)) { writer.WriteStringValue((string)value ?? ""); }
			else if(type == typeof(bool)) { writer.WriteBooleanValue((bool)value); }
			else if(type == typeof(float)) { writer.WriteNumberValue((float)value); }
			else if(type == typeof(double)) { writer.WriteNumberValue((double)value); }
			else if(type.IsPrimitive || type.IsEnum) { writer.WriteNumberValue(Convert.ToInt64(value)); }
			else if(typeof(Object).IsAssignableFrom(type))
			{
				writer.WriteStartObject();
				writer.WriteNumber("instanceID", value == null ? 0 : ((Object)value).GetInstanceID());
				writer.WriteEndObject();
			}
			else if(ElementType(type) != null)
			{
				writer.WriteStartArray();
				if(value != null && depth < MaxDepth)
				{
					foreach(object item in (IList)value) { WriteValue(writer, item, ElementType(type), depth + 1); }
				}
				writer.WriteEndArray();
			}
			else if(depth < MaxDepth) { WriteObject(writer, value ?? Create(type), depth + 1); }
			else { writer.WriteNullValue(); }
		}
	}
}
