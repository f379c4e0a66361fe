/*
 * Builds the resource and user-test folder paths from the folder of this assembly, gives the third
 * output the user-test folder too, and returns whether TestLibrary.xml exists in the resource
 * folder.
 */
using System;
using System.IO;

namespace Welvitor
{
	/// <summary>
	/// Finds the sequencer's folders beside its own assembly
	/// </summary>
	internal class PathDetection
	{
		internal static bool SetPaths(out string userTestPath, out string resourcePath, out string firehunterPath)
		{
			string baseFolder = Path.GetDirectoryName(typeof(PathDetection).Assembly.Location);

			resourcePath = Path.Combine(baseFolder, "Resources");
			userTestPath = Path.Combine(baseFolder, "UserTests");
			firehunterPath = userTestPath;

			return File.Exists(Path.Combine(resourcePath, "TestLibrary.xml"));
		}
	}
}
