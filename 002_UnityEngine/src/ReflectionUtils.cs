using System;
using System.Collections;
using System.Globalization;
using System.Reflection;

public static class ReflectionUtils
{
	/// <summary>
	/// Sets each public instance field of obj named by a key of ht, converting the value to the
	/// field's type (a JSON double becomes a string, an int, a float…). Keys without a field are
	/// ignored; a null value leaves a value-type field as it is.
	/// </summary>
	public static void FromHashtable(Hashtable ht, object obj)
	{
		Type type = obj.GetType();
		foreach (DictionaryEntry e in ht) {
			FieldInfo field = type.GetField(e.Key.ToString(), BindingFlags.Public | BindingFlags.Instance);
			if (field == null || (e.Value == null && field.FieldType.IsValueType)) {
				continue;
			}
			object value = e.Value;
			if (value != null && !field.FieldType.IsInstanceOfType(value)) {
				value = Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture);
			}
			field.SetValue(obj, value);
		}
	}
}
