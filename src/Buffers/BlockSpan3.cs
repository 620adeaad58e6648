/*
 * Two array-with-offset views, one over Cursor elements and one over Node4 elements, let code
 * address a run of an array by a start index, the way a pointer plus offset would. Both compare by
 * array identity and offset rather than by content, and both accept boxed values so that a null
 * can stand for an empty view. Both write through the indexer by calling a method on the element
 * already stored. Only BlockSpan3 offers Slice to move the start.
 */
namespace Buffers {
	using System;
	using System.Runtime;

	internal struct BlockSpan3 {
		public Cursor[] Items;
		public int Offset;

		/// <param name="_array">
		/// バッファのポインタ
		/// </param>
		/// <param name="i">
		/// ポインタのオフセット
		/// </param>
		public BlockSpan3(Cursor[] _array, int i) {
			this.Items = _array;
			this.Offset = i;
		}

		/// <summary>
		/// 配列を作る。
		/// </summary>
		/// <param name="count">
		/// 配列のサイズ
		/// </param>
		public BlockSpan3(uint count) {
			uint i;
			try {
				// A count above int.MaxValue makes either the cast or the allocation throw; that
				// exception, or OutOfMemoryException, is caught and leaves Items null with Offset
				// 0.
				this.Items = new Cursor[(int)count];
				for (i = 0; i < count; i++)
					this.Items[(int)i] = new Cursor();
			} catch (Exception ) {
				this.Items = null;
			}
			this.Offset   = 0;
		}

        public static BlockSpan3 FromValue(ValueType value)
        {
            BlockSpan3 result;
            // A null box gives the default view, whose Items is null and Offset 0; a boxed value
            // of another type makes the unboxing cast throw InvalidCastException.
            if (ReferenceEquals(value, null))
            {
                result = default(BlockSpan3);
            }
            else
            {
                result = new BlockSpan3(((BlockSpan3)value).Items, ((BlockSpan3)value).Offset);
            }
            return result;
        }
        public static bool AreEqual(ValueType left, ValueType right)
        {
            bool result;
            // Equality is by array reference and offset, never by element contents. A null
            // argument equals only a view whose Items is null, whatever its Offset.
            if (ReferenceEquals(left, null) && ReferenceEquals(right, null))
            {
                result = true;
            }
            else if (ReferenceEquals(left, null))
            {
                result = ReferenceEquals(((BlockSpan3)right).Items, null);
            }
            else if (ReferenceEquals(right, null))
            {
                result = ReferenceEquals(((BlockSpan3)left).Items, null);
            }
            else
            {
                result = ReferenceEquals(((BlockSpan3)left).Items, ((BlockSpan3)right).Items) && ((BlockSpan3)left).Offset == ((BlockSpan3)right).Offset;
            }
            return result;
        }
        public static bool AreEqual(ref BlockSpan3 left, ref BlockSpan3 right)
        {
            return ReferenceEquals(left.Items, right.Items) && left.Offset == right.Offset;
        }
        public static bool AreNotEqual(ValueType left, ValueType right)
        {
            checked
            {
                return (bool)(((byte)((!AreEqual(left, right)) ? 1 : 0)) != (sbyte)0);
            }
        }
        public static bool AreNotEqual(ref BlockSpan3 left, ref BlockSpan3 right)
        {
            checked
            {
                return (bool)(((byte)((!AreEqual(ref left, ref right)) ? 1 : 0)) != (sbyte)0);
            }
        }
        public static BlockSpan3 Slice(ref BlockSpan3 span, int count)
        {
            // Returns a view over the same array that starts count elements further on. Nothing is
            // copied, and no bounds check happens until the indexer is used; checked makes an int
            // overflow of the offset throw OverflowException.
            return new BlockSpan3(span.Items, checked(span.Offset + count));
        }
        public Cursor this[int index]
        {
            get
            {
                checked
                {
                    // Offset plus index addresses the shared array, so view[0] on a span with
                    // Offset 3 reads Items[3]; a position outside the array throws
                    // IndexOutOfRangeException.
                    return Items[this.Offset + index];
                }
            }
            set
            {
                checked
                {
                    // The setter calls CopyFrom on the element already in the slot instead of
                    // assigning value to the slot.
                    Items[this.Offset + index].CopyFrom(value);
                }
            }
        }
    }

	/// <summary>
	/// Same view shape, construction failure rule and equality rules as BlockSpan3, over Node4
	/// elements and without Slice.
	/// </summary>
	internal struct KeySpan {
		public Node4[] Items;
		public int Offset;

		/// <param name="index">
		/// バッファのポインタ
		/// </param>
		/// <param name="i">
		/// ポインタのオフセット
		/// </param>
		public KeySpan(Node4[] index, int i) {
			this.Items = index;
			this.Offset = i;
		}

		/// <summary>
		/// 配列を作る。
		/// </summary>
		/// <param name="count">
		/// 配列のサイズ
		/// </param>
		public KeySpan(uint count) {
			uint i;
			try {
				this.Items = new Node4[(int)count];
				for (i = 0; i < count; i++)
					this.Items[(int)i] = new Node4();
			} catch (Exception ) {
				this.Items = null;
			}
			this.Offset = 0;
		}

        public static KeySpan FromValue(ValueType value)
        {
            KeySpan result;
            if (ReferenceEquals(value, null))
            {
                result = default(KeySpan);
            }
            else
            {
                result = new KeySpan(((KeySpan)value).Items, ((KeySpan)value).Offset);
            }
            return result;
        }
        public static bool AreEqual(ValueType left, ValueType right)
        {
            bool result;
            if (ReferenceEquals(left, null) && ReferenceEquals(right, null))
            {
                result = true;
            }
            else if (ReferenceEquals(left, null))
            {
                result = ReferenceEquals(((KeySpan)right).Items, null);
            }
            else if (ReferenceEquals(right, null))
            {
                result = ReferenceEquals(((KeySpan)left).Items, null);
            }
            else
            {
                result = ReferenceEquals(((KeySpan)left).Items, ((KeySpan)right).Items) && ((KeySpan)left).Offset == ((KeySpan)right).Offset;
            }
            return result;
        }
        public static bool AreEqual(ref KeySpan left, ref KeySpan right)
        {
            return ReferenceEquals(left.Items, right.Items) && left.Offset == right.Offset;
        }
        public static bool AreNotEqual(ValueType left, ValueType right)
        {
            checked
            {
                return (bool)(((byte)((!AreEqual(left, right)) ? 1 : 0)) != (sbyte)0);
            }
        }
        public static bool AreNotEqual(ref KeySpan left, ref KeySpan right)
        {
            checked
            {
                return (bool)(((byte)((!AreEqual(ref left, ref right)) ? 1 : 0)) != (sbyte)0);
            }
        }
        public Node4 this[int index]
        {
            get
            {
                checked
                {
                    return Items[this.Offset + index];
                }
            }
            set
            {
                checked
                {
                    // The setter calls LinkTo on the element already stored rather than assigning
                    // value to the slot.
                    Items[this.Offset + index].LinkTo(value);
                }
            }
        }
    }
}
