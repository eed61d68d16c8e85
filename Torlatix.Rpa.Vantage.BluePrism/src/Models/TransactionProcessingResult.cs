/*
 * Not a BpDto: it pairs a link string with an already built results DataTable.
 */
using System.Data;

namespace Torlatix.Rpa.Vantage.BluePrism.Models
{
	public class TransactionProcessingResult
	{
		public string ManualReviewLink { get; set; }
		public DataTable DocumentProcessingResults { get; set; }
	}
}
