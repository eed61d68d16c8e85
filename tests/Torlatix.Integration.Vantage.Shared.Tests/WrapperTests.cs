/*
 * Runs PublicApiWrapper against the fixture server. DoProcess covers the whole create, poll,
 * export and delete run, plus its three failure messages. Other tests use the separate single-step
 * calls, and ExtractionDataConverter over a real result. Tests without a server check
 * FallbackStringEnumConverter on TransactionDto status and the message formats of
 * ApiWrapperException.Wrap. NewWrapper and FailAsync give each test its own wrapper signed in as
 * robot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Torlatix.Integration.JsonExport.Contract.ExtractedDataExport;
using Torlatix.Integration.Vantage.Shared.PublicApi;
using Torlatix.Integration.Vantage.Shared.PublicApi.Contracts;
using Torlatix.Integration.Vantage.Shared.PublicApi.Models;
using VantageServer.Testing;
using Xunit;

namespace Torlatix.Integration.Vantage.Shared.Tests
{
	/// <summary>
	/// PublicApiWrapper against the in-process stand-in, the converter on its result, and the error helpers.
	/// </summary>
	public class WrapperTests : IClassFixture<ServerFixture>
	{
		private readonly ServerFixture _server;

		public WrapperTests(ServerFixture server) => _server = server;

		/// <summary>
		/// The fourth argument is the tenant, left null here; the single-step test passes "north"
		/// in that place.
		/// </summary>
		private PublicApiWrapper NewWrapper() => new PublicApiWrapper(_server.BaseUrl, "robot", "robot-pass", null, false);

		/// <summary>
		/// Runs DoProcess for the invoice skill on the given sample, expects ApiWrapperException
		/// and returns it so its message can be matched; the wrapper is disposed afterwards.
		/// </summary>
		private async Task<ApiWrapperException> FailAsync(string sample, double timeout = 10)
		{
			using var wrapper = NewWrapper();
			return await Assert.ThrowsAsync<ApiWrapperException>(() => wrapper.DoProcess("invoice", ServerFixture.Sample(sample), timeout, 0.01));
		}

		[Fact]
		public async Task DoProcess_ReturnsTheExportAndDeletesTheTransaction()
		{
			using var wrapper = NewWrapper();

			// DoProcess returns the export after it has already deleted the transaction, so
			// reading its state afterwards gives 404.
			var result = await wrapper.DoProcess("invoice", ServerFixture.Sample("invoice.txt"), 10, 0.01);

			Assert.Equal("invoice", result.Transaction.SkillId);
			Assert.Equal("INV-1001", result.Transaction.Documents.Single().ExtractedFields()["InvoiceNumber"]);
			var gone = await Assert.ThrowsAsync<ApiException<ProblemDetails>>(() => wrapper.GetDocumentStateAsync(result.Transaction.Id));
			Assert.Equal(404, gone.StatusCode);
		}

		[Fact]
		public async Task SingleSteps_SendWithParametersPollDownloadDelete()
		{
			using var wrapper = new PublicApiWrapper(_server.BaseUrl, "shared", "shared-pass", "north", false, null, null, null, null);
			var skills = await wrapper.SkillsGetAsync();
			var skill = await wrapper.SkillGetAsync("letter");
			var parameters = new TransactionLaunchMetadataDto
			{
				RegistrationParameters = new[] { new TransactionRegistrationParameter { Key = "batch", Value = "7" } },
				Files = new[] { new TransactionFileMetadataDto { Index = 0, RegistrationParameters = new[] { new TransactionFileRegistrationParameter { Key = "page", Value = "1" } } } }
			};

			// Sends one named file's bytes with the launch parameters and returns the new
			// transaction id.
			var id = await wrapper.SendDocumentAsync("letter", new KeyValuePair<string, byte[]>("letter.txt", File.ReadAllBytes(ServerFixture.Sample("letter.txt"))), parameters);
			var state = await wrapper.GetDocumentStateAsync(id);
			// Re-reads the state without a pause, up to 50 more times, until it is Processed.
			for (var i = 0; i < 50 && state.Status != TransactionStatus.Processed; i++)
				state = await wrapper.GetDocumentStateAsync(id);
			// The JSON result file holds the export; the transaction-level and file-level
			// registration parameters come back on the transaction and its document.
			var json = state.Documents.Single().ResultFiles.Single(f => f.Type == ResultFileType.Json);
			ExtractedDataExportResult export;
			using (var file = await wrapper.DownloadFileAsync(id, json.FileId))
				export = JsonConvert.DeserializeObject<ExtractedDataExportResult>(new StreamReader(file.Stream).ReadToEnd());
			await wrapper.DeleteTransactionAsync(id);

			Assert.Contains(skills, s => s.Id == "invoice");
			Assert.Equal("Subject", skill.Fields.Single().Name);
			Assert.Equal("7", export.Transaction.RegistrationParameters["batch"]);
			Assert.Equal("1", export.Transaction.Documents.Single().RegistrationParameters["page"]);
			await Assert.ThrowsAsync<ApiException<ProblemDetails>>(() => wrapper.GetDocumentStateAsync(id));
		}

		[Fact]
		public async Task Converter_FindsTheSkillsRecordFieldsAndLineItemsInTheResult()
		{
			using var wrapper = NewWrapper();
			var skill = await wrapper.SkillGetAsync("invoice");
			var result = await wrapper.DoProcess("invoice", ServerFixture.Sample("invoice.txt"), 10, 0.01);
			var fields = new List<FieldDefinition>();
			var repeatableFields = new List<FieldDefinition>();
			var records = new Dictionary<string, RecordField>();
			var lineItems = new Dictionary<string, List<Dictionary<string, RecordField>>>();

			// GetPossibleFields splits the skill's fields into plain and repeatable ones.
			// ExtractFieldValues then fills records by field name and lineItems by group name, one
			// dictionary per row keyed "Group::Child".
			ExtractionDataConverter.GetPossibleFields(skill.Fields.ToArray(), fields, repeatableFields);
			ExtractionDataConverter.ExtractFieldValues(fields, repeatableFields, result.Transaction.Documents.Single().ExtractedData, records, lineItems);

			Assert.Equal(new[] { "InvoiceNumber", "Total" }, records.Keys.OrderBy(k => k));
			Assert.Equal("120.50", records["Total"].Value.Value);
			var rows = lineItems["LineItems"];
			Assert.Equal(new[] { "Paper", "Ink" }, rows.Select(r => r["LineItems::Description"].Value.Value));
			Assert.Equal(new[] { "20.50", "100.00" }, rows.Select(r => r["LineItems::Amount"].Value.Value));
		}

		[Fact]
		public async Task DoProcess_ManualReviewNeeded_ThrowsWithTheLink()
		{
			var ex = await FailAsync("partial.txt");

			// partial.txt needs manual review: the message names the 36-character transaction id
			// and a manualreview link on the local server.
			Assert.Matches("^Maximum waiting time for manual validation expired [0-9a-f-]{36}. See transaction results for details: http://127.0.0.1:\\d+/manualreview/", ex.Message);
		}

		[Fact]
		public async Task DoProcess_PastTheTimeout_Throws()
		{
			// A timeout of 0 runs out before any result; the message shows the limit as 00:00:00
			// and then the id.
			var ex = await FailAsync("invoice.txt", 0);

			Assert.Matches("^Maximum time 00:00:00 expired [0-9a-f-]{36}$", ex.Message);
		}

		[Fact]
		public async Task DoProcess_FailedTransaction_IsDeletedFirst()
		{
			var ex = await FailAsync("empty.txt");

			// The message names the error, then the transaction id twice; the two groups must
			// match, and the transaction must really be gone.
			var match = Regex.Match(ex.Message, "^Processing failed with error (.+)\\. Transaction: ([0-9a-f-]{36})\\. Transaction ([0-9a-f-]{36}) has been successfully deleted$");
			Assert.True(match.Success, ex.Message);
			Assert.Contains("empty.txt", match.Groups[1].Value);
			Assert.Equal(match.Groups[2].Value, match.Groups[3].Value);
			using var wrapper = NewWrapper();
			await Assert.ThrowsAsync<ApiException<ProblemDetails>>(() => wrapper.GetDocumentStateAsync(Guid.Parse(match.Groups[2].Value)));
		}

		[Fact]
		public void FallbackStringEnumConverter_ReadsUnknownTextAsUnknownWhereTheEnumHasIt()
		{
			// Unknown text becomes the Unknown member while known text parses normally, also for a
			// nullable enum. An enum without Unknown, such as DayOfWeek, still throws
			// JsonSerializationException.
			var dto = JsonConvert.DeserializeObject<TransactionDto>("{\"status\":\"Archived\"}");

			Assert.Equal(TransactionStatus.Unknown, dto.Status);
			Assert.Equal(TransactionStatus.Failed, JsonConvert.DeserializeObject<TransactionDto>("{\"status\":\"Failed\"}").Status);
			Assert.Equal(TransactionStatus.Unknown, JsonConvert.DeserializeObject<TransactionStatus?>("\"Archived\"", new FallbackStringEnumConverter()));
			Assert.Throws<JsonSerializationException>(() => JsonConvert.DeserializeObject<DayOfWeek>("\"Someday\"", new FallbackStringEnumConverter()));
		}

		[Fact]
		public void Wrap_MapsWebExceptionResponseAndNestedException()
		{
			// A WebException shows its status as number and name (ConnectFailure is 2), and a
			// response shows its HTTP code and reason. Otherwise Wrap falls back to the inner
			// exception's message as the support code.
			var web = ApiWrapperException.Wrap(new WebException("down", WebExceptionStatus.ConnectFailure));
			var response = ApiWrapperException.Wrap(new InvalidOperationException("bad"), new HttpResponseMessage(HttpStatusCode.NotFound));
			var nested = ApiWrapperException.Wrap(new Exception("outer", new IOException("disk full")));

			Assert.Equal("Service has returned HttpRequestException2 (ConnectFailure)", web.Message);
			Assert.Equal("Service has returned HttpRequestException404 (NotFound)", response.Message);
			Assert.Equal("Service has returned unknown error. Support code: disk full", nested.Message);
		}
	}
}
