/*
 * Exception whose Caption is set at construction from the bundle's WixBundleName variable.
 */
using System;

namespace Torlatix.Vantage.Setup.UI
{
    internal class UserMessageException : Exception
    {
        public UserMessageException(string message, Exception innerException = null)
            : base(message, innerException)
        {
            // The constructor body replaces Caption's initial "" value.
            Caption = App.Current.Engine.StringVariables["WixBundleName"];
        }

        public string Caption { get; set; } = "";
    }
}
