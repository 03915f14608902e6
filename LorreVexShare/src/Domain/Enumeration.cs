/*
 * Provides lookup by Id or Name over the values a subclass declares as public static fields, found
 * by reflection on each call. Equality rests on runtime type and Id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace LorreVex.Share.Domain
{
    /// <summary>
    /// A closed set of named values declared as public static fields of the subclass; the Id is
    /// what is stored and the Name what is shown.
    /// </summary>
    public abstract class Enumeration
    {
        public int Id { get; private set; }
        public string Name { get; private set; }

        protected Enumeration(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public override string ToString() => Name;

        public static IEnumerable<T> GetAll<T>() where T : Enumeration
        {
            // DeclaredOnly and the exact type test keep only fields typed as T itself, declared on
            // T; inherited fields and fields of other types are skipped.
            return typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
                .Where(f => f.FieldType == typeof(T))
                .Select(f => f.GetValue(null))
                .Cast<T>();
        }

        public static T FromValue<T>(int value) where T : Enumeration
        {
            return Parse<T, int>(value, "value", item => item.Id == value);
        }

        public static T FromDisplayName<T>(string displayName) where T : Enumeration
        {
            // Name matching is exact and case-sensitive.
            return Parse<T, string>(displayName, "display name", item => item.Name == displayName);
        }

        private static T Parse<T, K>(K value, string description, Func<T, bool> predicate) where T : Enumeration
        {
            var matchingItem = GetAll<T>().FirstOrDefault(predicate);
            if (matchingItem == null)
            {
                // An unknown value throws rather than returning null; FromValue with 99 when no
                // field has Id 99 ends here.
                throw new InvalidOperationException($"'{value}' is not a valid {description} in {typeof(T)}");
            }
            return matchingItem;
        }

        public override bool Equals(object obj)
        {
            // Name plays no part: same runtime type and same Id are equal.
            return obj is Enumeration other && GetType() == other.GetType() && Id == other.Id;
        }

        public override int GetHashCode() => Id.GetHashCode();
    }
}
