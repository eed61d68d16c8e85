using System;
using System.Diagnostics;
using JetBrains.Annotations;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData
{
	/// <summary>
	/// Where a value was found: its raw text and, by SourceType, a range of the document text or a
	/// region of a page image.
	/// </summary>
	[PublicAPI]
	[DebuggerDisplay("SourceType = {SourceType}, RawValue = {RawValue}")]
	public sealed class Annotation : IEquatable<Annotation>
	{
		public AnnotationSourceType SourceType { get; set; }

		/// <summary>Text as recognized, before any normalization of the value</summary>
		public string RawValue { get; set; }

		public TextRange? TextRange { get; set; }

		public ImageRegion? ImageRegion { get; set; }

		/// <summary>All members are values or immutable, so a member-wise copy is a full copy</summary>
		public Annotation Clone() => (Annotation) MemberwiseClone();

		public bool Equals(Annotation other)
		{
			if (ReferenceEquals(this, other))
				return true;
			if (other is null)
				return false;
			return SourceType == other.SourceType && RawValue == other.RawValue
				&& TextRange == other.TextRange && ImageRegion == other.ImageRegion;
		}

		public override bool Equals(object obj) => obj is Annotation other && Equals(other);
		public override int GetHashCode() => HashCode.Combine(SourceType, RawValue, TextRange, ImageRegion);

		public static bool operator ==(Annotation o1, Annotation o2) => o1 is null ? o2 is null : o1.Equals(o2);
		public static bool operator !=(Annotation o1, Annotation o2) => !(o1 == o2);
	}
}
