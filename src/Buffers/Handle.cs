/*
 * Provides a handle over a header block reached through buffer pointers, plus a set of slice
 * structs that view a shared array from a start offset. Handle stores one HeaderBlock and converts
 * it to and from BytePointer and BufferPointer. Its equality goes through BufferPointer.AreEqual
 * on the converted buffers, and its indexer steps through memory one block size at a time. Each
 * slice holds an array reference and an offset. Slice indexers add the offset to the index,
 * Advance builds a new slice further along the same array, and setters copy into the element
 * already stored. Slices built from a count allocate a fresh array, and any failure there leaves
 * the array null. The boxed AreEqual overloads then treat such a slice like null.
 */
namespace Buffers {
    using System;
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// A value wrapper around one HeaderBlock. Copying a Handle copies its Target, and every
    /// conversion to or from raw pointers passes through BufferPointer.
    /// </summary>
    internal struct Handle {
        
        /// <summary>
        /// The wrapped block. It is public and mutable, and the indexer reads its Buffer field at
        /// call time, so the indexer's base address is whatever Target.Buffer holds when it is
        /// used.
        /// </summary>
        public HeaderBlock Target;
        public Handle(BytePointer pointer) {
            // Converts to a BufferPointer first because in this code HeaderBlock is only ever
            // built from a BufferPointer. FromBytePointer takes the constructor's own copy of the
            // argument by ref.
            BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer);
            this.Target = new HeaderBlock(buffer);
        }
        public Handle(BufferPointer pointer) {
            this.Target = new HeaderBlock(pointer);
        }
        public Handle(HeaderBlock block) {
            this.Target = block;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public static Handle Wrap(NodeView view) {
            // Builds the handle from whatever view.ExposeHandle returns rather than from a
            // pointer. Wrap(BufferPointer) depends on this overload.
            Handle handle = new Handle(view.ExposeHandle());
            return handle;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public static Handle Wrap(HeaderBlock block) {
            Handle handle = new Handle(block);
            return handle;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public static Handle Wrap(BytePointer pointer) {
            // Does the same conversion as the BytePointer constructor and then uses the
            // BufferPointer constructor, so both routes yield the same kind of Target.
            BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer);
            Handle handle = new Handle(buffer);
            return handle;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public static Handle Wrap(BufferPointer pointer) {
            // Goes through a NodeView instead of the BufferPointer constructor. The stored Target
            // is therefore what the view exposes for that pointer, not a block built directly from
            // it.
            NodeView view = new NodeView(pointer);
            Handle handle = Handle.Wrap(view);
            return handle;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public static BytePointer Unwrap(Handle handle) {
            // Reverses Wrap(BytePointer) in two steps: first the block becomes a BufferPointer,
            // then that becomes a BytePointer.
            BufferPointer buffer = HeaderBlock.ToBuffer(handle.Target);
            BytePointer pointer = BufferPointer.ToBytePointer(ref buffer);
            return pointer;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public HeaderBlock GetTarget() {
            return this.Target;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreEqual(Handle left, Handle right) {
            // Equality is decided on the underlying BufferPointers, not on the HeaderBlock values.
            // Two handles built through different Wrap overloads compare equal whenever their
            // blocks convert to buffers that BufferPointer.AreEqual accepts.
            BufferPointer rightPointer = HeaderBlock.ToBuffer(right.Target);
            BufferPointer leftPointer = HeaderBlock.ToBuffer(left.Target);
            bool equal = BufferPointer.AreEqual(ref leftPointer, ref rightPointer);
            return equal;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreNotEqual(Handle left, Handle right) {
            // Defined as the exact negation of AreEqual, so any change to how handles compare
            // belongs in AreEqual.
            return !Handle.AreEqual(left, right);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public static HeaderBlock TargetOf(Handle handle) {
            return handle.Target;
        }
        /// <summary>
        /// Returns the block that lies index block sizes past Target's buffer. If BlockSize
        /// returned 16, index 3 would address an offset of 48 and index 0 the same address as
        /// Target. The size is cast to int before multiplying, so BlockSize times index must stay
        /// within int range. A negative index steps backwards.
        /// </summary>
        public HeaderBlock this[int index] {
            get {
                HeaderBlock block = new HeaderBlock(BufferPointer.Add(ref this.Target.Buffer, (((int)(HeaderBlock.BlockSize())) * index)));
                // The new block passes through ByteSearch.PassThrough as an object and is cast
                // back. The cast throws unless that call returns a HeaderBlock.
                return ((HeaderBlock)(App.Bytes.ByteSearch.PassThrough(block)));
            }
        }
    }
    
    /// <summary>
    /// A view into a TableDescriptor array that starts at Offset. Copying the struct copies only
    /// the array reference, so every copy reads and writes the same elements.
    /// </summary>
    internal struct EntrySlice {
        
        public TableDescriptor[] Items;
        
        /// <summary>
        /// Added to every index. It is never checked against Items.Length, so a slice can point
        /// past the end and fail only when it is indexed.
        /// </summary>
        public int Offset;
        public EntrySlice(TableDescriptor[] items, int offset) {
            this.Items = items;
            this.Offset = offset;
        }
        /// <summary>
        /// Allocates count elements and fills each slot with a new TableDescriptor, so the getter
        /// returns a constructed element rather than a default one. Any exception is caught and
        /// leaves Items null. For example, count 3000000000 casts to a negative int, the array
        /// creation throws OverflowException, and the slice ends with a null array and Offset 0.
        /// </summary>
        public EntrySlice(uint count) {
            try {
                this.Items = new TableDescriptor[((int)(count))];
                for (uint index = 0; index < count; index++) {
                    this.Items[((int)(index))] = new TableDescriptor();
                }
            }
            catch {
                this.Items = null;
            }
            this.Offset = 0;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public static EntrySlice FromValue(System.ValueType value) {
            // A null box yields the default slice, with Items null and Offset 0.
            if ((null == value)) {
                EntrySlice empty = new EntrySlice();
                return empty;
            }
            // Unboxing throws InvalidCastException when value boxes some other type. The new slice
            // shares the boxed slice's array instead of copying it.
            EntrySlice slice = new EntrySlice(((EntrySlice)(value)).Items, ((EntrySlice)(value)).Offset);
            return slice;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreEqual(System.ValueType left, System.ValueType right) {
            bool equal;
            if (((null == left) 
                        && (null == right))) {
                equal = true;
            }
            else {
                if ((null != left)) {
                    equal = (null == ((EntrySlice)(left)).Items);
                }
                else {
                    equal = (null == ((EntrySlice)(right)).Items);
                }
            }
            return equal;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreEqual(ref EntrySlice left, ref EntrySlice right) {
            // Compares identity. Both slices must reference the very same array at the same
            // offset, so two arrays with equal contents still compare unequal.
            return ((left.Items == right.Items) 
                        && (left.Offset == right.Offset));
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreNotEqual(System.ValueType left, System.ValueType right) {
            return !EntrySlice.AreEqual(left, right);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreNotEqual(ref EntrySlice left, ref EntrySlice right) {
            return !EntrySlice.AreEqual(ref left, ref right);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public static EntrySlice Advance(ref EntrySlice slice, int count) {
            EntrySlice advanced = new EntrySlice(slice.Items, (slice.Offset + count));
            return advanced;
        }
        /// <summary>
        /// Maps index to Items[Offset + index]. It throws IndexOutOfRangeException when that sum
        /// falls outside the array, and NullReferenceException when Items is null.
        /// </summary>
        public TableDescriptor this[int index] {
            get {
                return this.Items[(this.Offset + index)];
            }
            set {
                // Copies value's state into the element already in the slot and does not reassign
                // the array entry, so every slice sharing Items sees the new contents.
                this.Items[(this.Offset + index)].CopyFrom(value);
            }
        }
    }
    
    /// <summary>
    /// The same array-plus-offset view as EntrySlice, over Metadata with NodeOffset as the start.
    /// It has no Advance, so moving the start means constructing a new slice with an explicit
    /// offset.
    /// </summary>
    internal struct NodeSlice {
        
        public Metadata[] Nodes;
        
        public int NodeOffset;
        public NodeSlice(Metadata[] nodes, int offset) {
            this.Nodes = nodes;
            this.NodeOffset = offset;
        }
        /// <summary>
        /// Fills every slot with a new Metadata. On any exception, including a count too large for
        /// int, Nodes is left null and NodeOffset is 0.
        /// </summary>
        public NodeSlice(uint count) {
            try {
                this.Nodes = new Metadata[((int)(count))];
                for (uint index = 0; index < count; index++) {
                    this.Nodes[((int)(index))] = new Metadata();
                }
            }
            catch {
                this.Nodes = null;
            }
            this.NodeOffset = 0;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public static NodeSlice FromValue(System.ValueType value) {
            if ((null == value)) {
                NodeSlice empty = new NodeSlice();
                return empty;
            }
            // Shares the boxed slice's Nodes array. A box of any other type throws
            // InvalidCastException when unboxed.
            NodeSlice slice = new NodeSlice(((NodeSlice)(value)).Nodes, ((NodeSlice)(value)).NodeOffset);
            return slice;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreEqual(System.ValueType left, System.ValueType right) {
            bool equal;
            if (((null == left) 
                        && (null == right))) {
                equal = true;
            }
            else {
                if ((null != left)) {
                    equal = (null == ((NodeSlice)(left)).Nodes);
                }
                else {
                    equal = (null == ((NodeSlice)(right)).Nodes);
                }
            }
            return equal;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreEqual(ref NodeSlice left, ref NodeSlice right) {
            // Requires the same Nodes array instance and the same NodeOffset. Element contents are
            // never compared.
            return ((left.Nodes == right.Nodes) 
                        && (left.NodeOffset == right.NodeOffset));
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreNotEqual(System.ValueType left, System.ValueType right) {
            return !NodeSlice.AreEqual(left, right);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreNotEqual(ref NodeSlice left, ref NodeSlice right) {
            return !NodeSlice.AreEqual(ref left, ref right);
        }
        public Metadata this[int index] {
            get {
                // Throws when NodeOffset + index lies outside Nodes or Nodes is null.
                return this.Nodes[(this.NodeOffset + index)];
            }
            set {
                // Mutates the stored Metadata through CopyFrom, so views sharing Nodes see the
                // change.
                this.Nodes[(this.NodeOffset + index)].CopyFrom(value);
            }
        }
    }
    
    /// <summary>
    /// A slice of Range values that follows the EntrySlice pattern, with TokenOffset as its start
    /// position in the shared Tokens array.
    /// </summary>
    internal struct TokenSlice {
        
        public Range[] Tokens;
        
        public int TokenOffset;
        public TokenSlice(Range[] tokens, int offset) {
            this.Tokens = tokens;
            this.TokenOffset = offset;
        }
        /// <summary>
        /// Allocates and fills each slot with a new Range. A failed allocation, such as a count
        /// above int.MaxValue that casts to a negative size, is caught and leaves Tokens null.
        /// </summary>
        public TokenSlice(uint count) {
            try {
                this.Tokens = new Range[((int)(count))];
                for (uint index = 0; index < count; index++) {
                    this.Tokens[((int)(index))] = new Range();
                }
            }
            catch {
                this.Tokens = null;
            }
            this.TokenOffset = 0;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public static TokenSlice FromValue(System.ValueType value) {
            if ((null == value)) {
                TokenSlice empty = new TokenSlice();
                return empty;
            }
            // Copies the array reference and offset out of the box, so the result aliases the same
            // Tokens array.
            TokenSlice slice = new TokenSlice(((TokenSlice)(value)).Tokens, ((TokenSlice)(value)).TokenOffset);
            return slice;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreEqual(System.ValueType left, System.ValueType right) {
            bool equal;
            if (((null == left) 
                        && (null == right))) {
                equal = true;
            }
            else {
                if ((null != left)) {
                    equal = (null == ((TokenSlice)(left)).Tokens);
                }
                else {
                    equal = (null == ((TokenSlice)(right)).Tokens);
                }
            }
            return equal;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreEqual(ref TokenSlice left, ref TokenSlice right) {
            // Reference equality on Tokens plus equal offsets. Two slices over the same array at
            // offsets 0 and 1 are unequal.
            return ((left.Tokens == right.Tokens) 
                        && (left.TokenOffset == right.TokenOffset));
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreNotEqual(System.ValueType left, System.ValueType right) {
            return !TokenSlice.AreEqual(left, right);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreNotEqual(ref TokenSlice left, ref TokenSlice right) {
            return !TokenSlice.AreEqual(ref left, ref right);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public static TokenSlice Advance(ref TokenSlice slice, int count) {
            TokenSlice advanced = new TokenSlice(slice.Tokens, (slice.TokenOffset + count));
            return advanced;
        }
        public Range this[int index] {
            get {
                // The effective position is TokenOffset + index. Either part may be negative as
                // long as the sum lands inside Tokens.
                return this.Tokens[(this.TokenOffset + index)];
            }
            set {
                // Copies into the existing Range rather than storing value itself.
                this.Tokens[(this.TokenOffset + index)].CopyFrom(value);
            }
        }
    }
    
    /// <summary>
    /// A slice of Node3 records that follows the EntrySlice pattern, with RecordOffset as its start
    /// position in the shared Records array.
    /// </summary>
    internal struct RecordSlice2 {
        
        public Node3[] Records;
        
        public int RecordOffset;
        public RecordSlice2(Node3[] records, int offset) {
            this.Records = records;
            this.RecordOffset = offset;
        }
        /// <summary>
        /// Fills every slot with a new Node3. On any exception Records is null and the slice
        /// behaves like the default one.
        /// </summary>
        public RecordSlice2(uint count) {
            try {
                this.Records = new Node3[((int)(count))];
                for (uint index = 0; index < count; index++) {
                    this.Records[((int)(index))] = new Node3();
                }
            }
            catch {
                this.Records = null;
            }
            this.RecordOffset = 0;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public static RecordSlice2 FromValue(System.ValueType value) {
            if ((null == value)) {
                RecordSlice2 empty = new RecordSlice2();
                return empty;
            }
            RecordSlice2 slice = new RecordSlice2(((RecordSlice2)(value)).Records, ((RecordSlice2)(value)).RecordOffset);
            return slice;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreEqual(System.ValueType left, System.ValueType right) {
            bool equal;
            if (((null == left) 
                        && (null == right))) {
                equal = true;
            }
            else {
                if ((null != left)) {
                    equal = (null == ((RecordSlice2)(left)).Records);
                }
                else {
                    equal = (null == ((RecordSlice2)(right)).Records);
                }
            }
            return equal;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreEqual(ref RecordSlice2 left, ref RecordSlice2 right) {
            // Both slices must hold the same Records instance at the same RecordOffset.
            return ((left.Records == right.Records) 
                        && (left.RecordOffset == right.RecordOffset));
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreNotEqual(System.ValueType left, System.ValueType right) {
            return !RecordSlice2.AreEqual(left, right);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreNotEqual(ref RecordSlice2 left, ref RecordSlice2 right) {
            return !RecordSlice2.AreEqual(ref left, ref right);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public static RecordSlice2 Advance(ref RecordSlice2 slice, int count) {
            RecordSlice2 advanced = new RecordSlice2(slice.Records, (slice.RecordOffset + count));
            return advanced;
        }
        public Node3 this[int index] {
            get {
                // Throws IndexOutOfRangeException when RecordOffset + index is outside Records.
                return this.Records[(this.RecordOffset + index)];
            }
            set {
                // Updates the Node3 already in the array through CopyFrom instead of replacing it.
                this.Records[(this.RecordOffset + index)].CopyFrom(value);
            }
        }
    }
    
    /// <summary>
    /// A slice of ElementSpan values. Unlike the other slices it has no indexer, and elements are
    /// reached by reference through FirstElement.
    /// </summary>
    internal struct BlockSlice {
        
        public ElementSpan[] Blocks;
        
        public int BlockOffset;
        /// <summary>
        /// Starts the view at the first element, the same as passing offset 0 to the two-argument
        /// constructor.
        /// </summary>
        public BlockSlice(ElementSpan[] blocks) {
            this.Blocks = blocks;
            this.BlockOffset = 0;
        }
        public BlockSlice(ElementSpan[] blocks, int offset) {
            this.Blocks = blocks;
            this.BlockOffset = offset;
        }
        /// <summary>
        /// Only allocates, unlike the other count constructors, which fill every slot, so each
        /// element starts at its default value. A failed allocation leaves Blocks null.
        /// </summary>
        public BlockSlice(uint count) {
            try {
                this.Blocks = new ElementSpan[((int)(count))];
            }
            catch {
                this.Blocks = null;
            }
            this.BlockOffset = 0;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public static BlockSlice FromValue(System.ValueType value) {
            if ((null == value)) {
                BlockSlice empty = new BlockSlice();
                return empty;
            }
            // The resulting slice aliases the boxed slice's Blocks array at the same offset.
            BlockSlice slice = new BlockSlice(((BlockSlice)(value)).Blocks, ((BlockSlice)(value)).BlockOffset);
            return slice;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public static ref ElementSpan FirstElement(ref BlockSlice slice) {
            return ref slice.Blocks[slice.BlockOffset];
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreEqual(System.ValueType left, System.ValueType right) {
            bool equal;
            // As in the other slices, a null box matches either another null box or a slice whose
            // Blocks is null.
            if (((null == left) 
                        && (null == right))) {
                equal = true;
            }
            else {
                if ((null != left)) {
                    equal = (null == ((BlockSlice)(left)).Blocks);
                }
                else {
                    equal = (null == ((BlockSlice)(right)).Blocks);
                }
            }
            return equal;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreEqual(ref BlockSlice left, ref BlockSlice right) {
            // Matches only the identical Blocks instance at the identical BlockOffset.
            return ((left.Blocks == right.Blocks) 
                        && (left.BlockOffset == right.BlockOffset));
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreNotEqual(System.ValueType left, System.ValueType right) {
            return !BlockSlice.AreEqual(left, right);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreNotEqual(ref BlockSlice left, ref BlockSlice right) {
            return !BlockSlice.AreEqual(ref left, ref right);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public static BlockSlice Advance(ref BlockSlice slice, int count) {
            // Returns a view count elements further along without checking bounds. The next
            // FirstElement call fails if the new offset is outside Blocks.
            BlockSlice advanced = new BlockSlice(slice.Blocks, (slice.BlockOffset + count));
            return advanced;
        }
    }
    
    /// <summary>
    /// A slice of Container values that follows the EntrySlice pattern, with ChunkOffset as its
    /// start position in the shared Chunks array.
    /// </summary>
    internal struct ChunkSlice {
        
        public Container[] Chunks;
        
        public int ChunkOffset;
        public ChunkSlice(Container[] chunks, int offset) {
            this.Chunks = chunks;
            this.ChunkOffset = offset;
        }
        /// <summary>
        /// Fills every slot with a new Container. Any failure, such as a count above int.MaxValue,
        /// leaves Chunks null.
        /// </summary>
        public ChunkSlice(uint count) {
            try {
                this.Chunks = new Container[((int)(count))];
                for (uint index = 0; index < count; index++) {
                    this.Chunks[((int)(index))] = new Container();
                }
            }
            catch {
                this.Chunks = null;
            }
            this.ChunkOffset = 0;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public static ChunkSlice FromValue(System.ValueType value) {
            if ((null == value)) {
                ChunkSlice empty = new ChunkSlice();
                return empty;
            }
            // Unboxes and keeps the same Chunks reference, so writes through either slice reach
            // the same elements.
            ChunkSlice slice = new ChunkSlice(((ChunkSlice)(value)).Chunks, ((ChunkSlice)(value)).ChunkOffset);
            return slice;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreEqual(System.ValueType left, System.ValueType right) {
            bool equal;
            if (((null == left) 
                        && (null == right))) {
                equal = true;
            }
            else {
                if ((null != left)) {
                    equal = (null == ((ChunkSlice)(left)).Chunks);
                }
                else {
                    equal = (null == ((ChunkSlice)(right)).Chunks);
                }
            }
            return equal;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreEqual(ref ChunkSlice left, ref ChunkSlice right) {
            // Identity of Chunks and equality of ChunkOffset decide the result. Element contents
            // are never compared.
            return ((left.Chunks == right.Chunks) 
                        && (left.ChunkOffset == right.ChunkOffset));
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreNotEqual(System.ValueType left, System.ValueType right) {
            return !ChunkSlice.AreEqual(left, right);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreNotEqual(ref ChunkSlice left, ref ChunkSlice right) {
            return !ChunkSlice.AreEqual(ref left, ref right);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public static ChunkSlice Advance(ref ChunkSlice slice, int count) {
            // For example, ChunkOffset 0 advanced by 5 gives a view whose index 0 reads Chunks[5].
            ChunkSlice advanced = new ChunkSlice(slice.Chunks, (slice.ChunkOffset + count));
            return advanced;
        }
        public Container this[int index] {
            get {
                return this.Chunks[(this.ChunkOffset + index)];
            }
            set {
                // Copies into the Container already at ChunkOffset + index, so the slot is never
                // reassigned.
                this.Chunks[(this.ChunkOffset + index)].CopyFrom(value);
            }
        }
    }
    
    /// <summary>
    /// A slice of FileEntry values that follows the EntrySlice pattern, with PacketOffset as its
    /// start position in the shared Packets array.
    /// </summary>
    internal struct PacketSlice {
        
        public FileEntry[] Packets;
        
        public int PacketOffset;
        public PacketSlice(FileEntry[] packets, int offset) {
            this.Packets = packets;
            this.PacketOffset = offset;
        }
        /// <summary>
        /// Allocates and fills each slot with a new FileEntry. Any exception is swallowed, leaving
        /// Packets null and PacketOffset 0.
        /// </summary>
        public PacketSlice(uint count) {
            try {
                this.Packets = new FileEntry[((int)(count))];
                for (uint index = 0; index < count; index++) {
                    this.Packets[((int)(index))] = new FileEntry();
                }
            }
            catch {
                this.Packets = null;
            }
            this.PacketOffset = 0;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public static PacketSlice FromValue(System.ValueType value) {
            if ((null == value)) {
                PacketSlice empty = new PacketSlice();
                return empty;
            }
            // The new slice shares the boxed slice's Packets array, and a box of any other type
            // makes the unboxing throw.
            PacketSlice slice = new PacketSlice(((PacketSlice)(value)).Packets, ((PacketSlice)(value)).PacketOffset);
            return slice;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreEqual(System.ValueType left, System.ValueType right) {
            bool equal;
            if (((null == left) 
                        && (null == right))) {
                equal = true;
            }
            else {
                if ((null != left)) {
                    equal = (null == ((PacketSlice)(left)).Packets);
                }
                else {
                    equal = (null == ((PacketSlice)(right)).Packets);
                }
            }
            return equal;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreEqual(ref PacketSlice left, ref PacketSlice right) {
            // Needs the same Packets instance and the same PacketOffset.
            return ((left.Packets == right.Packets) 
                        && (left.PacketOffset == right.PacketOffset));
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreNotEqual(System.ValueType left, System.ValueType right) {
            return !PacketSlice.AreEqual(left, right);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreNotEqual(ref PacketSlice left, ref PacketSlice right) {
            return !PacketSlice.AreEqual(ref left, ref right);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public static PacketSlice Advance(ref PacketSlice slice, int count) {
            // Moves the start by count over the same Packets array. For example, offset 3 advanced
            // by 2 gives offset 5.
            PacketSlice advanced = new PacketSlice(slice.Packets, (slice.PacketOffset + count));
            return advanced;
        }
        public FileEntry this[int index] {
            get {
                // Throws when PacketOffset + index is outside Packets or Packets is null.
                return this.Packets[(this.PacketOffset + index)];
            }
            set {
                // Copies into the existing element, like the other slices.
                this.Packets[(this.PacketOffset + index)].CopyFrom(value);
            }
        }
    }
    
    /// <summary>
    /// A slice of FileContext values that follows the EntrySlice pattern, with SegmentOffset as its
    /// start position in the shared Segments array.
    /// </summary>
    internal struct SegmentSlice {
        
        public FileContext[] Segments;
        
        public int SegmentOffset;
        public SegmentSlice(FileContext[] segments, int offset) {
            this.Segments = segments;
            this.SegmentOffset = offset;
        }
        /// <summary>
        /// Fills every slot with a new FileContext. On any exception Segments is null and
        /// SegmentOffset is 0.
        /// </summary>
        public SegmentSlice(uint count) {
            try {
                this.Segments = new FileContext[((int)(count))];
                for (uint index = 0; index < count; index++) {
                    this.Segments[((int)(index))] = new FileContext();
                }
            }
            catch {
                this.Segments = null;
            }
            this.SegmentOffset = 0;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public static SegmentSlice FromValue(System.ValueType value) {
            if ((null == value)) {
                SegmentSlice empty = new SegmentSlice();
                return empty;
            }
            // Aliases the boxed slice's Segments array rather than copying the elements.
            SegmentSlice slice = new SegmentSlice(((SegmentSlice)(value)).Segments, ((SegmentSlice)(value)).SegmentOffset);
            return slice;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreEqual(System.ValueType left, System.ValueType right) {
            bool equal;
            if (((null == left) 
                        && (null == right))) {
                equal = true;
            }
            else {
                if ((null != left)) {
                    equal = (null == ((SegmentSlice)(left)).Segments);
                }
                else {
                    equal = (null == ((SegmentSlice)(right)).Segments);
                }
            }
            return equal;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreEqual(ref SegmentSlice left, ref SegmentSlice right) {
            // Same Segments instance and same SegmentOffset are both required.
            return ((left.Segments == right.Segments) 
                        && (left.SegmentOffset == right.SegmentOffset));
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreNotEqual(System.ValueType left, System.ValueType right) {
            return !SegmentSlice.AreEqual(left, right);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreNotEqual(ref SegmentSlice left, ref SegmentSlice right) {
            return !SegmentSlice.AreEqual(ref left, ref right);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public static SegmentSlice Advance(ref SegmentSlice slice, int count) {
            // Returns a view at SegmentOffset + count over the same Segments, with no range check.
            // For example, offset 2 advanced by -1 gives offset 1.
            SegmentSlice advanced = new SegmentSlice(slice.Segments, (slice.SegmentOffset + count));
            return advanced;
        }
        public FileContext this[int index] {
            get {
                // Throws when SegmentOffset + index falls outside Segments.
                return this.Segments[(this.SegmentOffset + index)];
            }
            set {
                // Copies value into the FileContext already stored, so every slice over Segments
                // sees the updated element.
                this.Segments[(this.SegmentOffset + index)].CopyFrom(value);
            }
        }
    }
}
