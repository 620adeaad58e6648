using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// Window into an ObjectExtent array starting at Start; copies of the struct share the array.
    /// </summary>
    internal struct ObjectSegment
    {
        public ObjectExtent[] Items;
        public int Start;

        public ObjectSegment(ObjectExtent[] items, int start)
        {
            this.Items = items;
            this.Start = start;
        }

        /// <summary>
        /// Allocates count zeroed extents; on failure Items stays null.
        /// </summary>
        public ObjectSegment(uint count)
        {
            try
            {
                this.Items = new ObjectExtent[(int)count];
            }
            catch (Exception)
            {
                this.Items = null;
            }
            this.Start = 0;
        }

        [SpecialName]
        public static ObjectSegment FromValue(ValueType value)
        {
            if (object.ReferenceEquals(value, null))
            {
                return default(ObjectSegment);
            }
            return new ObjectSegment(((ObjectSegment)value).Items, ((ObjectSegment)value).Start);
        }

        /// <summary>
        /// A null argument equals a segment whose Items is null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsEqual(ValueType left, ValueType right)
        {
            if (object.ReferenceEquals(left, null) && object.ReferenceEquals(right, null))
            {
                return true;
            }
            if (object.ReferenceEquals(right, null))
            {
                return ((ObjectSegment)left).Items == null;
            }
            if (object.ReferenceEquals(left, null))
            {
                return ((ObjectSegment)right).Items == null;
            }
            return object.ReferenceEquals(((ObjectSegment)left).Items, ((ObjectSegment)right).Items) && ((ObjectSegment)left).Start == ((ObjectSegment)right).Start;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsNotEqual(ValueType left, ValueType right)
        {
            return !IsEqual(left, right);
        }
    }
}
