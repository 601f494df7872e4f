// Stand-in for UnityEngine.Assertions (Assert throwing AssertionException) and UnityEngine.Serialization (FormerlySerializedAs).
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage) { }
    }

    public static class Assert
    {
        public static void IsTrue(bool condition) { IsTrue(condition, null); }
        public static void IsTrue(bool condition, string message) { if (!condition) throw new AssertionException("Value was False", message); }
        public static void IsFalse(bool condition) { IsFalse(condition, null); }
        public static void IsFalse(bool condition, string message) { if (condition) throw new AssertionException("Value was True", message); }
        public static void IsNotNull(object value) { IsNotNull(value, null); }
        public static void IsNotNull(object value, string message) { if (IsNullValue(value)) throw new AssertionException("Value was Null", message); }
        public static void IsNull(object value) { IsNull(value, null); }
        public static void IsNull(object value, string message) { if (!IsNullValue(value)) throw new AssertionException("Value was not Null", message); }
        public static void AreEqual<T>(T expected, T actual) { AreEqual(expected, actual, null); }

        public static void AreEqual<T>(T expected, T actual, string message)
        {
            if (!EqualityComparer<T>.Default.Equals(expected, actual))
                throw new AssertionException("Values are not equal.\nExpected: " + expected + " == " + actual, message);
        }

        static bool IsNullValue(object value) { return value == null || (value is Object o && o == null); }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public string oldName { get; private set; }
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
    }
}
