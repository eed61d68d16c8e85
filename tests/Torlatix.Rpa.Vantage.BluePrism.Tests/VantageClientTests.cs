/*
 * Tests VantageClient, the object Loader.Invoke returns, as a robot uses it. It is configured with
 * a server address and credentials, then called synchronously with DataTables passing in and out.
 * Files builds the input table in the column layout ToDto<InputFile> expects, and Rows unpacks
 * nested DataTable cells. The tests cover embedded libraries, the log file, client id/secret
 * checks and token handling on reconfigure. They also cover skill lookup, full transactions,
 * manual review, failure, timeout and a wrong password.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Torlatix.Integration.Vantage.Shared.PublicApi;
using Torlatix.Integration.Vantage.Shared.PublicApi.Contracts;
using VantageServer.Testing;
using Xunit;

namespace Torlatix.Rpa.Vantage.BluePrism.Tests
{
	/// <summary>
	/// Each job through the client Loader.Invoke gives, as the robot calls it. The client keeps its log path
	/// in static state, so these tests run in one class, one after another.
	/// </summary>
	public class VantageClientTests : IClassFixture<ServerFixture>
	{
		private readonly ServerFixture _server;

		public VantageClientTests(ServerFixture server) => _server = server;

		/// <summary>
		/// Each call takes a new instance from Loader and configures it as user robot.
		/// </summary>
		private VantageClient Client(string password = "robot-pass")
		{
			var client = (VantageClient)new Loader().Invoke();
			client.Configure(_server.BaseUrl, "robot", password);
			return client;
		}

		/// <summary>
		/// Each sample gives one row: its full path, a DBNull Index and its own copy of the one-row
		/// parameter table. With no samples the result is an empty table that still has all three
		/// columns.
		/// </summary>
		internal static DataTable Files(params string[] samples)
		{
			var table = new DataTable();
			table.Columns.Add("FilePath", typeof(string));
			table.Columns.Add("Index", typeof(int));
			table.Columns.Add("FileRegistrationParameters", typeof(DataTable));
			var parameters = new DataTable();
			parameters.Columns.Add("Key", typeof(string));
			parameters.Columns.Add("Value", typeof(string));
			parameters.Rows.Add("Origin", "test");
			foreach (var sample in samples)
				table.Rows.Add(ServerFixture.Sample(sample), DBNull.Value, parameters.Copy());
			return table;
		}

		/// <summary>
		/// Casts a cell that holds a nested DataTable and returns its rows.
		/// </summary>
		private static DataRow[] Rows(object table) => ((DataTable)table).Rows.Cast<DataRow>().ToArray();

		[Fact]
		public void Invoke_GivesTheClient_AndTheAssemblyCarriesItsLibraries()
		{
			Assert.IsType<VantageClient>(new Loader().Invoke());
			// Each listed library's assembly full name must be among the manifest resource names
			// of Loader's assembly.
			var resources = typeof(Loader).Assembly.GetManifestResourceNames();
			foreach (var type in new[] { typeof(Integration.Vantage.Shared.PublicApi.Client), typeof(Integration.JsonExport.Contract.ExtractedDataExport.ExtractedDataExportResult),
				typeof(CodeJam.Code), typeof(Serilog.Log), typeof(Serilog.FileLoggerConfigurationExtensions), typeof(Serilog.MapLoggerConfigurationExtensions), typeof(Newtonsoft.Json.JsonConvert) })
				Assert.Contains(type.Assembly.FullName, resources);
		}

		[Fact]
		public void Configure_WritesTheLogToLogFilePath()
		{
			// The client is disposed before the log is read, and only the file name prefix is
			// checked because the name may carry more after "vbo".
			var dir = Directory.CreateTempSubdirectory().FullName;
			using (var client = (VantageClient)new Loader().Invoke())
				client.Configure(_server.BaseUrl, "robot", "robot-pass", logFilePath: Path.Combine(dir, "vbo.log"), version: "9.8.7");
			var log = Directory.GetFiles(dir).Single();
			Assert.StartsWith("vbo", Path.GetFileName(log));
			Assert.Contains("BluePrism Vantage connector version: 9.8.7", File.ReadAllText(log));
		}

		[Fact]
		public void Configure_NeedsClientIdAndSecretTogether()
		{
			using var client = (VantageClient)new Loader().Invoke();
			Assert.Contains("clientSecret is empty", Assert.Throws<ArgumentException>(() => client.Configure(_server.BaseUrl, "robot", "robot-pass", clientId: "app")).Message);
			Assert.Contains("clientId is empty", Assert.Throws<ArgumentException>(() => client.Configure(_server.BaseUrl, "robot", "robot-pass", clientSecret: "secret")).Message);
			client.Configure(_server.BaseUrl, "robot", "robot-pass", clientId: "app", clientSecret: "secret");
			// With both id and secret the sign-in works, and the server offers two skills.
			Assert.Equal(2, client.GetSkills().Rows.Count);
		}

		[Fact]
		public void Configure_ClearsTheCachedTokenOnlyWhenTheCredentialsChange()
		{
			var store = new InMemoryTokenStore<string>();
			// Built directly with a store, instead of through Loader, so the cached token can be
			// inspected.
			using var client = new VantageClient(store);
			client.Configure(_server.BaseUrl, "robot", "robot-pass");
			client.GetSkills();
			var token = store.Token;
			Assert.NotNull(token);
			// The same credentials keep the token, while another user and tenant clear it.
			client.Configure(_server.BaseUrl, "robot", "robot-pass");
			Assert.Equal(token, store.Token);
			client.Configure(_server.BaseUrl, "shared", "shared-pass", tenant: "north");
			Assert.Null(store.Token);
		}

		[Fact]
		public void GetSkills_ListsIdNameAndType()
		{
			using var client = Client();
			var skills = client.GetSkills();
			Assert.Equal(new[] { "Id", "Name", "Type" }, skills.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
			// invoice is a Document skill and letter a Classification skill.
			Assert.Equal(new[] { "invoice|Invoice|Document", "letter|Letter|Classification" },
				skills.Rows.Cast<DataRow>().Select(r => $"{r["Id"]}|{r["Name"]}|{r["Type"]}"));
		}

		[Fact]
		public void StartTransaction_GetTransactionResult_DeleteTransaction()
		{
			using var client = Client();
			// The skill is given by name with different case; the returned id must parse as a
			// Guid.
			var id = client.StartTransaction("Invoice", null, Files("invoice.txt"));
			Assert.True(Guid.TryParse(id, out _));

			// The result holds one row per document, with full text, extracted-data JSON, a Fields
			// table and two ResultFiles with non-empty content.
			var result = client.GetTransactionResult(id, TimeSpan.FromMilliseconds(10));
			Assert.Null(result.ManualReviewLink);
			var doc = Rows(result.DocumentProcessingResults).Single();
			Assert.Contains("INV-1001", (string)doc["DocumentFullText"]);
			Assert.Contains("INV-1001", (string)doc["ExtractedData"]);
			var fields = Rows(doc["Fields"]).ToDictionary(r => (string)r["FieldName"], r => r["Value"]);
			Assert.Equal("INV-1001", fields["InvoiceNumber"]);
			Assert.Equal(2, Rows(doc["ResultFiles"]).Length);
			Assert.All(Rows(doc["ResultFiles"]), f => Assert.NotEmpty((byte[])f["Content"]));

			client.DeleteTransaction(id);
			// ThrowsAny also accepts a derived ApiException, and after deletion the read gives
			// 404.
			Assert.Equal(404, Assert.ThrowsAny<ApiException>(() => client.GetTransactionResult(id, TimeSpan.FromMilliseconds(10))).StatusCode);
		}

		[Fact]
		public void StartTransaction_FindsTheSkillByNameOrById()
		{
			using var client = Client();
			// This string is taken as a skill id and yields no fields, while "LETTER" matches the
			// letter skill's name in a different case.
			var byId = client.StartTransaction("workspace.default.unknown", null, Files("invoice.txt"));
			Assert.Empty(Rows(Rows(client.GetTransactionResult(byId, TimeSpan.FromMilliseconds(10)).DocumentProcessingResults).Single()["Fields"]));
			var id = client.StartTransaction("LETTER", null, Files("letter.txt"));
			var doc = Rows(client.GetTransactionResult(id, TimeSpan.FromMilliseconds(10)).DocumentProcessingResults).Single();
			Assert.Equal("Contract", doc["ClassName"]);
			Assert.Contains("Contract", Rows(doc["ClassificationResults"]).Select(r => (string)r["ClassName"]));
		}

		[Fact]
		public void StartTransaction_RejectsAnUnknownSkillAndNoFiles()
		{
			using var client = Client();
			// An unknown skill throws InvalidOperationException, and a table without rows throws
			// ArgumentException.
			Assert.Contains("not found", Assert.Throws<InvalidOperationException>(() => client.StartTransaction("nope", null, Files("invoice.txt"))).Message);
			Assert.Throws<ArgumentException>(() => client.StartTransaction("invoice", null, Files()));
		}

		[Fact]
		public void GetTransactionResult_GivesOnlyTheManualReviewLink()
		{
			using var client = Client();
			// partial.txt needs review: the result carries only a link on this server and no
			// document results.
			var result = client.GetTransactionResult(client.StartTransaction("invoice", null, Files("partial.txt")), TimeSpan.FromMilliseconds(10));
			Assert.StartsWith(_server.BaseUrl, result.ManualReviewLink);
			Assert.Null(result.DocumentProcessingResults);
		}

		[Fact]
		public void GetTransactionResult_FailsForAFailedTransaction()
		{
			using var client = Client();
			var id = client.StartTransaction("invoice", null, Files("empty.txt"));
			var error = Assert.Throws<InvalidOperationException>(() => client.GetTransactionResult(id, TimeSpan.FromMilliseconds(10)));
			Assert.Contains("empty.txt", error.Message);
		}

		[Fact]
		public void GetTransactionResult_FailsWhenTheTimeoutRunsOut()
		{
			using var client = Client();
			var id = client.StartTransaction("invoice", null, Files("invoice.txt"));
			// The transaction outlasts the 300 ms limit, and the message names
			// maxMonitoringTimeout as the value to raise.
			var error = Assert.Throws<TimeoutException>(() => client.GetTransactionResult(id, TimeSpan.FromMilliseconds(300), TimeSpan.FromMilliseconds(50)));
			Assert.Contains("increase maxMonitoringTimeout", error.Message);
		}

		[Fact]
		public void AWrongPassword_IsAnAuthorizationError()
		{
			using var client = Client("wrong");
			using var other = Client();
			// A successful call by a valid client beforehand does not let the wrong-password
			// client through.
			other.GetSkills();
			var error = Assert.Throws<InvalidOperationException>(() => client.GetSkills());
			Assert.StartsWith("Authorization failed", error.Message);
		}
	}
}
