/*
 * Named file content; byte[] is a supported type, so Content stays a single column.
 */
using Torlatix.Integration.Vantage.Shared.PublicApi.Contracts;

namespace Torlatix.Rpa.Vantage.BluePrism.Models
{
	public class ResultFile : BpDto
	{
		public string Name { get; set; }

		public byte[] Content { get; set; }
	}
}
