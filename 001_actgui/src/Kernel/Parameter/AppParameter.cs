/*
 * Holds application-wide names and paths, most of them fixed once at type initialisation from the
 * executing assembly's folder and the common application data folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace actgui.Kernel.Parameter
{
    public class AppParameter
    {
        public static readonly string BrandName = "BRIVERIA";
        public static readonly string AssemblyName = Assembly.GetExecutingAssembly()?.GetName().Name;
        public static readonly string AssemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly()?.Location);
        public static readonly string AssemblyVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
        public static readonly string BiosSetResultReportPath = System.IO.Path.Combine(AssemblyPath, "report.json");
        public static readonly string OptionTypeUploadBase64Name = "UPLOADBASE64";
        public static readonly string OptionTypeStringVectorName = "STRINGVECTOR";
        public static readonly string ChangeBootLogoName = "Change Boot Logo";
        public static readonly string BootOptionPrioritiesName = "Boot Option Priorities";
        public static readonly string BootOptionCapabilityName = "Boot Option Capability";
        public static readonly string CategoryOptionalSettingsLegacyName = "BriveriaBusinessManager";
        public static readonly string PasswordStrengthSettingsName = "PasswordStrengthSettings";
        public static readonly string BootLogoDefaultName = "default";

        /// <summary>
        /// act.exe, abs.dll and the scripts folder are expected beside the executable; the export
        /// copies them from here.
        /// </summary>
        public static readonly string ActFilePath = Path.Combine(AssemblyPath, "act.exe");
        public static readonly string AbsFilePath = Path.Combine(AssemblyPath, "abs.dll");
        public static readonly string ScriptFolderPath = Path.Combine(AssemblyPath, "scripts");
        /// <summary>
        /// Static initialisers run in textual order, so programDataPath must stay above
        /// ExportTempFolder. Otherwise AppDataFolder would receive null and Path.Combine would
        /// throw during type initialisation.
        /// </summary>
        public static string programDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        /// <summary>
        /// The folder is computed once and is not readonly, so it can be reassigned at runtime.
        /// </summary>
        public static string ExportTempFolder = Path.Combine(AppDataFolder, "exportSrc");

        /// <summary>
        /// app data
        /// </summary>
        public static string AppDataFolder
        {
            // Each read tries to create BRIVERIA\actgui under the common data folder and ignores
            // any error, so the path is returned even if the folder could not be created.
            get
            {
                var p = Path.Combine(programDataPath, @"BRIVERIA\actgui");

                // Check if the folder already exists
                try
                {
                    if (!Directory.Exists(p))
                    {
                        Directory.CreateDirectory(p);
                    }
                }
                catch (Exception)
                {
                }

                return p;
            }
        }
    }
}
