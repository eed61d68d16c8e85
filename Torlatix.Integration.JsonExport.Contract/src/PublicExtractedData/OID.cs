using System;
using System.Diagnostics;
using Torlatix.Integration.JsonExport.Contract.PublicExtractedData.JSON;
using CodeJam;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData
{
	/// <summary>Object identifier within scope of document definition</summary>
	[DebuggerDisplay("{Value}")]
	[Newtonsoft.Json.JsonConverter(typeof(OIDConverter))]
	public readonly struct OID : IEquatable<OID>, IComparable<OID>, IComparable
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		readonly string _value;

		/// <summary>Creates object identifier from string id</summary>
		public OID(string value)
		{
			// Empty is normalized to null, so new OID(""), new OID(null) and OID.Empty are all
			// equal and have Value "".
			_value = value != string.Empty ? value : null;
		}

		/// <summary>Determines whether the specified OID is equal to the current OID</summary>
		public bool Equals(OID other)
			=> StringComparer.Ordinal.Equals(Value, other.Value);
		/// <summary>Determines whether the specified object is equal to the current object</summary>
		public override bool Equals(object obj) => obj is OID && Equals((OID) obj);
		/// <summary>Serves as the hash function for a particular type</summary>
		public override int GetHashCode() => StringComparer.Ordinal.GetHashCode(Value);
		/// <summary>Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.</summary>
		public int CompareTo(OID other)
			=> StringComparer.Ordinal.Compare(Value, other.Value);
		/// <summary>Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.</summary>
		public int CompareTo(object obj) => obj is OID value
			? CompareTo(value)
			: throw new ArgumentException("Argument is not an OID", nameof(obj));
		/// <summary>Returns a string that represents the current object.</summary>
		public override string ToString() => Value;

		/// <summary>Gets textual value of the object id</summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public string Value => _value ?? string.Empty;

		/// <summary>Gets empty instance of <see cref="OID"/></summary>
		public static OID Empty => default(OID);
		/// <summary>Creates New <see cref="OID"/></summary>
		public static OID NewOID() => new OID(Guid.NewGuid().ToString());

		/// <summary>Converts the value of a specified <see cref="OID"/> to its equivalent string representation.</summary>
		public static explicit operator string(OID oid) => oid.Value;
		/// <summary>Converts the value of a specified <see cref="string"/> to its equivalent <see cref="OID"/> representation.</summary>
		public static explicit operator OID(string value) => new OID(value);

		public static bool operator ==(OID oid1, OID oid2) => oid1.Equals(oid2);
		public static bool operator !=(OID oid1, OID oid2) => !(oid1 == oid2);
	}
}
