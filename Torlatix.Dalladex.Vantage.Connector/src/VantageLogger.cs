/*
 * Appends lines stamped with UTC time to the file named by an environment variable, which is read
 * once when the type is first used. When the variable is unset or empty, Log does nothing.
 */
using System;
using System.IO;
using CodeJam.Strings;

namespace Torlatix.Dalladex.Vantage.Connector
{
	public static class VantageLogger
	{
		private const string envVarName = "VANTAGE_CONNECTOR_LOG_FILEPATH";

		static VantageLogger()
		{
			var envVar = Environment.GetEnvironmentVariable(envVarName);
			Enabled = !envVar.IsNullOrEmpty();
			LogPath = envVar;
		}

		public static string LogPath { get; }

		public static bool Enabled { get; }

		public static void Log(string msg)
		{
			if (Enabled)
			{
				File.AppendAllText(LogPath, string.Format("{0}: {1}", DateTimeOffset.Now.ToUniversalTime(), msg) + Environment.NewLine);
			}
		}
	}
}
