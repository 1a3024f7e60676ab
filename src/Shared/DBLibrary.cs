using System;

namespace Bralerio.Shared
{
	public static class DBLibrary
	{
		public static object IsNull(object value, Type type)
		{
			return IsNull(value, type, null);
		}

		/// <summary>
		/// The value, or when it is null or DBNull the default given, else the type's empty value.
		/// </summary>
		public static object IsNull(object value, Type type, object defaultValue)
		{
			if (value != null && value != DBNull.Value)
				return value;
			if (defaultValue != null)
				return defaultValue;
			if (type == typeof(string))
				return "";
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}
	}
}
