using System.Reflection;

namespace Paratext.Python
{
    /// <summary>
    /// Sets members that have no public setter, for the script wrappers.
    /// </summary>
    internal static class ReflectionHelperLite
    {
        /// <summary>
        /// Sets the named instance field (public or not) of obj; a boxed struct is changed in its box.
        /// </summary>
        public static void SetField(object obj, string fieldName, object value)
        {
            obj.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .SetValue(obj, value);
        }
    }
}
