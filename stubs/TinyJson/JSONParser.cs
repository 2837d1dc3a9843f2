// Stand-in for TinyJson's JSONParser (missing from the project): written from its callers; System.Text.Json does the parsing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace TinyJson
{
	// Reads JSON into a type. The callers (cServerManager, cServerProfiles) parse into private
	// nested classes and structs with public fields, into Dictionary<string, string>, and into the
	// response type of a web request, and they treat a null result as a failed request.
	// - Only public instance fields are filled (no properties), matched by exact, case-sensitive
	//   name. Unknown JSON members are ignored; missing ones leave the field as constructed.
	// - A JSON null, or a value whose kind does not fit its target (an array where an object is
	//   wanted, a fraction for an int, ...), gives the target's default: null for reference types.
	//   At the root that makes the result default(T); text that is not valid JSON does the same.
	// - An empty or whitespace-only body throws ArgumentException, and a reply handler then never
	//   runs.
	public static class JSONParser
	{
		public static T FromJson<T>(this string json)
		{
			if (string.IsNullOrWhiteSpace(json))
			{
				throw new ArgumentException("JSON text is null or empty.", nameof(json));
			}
			JsonDocument document;
			try
			{
				document = JsonDocument.Parse(json);
			}
			catch (JsonException)
			{
				return default(T);
			}
			using (document)
			{
				return (T)Convert(document.RootElement, typeof(T));
			}
		}

		// Never returns null for a non-nullable value type, so the result can always be unboxed or
		// stored in a field of that type.
		static object Convert(JsonElement element, Type type)
		{
			object value = Read(element, type);
			return value != null || !type.IsValueType ? value : Activator.CreateInstance(type);
		}

		static object Read(JsonElement element, Type type)
		{
			JsonValueKind kind = element.ValueKind;
			Type underlying = Nullable.GetUnderlyingType(type);
			if (kind == JsonValueKind.Null)
				return null;
			if (underlying != null)
				return Read(element, underlying);
			if (type == typeof(object))
				return ReadObject(element);
			if (type == typeof(string))
			{
				// A number keeps its exact text, so large ids sent as numbers are not rounded.
				return kind == JsonValueKind.String ? element.GetString() : kind == JsonValueKind.Number ? element.GetRawText() : null;
			}
			if (type == typeof(bool))
			{
				bool flag;
				return kind == JsonValueKind.True ? true : kind == JsonValueKind.False ? false
					: kind == JsonValueKind.String && bool.TryParse(element.GetString(), out flag) ? (object)flag : null;
			}
			if (type.IsEnum)
			{
				object result;
				if (kind == JsonValueKind.String && Enum.TryParse(type, element.GetString(), false, out result))
					return result;
				object number = kind == JsonValueKind.Number ? ReadNumber(element, typeof(long)) : null;
				return number != null ? Enum.ToObject(type, (long)number) : null;
			}
			TypeCode code = Type.GetTypeCode(type);
			if (code >= TypeCode.SByte && code <= TypeCode.Decimal)
				return ReadNumber(element, type);
			bool isList = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
			if (isList || (type.IsArray && type.GetArrayRank() == 1))
			{
				if (kind != JsonValueKind.Array)
					return null;
				Type itemType = isList ? type.GetGenericArguments()[0] : type.GetElementType();
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
				foreach (JsonElement item in element.EnumerateArray())
					list.Add(Convert(item, itemType));
				if (isList)
					return list;
				Array array = Array.CreateInstance(itemType, list.Count);
				list.CopyTo(array, 0);
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				Type[] arguments = type.GetGenericArguments();
				if (arguments[0] != typeof(string))
					throw new NotSupportedException("JSONParser: only string dictionary keys are supported, not " + type);
				if (kind != JsonValueKind.Object)
					return null;
				IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
				foreach (JsonProperty property in element.EnumerateObject())
					dictionary[property.Name] = Convert(property.Value, arguments[1]); // a repeated key keeps its last value
				return dictionary;
			}
			if (type.IsAbstract || type.IsArray || type.IsPointer || type.IsByRef || type.IsPrimitive || type.ContainsGenericParameters)
				throw new NotSupportedException("JSONParser: cannot read into " + type);
			if (kind != JsonValueKind.Object)
				return null;
			// Value types always have a parameterless constructor here; a class without one is
			// created without running any constructor, so its field initialisers do not run.
			object target = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true)
				: RuntimeHelpers.GetUninitializedObject(type);
			FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
			foreach (JsonProperty property in element.EnumerateObject())
			{
				// A struct is boxed in target, so setting its fields changes the value returned.
				FieldInfo field = Array.Find(fields, f => f.Name == property.Name);
				if (field != null)
					field.SetValue(target, Convert(property.Value, field.FieldType));
			}
			return target;
		}

		// A number, or a string holding one, read with the invariant culture. Integer types take
		// only whole numbers in range; anything else gives null.
		static object ReadNumber(JsonElement element, Type type)
		{
			string text = element.ValueKind == JsonValueKind.Number ? element.GetRawText()
				: element.ValueKind == JsonValueKind.String ? element.GetString() : null;
			if (text == null)
				return null;
			CultureInfo invariant = CultureInfo.InvariantCulture;
			double real;
			if (type == typeof(double) || type == typeof(float))
				return double.TryParse(text, NumberStyles.Float, invariant, out real) ? System.Convert.ChangeType(real, type, invariant) : null;
			decimal number;
			if (!decimal.TryParse(text, NumberStyles.Float, invariant, out number) || (type != typeof(decimal) && number != decimal.Truncate(number)))
				return null;
			try
			{
				return System.Convert.ChangeType(number, type, invariant);
			}
			catch (OverflowException)
			{
				return null;
			}
		}

		// For an object-typed target: string, long (or double when not a whole long), bool,
		// List<object> or Dictionary<string, object>.
		static object ReadObject(JsonElement element)
		{
			long whole;
			switch (element.ValueKind)
			{
				case JsonValueKind.String: return element.GetString();
				case JsonValueKind.Number: return element.TryGetInt64(out whole) ? (object)whole : double.Parse(element.GetRawText(), NumberStyles.Float, CultureInfo.InvariantCulture);
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				case JsonValueKind.Array: return Read(element, typeof(List<object>));
				case JsonValueKind.Object: return Read(element, typeof(Dictionary<string, object>));
				default: return null;
			}
		}
	}
}
