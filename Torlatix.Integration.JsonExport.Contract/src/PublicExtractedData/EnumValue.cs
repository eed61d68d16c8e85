/*
 * Pairs an identifier with a display name. Two values are equal only when both the id and the name
 * match, and the hash uses the same two parts.
 */
using System;
#pragma warning disable 282

using System.Diagnostics;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData
{
	[PublicAPI]
	[DebuggerDisplay("Name = {Name}")]
	[JsonObject]
	public struct EnumValue : IEquatable<EnumValue>
	{
		public EnumValue(OID id, string name)
		{
			Id = id;
			Name = name;
		}

		[JsonRequired]
		public OID Id { get; set; }

		[JsonProperty]
		public string Name { get; set; }

		public bool Equals(EnumValue other)
		{
			return Id == other.Id && Name == other.Name;
		}

		/// <summary>
		/// This write-only JSON property means input that supplies the text under Value instead of
		/// Name still sets Name.
		/// </summary>
		[JsonProperty]
		private string Value { set => Name = value; }

		public override bool Equals(object obj)
		{
			if (obj is EnumValue other)
				return Equals(other);
			return false;
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(Id, Name);
		}

		public static bool operator ==(EnumValue o1, EnumValue o2)
		{
			return o1.Equals(o2);
		}

		public static bool operator !=(EnumValue o1, EnumValue o2)
		{
			return !(o1 == o2);
		}
	}
}
