// Stand-in for the HOTween tween plug-in's property plug-ins (Holoville.HOTween.Plugins): moves one field or property of a target.
using System;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween.Plugins
{
	internal class PlugProp
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal readonly string name;
		readonly FieldInfo field;
		readonly PropertyInfo prop;
		readonly object end;
		object start;

		PlugProp(string p_name, FieldInfo p_field, PropertyInfo p_prop, object p_end)
		{
			name = p_name; field = p_field; prop = p_prop;
			Type type = field != null ? field.FieldType : prop.PropertyType;
			end = type == typeof(float) || type == typeof(int) ? Convert.ChangeType(p_end, type) : p_end;
		}

		// Finds the named field or property on the target's type (public or not); null with a warning if there is none.
		internal static PlugProp Create(object p_target, string p_name, object p_end)
		{
			for (Type t = p_target.GetType(); t != null; t = t.BaseType) {
				PropertyInfo p = t.GetProperty(p_name, Flags);
				if (p != null && p.CanWrite) return new PlugProp(p_name, null, p, p_end);
				FieldInfo f = t.GetField(p_name, Flags);
				if (f != null) return new PlugProp(p_name, f, null, p_end);
			}
			Debug.LogWarning("HOTween : " + p_target.GetType().Name + " has no field or property " + p_name);
			return null;
		}

		internal void Startup(object p_target)
		{
			start = field != null ? field.GetValue(p_target) : prop.GetValue(p_target, null);
		}

		// Sets the value at fraction f between start and end (f may overshoot 0..1).
		internal void Apply(object p_target, float f)
		{
			object v;
			if (f == 1) v = end;
			else if (start is float) v = (float)start + ((float)end - (float)start) * f;
			else if (start is int) v = (int)Math.Round((int)start + ((int)end - (int)start) * f);
			else if (start is Vector2) v = (Vector2)start + ((Vector2)end - (Vector2)start) * f;
			else if (start is Vector3) v = (Vector3)start + ((Vector3)end - (Vector3)start) * f;
			else if (start is Color) v = (Color)start + ((Color)end - (Color)start) * f;
			else v = start;
			if (field != null) field.SetValue(p_target, v); else prop.SetValue(p_target, v, null);
		}
	}
}
