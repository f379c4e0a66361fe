/*
 * Holds how one external test is launched: its executable, its argument names, an optional command
 * file with its line names, and names whose values are piped to standard input.
 * ProbeShell.RunShell resolves each name to a node value, the position, or the literal text.
 */
namespace Welvitor.Sequencer
{
	/// <summary>
	/// How a shell test is started: its program, arguments and command file
	/// </summary>
	public class CommandLine
	{
		private string id;
		private string executable = null;
		/// <summary>
		/// The arrays start empty, not null, so Length can be read without a check; executable and
		/// commandFileName start null.
		/// </summary>
		private string[] commandArgs = new string[0];
		private string commandFileName = null;
		private string[] commandFileArgs = new string[0];
		private string[] commandFilePipedArguments = new string[0];

		public CommandLine(string id)
		{
			this.id = id;
		}

		public string Id
		{
			get { return id; }
		}

		public string Executable
		{
			get { return executable; }
			set { executable = value; }
		}

		public string[] CommandArgs
		{
			get { return commandArgs; }
			set { commandArgs = value; }
		}

		public string CommandFileName
		{
			get { return commandFileName; }
			set { commandFileName = value; }
		}

		public string[] CommandFileArgs
		{
			get { return commandFileArgs; }
			set { commandFileArgs = value; }
		}

		public string[] CommandFilePipedArguments
		{
			get { return commandFilePipedArguments; }
			set { commandFilePipedArguments = value; }
		}
	}
}
