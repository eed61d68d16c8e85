using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData
{
	/// <summary>
	/// Annotations of an object or a field, in order. Read from a JSON array; two collections are
	/// equal when they hold equal annotations in the same order.
	/// </summary>
	[DebuggerDisplay("Count = {Count}")]
	public sealed class AnnotationsCollection : Collection<Annotation>, IEquatable<AnnotationsCollection>
	{
		/// <summary>A null list adds nothing, as the JSON may hold "Annotations": null</summary>
		public void AddRange(IEnumerable<Annotation> itemList)
		{
			if (itemList == null)
				return;
			foreach (var item in itemList)
				Add(item);
		}

		public bool Equals(AnnotationsCollection other)
		{
			if (ReferenceEquals(this, other))
				return true;
			if (other is null)
				return false;
			return this.SequenceEqual(other);
		}

		public override bool Equals(object obj) => obj is AnnotationsCollection other && Equals(other);

		public override int GetHashCode()
		{
			var hc = new HashCode();
			hc.Add(Count);
			foreach (var annotation in this)
				hc.Add(annotation);
			return hc.ToHashCode();
		}

		public static bool operator ==(AnnotationsCollection o1, AnnotationsCollection o2)
		{
			if (ReferenceEquals(o1, o2))
				return true;
			if ((o1 is null) || (o2 is null))
				return false;
			return o1.Equals(o2);
		}

		public static bool operator !=(AnnotationsCollection o1, AnnotationsCollection o2) => !(o1 == o2);
	}
}
