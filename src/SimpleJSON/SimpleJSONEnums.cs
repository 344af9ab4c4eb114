/*
 * Enums for a JSON container's kind and for compact or indented text output.
 */
namespace SimpleJSON
{
	public enum JSONContainerType
	{
		Array = 0,
		Object = 1,
	}

	public enum JSONTextMode
	{
		Compact = 0,
		Indent = 1,
	}
}
