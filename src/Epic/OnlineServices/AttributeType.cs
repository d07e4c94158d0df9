/*
 * Value types an attribute can hold, with explicit numeric codes.
 */
using System;
namespace Epic.OnlineServices
{
	public enum AttributeType
	{
		Boolean = 0x0000,
		Int64 = 0x0001,
		Double = 0x0002,
		String = 0x0003
	}
}
