using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace LevelLayoutEditor.Data
{
    /// <summary>
    /// Builds a level's objects from its data: prefabs are Resources assets named by their Id,
    /// instances are named after their cell, and saved properties are written onto the instance's
    /// component by member name.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Loads each named prefab once; a name with no prefab is logged and left out.
        /// </summary>
        public static Dictionary<string, GameObject> CreatePrefabsFromNames(string[] _names)
        {
            Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
            foreach (string name in _names)
            {
                if (string.IsNullOrEmpty(name) || prefabs.ContainsKey(name))
                {
                    continue;
                }
                GameObject prefab = Resources.Load<GameObject>(name);
                if (prefab == null)
                {
                    UnityEngine.Debug.LogError(string.Format("[Utils] - CreatePrefabsFromNames: Unable to load the prefab {0}", name));
                    continue;
                }
                prefabs.Add(name, prefab);
            }
            return prefabs;
        }

        public static string GetInstanceName(int _row, int _col, string _id)
        {
            return string.Format("{0} [{1},{2}]", _id, _row, _col);
        }

        /// <summary>
        /// An instance of the prefab under the parent, keeping the prefab's local placement.
        /// </summary>
        public static GameObject GetInstanceForPrefabAsChildOf(GameObject _prefab, string _instanceName, Transform _parent)
        {
            if (_prefab == null)
            {
                UnityEngine.Debug.LogError(string.Format("[Utils] - GetInstanceForPrefabAsChildOf: No prefab for {0}", _instanceName));
                return null;
            }
            GameObject instance = UnityEngine.Object.Instantiate(_prefab, _parent, false);
            instance.name = _instanceName;
            return instance;
        }

        public static GameObject GetInstanceForPrefabByNameAsChildOf(string _prefabName, string _instanceName, Transform _parent)
        {
            return GetInstanceForPrefabAsChildOf(Resources.Load<GameObject>(_prefabName), _instanceName, _parent);
        }

        /// <summary>
        /// Writes every saved property onto the instance's T component: the field or settable
        /// property with the property's Name gets its Value, converted to the member's type (a
        /// prefab name becomes that tile prefab, or its component of the member's type). Members
        /// that do not exist or values that do not convert are logged and skipped.
        /// </summary>
        public static void ApplyProperties<T>(GameObject _instance, PropertiesInfo _properties, Dictionary<string, GameObject> _tilesPrefabs, int[] _runtimeColors) where T : Component
        {
            T component = _instance != null ? _instance.GetComponent<T>() : null;
            if (component == null || _properties == null || _properties.Properties == null)
            {
                return;
            }
            foreach (PropertyInfo property in _properties.Properties)
            {
                if (!SetMember(component, property.Name, property.Value, _tilesPrefabs))
                {
                    UnityEngine.Debug.LogWarning(string.Format("[Utils] - ApplyProperties: {0} can not take {1} = {2}", component.GetType().Name, property.Name, property.Value));
                }
            }
        }

        private static bool SetMember(object _target, string _name, object _value, Dictionary<string, GameObject> _tilesPrefabs)
        {
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            for (Type type = _target.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                System.Reflection.FieldInfo field = type.GetField(_name, flags | System.Reflection.BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    object converted;
                    if (!TryConvert(_value, field.FieldType, _tilesPrefabs, out converted)) return false;
                    field.SetValue(_target, converted);
                    return true;
                }
                System.Reflection.PropertyInfo member = type.GetProperty(_name, flags | System.Reflection.BindingFlags.DeclaredOnly);
                if (member != null && member.CanWrite)
                {
                    object converted;
                    if (!TryConvert(_value, member.PropertyType, _tilesPrefabs, out converted)) return false;
                    member.SetValue(_target, converted, null);
                    return true;
                }
            }
            return false;
        }

        private static bool TryConvert(object _value, Type _type, Dictionary<string, GameObject> _tilesPrefabs, out object _converted)
        {
            _converted = null;
            if (_value == null)
            {
                return !_type.IsValueType;
            }
            if (_type.IsInstanceOfType(_value))
            {
                _converted = _value;
                return true;
            }
            string text = _value as string;
            try
            {
                if (text != null && (_type == typeof(GameObject) || typeof(Component).IsAssignableFrom(_type)))
                {
                    GameObject prefab;
                    if (_tilesPrefabs == null || !_tilesPrefabs.TryGetValue(text, out prefab)) return false;
                    _converted = _type == typeof(GameObject) ? (object)prefab : prefab.GetComponent(_type);
                    return _converted != null;
                }
                if (_type.IsEnum)
                {
                    _converted = text != null ? Enum.Parse(_type, text, true) : Enum.ToObject(_type, Convert.ToInt64(_value, CultureInfo.InvariantCulture));
                    return true;
                }
                if (_value is IConvertible && typeof(IConvertible).IsAssignableFrom(_type))
                {
                    _converted = Convert.ChangeType(_value, _type, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}
