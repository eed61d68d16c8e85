/*
 * Reads settings from the element children of one XML element into a name-to-text map and converts
 * them on request to strings, GUIDs, booleans, absolute HTTP or HTTPS URIs and decoded secure
 * strings. Every typed reader goes through ReadString, and failures collect in a list that Error
 * joins with "; ". The first error sets IsSuccess to false. After that, ReadString returns an
 * empty string for every name and records nothing more, so the order of reads matters and usually
 * only the first problem is reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Torlatix.Dalladex.Vantage.Connector
{
	public sealed class ConfigurationXmlReader
	{
		public bool IsSuccess { get; private set; } = true;

		private readonly Dictionary<string, string> _data;

		private List<string> _errors = new List<string>();

		public ConfigurationXmlReader(XmlElement xmlNode)
		{
			var xmlNodes = xmlNode.ChildNodes;
			// ToDictionary throws on a repeated child element name, so each setting may appear
			// once. Text nodes and comments are skipped.
			_data = Enumerable.Range(0, xmlNodes.Count).Select(i => xmlNodes[i]).Where(x => x.NodeType == XmlNodeType.Element).Select(x => (Key: x.Name, Value: x.InnerText)).ToDictionary(x => x.Key, x => x.Value);
			// An element with no element children counts as a missing configuration, so every
			// later read returns a default value.
			if (!_data.Keys.Any())
			{
				AddError("The configuration is missing!");
			}
		}

		public string Error => string.Join("; ", _errors);

		public void AddError(string value)
		{
			_errors.Add(value);
			IsSuccess = false;
		}

		public Guid ReadGuid(string name)
		{
			var strValue = ReadString(name);
			if (Guid.TryParse(strValue, out var value))
			{
				return value;
			}

			// An empty value means ReadString already recorded the cause or reading had stopped
			// earlier, so no second error is added; for example "abc" adds one error and returns
			// Guid.Empty.
			if (strValue.Length != 0)
			{
				AddError($"The value ('{strValue}') of parameter {name} is invalid, expected it has format of system guid!");
			}

			return Guid.Empty;
		}

		public bool ReadBoolean(string name)
		{
			var strValue = ReadString(name);
			if (bool.TryParse(strValue, out var value))
			{
				return value;
			}

			if (strValue.Length != 0)
			{
				AddError($"The value ('{strValue}') of parameter {name} is invalid, expected it has format of boolean type!");
			}

			return false;
		}

		public string ReadSecureString(string name)
		{
			var decoder = new SecureStringDecoder();
			var encoded = ReadString(name);
			return decoder.Decode(encoded);
		}

		public Uri ReadUri(string name)
		{
			var strValue = ReadString(name);
			if (Uri.TryCreate(strValue, UriKind.Absolute, out var value) && new[] { Uri.UriSchemeHttp, Uri.UriSchemeHttps }.Contains(value.Scheme))
			{
				return value;
			}

			if (strValue.Length != 0)
			{
				AddError($"The value ('{strValue}') of parameter {name} is invalid, expected it has format of URI!");
			}

			return null;
		}

		public string ReadString(string name)
		{
			if (!IsSuccess)
			{
				return string.Empty;
			}

			if (!_data.ContainsKey(name))
			{
				AddError($"Unexpected error: the parameter '{name}' not found in the configuration.");
				return string.Empty;
			}

			var value = _data[name]?.Trim();
			if (!string.IsNullOrEmpty(value))
			{
				return value;
			}

			AddError($"The parameter '{name}' is not specified, please check the configuration.");
			return string.Empty;
		}

		public bool Exists(string name)
		{
			// Unlike ReadString, this records no error, ignores IsSuccess and treats a value
			// holding only whitespace as absent.
			return _data.ContainsKey(name) && !string.IsNullOrWhiteSpace(_data[name]);
		}
	}
}
