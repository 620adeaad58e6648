using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// An array of exFAT listing slots plus a starting index. Two segments are equal only when
	/// they hold the same array instance and the same Start.
	/// </summary>
	internal struct Segment
	{
		public Slot2[] Items;
		public int Start;

		public Segment(Slot2[] items) { this.Items = items; this.Start = 0; }
		public Segment(Slot2[] items, int start) { this.Items = items; this.Start = start; }
		/// <summary>
		/// A failed allocation leaves Items null instead of throwing; callers compare with null.
		/// </summary>
		public Segment(uint count)
		{
			try { this.Items = new Slot2[(int)count]; } catch (Exception) { this.Items = null; }
			this.Start = 0;
		}
		public static Segment FromValue(ValueType value)
		{
			// A null box yields the default segment, with null Items and Start 0.
			if (value == null) return default(Segment);
			Segment segment = (Segment)value;
			return new Segment(segment.Items, segment.Start);
		}
		public static bool Equal(ValueType left, ValueType right)
		{
			// A null box equals a segment whose Items is null, in either order.
			if (left == null && right == null) return true;
			if (left == null) return ((Segment)right).Items == null;
			if (right == null) return ((Segment)left).Items == null;
			Segment leftSegment = (Segment)left;
			Segment rightSegment = (Segment)right;
			return object.ReferenceEquals(leftSegment.Items, rightSegment.Items) && leftSegment.Start == rightSegment.Start;
		}
		public static bool NotEqual(ValueType left, ValueType right) { return !Segment.Equal(left, right); }
	}
}
