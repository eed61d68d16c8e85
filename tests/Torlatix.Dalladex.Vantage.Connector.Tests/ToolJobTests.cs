/*
 * Runs each connector tool end to end: build it from configuration XML through TestData.Tool, call
 * ProcessRecord through TestData.Run, and read the returned records, using the server fixture
 * shared by the class. Start, Status and Results chain the tools, because the status and result
 * tools need a TransactionId that only a started transaction gives. The Json file saved by
 * GetTransactionResultTool in turn feeds ParseFieldsTool. Each test writes into its own new
 * directory from NewDirectory, so no test reads another's output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Torlatix.Dalladex.Vantage.Connector.Tools;
using Torlatix.Integration.Vantage.Shared.PublicApi;
using Torlatix.Integration.Vantage.Shared.PublicApi.Contracts;
using VantageServer.Testing;
using Xunit;

namespace Torlatix.Dalladex.Vantage.Connector.Tests
{
	/// <summary>
	/// Each job of the Dalladex tools as the engine runs it: a tool from its configuration XML, then
	/// ProcessRecord on a dictionary, against the Vantage stand-in.
	/// </summary>
	public class ToolJobTests : IClassFixture<ServerFixture>
	{
		private readonly ServerFixture _server;

		public ToolJobTests(ServerFixture server) => _server = server;

		/// <summary>
		/// Fails the test at once with the tool's own error text if the start does not succeed, so
		/// later steps never run with a null id.
		/// </summary>
		private string Start(string sample)
		{
			var row = Assert.Single(TestData.Tool<StartTransactionTool>(TestData.Config(_server.BaseUrl)).Run(("Files", "File=" + ServerFixture.Sample(sample))));
			Assert.True((bool)row["IsSuccess"], (string)row["Error"]);
			return (string)row["TransactionId"];
		}

		/// <summary>
		/// An empty extra part leaves SkillName out of the XML, which the status and result tools
		/// do not need.
		/// </summary>
		private IReadOnlyDictionary<string, object> Status(string transactionId) =>
			Assert.Single(TestData.Tool<GetTransactionStatusTool>(TestData.Config(_server.BaseUrl, "")).Run(("TransactionId", transactionId)));

		/// <summary>
		/// Returns every record, one for each result file, so callers pick the one they want by
		/// FileType.
		/// </summary>
		private List<IReadOnlyDictionary<string, object>> Results(string transactionId, string outputPath) =>
			TestData.Tool<GetTransactionResultTool>(TestData.Config(_server.BaseUrl, "")).Run(("TransactionId", transactionId), ("OutputPath", outputPath));

		[Fact]
		public void ConfigurationXml_GivesConfiguredTool()
		{
			// The password goes in the altrx form made by TestData.Altrx, so the plain text
			// expected below also checks decoding of non-ASCII letters, a space and symbols.
			var xml = TestData.Config("http://127.0.0.1:5080/", "<SkillName>Invoice</SkillName><Tenant>north</Tenant><Timeout>00:05:00</Timeout>" +
				"<EnableProxy>true</EnableProxy><UseSystemProxy>false</UseSystemProxy><ProxyServer>http://127.0.0.1:3128</ProxyServer><ProxyUserName>pu</ProxyUserName><ProxyPassword>pp</ProxyPassword>",
				"shared", TestData.Altrx("pä$s wörd+/=?"));

			var cfg = TestData.Tool<StartTransactionTool>(xml).Configuration;

			// ServerUrl keeps its trailing slash, and "00:05:00" reads as five minutes.
			Assert.Equal(("http://127.0.0.1:5080/", "shared", "pä$s wörd+/=?", "Invoice", "north", TimeSpan.FromMinutes(5)), (cfg.ServerUrl.ToString(), cfg.UserName, cfg.UserPassword, cfg.SkillName, cfg.Tenant, cfg.Timeout));
			Assert.Equal((true, false, "http://127.0.0.1:3128/", "pu", "pp"), (cfg.EnableProxy, cfg.UseSystemProxy, cfg.ProxyServer.ToString(), cfg.ProxyUserName, cfg.ProxyPassword));
		}

		[Fact]
		public void StartTransaction_LaunchesEveryFileWithItsParameters()
		{
			// A user of two tenants signs in with an "altrx" password and names the tenant.
			var xml = TestData.Config(_server.BaseUrl, "<SkillName>invoice</SkillName><Tenant>north</Tenant>", "shared", TestData.Altrx("shared-pass"));

			// The same sample is launched twice. "source=mail" follows only the first File entry,
			// while TransactionRegistrationParameters apply to the whole transaction.
			var row = Assert.Single(TestData.Tool<StartTransactionTool>(xml).Run(
				("Files", $"File={ServerFixture.Sample("invoice.txt")};source=mail;File={ServerFixture.Sample("invoice.txt")}"),
				("TransactionRegistrationParameters", "batch=7;owner=ops")));

			Assert.True((bool)row["IsSuccess"], (string)row["Error"]);
			// Only the Json result files are parsed, and the Transaction part of each is kept.
			var exports = TestData.Tool<GetTransactionResultTool>(xml).Run(("TransactionId", row["TransactionId"]), ("OutputPath", NewDirectory()))
				.Where(r => (string)r["FileType"] == "Json").Select(r => JObject.Parse(File.ReadAllText((string)r["FilePath"]))["Transaction"]).ToList();
			// Every export repeats the transaction parameters as strings, so batch=7 comes back as
			// "7".
			Assert.All(exports, e => Assert.Equal("{\"batch\":\"7\",\"owner\":\"ops\"}", e["RegistrationParameters"].ToString(Formatting.None)));
			// Document parameters stay with their own file in launch order: the first has
			// source=mail and the second has none, written as {}.
			Assert.Equal(new[] { "{\"source\":\"mail\"}", "{}" }, exports.Select(e => e["Documents"][0]["RegistrationParameters"].ToString(Formatting.None)));
		}

		[Fact]
		public void GetTransactionStatus_GivesStatusReviewLinkAndError()
		{
			// partial.txt stays in Processing with a review link, and empty.txt fails on the
			// server.
			var review = Status(Start("partial.txt"));
			var failed = Status(Start("empty.txt"));

			Assert.Equal(("Processing", true), (review["Status"], ((string)review["ManualReviewLink"]).StartsWith(_server.BaseUrl)));
			// A failed transaction is still a successful call: IsSuccess is true, and the failure
			// shows in Status and Error.
			Assert.Equal(("Failed", true), (failed["Status"], (bool)failed["IsSuccess"]));
			Assert.Contains("empty.txt", (string)failed["Error"]);
		}

		[Fact]
		public void GetTransactionResult_SavesEachResultFileUnderTransactionAndDocument()
		{
			var transactionId = Start("invoice.txt");
			var output = NewDirectory();

			var rows = Results(transactionId, output);

			// Sorted so the check does not depend on the order in which the files come back.
			Assert.Equal(new[] { "Json", "Text" }, rows.Select(r => (string)r["FileType"]).OrderBy(t => t));
			foreach (var row in rows)
			{
				Assert.True((bool)row["IsSuccess"]);
				// Each file is saved under OutputPath, then TransactionId, then DocumentId.
				Assert.Equal(Path.Combine(output, transactionId, (string)row["DocumentId"]), Path.GetDirectoryName((string)row["FilePath"]));
				Assert.True(File.Exists((string)row["FilePath"]));
			}
		}

		[Fact]
		public void GetTransactionResult_GivesErrorWhileNotProcessed()
		{
			var transactionId = Start("partial.txt");

			// A transaction still in Processing gives one error record that names its status
			// instead of any files.
			var row = Assert.Single(Results(transactionId, NewDirectory()));

			Assert.False((bool)row["IsSuccess"]);
			Assert.Equal($"Transaction '{transactionId}' status is 'Processing'. Transaction must be processed before getting results.", row["Error"]);
		}

		[Fact]
		public void GetTransactionResult_GivesTransactionRecordWithoutDocuments()
		{
			Guid id;
			// The API client is used directly to start a transaction with no uploaded document,
			// which the start tool cannot make because it needs input files; AsSync blocks until
			// each call ends.
			using (var client = new Client(new PublicApiSettings(_server.BaseUrl, null, new AuthenticationSettings("robot", "robot-pass")), new InMemoryTokenStore<string>()))
			{
				id = client.CallAsync(c => c.ApiPublicapiV1TransactionsPostAsync(new TransactionCreateRequest { SkillId = "invoice" })).AsSync().TransactionId;
				client.CallAsync(c => c.ApiPublicapiV1TransactionsStartAsync(id)).AsSync();
			}

			var row = Assert.Single(Results(id.ToString(), NewDirectory()));

			// Such a transaction still yields one successful record, with DocumentId and FilePath
			// left null.
			Assert.Equal((true, id.ToString(), null, null), ((bool)row["IsSuccess"], row["TransactionId"], row["DocumentId"], row["FilePath"]));
		}

		[Fact]
		public void ParseFields_GivesOneRecordPerField()
		{
			var transactionId = Start("invoice.txt");
			var json = Results(transactionId, NewDirectory()).Single(r => (string)r["FileType"] == "Json");

			var rows = new ParseFieldsTool().Run(("FilePath", json["FilePath"]));

			// Every field record carries the transaction and document ids read from the export.
			Assert.All(rows, r => Assert.Equal((true, transactionId, json["DocumentId"]), ((bool)r["IsSuccess"], r["TransactionId"], r["DocumentId"])));
			var fields = rows.ToDictionary(r => (string)r["Name"], r => r["Value"]);
			Assert.Equal("INV-1001", fields["InvoiceNumber"]);
			// Values come back as text, so the total keeps its "120.50" form.
			Assert.Equal("120.50", fields["Total"]);
		}

		/// <summary>
		/// Each column is written as Name:Type:Size in the tool's own order, since string.Join
		/// keeps that order.
		/// </summary>
		[Theory]
		[InlineData(typeof(StartTransactionTool), "TransactionId:String:255 IsSuccess:Boolean:0 Error:String:0")]
		[InlineData(typeof(GetTransactionStatusTool), "TransactionId:String:256 Status:String:256 ManualReviewLink:String:2048 IsSuccess:Boolean:0 Error:String:0")]
		[InlineData(typeof(GetTransactionResultTool), "TransactionId:String:0 DocumentId:String:0 FilePath:String:0 FileType:String:0 IsSuccess:Boolean:0 Error:String:0")]
		[InlineData(typeof(ParseFieldsTool), "TransactionId:String:0 DocumentId:String:0 Name:String:0 Value:String:0 IsSuccess:Boolean:0 Error:String:0")]
		public void OutputColumns_GiveNameTypeAndSize(Type toolType, string expected)
		{
			// The tool is created with its parameterless constructor, so OutputColumns must be
			// readable with no configuration.
			var columns = ((ITool)Activator.CreateInstance(toolType)).OutputColumns;

			Assert.Equal(expected, string.Join(" ", columns.Select(c => $"{c.Key}:{c.Value.Type.Name}:{c.Value.Size}")));
		}

		[Fact]
		public void VantageLogger_WritesToFileOfVariable()
		{
			// An empty Configuration element makes creation fail, and the failure is written to
			// the log file whose path TestData set when the module loaded.
			VantageToolFactory.FromConfigurationXml<GetTransactionStatusTool>("<Configuration/>", out _);

			Assert.Contains("[GetTransactionStatusTool] Failed to create tool. Error: The configuration is missing!", File.ReadAllText(TestData.LogPath));
		}

		internal static string NewDirectory() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "vantage-tests", Guid.NewGuid().ToString("N"))).FullName;
	}
}
