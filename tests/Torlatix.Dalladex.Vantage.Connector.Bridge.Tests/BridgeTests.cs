using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using SRC.Dalladex;
using Torlatix.Dalladex.Vantage.Connector.Tools;
using VantageServer.Testing;
using Xunit;

namespace Torlatix.Dalladex.Vantage.Connector.Bridge.Tests
{
	/// <summary>
	/// Plays the engine: keeps what the bridge hands it.
	/// </summary>
	public sealed class TestEngine : IEngine
	{
		/// <summary>
		/// Kept in arrival order, so the aggregate test can pair each message with one inner
		/// exception.
		/// </summary>
		public List<(int Level, string Message)> Messages { get; } = new List<(int, string)>();

		public List<IReadOnlyDictionary<string, object>> Records { get; } = new List<IReadOnlyDictionary<string, object>>();

		public void OutputMessage(int level, string message) => Messages.Add((level, message));

		public void PushRecord(IReadOnlyDictionary<string, object> record) => Records.Add(record);
	}

	/// <summary>
	/// The second inner exception is itself an AggregateException, so the test expects exactly two
	/// messages, one per leaf exception, and none for either aggregate.
	/// </summary>
	public sealed class AggregateFailingTool : ITool
	{
		public IReadOnlyDictionary<string, ColumnMetaInfo> OutputColumns => new Dictionary<string, ColumnMetaInfo>();

		public IEnumerable<IReadOnlyDictionary<string, object>> ProcessRecord(IReadOnlyDictionary<string, object> input) =>
			throw new AggregateException(new InvalidOperationException("first failure"), new AggregateException(new ArgumentException("second failure")));
	}

	public sealed class DisposableTool : ITool, IDisposable
	{
		/// <summary>
		/// Static, so the test can reach the instances made during Init&lt;DisposableTool&gt;; the
		/// test clears it first because the list outlives each test.
		/// </summary>
		public static readonly List<DisposableTool> Created = new List<DisposableTool>();

		public DisposableTool() => Created.Add(this);

		public bool IsDisposed { get; private set; }

		public IReadOnlyDictionary<string, ColumnMetaInfo> OutputColumns => new Dictionary<string, ColumnMetaInfo>();

		/// <summary>
		/// Echoes the input as its only output record, so the test can read "Key" back from the
		/// engine.
		/// </summary>
		public IEnumerable<IReadOnlyDictionary<string, object>> ProcessRecord(IReadOnlyDictionary<string, object> input) => new[] { input };

		public void Dispose() => IsDisposed = true;
	}

	/// <summary>
	/// The bridge's start as the engine uses it. One class, so the tests that touch the module's state run one after
	/// another.
	/// </summary>
	public class BridgeTests : IClassFixture<ServerFixture>
	{
		private readonly ServerFixture _server;
		private readonly TestEngine _engine = new TestEngine();

		public BridgeTests(ServerFixture server) => _server = server;

		/// <summary>
		/// The extra XML goes inside the Configuration element; for example,
		/// Config("&lt;SkillName&gt;Invoice&lt;/SkillName&gt;") adds a skill name after the
		/// credentials.
		/// </summary>
		private string Config(string extra = "") =>
			$"<Configuration><ServerUrl>{_server.BaseUrl}</ServerUrl><UserName>robot</UserName><UserPassword>robot-pass</UserPassword>{extra}</Configuration>";

		private static Dictionary<string, object> Record(string key, object value) => new Dictionary<string, object> { [key] = value };

		[Fact]
		public void Engine_LoadsModule_RunsTool_AndUnloads()
		{
			// Taken before loading because other tests may already have loaded the module, so only
			// the increase of one is checked.
			var loads = Module1.LoadCount;
			ToolBridge.LoadModule();
			Assert.Equal(loads + 1, Module1.LoadCount);
			// Checked as an absolute value: handler registration is expected to stay at one
			// however many loads came before.
			Assert.Equal(1, Module1.UnloadRegistered);

			var bridge = new ToolBridge(_engine);
			Assert.True(bridge.Init<StartTransactionTool>(Config("<SkillName>Invoice</SkillName>")));
			Assert.True(bridge.PushRecord(Record("Files", "File=" + ServerFixture.Sample("invoice.txt"))));
			bridge.Close();

			Assert.Empty(_engine.Messages);
			var output = Assert.Single(_engine.Records);
			// The record's Error is used as the failure text, so a failed run shows the tool's own
			// error.
			Assert.True((bool)output["IsSuccess"], (string)output["Error"]);
			Assert.True(Guid.TryParse((string)output["TransactionId"], out _));

			// Calls the unload handler directly with a null sender; shutdown should be complete
			// only if no earlier load remains, that is, when loads was 0.
			Module1.OnAppDomainUnload(null, EventArgs.Empty);
			Assert.Equal(loads, Module1.LoadCount);
			Assert.Equal(loads == 0, Module1.IsShutdownComplete());
		}

		[Fact]
		public void ConfigurationError_ArrivesAsEngineError()
		{
			var bridge = new ToolBridge(_engine);

			Assert.False(bridge.Init<StartTransactionTool>(Config()));
			bridge.Close();

			var (level, message) = Assert.Single(_engine.Messages);
			Assert.Equal(3, level);
			Assert.Contains("SkillName", message);
		}

		[Fact]
		public void FailingRecord_ArrivesAsEngineErrors_AndNoRecord()
		{
			var bridge = new ToolBridge(_engine);
			Assert.True(bridge.Init<GetTransactionStatusTool>(Config()));

			Assert.False(bridge.PushRecord(Record("TransactionId", Guid.NewGuid().ToString())));
			bridge.Close();

			Assert.Empty(_engine.Records);
			Assert.NotEmpty(_engine.Messages);
			Assert.All(_engine.Messages, m => Assert.Equal(3, m.Level));
		}

		[Fact]
		public void AggregateException_IsFlattened_OneMessagePerInnerException()
		{
			var bridge = new ToolBridge(_engine);
			Assert.True(bridge.Init<AggregateFailingTool>(""));

			Assert.False(bridge.PushRecord(Record("Any", "value")));
			bridge.Close();

			Assert.Collection(_engine.Messages,
				m => Assert.Equal((3, true), (m.Level, m.Message.StartsWith("System.InvalidOperationException: first failure"))),
				m => Assert.Equal((3, true), (m.Level, m.Message.StartsWith("System.ArgumentException: second failure"))));
		}

		[Fact]
		public void ReplacingHeldTool_DisposesOldOne()
		{
			DisposableTool.Created.Clear();
			var bridge = new ToolBridge(_engine);

			Assert.True(bridge.Init<DisposableTool>(""));
			Assert.True(bridge.Init<DisposableTool>(""));
			Assert.True(bridge.PushRecord(Record("Key", "value")));
			bridge.Close();

			// Order follows construction: the replaced first tool is disposed, while the second,
			// still held at Close, is not.
			Assert.Equal(new[] { true, false }, DisposableTool.Created.Select(t => t.IsDisposed));
			Assert.Equal("value", Assert.Single(_engine.Records)["Key"]);
		}

		[Fact]
		public void FailingLoadStage_RaisesModuleLoadException_AndRollsBackLoadCount()
		{
			var loads = Module1.LoadCount;
			// The field is static, so its value is saved here and restored in finally; left at
			// initializing, it would make later loads fail.
			var state = Module1.__scrt_current_native_startup_state;
			Module1.__scrt_current_native_startup_state = __scrt_native_startup_state.initializing;
			try
			{
				// Forcing the initializing state should make the load throw, with an
				// InvalidOperationException inside and LoadCount back at its starting value.
				var ex = Assert.Throws<CrtImplementationDetails.ModuleLoadException>(ToolBridge.LoadModule);

				Assert.Equal("The C++ module failed to load during native initialization.\n", ex.Message);
				Assert.IsType<InvalidOperationException>(ex.InnerException);
				Assert.Equal(loads, Module1.LoadCount);
			}
			finally
			{
				Module1.__scrt_current_native_startup_state = state;
			}
		}
	}
}
