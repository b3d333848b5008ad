using System;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Valradex.Enterprise.Framework
{
    public static class Utils
    {
        private static readonly Random Random = new Random();

        private static readonly Regex[] WordMarkup = {
            // Conditional comments, with what they hold, and the bare markers Word leaves in the body.
            new Regex(@"<!--\[if[\s\S]*?<!\[endif\]-->", RegexOptions.IgnoreCase),
            new Regex(@"<!\[(if[^\]]*|endif)\]>", RegexOptions.IgnoreCase),
            // Office namespace tags such as <o:p> and <w:WordDocument>; their text stays.
            new Regex(@"</?\w+:[^>]*>"),
            new Regex(@"\s+xmlns(:\w+)?=(""[^""]*""|'[^']*'|[^\s>]+)", RegexOptions.IgnoreCase),
            new Regex(@"\s+class=(""Mso\w*""|'Mso\w*'|Mso\w*)", RegexOptions.IgnoreCase),
            new Regex(@"mso-[\w-]+\s*:[^;""'}]*;?\s*", RegexOptions.IgnoreCase),
            new Regex(@"\s+style=(""\s*""|'\s*')", RegexOptions.IgnoreCase)
        };

        /// <summary>
        /// Letters only, upper case unless lowerCase is set.
        /// </summary>
        public static string RandomString(int size, bool lowerCase)
        {
            var builder = new StringBuilder(size);
            lock (Random)
            {
                for (var i = 0; i < size; i++)
                    builder.Append((char)Random.Next('A', 'Z' + 1));
            }
            return lowerCase ? builder.ToString().ToLowerInvariant() : builder.ToString();
        }

        /// <summary>
        /// Drops what Word adds to a draft's HTML (Office tags and namespaces, mso- styles, Mso
        /// classes and conditional comments) and keeps the content.
        /// </summary>
        public static string CleanWordHtml(string html)
        {
            if (string.IsNullOrEmpty(html)) return html;

            foreach (var pattern in WordMarkup)
                html = pattern.Replace(html, "");

            return html;
        }

        /// <summary>
        /// The [Description] text of an enum value, or its name when it has none.
        /// </summary>
        public static string GetEnumDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? value.ToString();
        }
    }
}
