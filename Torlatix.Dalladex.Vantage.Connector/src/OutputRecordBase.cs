/*
 * Base for tool output records, carrying a success flag and an error text.
 */
namespace Torlatix.Dalladex.Vantage.Connector
{
	public abstract class OutputRecordBase
	{
		public bool IsSuccess { get; }

		public string Error { get; }

		public OutputRecordBase(bool isSuccess, string error)
		{
			IsSuccess = isSuccess;
			Error = error;
		}
	}
}
