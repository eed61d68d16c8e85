/*
 * Looks up one transaction by its GUID id and returns exactly one record with its id, status,
 * manual review link and error text.
 */
using System.Collections.Generic;
using Torlatix.Dalladex.Vantage.Connector.Models;
using Torlatix.Integration.Vantage.Shared.PublicApi;
using CodeJam;
using System.Threading;

namespace Torlatix.Dalladex.Vantage.Connector.Tools
{
	[VantageTool(isDeployable: false)]
	public class GetTransactionStatusTool : ConfigurableVantageTool<GetTransactionStatusInput, GetTransactionStatusOutput>
	{
		protected override IEnumerable<GetTransactionStatusOutput> ProcessTypedRecord(GetTransactionStatusInput input)
		{
			using (var publicApi = CreatePublicApiClient())
			using (var cts = new CancellationTokenSource(Configuration.Timeout))
			{
				// Validation runs only after the client and the timeout token have been created.
				Code.NotNull(input?.TransactionId, nameof(input.TransactionId));
				VantageLogger.Log($"Getting status of transaction '{input.TransactionId}'...");
				// Guid.Parse throws FormatException for an id that is not a GUID, so that case
				// ends in an exception rather than a record.
				var info = publicApi.CallAsync(client => client.ApiPublicapiV1TransactionsGetAsync(System.Guid.Parse(input.TransactionId), cts.Token)).AsSync();
				var output = new List<GetTransactionStatusOutput>();
				output.Add(new GetTransactionStatusOutput(info.Id.ToString(), info.Status.ToString(), info.ManualReviewLink, info.Error));

				return output;
			}
		}
	}
}
