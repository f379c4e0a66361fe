/*
 * Holds process-wide settings in static fields of nested classes: export options, status-view
 * limits, and the project and output file locations. FilePathInfo keeps each location split into a
 * folder and a base name. AssignProject and AssignOutput fill those pairs, and the read-only
 * properties rebuild full paths on demand with fixed extensions or suffixes. Because everything is
 * static, every caller shares one current project and one current output. A null or empty project
 * name clears both pairs, so every derived path property returns null until the matching Assign
 * method runs again.
 */
using Microsoft.Win32;
using System.IO;


namespace Welvitor
{
    /// <summary>
    /// Configuration Contains static classes only
    /// </summary>
    internal class Configuration
    {
        internal class Export
        {
            private static bool timeIsUtc = true;

            internal static bool ExportTimeAsUTC
            {
                get { return timeIsUtc; }
                set { timeIsUtc = value; }
            }

            private static string prefix="";
            internal static string Prefix
            {
                get { return prefix; }
                set { prefix = value; }
            }
        }	// End Export

        internal class StatusView
        {
            private static int numLines = 1000;

            internal static int NumberOfLines
            {
                get { return numLines; }
                set { numLines = value; }
            }

            private static bool createLog = true;

            internal static bool CreateLogFile
            {
                get { return createLog; }
                set { createLog = value; }
            }
        }	// End StatusView

        internal class FilePathInfo
        {
            private static string projectFolder=null;
            private static string projectName=null;

            /// <summary>
            /// The Welvitor Project File(.WAM) / asume root if no path
            /// </summary>
            internal static void AssignProject(string welvitorProjectName)
            {
                // Null and empty are treated the same: both reset the project and the output
                // pairs. Core.NewSetup relies on this to start with no saved location and no
                // output paths.
                if(welvitorProjectName==null || welvitorProjectName.Length==0)
                {
                    projectFolder = null;
                    projectName = null;
                    outputFolder = null;
                    outputName = null;
                    return;
                }
                // GetDirectoryName returns an empty string for a bare name. For example,
                // "plan.wam" gives folder "" and name "plan"; ProjectFolder reports the folder as
                // ".", and Project combines it to "plan.wam".
                projectFolder = Path.GetDirectoryName(welvitorProjectName);
                projectName = Path.GetFileNameWithoutExtension(welvitorProjectName);
            }	

            internal static string ProjectFolder
            {
                get
                {
                    if(projectFolder == null)
                        return null;
                    // An empty folder means the name had no directory part, so "." (the current
                    // directory) is reported instead.
                    return projectFolder.Length == 0 ? "." : projectFolder;
                }
            }	

            internal static string ProjectName
            {
                get
                {
                    return projectName;
                }
            }	

            private static string outputFolder = null;
            private static string outputName = null;

            /// <summary>
            /// The Welvitor Output File(.WDT)
            /// </summary>
            internal static void AssignOutput(string welvitorSd5Name)
            {
                // The extension passed in is dropped and Output always uses ".wdt". For example,
                // "C:\runs\day1.sd5" gives folder "C:\runs", name "day1" and Output
                // "C:\runs\day1.wdt".
                outputFolder = Path.GetDirectoryName(welvitorSd5Name);
                outputName = Path.GetFileNameWithoutExtension(welvitorSd5Name);
            }	

            internal static string OutputFolder
            {
                get
                {
                    if(outputFolder == null)
                        return null;
                    return outputFolder.Length == 0 ? "." : outputFolder;
                }
            }	

            internal static string OutputName
            {
                get
                {					
                    return outputName;
                }
            }	

            internal static string Project
            {
                get
                {
                    // Uses the raw folder rather than the "." form and always appends ".wam",
                    // whatever extension was given to AssignProject.
                    return(projectFolder == null || projectName == null) ? null : Path.Combine(projectFolder, projectName + ".wam");
                }
            }

            internal static string Output
            {
                get
                {
                    return(outputFolder == null || outputName == null) ? null : Path.Combine(outputFolder, outputName + ".wdt");
                }
            }

            internal static string ExportFolder
            {
                get
                {
                    // A sibling folder named after the output base name; for example, output
                    // "C:\runs\day1" gives "C:\runs\day1_EXPORT".
                    return(outputFolder == null || outputName == null) ? null : Path.Combine(outputFolder, outputName + "_EXPORT");
                    }
            }	

            internal static string FirehunterFolder
            {
                get
                {
                    // Shared by every output in the same folder. The output name is checked for
                    // null but is not part of the path.
                    return(outputFolder == null || outputName == null) ? null : Path.Combine(outputFolder, "FTPExports");
                }
            }	
        }	// End FilePathInfo
    }
}
