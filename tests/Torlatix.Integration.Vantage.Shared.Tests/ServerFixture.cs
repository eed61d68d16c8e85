using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Torlatix.Integration.Vantage.Shared.PublicApi;
using Xunit;

namespace Torlatix.Integration.Vantage.Shared.Tests
{
	/// <summary>
	/// Hosts the Vantage stand-in in-process on a free loopback port for the tests of one class.
	/// </summary>
	public sealed class ServerFixture : IAsyncLifetime
	{
		public WebApplication App { get; private set; }

		public string BaseUrl { get; private set; }

		public async Task InitializeAsync()
		{
			App = await VantageServer.Server.StartAsync("http://127.0.0.1:0");
			BaseUrl = App.Urls.First();
		}

		public async Task DisposeAsync() => await App.DisposeAsync();

		public Client NewClient(string user = "robot", string password = "robot-pass", string tenant = null,
			ITokenStore<string> store = null, ProxySettings proxy = null, string baseUrl = null) =>
			new Client(new PublicApiSettings(baseUrl ?? BaseUrl, proxy, new AuthenticationSettings(user, password, tenant: tenant)),
				store ?? new InMemoryTokenStore<string>());

		public static string Sample(string name) => Path.Combine(System.AppContext.BaseDirectory, "samples", name);
	}
}
