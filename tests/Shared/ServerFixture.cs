using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace VantageServer.Testing
{
	/// <summary>
	/// Hosts the Vantage stand-in in-process on a free loopback port for the tests of one class; linked into each
	/// test project that needs the service.
	/// </summary>
	public sealed class ServerFixture : IAsyncLifetime
	{
		public WebApplication App { get; private set; }

		public string BaseUrl { get; private set; }

		public async Task InitializeAsync()
		{
			App = await Server.StartAsync("http://127.0.0.1:0");
			BaseUrl = App.Urls.First();
		}

		public async Task DisposeAsync() => await App.DisposeAsync();

		/// <summary>The path of a sample input file of the stand-in.</summary>
		public static string Sample(string name) => Path.Combine(AppContext.BaseDirectory, "samples", name);
	}
}
