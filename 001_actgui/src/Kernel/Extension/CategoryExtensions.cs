/*
 * Reads attribute metadata from enum members by reflection.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace actgui.Kernel.Extension
{
    public static class CategoryExtensions
    {
        /// <summary>
        /// The value must be a declared member, because its field is looked up by its ToString()
        /// name; without a Description attribute, the member name is returned.
        /// </summary>
        public static string GetDescriptionText(this Enum source)
        {
            DescriptionAttribute[] atts =
                    (DescriptionAttribute[])source.GetType().GetField(source.ToString())
                    .GetCustomAttributes(typeof(DescriptionAttribute), false);
            return atts.Length > 0 ? atts[0].Description : source.ToString();
        }

        /// <summary>
        /// Returns null when no member matches the name or the member has no EnumMember attribute.
        /// </summary>
        public static string GetEnumMemberValue<T>(this T value) where T : Enum
        => typeof(T)
            .GetTypeInfo()
            .DeclaredMembers
            .SingleOrDefault(x => x.Name == value.ToString())
            ?.GetCustomAttribute<EnumMemberAttribute>(false)
            ?.Value;
    }
}
