/*
 * Checks the failure paths of the connector tools. A configuration XML with a missing, blank or
 * malformed setting must give a null tool and a message in err. The key-value parser must attach
 * parameters to the file named before them. The result path helper must reject names that leave
 * the output directory. Bad input must come back as one record with IsSuccess false and an Error
 * text. Tests that reach the server share one ServerFixture through xunit's class fixture, so its
 * BaseUrl stays the same for the whole class.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Torlatix.Dalladex.Vantage.Connector.Tools;
using VantageServer.Testing;
using Xunit;

namespace Torlatix.Dalladex.Vantage.Connector.Tests
{
	/// <summary>
	/// The rules and error paths the tools rest on: configuration errors, file and parameter
	/// grouping, the result path check and the error records of the tools.
	/// </summary>
	public class RuleTests : IClassFixture<ServerFixture>
	{
		private readonly ServerFixture _server;

		public RuleTests(ServerFixture server) => _server = server;

		/// <summary>
		/// Kept as const so it can be joined into the InlineData strings below, since attribute
		/// arguments must be compile-time constants.
		/// </summary>
		private const string Url = "<ServerUrl>http://127.0.0.1:5080</ServerUrl>";

		private const string Credentials = "<UserName>robot</UserName><UserPassword>robot-pass</UserPassword>";

		/// <summary>
		/// Each case leaves out or spoils one setting. A missing element reads as "not found",
		/// while a blank UserPassword reads as "not specified". EnableProxy set to true with
		/// neither ProxyServer nor UseSystemProxy fails. A Timeout that is no time span is matched
		/// only by the exception type name at the start of err.
		/// </summary>
		[Theory]
		[InlineData(Url + "<UserPassword>robot-pass</UserPassword><SkillName>Invoice</SkillName>", "Unexpected error: the parameter 'UserName' not found in the configuration.")]
		[InlineData(Url + "<UserName>robot</UserName><UserPassword> </UserPassword><SkillName>Invoice</SkillName>", "The parameter 'UserPassword' is not specified, please check the configuration.")]
		[InlineData("<ServerUrl>ftp://127.0.0.1</ServerUrl>" + Credentials + "<SkillName>Invoice</SkillName>", "The value ('ftp://127.0.0.1') of parameter ServerUrl is invalid, expected it has format of URI!")]
		[InlineData(Url + Credentials + "<SkillName>Invoice</SkillName><EnableProxy>yes</EnableProxy>", "The value ('yes') of parameter EnableProxy is invalid, expected it has format of boolean type!")]
		[InlineData(Url + Credentials + "<SkillName>Invoice</SkillName><EnableProxy>true</EnableProxy>", "ProxyServer is required.")]
		[InlineData(Url + Credentials, "Unexpected error: the parameter 'SkillName' not found in the configuration.")]
		[InlineData(Url + Credentials + "<SkillName>Invoice</SkillName><Timeout>soon</Timeout>", "System.FormatException")]
		public void Configuration_ErrorComesBackInErr(string settings, string expected)
		{
			// The factory reports a failed build through the out parameter and a null result
			// instead of throwing.
			var tool = VantageToolFactory.FromConfigurationXml<StartTransactionTool>($"<Configuration>{settings}</Configuration>", out var err);

			Assert.Null(tool);
			// StartsWith lets err carry more text after the expected part, such as exception
			// details.
			Assert.StartsWith(expected, err);
		}

		[Fact]
		public void Configuration_SkillNameOnlyWhereTheAttributeRequiresIt()
		{
			// UseSystemProxy set to true lets EnableProxy pass without a ProxyServer, so SkillName
			// is the only setting absent here.
			var xml = $"<Configuration>{Url}{Credentials}<EnableProxy>true</EnableProxy><UseSystemProxy>true</UseSystemProxy></Configuration>";

			// A null tool would also make this assert pass, so the null err on the next line is
			// what proves the status tool was built.
			Assert.Null(VantageToolFactory.FromConfigurationXml<GetTransactionStatusTool>(xml, out var err)?.Configuration.SkillName);
			Assert.Null(err);
			Assert.NotNull(VantageToolFactory.FromConfigurationXml<GetTransactionResultTool>(xml, out _));
			// Only the start tool needs SkillName, so the same XML that builds the other two fails
			// here.
			Assert.Null(VantageToolFactory.FromConfigurationXml<StartTransactionTool>(xml, out _));
		}

		[Fact]
		public void KeyValueFieldParser_GroupsParametersUnderTheFileBeforeThem()
		{
			var parser = new KeyValueFieldParser();

			// "x=1" comes before any File key and is dropped. "k=v" and "n=2" follow a.png and
			// belong to it. The lowercase "file" key still starts a new entry, b.png, which has
			// nothing after it.
			var files = parser.ParseFileParams("x=1;File=a.png;k=v;n=2;file=b.png").ToList();

			Assert.Equal(new[] { "a.png", "b.png" }, files.Select(f => f.FileInfo.Name));
			Assert.Equal(new Dictionary<string, string> { { "k", "v" }, { "n", "2" } }, files[0].FileParams);
			Assert.Empty(files[1].FileParams);
			// Without any File key no entries come back, so the parameters are lost.
			Assert.Empty(parser.ParseFileParams("k=v;n=2"));
			// Spaces around names and values are trimmed, a bare name gets an empty value, and
			// only the first '=' splits, so "c=d=e" keeps "d=e" as its value.
			Assert.Equal(new[] { ("a", "1"), ("b", ""), ("c", "d=e") }, parser.ParseParameterList("a = 1;b;c=d=e"));
		}

		[Theory]
		[InlineData("../x.json")]
		[InlineData("../out2/x.json")]
		public void GetTransactionResult_RefusesResultFileNamesOutsideTheOutputDirectory(string fileName)
		{
			// The helper is private and static, so it is reached by reflection. If it is renamed,
			// GetMethod returns null and the test fails with a null reference.
			var combine = typeof(GetTransactionResultTool).GetMethod("CombineWithinDirectory", BindingFlags.NonPublic | BindingFlags.Static);
			var directory = Path.Combine(Path.GetTempPath(), "out");

			Assert.Equal(Path.Combine(directory, "x.json"), combine.Invoke(null, new object[] { directory, "x.json" }));
			// Reflection wraps the thrown exception in TargetInvocationException, so the real type
			// is checked on InnerException. The "../out2" case shows that a sibling whose name
			// only extends "out" is refused as well.
			var ex = Assert.Throws<TargetInvocationException>(() => combine.Invoke(null, new object[] { directory, fileName }));
			Assert.IsType<InvalidDataException>(ex.InnerException);
		}

		/// <summary>
		/// No directory and no Files, Files with parameters but no File key, and an empty existing
		/// directory must all give the same single error record.
		/// </summary>
		[Theory]
		[InlineData(false, null)]
		[InlineData(false, "k=v;n=2")]
		[InlineData(true, null)]
		public void StartTransaction_NoInputFilesGivesErrorRecord(bool emptyDirectory, string files)
		{
			var tool = TestData.Tool<StartTransactionTool>(TestData.Config(_server.BaseUrl));

			var row = Assert.Single(tool.Run(("DirectoryPath", emptyDirectory ? ToolJobTests.NewDirectory() : null), ("Files", files)));

			Assert.Equal((false, "Input files collection is missing/empty."), (row["IsSuccess"], row["Error"]));
		}

		[Fact]
		public void StartTransaction_UnknownSkillGivesErrorRecord()
		{
			var tool = TestData.Tool<StartTransactionTool>(TestData.Config(_server.BaseUrl, "<SkillName>NoSuch</SkillName>"));

			// One real file gets past the input checks, so the error must come from the skill
			// lookup on the server.
			var row = Assert.Single(tool.Run(("Files", "File=" + ServerFixture.Sample("invoice.txt"))));

			Assert.Equal((false, "Skill 'NoSuch' is not found."), (row["IsSuccess"], row["Error"]));
		}

		[Fact]
		public void StartTransaction_DirectoryComesBeforeFiles()
		{
			var directory = ToolJobTests.NewDirectory();
			File.Copy(ServerFixture.Sample("invoice.txt"), Path.Combine(directory, "invoice.txt"));
			var tool = TestData.Tool<StartTransactionTool>(TestData.Config(_server.BaseUrl));

			// The Files entry names a file that does not exist. Success is expected because
			// DirectoryPath, when given, is taken before Files.
			var row = Assert.Single(tool.Run(("DirectoryPath", directory), ("Files", "File=" + Path.Combine(directory, "missing.txt"))));

			// The tool's Error text is the assert message, so a failure shows why the run failed.
			Assert.True((bool)row["IsSuccess"], (string)row["Error"]);
		}

		/// <summary>
		/// Text that is not JSON fails on the first read. Valid JSON whose Transaction is a number
		/// fails when turned into the export type. Both must give a record, not an exception.
		/// </summary>
		[Theory]
		[InlineData("not json", "Invalid input file.")]
		[InlineData("{\"Transaction\": 5}", "Failed to deserialize extracted data json.")]
		public void ParseFields_GivesErrorRecordForFileThatIsNoExport(string content, string expected)
		{
			var path = Path.Combine(ToolJobTests.NewDirectory(), "export.json");
			File.WriteAllText(path, content);

			var row = Assert.Single(new ParseFieldsTool().Run(("FilePath", path)));

			Assert.False((bool)row["IsSuccess"]);
			Assert.StartsWith(expected, (string)row["Error"]);
		}
	}
}
