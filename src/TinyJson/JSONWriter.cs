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
		/// Extension method, so any value can call ToJson(). A null item writes the literal null.
		/// </summary>
		public static string ToJson(this object item)
		{
			StringBuilder stringBuilder = new StringBuilder();
			AppendValue(stringBuilder, item);
			return stringBuilder.ToString();
		}
		
		/// <summary>
		/// Writes one value and recurses into list items, dictionary values and members. A type
		/// that matches no branch appends nothing.
		/// </summary>
		static void AppendValue(StringBuilder stringBuilder, object item)
		{
			if (item == null)
			{
				stringBuilder.Append("null");
				return;
			}
			
			Type type = item.GetType();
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
				stringBuilder.Append(((IFormattable)item).ToString(null, System.Globalization.CultureInfo.InvariantCulture));
			}
			else if (type == typeof(bool))
			{
				stringBuilder.Append((bool)item ? "true" : "false");
			}
			else if (item is IList)
			{
				stringBuilder.Append('[');
				// flag marks the first item, so commas go only between items. An empty list gives
				// [].
				bool flag = true;
				IList list = item as IList;
				for (int i = 0; i < list.Count; i++)
				{
					if (!flag)
					{
						stringBuilder.Append(',');
					}
					AppendValue(stringBuilder, list[i]);
					flag = false;
				}
				stringBuilder.Append(']');
			}
			else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				Type type2 = type.GetGenericArguments()[0];
				// Only dictionaries with string keys are written. Any other key type becomes {}
				// and its contents are dropped.
				if (type2 != typeof(string))
				{
					stringBuilder.Append("{}");
				}
				else
				{
					stringBuilder.Append('{');
					IDictionary dictionary = item as IDictionary;
					bool flag = true;
					foreach (object item2 in dictionary.Keys)
					{
						if (!flag)
						{
							stringBuilder.Append(',');
						}
						AppendValue(stringBuilder, (string)item2);
						stringBuilder.Append(':');
						AppendValue(stringBuilder, dictionary[item2]);
						flag = false;
					}
					stringBuilder.Append('}');
				}
			}
			else if (type.IsClass)
			{
				stringBuilder.Append('{');
				bool flag = true;
				// GetFields() also returns public static fields, so the IsStatic check keeps
				// output to instance data.
				FieldInfo[] array = type.GetFields();
				for (int j = 0; j < array.Length; j++)
				{
					if (array[j].IsPublic && !array[j].IsStatic)
					{
						object value = array[j].GetValue(item);
						// Null members are left out entirely rather than written as null.
						if (value != null)
						{
							if (!flag)
							{
								stringBuilder.Append(',');
							}
							stringBuilder.Append('"');
							stringBuilder.Append(array[j].Name);
							stringBuilder.Append("\":");
							AppendValue(stringBuilder, value);
							flag = false;
						}
					}
				}
				// Properties are written after all fields, each with its own name as the key.
				PropertyInfo[] array2 = type.GetProperties();
				for (int k = 0; k < array2.Length; k++)
				{
					if (array2[k].CanRead)
					{
						object value = array2[k].GetValue(item, null);
						if (value != null)
						{
							if (!flag)
							{
								stringBuilder.Append(',');
							}
							stringBuilder.Append('"');
							stringBuilder.Append(array2[k].Name);
							stringBuilder.Append("\":");
							AppendValue(stringBuilder, value);
							flag = false;
						}
					}
				}
				stringBuilder.Append('}');
			}
		}
	}
}
