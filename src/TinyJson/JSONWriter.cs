/*
 * Serialises an object graph to a JSON string. ToJson creates one StringBuilder and hands it to
 * AppendValue. AppendValue picks a branch by the value's runtime type and calls itself for each
 * list item, dictionary value, field and property, so the whole output is built into that single
 * buffer. Strings are escaped, numbers use the invariant culture, and object members whose value
 * is null are left out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace TinyJson {
	// Really simple JSON writer
	// - Outputs JSON structures from an object
	// - Really simple API (new List<int> { 1, 2, 3 }).ToJson() == "[1,2,3]"
	// - Will only output public fields and property getters on objects
	public static class JSONWriter
	{
		/// <summary>
		/// As an extension method it can be called on a null reference, which yields null in the
		/// output.
		/// </summary>
		public static string ToJson(this object item)
		{
			StringBuilder stringBuilder = new StringBuilder();
			AppendValue(stringBuilder, item);
			return stringBuilder.ToString();
		}
		
		static void AppendValue(StringBuilder stringBuilder, object item)
		{
			if (item == null)
			{
				stringBuilder.Append("null");
				return;
			}
			
			Type type = item.GetType();
			// Branch order matters: strings, lists, arrays and dictionaries are all classes, so
			// they must be tested before the IsClass branch or they would be written as objects
			// made of their members.
			if (type == typeof(string))
			{
				stringBuilder.Append('"');
				foreach (char c in (string)item)
				{
					// Quotes, backslashes and control characters are escaped, as JSON requires.
					int j = "\"\\\n\r\t\b\f".IndexOf(c);
					if (j >= 0)
						stringBuilder.Append('\\').Append("\"\\nrtbf"[j]);
					else if (c < ' ')
						stringBuilder.Append("\\u").Append(((int)c).ToString("X4"));
					else
						stringBuilder.Append(c);
				}
				stringBuilder.Append('"');
			}
			else if (type == typeof(int) || type == typeof(float) || type == typeof(double) || type == typeof(long))
			{
				// InvariantCulture keeps '.' as the decimal point, so 1.5 is written 1.5 under any
				// locale.
				stringBuilder.Append(((IFormattable)item).ToString(null, System.Globalization.CultureInfo.InvariantCulture));
			}
			else if (type == typeof(bool))
			{
				stringBuilder.Append((bool)item ? "true" : "false");
			}
			else if (item is IList)
			{
				stringBuilder.Append('[');
				// isFirst marks the first item, so commas go only between items. An empty list gives
				// [].
				bool isFirst = true;
				IList list = item as IList;
				for (int i = 0; i < list.Count; i++)
				{
					if (!isFirst)
					{
						stringBuilder.Append(',');
					}
					AppendValue(stringBuilder, list[i]);
					isFirst = false;
				}
				stringBuilder.Append(']');
			}
			else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				Type keyType = type.GetGenericArguments()[0];
				if (keyType != typeof(string))
				{
					stringBuilder.Append("{}");
				}
				else
				{
					stringBuilder.Append('{');
					IDictionary dictionary = item as IDictionary;
					bool isFirst = true;
					foreach (object key in dictionary.Keys)
					{
						if (!isFirst)
						{
							stringBuilder.Append(',');
						}
						AppendValue(stringBuilder, (string)key);
						stringBuilder.Append(':');
						AppendValue(stringBuilder, dictionary[key]);
						isFirst = false;
					}
					stringBuilder.Append('}');
				}
			}
			else if (type.IsClass)
			{
				stringBuilder.Append('{');
				bool isFirst = true;
				// GetFields and GetProperties return public members only. isFirst is shared by
				// both loops, so a comma separates the last field from the first property, and
				// fields come before properties.
				FieldInfo[] fields = type.GetFields();
				for (int j = 0; j < fields.Length; j++)
				{
					if (fields[j].IsPublic && !fields[j].IsStatic)
					{
						object value = fields[j].GetValue(item);
						if (value != null)
						{
							if (!isFirst)
							{
								stringBuilder.Append(',');
							}
							stringBuilder.Append('"');
							stringBuilder.Append(fields[j].Name);
							stringBuilder.Append("\":");
							AppendValue(stringBuilder, value);
							isFirst = false;
						}
					}
				}
				PropertyInfo[] properties = type.GetProperties();
				for (int k = 0; k < properties.Length; k++)
				{
					if (properties[k].CanRead)
					{
						object value = properties[k].GetValue(item, null);
						if (value != null)
						{
							if (!isFirst)
							{
								stringBuilder.Append(',');
							}
							stringBuilder.Append('"');
							stringBuilder.Append(properties[k].Name);
							stringBuilder.Append("\":");
							AppendValue(stringBuilder, value);
							isFirst = false;
						}
					}
				}
				stringBuilder.Append('}');
			}
		}
	}
}
