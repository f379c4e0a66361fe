/*
 * Enumerates the value kinds a library property may be given, ending with Unknown.
 */
using System;

namespace Welvitor.SequenceLib
{
	public enum ValidPropDataTypes
	{
		Category,
		String,
		IpAddress,
		Url,
		Password,
		Integer,
		Float,
		Bool,
		Enum,
		Unknown
	}
}
