/*
 * Reads a full JSON export file and flattens it into one record per extracted field, each tagged
 * with the transaction id, the document id and the value as text. Unlike the API tools, it needs
 * no configuration. JSON that is malformed or doesn't fit the expected shape, or that has no
 * transaction, yields a single error record; other failures propagate as exceptions.
 */
using Torlatix.Dalladex.Vantage.Connector.Models;
using Torlatix.Integration.JsonExport.Contract.ExtractedDataExport;
using Torlatix.Integration.Vantage.Shared.PublicApi;
using CodeJam;
using System.Collections.Generic;
using System.IO;
using CodeJam.Collections;
using Newtonsoft.Json;

namespace Torlatix.Dalladex.Vantage.Connector.Tools
{
	public class ParseFieldsTool : VantageTool<ParseFieldsInput, ParseFieldsOutput>
	{
		protected override IEnumerable<ParseFieldsOutput> ProcessTypedRecord(ParseFieldsInput input)
		{
			Code.NotNullNorEmpty(input?.FilePath, nameof(input.FilePath));

			// Opens the file for reading only; a file locked elsewhere fails with an exception, not
			// an error record.
			using (var fs = new FileStream(input.FilePath, FileMode.Open, FileAccess.Read))
			{
				ExtractedDataExportResult extractedData = null;
				try
				{
					extractedData = fs.DeserializeJson<ExtractedDataExportResult>();
				}
				catch (JsonSerializationException e)
				{
					return new[]
					       {
							       new ParseFieldsOutput($"Failed to deserialize extracted data json. Please ensure that you use full json export result with metadata. Error: {e}")
						       };
				}

				catch (JsonReaderException e)
				{
					return new[]
					       {
							       new ParseFieldsOutput($"Invalid input file. Please ensure that you use full json export result with metadata. Error: {e}")
						       };
				}

				var trans = extractedData.Transaction;
				if (trans == null)
				{
					return new[]
					       {
							       new ParseFieldsOutput("Transaction is not found in extracted data json.")
						       };
				}

				var outList = new List<ParseFieldsOutput>();
				// Missing document or field lists are treated as empty, so a transaction with none
				// of them yields an empty result rather than an error.
				foreach (var document in extractedData.Transaction.Documents.EmptyIfNull())
				{
					foreach (var fieldPair in document.ExtractedFields().EmptyIfNull())
					{
						outList.Add(new ParseFieldsOutput(trans.Id.ToString(), document.Id.ToString(), fieldPair.Key, fieldPair.Value?.ToString()));
					}
				}

				return outList;
			}
		}
	}
}
