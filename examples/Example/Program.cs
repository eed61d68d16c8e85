/*
 * Plays a client of the connector: one VantageClient, built through the Loader, is configured,
 * lists its skills, then starts a transaction over the given files, waits for its result and
 * deletes it. All of this runs in Run on that one client, which the using declaration disposes
 * when Run ends, even after an exception. Main turns any exception into its message on standard
 * error and exit code 1. The calls must come in this order, since each later call needs the
 * transaction id that StartTransaction returns.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Torlatix.Rpa.Vantage.BluePrism;

namespace Example
{
	/// <summary>
	/// Plays the BluePrism robot: loads the connector object and calls its actions with strings and DataTables.
	/// Usage: Example [server] [user] [password] [skill] [file]...
	/// </summary>
	internal static class Program
	{
		private static int Main(string[] args)
		{
			try
			{
				return Run(args);
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine(ex.Message);
				return 1;
			}
		}

		private static int Run(string[] args)
		{
			string Arg(int i, string fallback) => args.Length > i ? args[i] : fallback;
			var server = Arg(0, "http://127.0.0.1:5080");
			var user = Arg(1, "robot");
			var password = Arg(2, "robot-pass");
			var skill = Arg(3, "Invoice");
			// With four or fewer arguments one sample file is processed; otherwise every argument
			// from the fifth on is one input file.
			var files = args.Length > 4 ? args.Skip(4).ToArray() : new[] { "stubs/VantageServer/samples/invoice.txt" };
			var logFile = Path.Combine(Path.GetTempPath(), "Example.log");

			using var client = (VantageClient)new Loader().Invoke();
			client.Configure(server, user, password, logFilePath: logFile, version: "Example");

			Console.WriteLine("Skills:");
			foreach (DataRow row in client.GetSkills().Rows)
				Console.WriteLine($"  {row["Id"]}\t{row["Name"]}\t{row["Type"]}");

			var parameters = new DataTable();
			parameters.Columns.Add("Key", typeof(string));
			parameters.Columns.Add("Value", typeof(string));
			parameters.Rows.Add("Source", "Example");

			var inputFiles = new DataTable();
			inputFiles.Columns.Add("FilePath", typeof(string));
			inputFiles.Columns.Add("Index", typeof(int));
			inputFiles.Columns.Add("FileRegistrationParameters", typeof(DataTable));
			for (var i = 0; i < files.Length; i++)
			{
				// Clone copies the Key and Value columns but no rows, so each file's table holds
				// only its own FileName row and not the Source row.
				var fileParameters = parameters.Clone();
				fileParameters.Rows.Add("FileName", Path.GetFileName(files[i]));
				// Index is the file's position in the list, starting at 0, and each row carries
				// its own parameter table in the DataTable column.
				inputFiles.Rows.Add(Path.GetFullPath(files[i]), i, fileParameters);
			}

			var transactionId = client.StartTransaction(skill, parameters, inputFiles);
			Console.WriteLine($"Transaction: {transactionId}");

			var result = client.GetTransactionResult(transactionId, TimeSpan.FromMilliseconds(500), TimeSpan.FromMinutes(2));
			// A non-empty manual review link is printed instead of any document results.
			if (!string.IsNullOrEmpty(result.ManualReviewLink))
				Console.WriteLine($"Manual review: {result.ManualReviewLink}");
			else
				foreach (DataRow doc in result.DocumentProcessingResults.Rows)
				{
					Console.WriteLine($"Document {doc["Id"]}, class: {doc["ClassName"]}");
					// The Fields and ResultFiles cells hold nested tables; a cell holding anything
					// else, such as DBNull, fails the pattern match and is skipped.
					if (doc["Fields"] is DataTable fields)
						foreach (DataRow field in fields.Rows)
							Console.WriteLine($"  {field["FieldName"]} = {field["Value"]}");
					if (doc["ResultFiles"] is DataTable resultFiles)
						foreach (DataRow file in resultFiles.Rows)
							Console.WriteLine($"  result file: {file["Name"]} ({((byte[])file["Content"]).Length} bytes)");
				}

			client.DeleteTransaction(transactionId);
			// The printed name drops the extension from the configured log path and appends the
			// local date as yyyyMMdd, then .log again.
			Console.WriteLine($"Deleted transaction {transactionId}; log: {Path.ChangeExtension(logFile, null)}{DateTime.Now:yyyyMMdd}.log");
			return 0;
		}
	}
}
