using System;
using System.Diagnostics;
using Torlatix.Integration.JsonExport.Contract.PublicExtractedData.JSON;
using Newtonsoft.Json;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData.Primitives
{
	/// <summary>Represents a rectangle on a page image, written as [Left, Top, Right, Bottom]</summary>
	[DebuggerDisplay("Left = {Left}, Top = {Top}, Right = {Right}, Bottom = {Bottom}")]
	[JsonConverter(typeof(RectConverter))]
	public struct Rect : IEquatable<Rect>
	{
		/// <summary>
		/// No order between the sides is enforced. Left may be greater than Right.
		/// </summary>
		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }

		public bool Equals(Rect other) => Left == other.Left && Top == other.Top && Right == other.Right && Bottom == other.Bottom;
		public override bool Equals(object obj) => obj is Rect && Equals((Rect) obj);
		/// <summary>
		/// Rect is a mutable struct. A Rect used as a dictionary or set key must not be changed,
		/// since its hash follows the coordinates.
		/// </summary>
		public override int GetHashCode() => HashCode.Combine(Left, Top, Right, Bottom);

		public static bool operator ==(Rect o1, Rect o2) => o1.Equals(o2);
		public static bool operator !=(Rect o1, Rect o2) => !(o1 == o2);
	}
}
