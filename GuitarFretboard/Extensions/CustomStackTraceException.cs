using System.Reflection;

namespace GuitarFretboard.Extensions;

class CustomStackTraceException : Exception
{
	// by default stack trace isn't set
	// this set it to properly recognized stack trace using _stackTraceString field
	private static readonly FieldInfo? StackTraceStringField = typeof(CustomStackTraceException).BaseType?.GetField("_stackTraceString", BindingFlags.Instance | BindingFlags.NonPublic);

	public CustomStackTraceException(string message) : base(message)
	{
		// Environment.StackTrace is captured at construction, so the trace points at the creator
		// even if the exception is never thrown.
		StackTraceStringField!.SetValue(this, Environment.StackTrace);
	}
}
