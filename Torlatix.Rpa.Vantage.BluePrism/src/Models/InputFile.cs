/*
 * Row for one input file; nullable Index maps to an Int32 column, and the parameters map to a
 * nested table.
 */
using Torlatix.Integration.Vantage.Shared.PublicApi.Contracts;

namespace Torlatix.Rpa.Vantage.BluePrism.Models
{
	public class InputFile : BpDto
	{
		public string FilePath { get; set; }

		public int? Index { get; set; }

		public RegistrationParameter[] FileRegistrationParameters { get; set; }
	}
}
