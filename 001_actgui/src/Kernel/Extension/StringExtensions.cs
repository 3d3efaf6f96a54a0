/*
 * Turns display text or loose category strings back into Category values, falling back to
 * Category.Other when nothing matches.
 */
using actgui.Kernel.Enumeration;
using System;
using System.Linq;

namespace actgui.Kernel.Extension
{
    public static class StringExtensions
    {

        /// <summary>
        /// Reverses GetDescriptionText with an exact, case-sensitive match; because that method
        /// falls back to the member name, a bare name also matches.
        /// </summary>
        public static Category ConvertDescriptionBackToCategory(this string source)
        {
            foreach (Category category in Enum.GetValues(typeof(Category)))
            {
                if (category.GetDescriptionText() == source)
                {
                    return category;
                }
            }

            return Category.Other;
        }

        /// <summary>
        /// Non-letters are removed and the comparison ignores case, so "a-b c1" is compared as
        /// "abc".
        /// </summary>
        public static Category ConvertCategoryStringToCategory(this string source)
        {
            foreach (Category category in Enum.GetValues(typeof(Category)))
            {
                var alphabetStr = string.Join("", source.Where(c => char.IsLetter(c)));

                if (category.ToString().Equals(alphabetStr, StringComparison.OrdinalIgnoreCase))
                {
                    return category;
                }
            }

            return Category.Other;
        }


    }
}
