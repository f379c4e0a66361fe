/*
 * An ApplicationException subtype carrying a message and, optionally, the inner exception that
 * caused it.
 */
namespace Welvitor.SequenceEdit
{
	using System;

	public class SequenceEditException : ApplicationException
	{
		public SequenceEditException(string msg) : base(msg)
		{
		}

		public SequenceEditException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}
}
