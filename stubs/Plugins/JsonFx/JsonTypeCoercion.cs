// Stand-in for JsonFx.Json's type coercion: maps the untyped JSON tree onto typed objects as JsonFx does
// (public fields and read/write properties by exact name, enums by name or number, arrays, lists, dictionaries).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace JsonFx.Json
{
	internal static class JsonTypeCoercion
	{
		private static readonly Dictionary<Type, Dictionary<string, MemberInfo>> memberMaps = new Dictionary<Type, Dictionary<string, MemberInfo>>();

		public static object Coerce(Type targetType, object value)
		{
			if (targetType == null || targetType == typeof(object))
				return value;
			if (value == null)
				return targetType.IsValueType ? Activator.CreateInstance(targetType) : null;

			Type underlying = Nullable.GetUnderlyingType(targetType);
			if (underlying != null)
				targetType = underlying;
			if (targetType.IsInstanceOfType(value))
				return value;

			if (targetType.IsEnum)
				return CoerceEnum(targetType, value);
			if (value is IDictionary<string, object> dict)
				return CoerceObject(targetType, dict);
			if (value is Array array)
				return CoerceList(targetType, array);
			return CoerceScalar(targetType, value);
		}

		private static object CoerceEnum(Type enumType, object value)
		{
			if (value is string name)
			{
				if (name.Length > 0 && (char.IsDigit(name[0]) || name[0] == '-'))
					return Enum.ToObject(enumType, long.Parse(name, CultureInfo.InvariantCulture));
				return Enum.Parse(enumType, name, true);
			}
			return Enum.ToObject(enumType, Convert.ChangeType(value, Enum.GetUnderlyingType(enumType), CultureInfo.InvariantCulture));
		}

		private static object CoerceScalar(Type targetType, object value)
		{
			if (targetType == typeof(string))
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			string text = value as string;
			if (targetType == typeof(DateTime) && text != null)
				return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind | DateTimeStyles.AllowWhiteSpaces);
			if (targetType == typeof(TimeSpan))
				return text != null ? TimeSpan.Parse(text, CultureInfo.InvariantCulture) : new TimeSpan(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			if (targetType == typeof(Guid) && text != null)
				return new Guid(text);
			if (targetType == typeof(Uri) && text != null)
				return new Uri(text, UriKind.RelativeOrAbsolute);
			if (targetType == typeof(Version) && text != null)
				return new Version(text);
			if (value is IConvertible)
				return Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
			throw new JsonDeserializationException(string.Format("Cannot coerce {0} to {1}", value.GetType(), targetType), null);
		}

		private static object CoerceObject(Type targetType, IDictionary<string, object> dict)
		{
			Type dictType = targetType;
			if (targetType.IsInterface || targetType == typeof(IDictionary))
				dictType = GenericDictionaryFor(targetType);
			if (typeof(IDictionary).IsAssignableFrom(dictType))
			{
				Type[] args = GenericArgumentsOf(dictType, typeof(IDictionary<,>));
				Type keyType = args != null ? args[0] : typeof(string);
				Type valueType = args != null ? args[1] : typeof(object);
				var result = (IDictionary)Activator.CreateInstance(dictType, true);
				foreach (KeyValuePair<string, object> pair in dict)
					result[Coerce(keyType, pair.Key)] = Coerce(valueType, pair.Value);
				return result;
			}

			object instance = Activator.CreateInstance(targetType, true);
			// Keys match only the members' own exact names; JsonFx also maps names given by its
			// [JsonName] attribute, which this stub does not read.
			Dictionary<string, MemberInfo> members = MembersOf(targetType);
			foreach (KeyValuePair<string, object> pair in dict)
			{
				MemberInfo member;
				if (!members.TryGetValue(pair.Key, out member))
					continue;
				if (member is FieldInfo field)
					field.SetValue(instance, Coerce(field.FieldType, pair.Value));
				else
				{
					var property = (PropertyInfo)member;
					property.SetValue(instance, Coerce(property.PropertyType, pair.Value));
				}
			}
			return instance;
		}

		private static Type GenericDictionaryFor(Type targetType)
		{
			Type[] args = GenericArgumentsOf(targetType, typeof(IDictionary<,>));
			return args != null ? typeof(Dictionary<,>).MakeGenericType(args) : typeof(Dictionary<string, object>);
		}

		private static object CoerceList(Type targetType, Array array)
		{
			if (targetType.IsArray)
			{
				Type elementType = targetType.GetElementType();
				Array result = Array.CreateInstance(elementType, array.Length);
				for (int i = 0; i < array.Length; i++)
					result.SetValue(Coerce(elementType, array.GetValue(i)), i);
				return result;
			}

			Type[] args = GenericArgumentsOf(targetType, typeof(IEnumerable<>));
			Type itemType = args != null ? args[0] : typeof(object);
			Type listType = targetType;
			if (targetType.IsInterface || targetType.IsAbstract)
				listType = args != null ? typeof(List<>).MakeGenericType(itemType) : typeof(ArrayList);
			object list = Activator.CreateInstance(listType, true);
			if (list is IList plain)
			{
				foreach (object item in array)
					plain.Add(Coerce(itemType, item));
				return list;
			}
			MethodInfo add = listType.GetMethod("Add", new Type[] { itemType });
			if (add == null)
				throw new JsonDeserializationException("Cannot fill " + targetType + " from an array", null);
			foreach (object item in array)
				add.Invoke(list, new object[] { Coerce(itemType, item) });
			return list;
		}

		private static Type[] GenericArgumentsOf(Type type, Type genericInterface)
		{
			if (type.IsGenericType && type.GetGenericTypeDefinition() == genericInterface)
				return type.GetGenericArguments();
			foreach (Type face in type.GetInterfaces())
			{
				if (face.IsGenericType && face.GetGenericTypeDefinition() == genericInterface)
					return face.GetGenericArguments();
			}
			return null;
		}

		// Members JSON can fill: public instance fields and public read/write properties, by exact
		// name, skipping [JsonIgnore].
		private static Dictionary<string, MemberInfo> MembersOf(Type type)
		{
			lock (memberMaps)
			{
				Dictionary<string, MemberInfo> map;
				if (memberMaps.TryGetValue(type, out map))
					return map;
				map = new Dictionary<string, MemberInfo>(StringComparer.Ordinal);
				foreach (MemberInfo member in SerializableMembers(type))
					map[member.Name] = member;
				memberMaps[type] = map;
				return map;
			}
		}

		internal static IEnumerable<MemberInfo> SerializableMembers(Type type)
		{
			foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0)
					continue;
				if (property.GetGetMethod() == null || property.GetSetMethod() == null || IsIgnored(property))
					continue;
				yield return property;
			}
			foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (field.IsInitOnly || IsIgnored(field))
					continue;
				yield return field;
			}
		}

		private static bool IsIgnored(MemberInfo member)
		{
			return member.IsDefined(typeof(JsonIgnoreAttribute), true);
		}
	}
}
