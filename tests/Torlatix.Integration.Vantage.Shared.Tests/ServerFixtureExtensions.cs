/*
 * Builds a Client for the tests, by default as user robot against the fixture's BaseUrl. Each
 * client gets a fresh InMemoryTokenStore unless a store is passed in to share tokens across
 * clients.
 */
using Torlatix.Integration.Vantage.Shared.PublicApi;
using VantageServer.Testing;

namespace Torlatix.Integration.Vantage.Shared.Tests
{
	internal static class ServerFixtureExtensions
	{
		/// <summary>A Client of the in-process stand-in, signed in as the given user.</summary>
		public static Client NewClient(this ServerFixture server, string user = "robot", string password = "robot-pass", string tenant = null,
			ITokenStore<string> store = null, ProxySettings proxy = null, string baseUrl = null) =>
			new Client(new PublicApiSettings(baseUrl ?? server.BaseUrl, proxy, new AuthenticationSettings(user, password, tenant: tenant)),
				store ?? new InMemoryTokenStore<string>());
	}
}
