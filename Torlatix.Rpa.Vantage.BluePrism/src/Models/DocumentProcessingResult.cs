/*
 * Row per processed document. The three array properties become nested DataTables inside their
 * cells, while the other properties map to plain columns.
 */
namespace Torlatix.Rpa.Vantage.BluePrism.Models
{
	public class DocumentProcessingResult : BpDto
	{
		public string Id { get; set; }
		public ClassificationResult[] ClassificationResults { get; set; }
		public string ClassName { get; set; }
		public bool IsClassificationConfident { get; set; }
		public string ExtractedData { get; set; }
		public string DocumentFullText { get; set; }
		public Field[] Fields { get; set; }
		public ResultFile[] ResultFiles { get; set; }
	}
}
