/*
 * Pairs a page id with a list of rectangles and compares regions by value, page first and then
 * rectangles in order. The Rects setter keeps a read-only copy of a non-empty list and stores null
 * for an empty or null list. The getter maps null back to one shared empty list, so a default
 * region, an empty list and a null list all read as empty and compare equal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Torlatix.Integration.JsonExport.Contract.PublicExtractedData.Primitives;
using Newtonsoft.Json;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData
{
	/// <summary>Represents a potentially discontiguous region of image for a single page</summary>
	public struct ImageRegion : IEquatable<ImageRegion>
	{
		private static readonly IList<Rect> _emptyRects = Array.AsReadOnly(Array.Empty<Rect>());

		[JsonRequired]
		public OID Page { get; set; }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IList<Rect> _rects;
		[JsonRequired]
		public IList<Rect> Rects
		{
			get => _rects ?? _emptyRects;
			set
			{
				if (value != null && value.Count > 0)
				{
					// ToArray takes a snapshot, so later edits to the caller's list do not change
					// this region.
					value = new ReadOnlyCollection<Rect>(value.ToArray());
				}
				else
				{
					value = null;
				}
				_rects = value;
			}
		}

		public bool Equals(ImageRegion other)
		{
			// SequenceEqual depends on order, so the same rectangles in another order are not
			// equal.
			return Page == other.Page && Rects.SequenceEqual(other.Rects);
		}
		public override bool Equals(object obj)
		{
			return obj is ImageRegion region && Equals(region);
		}
		public override int GetHashCode()
		{
			var hc = new HashCode();
			hc.Add(Page);
			foreach (var rect in Rects)
				hc.Add(rect);
			return hc.ToHashCode();
		}

		public static bool operator ==(ImageRegion o1, ImageRegion o2) => o1.Equals(o2);
		public static bool operator !=(ImageRegion o1, ImageRegion o2) => !(o1 == o2);
	}
}
