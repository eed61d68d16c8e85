/*
 * Starts a remote transaction for each input record and yields exactly one output record, holding
 * either the new transaction id or an error message. It opens the public API client and a
 * cancellation source whose timer runs from `Configuration.Timeout`, and that one token covers the
 * skill lookup and the launch call. The files come from a directory or from a files string. The
 * per-file registration metadata is built from that same file array, and the files are then opened
 * recursively so that every stream is still open when the launch call runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Torlatix.Dalladex.Vantage.Connector.Models;
using Torlatix.Integration.Vantage.Shared.PublicApi;
using Torlatix.Integration.Vantage.Shared.PublicApi.Contracts;
using CodeJam;
using CodeJam.Collections;
using CodeJam.Strings;

namespace Torlatix.Dalladex.Vantage.Connector.Tools
{
    /// <summary>
    /// Starts a Vantage transaction.
    /// </summary>
    [VantageTool(skillNameRequired: true)]
    public sealed class StartTransactionTool : ConfigurableVantageTool<StartTransactionInputRecord, StartTransactionOutputRecord>
    {
        /// <summary>
        /// Processes a single record from the configured input stream.
        /// </summary>
        /// <param name="input">Input record.</param>
        protected override IEnumerable<StartTransactionOutputRecord> ProcessTypedRecord(StartTransactionInputRecord input)
        {
            using (var publicApi = CreatePublicApiClient())
            using (var cts = new CancellationTokenSource(Configuration.Timeout))
            {
                // Input is checked before any API call, so a record with neither a directory nor a
                // files string costs no request.
                if (input.DirectoryPath.IsNullOrEmpty() && input.Files.IsNullOrEmpty())
                {
                    yield return NoInputFiles();
                    yield break;
                }

                // The skill list is fetched again for every record that gets this far.
                var skillCollection = publicApi.Call(api => api.ApiPublicapiV1SkillsGetAsync(cts.Token).AsSync());
                // The skill name is matched case-insensitively and the first match wins; with no
                // match the tool emits an error record.
                var targetSkill = skillCollection.FirstOrDefault(x => string.Equals(x.Name, Configuration.SkillName, StringComparison.OrdinalIgnoreCase));
                if (targetSkill == null)
                {
                    yield return new StartTransactionOutputRecord($"Skill '{Configuration.SkillName}' is not found.");
                    yield break;
                }

                // This placeholder is always replaced by one of the two branches below.
                var files = new InputFile[0];
                // When both are supplied, the directory wins and `input.Files` is ignored.
                if (!input.DirectoryPath.IsNullOrEmpty())
                {
                    var directory = input.DirectoryPath;
                    // `Directory.GetFiles` lists only the top level of the directory. Files found
                    // this way carry an empty parameter dictionary.
                    files = Directory.GetFiles(directory).Select(f => new InputFile(new FileInfo(f))).ToArray();
                    VantageLogger.Log($"Input directory {directory} has '{files.Length}' files.");
                }
                else
                {
                    files = new KeyValueFieldParser().ParseFileParams(input.Files).ToArray();
                    VantageLogger.Log($"Files string has '{files.Length}' files specified.");
                }

                // An empty directory or a files string that parses to nothing ends here with the
                // same error record as missing input.
                if (!files.Any())
                {
                    yield return NoInputFiles();
                    yield break;
                }

                // The metadata's `Files` list follows the order of `files`, which is also the
                // order in which streams are added below, so entry N describes stream N.
                var transactionMetadata = ExtractMetaInfo(input.TransactionRegistrationParameters, files);

                // The list starts empty and is filled by the recursion, one stream per level.
                var transactionResult = LaunchTransaction(new List<FileStream>(), files);
                VantageLogger.Log($"Successfully launched transaction '{transactionResult.TransactionId}'.");

                yield return new StartTransactionOutputRecord(transactionResult.TransactionId);

                // Each call opens the first remaining file, appends it, and recurses on the rest.
                // Only the deepest call launches. With 3 files there are 4 nested calls; the 4th
                // sends all 3 open streams, and they are disposed from last to first as the calls
                // unwind.
                CreatedTransactionResult LaunchTransaction(List<FileStream> streams, IEnumerable<InputFile> rest)
                {
                    if (!rest.Any())
                    {
                        // Each uploaded file is named by the last segment of its stream's path.
                        return publicApi.Call(api => api.ApiPublicapiV1TransactionsLaunchAsync(targetSkill.Id, transactionMetadata, streams.Select(f => new FileParameter(f, Path.GetFileName(f.Name))), cts.Token).AsSync());
                    }

                    using (var fileStream = new FileStream(rest.First().FileInfo.FullName, FileMode.Open, FileAccess.Read))
                    {
                        streams.Add(fileStream);
                        return LaunchTransaction(streams, rest.Skip(1));
                    }
                }
            }
        }

        /// <summary>
        /// A null or empty parameter string yields an empty list, not null. Each file's
        /// `FileParams` become that file's registration parameters.
        /// </summary>
        private TransactionLaunchMetadataDto ExtractMetaInfo(string tranRegParams, IEnumerable<InputFile> files) => new TransactionLaunchMetadataDto
        {
            RegistrationParameters = tranRegParams.IsNullOrEmpty()
                ? new List<TransactionRegistrationParameter>()
                : new KeyValueFieldParser().ParseParameterList(tranRegParams).Select(x => new TransactionRegistrationParameter { Key = x.Key, Value = x.Value }).ToList(),
            Files = files.Select(f => new TransactionFileMetadataDto
            {
                RegistrationParameters = f.FileParams.Select(r => new TransactionFileRegistrationParameter
                {
                    Key = r.Key,
                    Value = r.Value
                }).ToList()
            }).ToList()
        };

        private StartTransactionOutputRecord NoInputFiles() => new StartTransactionOutputRecord("Input files collection is missing/empty.");
    }
}
