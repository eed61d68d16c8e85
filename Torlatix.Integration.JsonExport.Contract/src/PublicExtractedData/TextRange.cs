/*
 * Holds two integer positions that Newtonsoft.Json requires when reading, and compares ranges by
 * value: both Begin and End must match. The hash uses the same two values, so it agrees with
 * equality.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData
{
	/// <summary>Represents text range</summary>
	[DebuggerDisplay("Begin = {Begin}, End = {End}")]
	public struct TextRange : IEquatable<TextRange>
	{
		/// <summary>Begins of the text range</summary>
		[JsonRequired]
		public int Begin { get; set; }
		/// <summary>Ending of the text range</summary>
		[JsonRequired]
		public int End { get; set; }

		public bool Equals(TextRange other) => Begin == other.Begin && End == other.End;
		public override bool Equals(object obj) => obj is TextRange && Equals((TextRange) obj);
		public override int GetHashCode() => HashCode.Combine(Begin, End);

		/// <summary>
		/// A struct operand can never be null, so the operator can go straight to Equals.
		/// </summary>
		public static bool operator ==(TextRange o1, TextRange o2) => o1.Equals(o2);
		public static bool operator !=(TextRange o1, TextRange o2) => !(o1 == o2);
	}
}
