/*
 * Base for tools that call the public API. Configuration must be set before CreatePublicApiClient
 * is called, or it throws InvalidOperationException. Each call builds a new Client with its own
 * in-memory token store from the configured credentials, tenant and server URL, adding proxy
 * settings only when EnableProxy is true; the caller owns and disposes the client.
 */
using System;
using Torlatix.Dalladex.Vantage.Connector.Models;
using Torlatix.Integration.Vantage.Shared.PublicApi;

namespace Torlatix.Dalladex.Vantage.Connector.Tools
{
	public abstract class ConfigurableVantageTool<TInput, TOutput> : VantageTool<TInput, TOutput>, IConfigurable
		where TInput : new()
		where TOutput : OutputRecordBase
	{
		public VantageToolConfiguration Configuration { get; set; }

		protected Client CreatePublicApiClient()
		{
			if (Configuration == null)
			{
				throw new InvalidOperationException(GetType().FullName + " is not configured.");
			}

			var authSettings = new AuthenticationSettings(
				Configuration.UserName,
				Configuration.UserPassword,
				clientId: "<client-id>",
				clientSecret: "<client-secret>",
				tenant: Configuration.Tenant
			);

			var proxySettings = Configuration.EnableProxy
				? new ProxySettings(Configuration.ProxyServer?.ToString(), Configuration.ProxyUserName, Configuration.ProxyPassword)
				: null;

			var settings = new PublicApiSettings(Configuration.ServerUrl.ToString(), proxySettings, authSettings, ignoreSslErrors: false);
			return new Client(settings, new InMemoryTokenStore<string>());
		}
	}
}
