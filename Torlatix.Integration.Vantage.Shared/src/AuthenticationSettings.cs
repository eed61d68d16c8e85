/*
 * Holds a fixed set of login values (user, password, client id and secret, scopes, tenant) and
 * compares them by value. Equality and hashing both use all six strings, so instances with
 * identical values can stand in for each other as dictionary keys.
 */
using System;

namespace Torlatix.Integration.Vantage.Shared.PublicApi
{
    public sealed class AuthenticationSettings : IEquatable<AuthenticationSettings>
    {
        /// <summary>
        /// Only user and password are rejected when null; the other four values are stored as
        /// given, so ClientId, ClientSecret, Scopes or Tenant can be null.
        /// </summary>
        public AuthenticationSettings
        (
            string user,
            string password,
            string clientId = "YOUR_CLIENT_ID"
            ,
            string clientSecret = "YOUR_CLIENT_SECRET",
            string scopes = "",
            string tenant = null
        )
        {
            User = user ?? throw new ArgumentNullException(nameof(user));
            Password = password ?? throw new ArgumentNullException(nameof(password));
            ClientId = clientId;
            ClientSecret = clientSecret;
            Scopes = scopes;
            Tenant = tenant;
        }


        public string User { get; }
        public string Password { get; }
        public string ClientId { get; }
        public string ClientSecret { get; }
        public string Scopes { get; }

        public string Tenant { get; } // This might be null, so use this checker (IsNullOrEmpty())

        public bool Equals(AuthenticationSettings other)
        {
            // The static string.Equals compares ordinally and case-sensitively, and two nulls
            // count as equal, so a null Tenant on both sides matches.
            return !ReferenceEquals(other, null) && (ReferenceEquals(this, other) ||
                                                     string.Equals(User, other.User) &&
                                                     string.Equals(Password, other.Password) &&
                                                     string.Equals(ClientId, other.ClientId) &&
                                                     string.Equals(ClientSecret, other.ClientSecret) &&
                                                     string.Equals(Scopes, other.Scopes) &&
                                                     string.Equals(Tenant, other.Tenant));
        }

        public override bool Equals(object obj)
        {
            // Any object that is not an AuthenticationSettings becomes null through the as cast,
            // which the typed Equals treats as unequal.
            return Equals(obj as AuthenticationSettings);
        }

        public override int GetHashCode()
        {
            // Tuple hashing accepts null elements, so null optional fields do not throw here.
            return (User, Password, ClientId, ClientSecret, Scopes, Tenant).GetHashCode();
        }
    }
}
