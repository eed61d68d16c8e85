/*
 * Wraps the Vantage public API as actions for Blue Prism, which exchange data with it as
 * DataTables and strings. Configure checks and stores the connection settings. Every other action
 * builds a short-lived Client from those settings and the shared token store, so Configure must
 * run first. StartTransaction resolves a skill, uploads the input files and returns a transaction
 * id. GetTransactionResult polls that id until the transaction ends, then downloads each
 * document's files. Failures are logged to the configured file and rethrown, in some cases wrapped
 * in a clearer exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Torlatix.Integration.JsonExport.Contract.ExtractedDataExport;
using Torlatix.Integration.Vantage.Shared.PublicApi;
using Torlatix.Integration.Vantage.Shared.PublicApi.Contracts;
using Torlatix.Rpa.Vantage.BluePrism.Infrastructure;
using Torlatix.Rpa.Vantage.BluePrism.Models;
using CodeJam;
using CodeJam.Collections;
using CodeJam.IO;
using Newtonsoft.Json;
using Serilog;
using Serilog.Core;

namespace Torlatix.Rpa.Vantage.BluePrism
{
	public class VantageClient : IDisposable
	{
		/// <summary>
		/// The logger reads its minimum level from this switch, so Configure can raise or lower
		/// verbosity after the logger is built.
		/// </summary>
		private readonly LoggingLevelSwitch _logLevelSwitch = new LoggingLevelSwitch(
			initialMinimumLevel: Serilog.Events.LogEventLevel.Information) {
			MinimumLevel = Serilog.Events.LogEventLevel.Information
		};

		public void Configure(string baseUrl, string login, string password, string proxyServerUrl = null,
			string proxyUsername = null, string proxyPassword = null, string logFilePath = null, bool? logTraces = true,
			string version = null, string tenant = null, string clientId = null, string clientSecret = null)
		{
			TryCatch(() => {
				// This is a static member, so every client in the process writes to the path from
				// the latest Configure call.
				LogFileNameEnricher.FilePath = logFilePath;
				// A null or false logTraces both give Information; only true turns on Debug
				// output.
				_logLevelSwitch.MinimumLevel = logTraces == true ? Serilog.Events.LogEventLevel.Debug : Serilog.Events.LogEventLevel.Information;
				_logger.Information("BluePrism Vantage connector version: {AssemblyVersion}", version);

				var proxySettings = !string.IsNullOrEmpty(proxyServerUrl) ? new ProxySettings(proxyServerUrl, proxyUsername, proxyPassword, null) : null;

				bool hasCustomClientId = !string.IsNullOrEmpty(clientId);
				bool hasCustomClientSecret = !string.IsNullOrEmpty(clientSecret);
				// Custom app credentials must come as a pair: giving both or neither is accepted,
				// giving only one throws before any setting changes.
				if (hasCustomClientId != hasCustomClientSecret)
				{
					string missingAppCredentialName = hasCustomClientId
						? nameof(clientSecret)
						: nameof(clientId);
					throw new ArgumentException($"Parameter {missingAppCredentialName} is empty/null. Please specify both clientId and clientSecret to use custom application credentials.");
				}

				var authenticationSettings = hasCustomClientId
					? new AuthenticationSettings(login, password, clientId, clientSecret, "", tenant)
					: new AuthenticationSettings(login, password, "<client-id>", "<client-secret>", "", tenant);

				// When the credentials differ from those of the previous Configure call, the
				// stored token is dropped so it is not reused under the new login.
				if (!authenticationSettings.Equals(_settings?.AuthSettings))
				{
					_tokenStore.UpdateToken(_ => null);
				}

				// Settings are replaced only after validation passes, so a throwing Configure call
				// keeps the previous settings.
				_settings = new PublicApiSettings(baseUrl, proxySettings, authenticationSettings, false);
			});
		}


		/// <summary>
		/// The limits are 5 minutes per API action, 10 minutes of result monitoring and 2 hours
		/// (7200000 ms) to start a transaction.
		/// </summary>
		private const int _defaultMaxApiTimeoutMs = 300000;
		private const int _defaultMaxMonitoringMs = 600000;

		private const string _noOcrTxtWarning = "TXT export was not configured in the TORLATIX Vantage skill settings. Please enable TXT export in the skill that you have selected. (Note: TXT export is only available for OCR or Processing Skills)";

		/// <summary>
		/// Each client keeps the store it was built with, so clients with other credentials never
		/// share a token.
		/// </summary>
		private readonly ITokenStore<string> _tokenStore;
		private readonly Logger _logger;

		private PublicApiSettings _settings;

		/// <summary>
		/// GetSkills leaves out the skill with this id.
		/// </summary>
		public const string ExcludedSkill = "workspace.default.unknown";

		private const int _defaultMaxStartTransactionTimeoutMs = 7200000;

		/// <summary>
		/// With this constructor, each client gets its own in-memory store, so tokens are not
		/// shared between instances.
		/// </summary>
		public VantageClient() : this(new InMemoryTokenStore<string>()) { }

		///<param name="tokenStore">Token store instance. Please use it only if you understand what you are doing.</param>
		public VantageClient(ITokenStore<string> tokenStore)
		{
			_tokenStore = tokenStore;
			// Map routes each event to a file sink chosen by the enricher's path property, with at
			// most one sink open at a time; files roll daily and may be shared with other
			// processes.
			_logger = new LoggerConfiguration()
				.MinimumLevel.ControlledBy(_logLevelSwitch)
				.Enrich.With<LogFileNameEnricher>()
				.WriteTo.Map(LogFileNameEnricher.PropertyName, (logFilePath, wt) =>
					wt.File(logFilePath ?? "",
						restrictedToMinimumLevel: Serilog.Events.LogEventLevel.Verbose,
						outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
						shared: true,
						rollingInterval: RollingInterval.Day),
					sinkMapCountLimit: 1,
					restrictedToMinimumLevel: Serilog.Events.LogEventLevel.Verbose
				)
				.CreateLogger();
		}

		/// <summary>
		/// Disposing the logger flushes and closes the log file.
		/// </summary>
		public void Dispose() { _logger?.Dispose(); }

		private Client CreateApiClient()
		{
			// Without a prior Configure call, every API action fails here, and the wrapper logs
			// and rethrows the error.
			if (_settings == null)
				throw new Exception("VBO is currently not configured with connection settings. Please use 'Configure' action with valid TORLATIX Vantage connection settings.");

			return new Client(_settings, _tokenStore);
		}

		/// <summary>
		/// Any exception is logged and rethrown through ReRaiseError, so callers may get a wrapped
		/// exception instead of the original.
		/// </summary>
		private T TryCatch<T>(Func<T> fn)
		{
			try
			{
				return fn();
			}
			catch (Exception ex)
			{
				throw ReRaiseError(ex);
			}
		}

		private Exception ReRaiseError(Exception ex, string message = null)
		{
			// A 400 response whose body has the invalid-credentials marker becomes an
			// InvalidOperationException that keeps the API error as its inner exception.
			if (ex is ApiException { StatusCode: 400 } apiEx && apiEx.Response.Contains("invalid_username_or_password"))
			{
				ex = new InvalidOperationException("Authorization failed. Please check your credentials. If user has access to multiple tenants, specify Tenant to use.", ex);
			}
			// Any message turns the error into a TimeoutException, whatever its type;
			// GetTransactionResult uses this for cancellations.
			if (message != null)
				ex = new TimeoutException(message, ex);

			_logger.Error($"{ex}");
			return ex;
		}

		private void TryCatch(Action act)
		{
			TryCatch(() => { act(); return true; });
		}

		public void DeleteTransaction(string transactionId)
		{
			// The argument is checked outside TryCatch, so this error is thrown without being
			// logged.
			if (string.IsNullOrEmpty(transactionId))
				throw new ArgumentNullException(nameof(transactionId));

			TryCatch(() => {
				using (var cts = new CancellationTokenSource(_defaultMaxApiTimeoutMs))
				{
					using (var api = CreateApiClient())
					{
						// A transactionId that is not a GUID makes Guid.Parse throw inside
						// TryCatch, so that error is logged.
						api.Call(x => x.ApiPublicapiV1TransactionsDeleteAsync(Guid.Parse(transactionId), cts.Token).AsSync());
					}
				}
			});
		}

		public System.Data.DataTable GetSkills()
		{
			return TryCatch(() => {
				using (var cts = new CancellationTokenSource(_defaultMaxApiTimeoutMs))
				{
					using (var api = CreateApiClient())
					{
						var skills = api.Call(x => x.ApiPublicapiV1SkillsGetAsync(cts.Token).AsSync());
						_logger.Debug("Skills count: {0}", skills.Count);

						var tb = new System.Data.DataTable();
						tb.Clear();
						tb.Columns.Add("Id");
						tb.Columns.Add("Name");
						tb.Columns.Add("Type");

						// For example, the three skills a, b and workspace.default.unknown give a
						// two-row table.
						foreach (var skill in skills.Where(x => x.Id != ExcludedSkill))
						{
							var row = tb.NewRow();
							row["Id"] = skill.Id;
							row["Name"] = skill.Name;
							row["Type"] = skill.Type;
							tb.Rows.Add(row);
						}

						return tb;
					}
				}
			});
		}

		public TransactionProcessingResult GetTransactionResult(string transactionId, TimeSpan delay = default,
			TimeSpan maxMonitoringTimeout = default)
		{
			if (string.IsNullOrEmpty(transactionId))
				throw new ArgumentNullException(nameof(transactionId));

			// A zero or unset timeout falls back to 10 minutes; the whole polling loop shares this
			// single deadline.
			TimeSpan timeout = maxMonitoringTimeout != default
				? maxMonitoringTimeout
				: TimeSpan.FromMilliseconds(_defaultMaxMonitoringMs);

			try
			{
				// The delay defaults to one second between polls.
				delay = delay == default ? TimeSpan.FromSeconds(1) : delay;

				using (var cts = new CancellationTokenSource(timeout))
				{
					using (var api = CreateApiClient())
					{
						var result = new TransactionProcessingResult();
						while (true)
						{
							cts.Token.ThrowIfCancellationRequested();

							// Each poll waits first, so the earliest status request comes one
							// delay after the call.
							Thread.Sleep(delay);
							var tr = api.Call(x => x.ApiPublicapiV1TransactionsGetAsync(Guid.Parse(transactionId), cts.Token).AsSync());
							// A null response is ignored and the loop polls again.
							if (tr is not null)
							{
								if (!string.IsNullOrEmpty(tr.Error))
								{
									throw new InvalidOperationException($"Transaction returned an error: {tr.Error}");
								}

								_logger.Debug("Transaction status: {0}", tr.Status);

								switch (tr.Status)
								{
									case TransactionStatus.New:
										continue;
									case TransactionStatus.Processing:
									{
										// A manual review link ends monitoring early: the result
										// has only the link, with no document results.
										if (!string.IsNullOrEmpty(tr.ManualReviewLink))
										{
											result.ManualReviewLink = tr.ManualReviewLink;
											return result;
										}

										continue;
									}
									// This break leaves only the switch, so processing falls
									// through to collecting each document's data.
									case TransactionStatus.Processed:
										break;
									case TransactionStatus.Failed:
										throw new InvalidOperationException("Transaction status is failed");
									case TransactionStatus.Canceled:
										throw new InvalidOperationException("Transaction status is cancelled");
									default:
										throw new InvalidOperationException($"Unknown status {tr.Status}");
								}

								// get data
								var docs = new List<DocumentProcessingResult>();
								foreach (var document in tr.Documents)
								{
									var (edString, fullText, resultFiles) = GetFiles(api, tr, document);
									var (className, isClassificationConfident, classifications) = GetClassificationResults(document);
									// Fields are filled only when a JSON result file exists;
									// otherwise they stay null.
									var fields = edString != null ? GetFields(JsonConvert.DeserializeObject<ExtractedDataExportResult>(edString)) : null;
									docs.Add(new DocumentProcessingResult {
										Id = document.Id.ToString(),
										ExtractedData = edString,
										DocumentFullText = fullText,
										ResultFiles = resultFiles,
										ClassName = className,
										IsClassificationConfident = isClassificationConfident,
										ClassificationResults = classifications,
										Fields = fields
									});
								}

								result.DocumentProcessingResults = docs.ToDataTable();
								return result;
							}
						}
					}
				}
			}
			catch (OperationCanceledException ex)
			{
				throw ReRaiseError(ex, $"Timeout {timeout} seconds has been expires. Please try to increase maxMonitoringTimeout " +
				                       $"parameter value in the GetTransactionResult action. Details: {ex}");
			}
			catch (Exception ex)
			{
				throw ReRaiseError(ex);
			}
		}

		/// <summary>
		/// Reads the first JSON and first text result files as strings, then downloads every result
		/// file as bytes, so those two files are downloaded twice. These downloads are not given
		/// the monitoring cancellation token.
		/// </summary>
		private (string edString, string fullText, ResultFile[]) GetFiles(Client client,
			TransactionDto tr, ExtractedDocumentDto doc)
		{
			//JSON
			string edFileId = doc.ResultFiles
				.FirstOrDefault(rf => rf.Type == ResultFileType.Json)?.FileId;

			using var edStream =
				edFileId == null
					? null
					: client.Call(
						api => api.ApiPublicapiV1TransactionsFilesDownloadAsync(tr.Id, edFileId))
						.AsSync();

			//TXT
			string ocrTextFileId = doc.ResultFiles
				.FirstOrDefault(rf => rf.Type == ResultFileType.Text)?.FileId;

			using var ocrTextStream =
				ocrTextFileId == null
					? null
					: client.Call(
						api => api.ApiPublicapiV1TransactionsFilesDownloadAsync(tr.Id,
							ocrTextFileId))
						.AsSync();

			// A missing text file only logs a warning; the full text stays null.
			if (ocrTextStream == null)
			{
				_logger.Warning(_noOcrTxtWarning);
			}

			// ToArray runs the per-file downloads here, while the two streams opened above are
			// still open; they are disposed when the method returns.
			return (edStream?.Stream?.ReadAsString(), ocrTextStream?.Stream?.ReadAsString(), doc.ResultFiles.Select(f => new ResultFile {
				Name = f.FileName,
				Content = client.Call(api => {
					using var s = api.ApiPublicapiV1TransactionsFilesDownloadAsync(tr.Id, f.FileId)
						.AsSync();

					return s.Stream.ReadAsByteArray();
				})
			}).ToArray());
		}

		private (string className, bool isClassificationConfident, ClassificationResult[] classificationResults) GetClassificationResults(
			ExtractedDocumentDto document)
		{
			var classification = document.Classification;
			// An unclassified document yields a null class name, false confidence and a null
			// array.
			return classification == null
				? (null, default, null)
				: (classification.ResultClass.Name, classification.IsResultClassConfident,
					classification.ClassConfidences.Select(c => new ClassificationResult {
						ClassName = c.ClassName,
						Confidence = c.Confidence
					}).ToArray());
		}

		private Field[] GetFields(ExtractedDataExportResult extractedData)
		{
			// Only the export's first document is read; a null at any step gives an empty field
			// array.
			var fieldDict =
				(extractedData?.Transaction?.Documents?.FirstOrDefault()?.ExtractedFields())
				?? new Dictionary<string, object>();

			return fieldDict
				.Select(pair => new Field {
					FieldName = pair.Key,
					Value = pair.Value?.ToString()
				})
				.ToArray();
		}

		public string StartTransaction(string skillId,
			System.Data.DataTable transactionRegistrationParameters,
			System.Data.DataTable inputFiles)
		{
			if (string.IsNullOrEmpty(skillId))
				throw new ArgumentNullException(nameof(skillId));

			return TryCatch(() => {
				using (var cts = new CancellationTokenSource(_defaultMaxStartTransactionTimeoutMs))
				{
					using (var api = CreateApiClient())
					{
						var skills = api.Call(x => x.ApiPublicapiV1SkillsGetAsync(cts.Token).AsSync());

						// The skill is looked up first by name, ignoring case, and by id only when
						// no name matches.
						var targetSkill = skills.FirstOrDefault(x => string.Equals(x.Name, skillId, StringComparison.OrdinalIgnoreCase));

						if (targetSkill == null)
						{
							_logger.Debug("Not found skill with name {0}", skillId);
							targetSkill = skills.FirstOrDefault(x => string.Equals(x.Id, skillId, StringComparison.OrdinalIgnoreCase));
							if (targetSkill == null)
							{
								throw new InvalidOperationException("Skill with specified skill Id or skill name not found or not published");
							}
						}

						// A null table yields null registrationParameters, which the ?. in the metadata below allows
						// for.
						var registrationParameters = transactionRegistrationParameters.ToDto<RegistrationParameter>()?.ToList();
						var files = inputFiles.ToDto<InputFile>()?.ToList();
						// This also catches a null table, since ToDto then gives null.
						if (files.IsNullOrEmpty())
						{
							throw new ArgumentException("Input files collection is missing/empty.", nameof(inputFiles));
						}

						var transactionMetadata = new TransactionLaunchMetadataDto {
							RegistrationParameters = registrationParameters?.Select(r => r.ToTransactionParameter()).ToList(),
							Files = files.Select(f => new TransactionFileMetadataDto {
								Index = f.Index,
								RegistrationParameters = f.FileRegistrationParameters?.Select(r => r.ToFileParameter()).ToList()
							}).ToList()
						};

						// All input files are opened before the upload, and only their file names
						// are sent with the streams.
						var streams = files.Select(f => new FileStream(f.FilePath, FileMode.Open, FileAccess.Read))
							.ToDisposableList();
						try
						{
							var transactionId = api.Call(x =>
								x.ApiPublicapiV1TransactionsLaunchAsync(
									targetSkill.Id,
									transactionMetadata,
									streams.Select(f =>
										new FileParameter(f, Path.GetFileName(f.Name))
									),
									cts.Token
								).AsSync()
							).TransactionId;
							return transactionId.ToString();
						}
						finally
						{
							// The file handles are released whether the launch succeeds or throws.
							streams?.Dispose();
						}
					}
				}
			});
		}
	}
}
