/*
 * Name and value pair, mapped to two string columns.
 */
namespace Torlatix.Rpa.Vantage.BluePrism.Models
{
	public class Field : BpDto
	{
		public string FieldName { get; set; }

		public string Value { get; set; }
	}
}
