/*
 * Row holding a class name and an integer confidence, mapped to two columns.
 */
namespace Torlatix.Rpa.Vantage.BluePrism.Models
{
	public class ClassificationResult : BpDto
	{
		public string ClassName { get; set; }
		public int Confidence { get; set; }
	}
}
