/*
 * Key and value pair read from a row, with extensions that copy both strings into the two
 * transaction contract types. Each call returns a new object, and a null argument throws
 * NullReferenceException on the first property read.
 */
using Torlatix.Integration.Vantage.Shared.PublicApi.Contracts;

namespace Torlatix.Rpa.Vantage.BluePrism.Models
{
	public class RegistrationParameter : BpDto
	{
		public string Key { get; set; }

		public string Value { get; set; }
	}

	public static class RegistrationParameterExtensions
	{
		public static TransactionRegistrationParameter ToTransactionParameter(this RegistrationParameter regParam)
		{
			return new TransactionRegistrationParameter
			{
				Key = regParam.Key,
				Value = regParam.Value
			};
		}
		public static TransactionFileRegistrationParameter ToFileParameter(this RegistrationParameter regParam)
		{
			return new TransactionFileRegistrationParameter
			{
				Key = regParam.Key,
				Value = regParam.Value
			};
		}
	}
}
