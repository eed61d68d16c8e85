/*
 * Downloads the result files of one processed transaction to disk and returns one output record
 * per file. The transaction is fetched first. A transaction that is not yet processed gives a
 * single error record, and a transaction or document without files gives a stub record with null
 * fields. Files are written under OutputPath/transactionId/documentId, and one cancellation token
 * with the configured timeout covers every API call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Torlatix.Dalladex.Vantage.Connector.Models;
using Torlatix.Integration.Vantage.Shared.PublicApi;
using CodeJam;
using System.Linq;
using System.Threading;
using Torlatix.Integration.Vantage.Shared.PublicApi.Contracts;
using CodeJam.Collections;

namespace Torlatix.Dalladex.Vantage.Connector.Tools
{
	[VantageTool(isDeployable: false)]
	public class GetTransactionResultTool : ConfigurableVantageTool<GetTransactionResultInput, GetTransactionResultOutput>
	{
		protected override IEnumerable<GetTransactionResultOutput> ProcessTypedRecord(GetTransactionResultInput input)
		{
			using (var api = CreatePublicApiClient())
			using (var cts = new CancellationTokenSource(Configuration.Timeout))
			{
				// These checks run after the client is created, and a TransactionId that is not a
				// GUID fails in Guid.Parse below with an exception rather than an error record.
				Code.NotNull(input?.TransactionId, nameof(input.TransactionId));
				Code.NotNullNorEmpty(input?.OutputPath, nameof(input.OutputPath));

				VantageLogger.Log($"Getting results for transaction '{input.TransactionId}'...");

				var transaction = api.CallAsync(client => client.ApiPublicapiV1TransactionsGetAsync(System.Guid.Parse(input.TransactionId), cts.Token)).AsSync();

				if (transaction.Status != TransactionStatus.Processed)
				{
					VantageLogger.Log($"Transaction '{transaction.Id}' status is '{transaction.Status}'. Transaction must be processed before getting results.");
					return new[] { new GetTransactionResultOutput($"Transaction '{transaction.Id}' status is '{transaction.Status}'. Transaction must be processed before getting results.") };
				}

				if (!transaction.Documents.Any())
				{
					VantageLogger.Log($"Transaction '{transaction.Id}' has no documents. Returning stub record.");
					return new[] { new GetTransactionResultOutput(transaction.Id, null, null, null) };
				}

				var outputList = new List<GetTransactionResultOutput>();
				foreach (var document in transaction.Documents)
				{
					if (document.ResultFiles.IsNullOrEmpty())
					{
						VantageLogger.Log($"Document '{document.Id}' from transaction '{transaction.Id}' has no documents. Returning stub record.");
						outputList.Add(new GetTransactionResultOutput(transaction.Id, document.Id, null, null));
						continue;
					}

					foreach (var exportFile in document.ResultFiles)
					{
						using var file = api.CallAsync(client => client.ApiPublicapiV1TransactionsFilesDownloadAsync(transaction.Id, exportFile.FileId, cts.Token)).AsSync();
						var processingResultDir = Path.Combine(input.OutputPath, transaction.Id.ToString(), document.Id.ToString());
						Directory.CreateDirectory(processingResultDir);
						var exportFilePath = CombineWithinDirectory(processingResultDir, exportFile.FileName);
						// CreateNew throws if the file already exists, so a repeat run into the
						// same output path fails instead of overwriting.
						using (var fs = new FileStream(exportFilePath, FileMode.CreateNew))
						{
							file.Stream.CopyTo(fs);
							VantageLogger.Log($"Document '{document.Id}' from transaction '{transaction.Id}' has full results. Returning full record.");
							outputList.Add(new GetTransactionResultOutput(transaction.Id, document.Id, exportFilePath, exportFile.Type.ToString()));
						}
					}
				}

				return outputList;
			}
		}

		/// <summary>
		/// Rejects names that leave the directory: for directory C:\out\t\d, the name "..\x.pdf"
		/// resolves to C:\out\t\x.pdf, which lacks the prefix C:\out\t\d\, so the method throws.
		/// </summary>
		private static string CombineWithinDirectory(string directory, string fileName)
		{
			// The appended separator stops a sibling directory such as C:\out\t\d2 from passing
			// the prefix test.
			var fullDirectory = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			var fullPath = Path.GetFullPath(Path.Combine(fullDirectory, fileName));
			if (!fullPath.StartsWith(fullDirectory, StringComparison.OrdinalIgnoreCase))
			{
				throw new InvalidDataException($"Result file name '{fileName}' points outside of the output directory.");
			}

			// Returns the plain combination of directory and name, not the normalized full path.
			return Path.Combine(directory, fileName);
		}
	}
}
