/*
 * Carries an application error message, optionally wrapping the exception that caused it.
 */
namespace Bralerio.AppServices.Exception
{
	public class Exception : System.Exception
	{
		public Exception(string message) : base(message)
		{
		}

		public Exception(string message, System.Exception innerException) : base(message, innerException)
		{
		}
	}
}
