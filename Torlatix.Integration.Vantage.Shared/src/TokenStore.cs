using System;

namespace Torlatix.Integration.Vantage.Shared.PublicApi
{
    /// <summary>
    /// Holds the access token that the clients share; a null token means "sign in first".
    /// </summary>
    public interface ITokenStore<T>
    {
        T Token { get; }

        /// <summary>
        /// Replaces the token with what update returns for the current one.
        /// </summary>
        void UpdateToken(Func<T, T> update);
    }

    /// <summary>
    /// Thread-safe: one store may be shared by every client of a process.
    /// </summary>
    public sealed class InMemoryTokenStore<T> : ITokenStore<T>
    {
        private readonly object _lock = new object();
        private T _token;

        public T Token
        {
            get
            {
                lock (_lock)
                    return _token;
            }
        }

        public void UpdateToken(Func<T, T> update)
        {
            if (update == null) throw new ArgumentNullException(nameof(update));
            lock (_lock)
                _token = update(_token);
        }
    }
}
