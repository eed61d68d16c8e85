/*
 * Pairs a page identifier with a rectangle on that page as a JSON value, and treats two instances
 * as equal only when both the page and the rectangle match.
 */
using System;
using Torlatix.Integration.JsonExport.Contract.PublicExtractedData.Primitives;
using Newtonsoft.Json;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData.JSON.Models
{
    public struct ImageRange : IEquatable<ImageRange>
    {
        /// <summary>
        /// Deserialization fails if this property is absent, and its JSON form is handled by
        /// PageConverter.
        /// </summary>
        [JsonRequired]
		[JsonConverter(typeof(PageConverter))]
		public OID Page { get; set; }

		[JsonRequired]
		public Rect Rect { get; set; }

	    public bool Equals(ImageRange other) => Page == other.Page && Rect == other.Rect;

	    public override bool Equals(object obj)
	    {
		    if (obj is ImageRange r)
			    return Equals(r);
		    return false;
	    }

	    /// <summary>
	    /// Hashes the same two fields that Equals compares, so equal values hash alike.
	    /// </summary>
	    public override int GetHashCode() => HashCode.Combine(Page, Rect);

	    public static bool operator == (ImageRange o1, ImageRange o2) => o1.Equals(o2);
		/// <summary>
		/// Defined as the negation of ==, so both operators always agree.
		/// </summary>
		public static bool operator != (ImageRange o1, ImageRange o2) => !(o1 == o2);
    }
}
