namespace Welvitor.Sequencer
{
	/// <summary>
	/// Whether a test needs the connection of an enclosing device node
	/// </summary>
	public enum ConnectRequirements
	{
		Required,
		Disallowed,
		/// <summary>
		/// Only Required and Disallowed are checked; DontCare and Optional always run.
		/// </summary>
		DontCare,
		Optional
	}
}
