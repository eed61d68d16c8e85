/*
 * Reads installer settings from the bootstrapper command's arguments, which are captured once when
 * the object is built, and copies them into the model. Each extractor scans the arguments in order
 * for the first one that starts with its prefix, compared case-insensitively. It returns the text
 * after the prefix, converted to the wanted type, or the default when no argument matches. String
 * options use the prefix "name=", while integer and boolean options use "/name=".
 */
using System;
using Torlatix.Vantage.Setup.UI;

namespace Torlatix.Vantage.Setup.UI
{
    public class CommandLine
    {
        string[] arguments;

        public CommandLine()
        {
            arguments = App.Current.Command.GetCommandLineArgs();
        }

        internal void ToModel(Model model)
        {
            // When InstallFolder is absent, Location is left as an empty string; for example,
            // InstallFolder=D:\Tools sets it to D:\Tools.
            model.Location = extractStringValue("InstallFolder", String.Empty);
        }

        string extractStringValue(string name, string defaultValue)
        {
            return extractStringValue(name, null, defaultValue);
        }

        string extractStringValue(string name, string[] validValues, string defaultValue)
        {
            var prefix = name + "=";
            for (var i = 0; i < arguments.Length; i++)
            {
                var result = defaultValue;
                if (arguments[i].StartsWith(prefix, StringComparison.CurrentCultureIgnoreCase))
                {
                    // An empty value, as in "InstallFolder=", returns "" rather than the default.
                    result = arguments[i].Substring(prefix.Length);
                    if (validValues != null)
                    {
                        foreach (var v in validValues)
                        {
                            // Allowed values are compared case-sensitively. A value outside the
                            // list aborts with a message naming the option, the allowed values and
                            // the given value.
                            if (result.Equals(v))
                            {
                                return result;
                            }
                        }

                        throw new UserMessageException(string.Format(Resource.Invalid_Cmd_Parameter_Value, name, String.Join(", ", validValues), result), null);
                    }
                    return result;
                }
            }

            return defaultValue;
        }

        int? extractIntValue(string name, int? defaultValue)
        {
            var prefix = "/" + name + "=";
            for (var i = 0; i < arguments.Length; i++)
            {
                if (arguments[i].StartsWith(prefix, StringComparison.CurrentCultureIgnoreCase))
                {
                    var result = 0;
                    // A non-numeric value does not end the search: later arguments with the same
                    // prefix are still tried before the default is used.
                    if (Int32.TryParse(arguments[i].Substring(prefix.Length), out result))
                    {
                        return result;
                    }
                }
            }

            return defaultValue;
        }

        bool extractBoolValue(string name, bool defaultValue)
        {
            var prefix = "/" + name + "=";
            for (var i = 0; i < arguments.Length; i++)
            {
                if (arguments[i].StartsWith(prefix, StringComparison.CurrentCultureIgnoreCase))
                {
                    var result = defaultValue;

                    var v = arguments[i].Substring(prefix.Length);
                    if (Boolean.TryParse(v, out result))
                    {
                        return result;
                    }
                    // Besides true/false in any case, yes/no in any case and 1/0 are accepted;
                    // anything else throws.
                    if (v.ToLower().Equals("yes") || v.Equals("1"))
                    {
                        return true;
                    }
                    if (v.ToLower().Equals("no") || v.Equals("0"))
                    {
                        return false;
                    }

                    throw new UserMessageException(string.Format(Resource.Invalid_Cmd_Parameter_Value, name, "Yes, No", v), null);
                }
            }

            return defaultValue;
        }
    }
}
