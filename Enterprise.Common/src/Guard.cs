/*
 * Throws the usual .NET exceptions when an argument or state check fails: ArgumentNullException
 * for null arguments, ArgumentException for false conditions and empty strings,
 * InvalidOperationException for state and invariants, or whatever exception a caller's factory
 * builds.
 */
using System;

namespace Enterprise.Common
{
    /// <summary>
    /// Argument and state checks used at the top of constructors and public methods.
    /// </summary>
    public static class Guard
    {
        /// <summary>
        /// An extension on object, so value.CheckNotNull("value") works on any reference.
        /// </summary>
        public static void CheckNotNull(this object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        /// <summary>
        /// The factory is called only when the value is null.
        /// </summary>
        public static void CheckNotNull(object value, Func<Exception> exceptionFactory)
        {
            if (value == null)
            {
                throw exceptionFactory();
            }
        }

        /// <summary>
        /// Hands the value back so a check and an assignment fit in one expression.
        /// </summary>
        public static T GetNotNull<T>(this T value, string name) where T : class
        {
            CheckNotNull(value, name);
            return value;
        }

        public static T GetNotNull<T>(this T value, Func<Exception> exceptionFactory) where T : class
        {
            CheckNotNull(value, exceptionFactory);
            return value;
        }

        public static T GetNotNull<T, TException>(this T value, Func<TException> exceptionFactory) where T : class where TException : Exception
        {
            CheckNotNull(value, exceptionFactory);
            return value;
        }

        /// <summary>
        /// For a field or property that should have been set; the name goes into the message.
        /// </summary>
        public static void EnsureNotNull(object value, string name)
        {
            if (value == null)
            {
                throw new InvalidOperationException(name + " is not set");
            }
        }

        /// <summary>
        /// Null fails first with ArgumentNullException; a string of spaces passes.
        /// </summary>
        public static void CheckNotEmpty(string value, string name)
        {
            CheckNotNull(value, name);
            if (value.Length == 0)
            {
                throw new ArgumentException("The value must not be empty", name);
            }
        }

        /// <summary>
        /// The exception carries the message but no parameter name.
        /// </summary>
        public static void CheckTrue(bool condition, string message)
        {
            if (!condition)
            {
                throw new ArgumentException(message);
            }
        }

        public static void CheckTrue<TException>(bool condition, Func<TException> exceptionFactory) where TException : Exception
        {
            if (!condition)
            {
                throw exceptionFactory();
            }
        }

        public static void CheckInvariant(bool condition, string description)
        {
            if (!condition)
            {
                throw new InvalidOperationException("Invariant violated: " + description);
            }
        }

        /// <summary>
        /// Checks each value given; the names are not known here, so the position is reported.
        /// </summary>
        public static void CheckValuesNotNull(params object[] values)
        {
            // The array itself is checked too; CheckValuesNotNull(a, null) throws
            // ArgumentNullException naming "value #1".
            CheckNotNull(values, "values");
            for (var index = 0; index < values.Length; index++)
            {
                CheckNotNull(values[index], "value #" + index);
            }
        }
    }
}
