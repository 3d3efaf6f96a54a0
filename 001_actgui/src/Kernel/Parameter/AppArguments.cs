/*
 * Holds command-line options in static properties, filled by Parse and read elsewhere in the
 * application.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace actgui.Kernel.Parameter
{
    public static class AppArguments
    {
        public static bool IsSCCM { get; set;}
        public static string FolderPath { get; set; }
        public static string InputPath { get; set; }
        public static string OutputPath { get; set; }
        /// <summary>
        /// With InputPath "C:\x\conf.json", this gives "C:\x\conf_edited.json"; InputPath must
        /// already be set.
        /// </summary>
        public static string EditedPath
        {
            get
            {
                return Path.Combine(Path.GetDirectoryName(InputPath),
                                    Path.GetFileNameWithoutExtension(InputPath) + "_edited.json");
            }
        }

        public static List<string> InputPathList { get; set; } = new List<string>();

        /// <summary>
        /// Reads -s, --folderpath DIR, --input FILE (repeatable; the first is InputPath) and
        /// --output FILE. Unknown words are ignored.
        /// </summary>
        public static void Parse(string[] args)
        {
            for (var i = 0; i < args.Length; i++)
            {
                // An option that comes last gets a null value, which is stored as it is, including
                // into InputPathList.
                var value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i].ToLowerInvariant())
                {
                    case "-s":
                        IsSCCM = true;
                        continue;
                    case "--folderpath":
                        FolderPath = value;
                        break;
                    case "--input":
                        InputPathList.Add(value);
                        // ??= keeps the first --input; later ones only add to the list, which also
                        // grows if Parse runs again.
                        InputPath ??= value;
                        break;
                    case "--output":
                        OutputPath = value;
                        break;
                    default:
                        continue;
                }
                // This skips the consumed value; -s and unknown words use continue, so the next
                // word is still examined.
                i++;
            }
        }

    }
}
