/*
 * Provides the node types that expose three archive back ends as a browsable tree, along with a
 * strided byte cursor, a header record and a resource lookup. Each node lists its children lazily:
 * GetChildCount asks the back end twice, first with an empty buffer to learn the count and then
 * with a buffer of that size, and turns each raw record into an entry. GetEntry wraps one child in
 * a new node that shares the parent's Source, and ExtractEntry streams one entry's data to a file
 * chunk by chunk with progress callbacks. Methods return 0 on success and nonzero codes otherwise.
 */
using System;
using System.Collections.Generic;

namespace Buffers {
/// <summary>
/// Addresses rows in a MemoryStore: Offset is a byte position and Stride counts 4-byte units per
/// row, so row n starts at Offset + Stride*4*n.
/// </summary>
internal struct BufferCursor3 {
	public MemoryStore Block;
	public int Offset;
	public int Stride;
	public BufferCursor3(ref BufferPointer pointer,uint stride) : this() {
		this.Stride = (int)(stride);
		// A pointer equal to null leaves Block null and Offset 0, as set by this().
		if (BufferPointer.AreNotEqual((System.ValueType)pointer, null)) {
			this.Block = pointer.Storage;
			this.Offset = pointer.Offset;
		}
	}
	public BufferCursor3(MemoryStore block,int offset,int stride){
		this.Block = block;
		this.Offset = offset;
		this.Stride = stride;
	}
	public BufferCursor3(int stride) : this() {
		this.Stride = stride;
	}
	public static BufferCursor3 FromSurface(ref StridedView view){
		// The as cast gives a null Block, rather than throwing, when Origin is not a MemoryStore.
		BufferCursor3 cursor = new BufferCursor3((object)view.Origin as MemoryStore,view.Offset,view.Stride);
		return cursor;
	}
	/// <summary>
	/// A boxed null gives a cursor with no Block, offset 0 and stride 0.
	/// </summary>
	public static BufferCursor3 CopyBoxed(System.ValueType boxed){
		if (Object.ReferenceEquals(boxed, null)) {
			BufferCursor3 cursor = new BufferCursor3(0);
			return cursor;
		} else {
			BufferCursor3 cursor = new BufferCursor3(((BufferCursor3)boxed).Block,((BufferCursor3)boxed).Offset,((BufferCursor3)boxed).Stride);
			return cursor;
		}
	}
	/// <summary>
	/// Equality uses Block identity and Offset only, so two cursors with different strides over the
	/// same spot compare equal; a null side matches a cursor with no Block.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public static bool IsSameBoxed(System.ValueType left,System.ValueType right)
	{
		if (Object.ReferenceEquals(left, null) && Object.ReferenceEquals(right, null)) {
			return true;
		} else if (Object.ReferenceEquals(right, null)) {
			return Object.ReferenceEquals(((BufferCursor3)left).Block, null);
		} else if (Object.ReferenceEquals(left, null)) {
			return Object.ReferenceEquals(((BufferCursor3)right).Block, null);
		} else {
			return Object.ReferenceEquals(((BufferCursor3)left).Block, ((BufferCursor3)right).Block) && ((BufferCursor3)left).Offset == ((BufferCursor3)right).Offset;
		}
	}
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public static bool IsSameSpan(
		ref BufferCursor3 left,
		ref BufferCursor3 right
	)
	{
		bool same = (Object.ReferenceEquals(left.Block, right.Block)) && left.Offset == right.Offset;
		return same;
	}
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public static bool IsDifferentBoxed(System.ValueType left,System.ValueType right)
	{
		return (!(IsSameBoxed(left,right)));
	}
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public static bool IsDifferentSpan(
		ref BufferCursor3 left,
		ref BufferCursor3 right
	)
	{
		bool different = (!(IsSameSpan(ref left,ref right)));
		return different;
	}

	/// <summary>
	/// Example: Offset 16, Stride 10 and index 3 give byte position 16 + 120 = 136.
	/// </summary>
	public UIntPointer this[int index]{
		get {
			UIntPointer pointer = new UIntPointer(
				this.Block,this.Offset + this.Stride * 4 * index
			);
			return pointer;
		}}
	public static BufferCursor3 Advance(ref BufferCursor3 cursor,int rows){
		BufferCursor3 moved = new BufferCursor3(
			cursor.Block,cursor.Offset + cursor.Stride * 4 * rows,cursor.Stride
		);
		return moved;
	}
	/// <summary>
	/// Counts the rows between two cursors using left's stride; integer division truncates, and a
	/// zero stride throws DivideByZeroException. Example: offsets 200 and 80 with Stride 10 give
	/// 120 / 40 = 3.
	/// </summary>
	public static int Distance(ref BufferCursor3 left,ref BufferCursor3 right){
		int rows = (left.Offset-right.Offset)/(left.Stride * 4);
		return rows;
	}
	public static StridedView ToStridedView(ref BufferCursor3 cursor){
		StridedView view = new StridedView((ByteSource)(cursor.Block),cursor.Offset,cursor.Stride);
		return view;
	}
	/// <summary>
	/// count goes to CopyBytes unscaled, and neither stride is applied.
	/// </summary>
	public static void WriteRows(ref StridedView view,ref BufferCursor3 target,int count){
		target.Block.CopyBytes(target.Offset,view.Origin,view.Offset,count);
	}
	/// <summary>
	/// Takes the cursor by value and writes count consecutive bytes from Offset, one call per byte;
	/// a zero or negative count writes nothing.
	/// </summary>
	public static void FillBytes(BufferCursor3 cursor,byte value,int count){
		for (int i=0; i < count; ++i) {
			cursor.Block.SetByte(cursor.Offset + i,value);
		}
	}
	public static BufferPointer ToBufferPointer(
		ref BufferCursor3 cursor
	)
	{
		BufferPointer pointer = new BufferPointer(cursor.Block,cursor.Offset);
		return pointer;
	}
	public static BytePointer ToBytePointer(ref BufferCursor3 cursor){
		BytePointer pointer = new BytePointer((ByteSource)(cursor.Block),cursor.Offset);
		return pointer;
	}
}
internal class BlockHeader {
	public Tag Info;
	public uint Size;
	public uint Checksum;
	public uint Attributes;
	public byte Method;
	public byte Flags;
	public ulong Timestamp;
	public ushort Version;
	public byte Reserved;
	public byte Format;
	/// <summary>
	/// Returns the very reference it is given, so CopyFrom passes source itself to CopyFieldValues.
	/// </summary>
	public static BlockHeader Duplicate(BlockHeader source){
		BlockHeader copy = source;
		return copy;
	}
	/// <summary>
	/// Hands source and this to CopyFieldValues, source first, and returns this so calls can be
	/// chained.
	/// </summary>
	public BlockHeader CopyFrom(BlockHeader source){
		App.Bytes.ByteSearch.CopyFieldValues(Duplicate(source), this);
		BlockHeader self = this;
		return self;
	}
}
}
namespace Archives {
internal class ResourceLookup {
	/// <summary>
	/// Both fields are read from NortaraRes once, when this class is initialized, so a later
	/// replacement of either there is not seen here.
	/// </summary>
	static System.Resources.ResourceManager resources=NortaraRes.ResourceManager;
	static System.Globalization.CultureInfo culture=NortaraRes.Culture;
	public static string GetText(string name){
		string text = ResourceLookup.resources.GetString(name, ResourceLookup.culture);
		return text;
	}
	/// <summary>
	/// as returns null when the resource is missing or is not an Icon; GetBitmap behaves the same
	/// way for Bitmap.
	/// </summary>
	public static System.Drawing.Icon GetIcon(string name){
		System.Drawing.Icon icon = ResourceLookup.resources.GetObject(name, ResourceLookup.culture) as System.Drawing.Icon;
		return icon;
	}
	public static System.Drawing.Bitmap GetBitmap(string name){
		System.Drawing.Bitmap bitmap = ResourceLookup.resources.GetObject(name, ResourceLookup.culture) as System.Drawing.Bitmap;
		return bitmap;
	}
}
/// <summary>
/// Node backed by a TableDescriptor; Key is the value handed to the back end to list or read this
/// node.
/// </summary>
internal class ArchiveFileItem : IArchiveNode {
	public Buffers.TableDescriptor Source;
	public ulong Key;
	public List<ArchiveEntry> Children;
	public string Label;
	public bool Folder = false;
	public uint Attributes = 0U;
	public virtual List<ArchiveEntry> GetChildren(){
		List<ArchiveEntry> children = this.Children;
		return children;
	}
	/// <summary>
	/// Returns a status code, not the count, and returns 0 at once when Children is already set, so
	/// the back end is asked only once per node.
	/// </summary>
	public virtual int GetChildCount(){
		if (this.Children != null) {
			return 0;
		}
		ulong count = default(ulong);
		// The first call gets an empty segment, so only the count it writes back is used; that
		// count sizes the buffer for the second call.
		Buffers.ElementSegment probe = Buffers.ElementSegment.Clone(null);
		int result = App.Bytes.ByteSearch.ReadFileData(this.Source, this.Key, probe, ref count);
		if (result != 0) {
			return result;
		}
		Buffers.ElementSegment allocated = new Buffers.ElementSegment((uint)count);
		Buffers.ElementSegment segment = allocated;
		// An allocation that leaves no items is reported as -205.
		if (Buffers.ElementSegment.IsEqual(segment, null)) {
			return -205;
		}
		result = App.Bytes.ByteSearch.ReadFileData(this.Source, this.Key, segment, ref count);
		if (result != 0) {
			App.Bytes.ByteSearch.ReleaseObject(segment);
			return result;
		}
		this.Children = new List<ArchiveEntry>((int)count);
		for (uint index = 0U; index < count; ++index) {
			FileRecord record = new FileRecord();
			result = record.LoadFromHeader(ref segment.Items[segment.Offset + (int)index], index);
			// A single bad record clears the list and frees the segment; the emptied list stays
			// assigned, so a later call returns 0 at once.
			if (result != 0) {
				this.Children.Clear();
				App.Bytes.ByteSearch.ReleaseObject(segment);
				return result;
			}
			this.Children.Add(record);
		}
		// The segment is freed on every exit path that follows a successful allocation.
		App.Bytes.ByteSearch.ReleaseObject(segment);
		return 0;
	}
	/// <summary>
	/// An index past the end throws, and a child that is not a FileRecord fails the cast. The new
	/// node shares Source, takes Key from the record's CompressedSize and starts with Children null
	/// so it lists itself lazily; the record's Parent then points at it.
	/// </summary>
	public virtual IArchiveNode GetEntry(uint index){
		FileRecord record = (FileRecord)(this.Children[(int)(index)]);
		ArchiveFileItem node = new ArchiveFileItem();
		node.Source = this.Source;
		node.Key = record.CompressedSize;
		node.Children = null;
		node.Label = record.GetName();
		record.Parent = node;
		IArchiveNode result = node;
		return result;
	}
	public virtual string GetPath(){
		string path = this.Label;
		return path;
	}
	/// <summary>
	/// Returns 0 or the nonzero code that ReadAttributeRange gives for the record's CompressedSize;
	/// it never returns a position.
	/// </summary>
	public virtual int IndexOf(ArchiveEntry entry){
		FileRecord record = (FileRecord)entry;
		int result = App.Bytes.ByteSearch.ReadAttributeRange(this.Source, record.CompressedSize);
		if (result != 0) {
			return result;
		}
		return 0;
	}
	public virtual int ExtractEntries(System.Collections.Generic.List<ArchiveEntry> entries, System.Windows.Forms.Form owner, string path){
		// The state carries this node, the entries and the destination path to
		// ArchiveExtractor.ExtractWorker, which the dialog starts; the dialog's ResultCode is read
		// after ShowProgress returns.
		IArchiveNode.ListingState state = new IArchiveNode.ListingState();
		state.Owner = this;
		state.Children = entries;
		state.Path = path;
		QuestionProgressDialog dialog = new QuestionProgressDialog(new QuestionProgressDialog.WorkerStartFunc(ArchiveExtractor.ExtractWorker),state);
		dialog.ShowProgress(owner);
		int result = dialog.ResultCode;
		return result;
	}
	/// <summary>
	/// Returns -205 when no run state can be made, -203 when writing to output throws, 1 when
	/// onProgress returns false, 0 on success, or the back end's own nonzero code. Once the state
	/// is created, it is released on every path.
	/// </summary>
	public virtual int ExtractEntry(System.IO.FileStream output,ArchiveEntry entry,Buffers.BufferPointer buffer,uint chunkSize,QuestionProgressDialog.ContinueFunc onProgress,object context){
		FileRecord record = (FileRecord)entry;
		ulong total = record.Size;
		Buffers.ClusterRange range = new Buffers.ClusterRange();
		Buffers.Metadata state = App.Bytes.ByteSearch.CreateRunState();
		if (state == null) {
			return -205;
		}
		App.Bytes.ByteSearch.InitRunState(this.Source, state);
		int result = App.Bytes.ByteSearch.OpenAttributeStream(this.Source, state, record.CompressedSize);
		if (result != 0) {
			App.Bytes.ByteSearch.ReleaseRunState(this.Source, state);
			App.Bytes.ByteSearch.ReleaseObject(state);
			return result;
		}
		// Covers bytes 0 to the record's Size in steps of chunkSize.
		App.Bytes.ByteSearch.InitChunkCursor(ref range,chunkSize,0,total);
		while (App.Bytes.ByteSearch.HasChunkRemaining(ref range) != 0) {
			result = App.Bytes.ByteSearch.ReadFromStream(this.Source,state, range.ChunkLength,buffer);
			if (result != 0) {
				break;
			}
			try {
				buffer.WriteTo(output, (int)(range.ChunkLength));
			} catch {
				result = -203;
				break;
			}
			// Computed before AdvanceChunkCursor, so it uses the index of the chunk just written.
			// Both factors are widened first: index 70000 times size 65536 is 4,587,520,000, which
			// is past the uint range.
			bool proceed = onProgress((ulong)range.ChunkIndex * (ulong)range.ChunkSize,total,context);
			if (!proceed) {
				result = 1;
				break;
			}
			App.Bytes.ByteSearch.AdvanceChunkCursor(ref range);
		}
		// Only a loop that finished cleanly reports total/total; a false from that last call still
		// becomes 1.
		if (result == 0) {
			bool finished = onProgress(total,total,context);
			if (!finished) {
				result = 1;
			} else {
				result = 0;
			}
		}
		App.Bytes.ByteSearch.ReleaseRunState(this.Source, state);
		App.Bytes.ByteSearch.ReleaseObject(state);
		return result;
	}
	/// <summary>
	/// Returns the Folder flag as it stands.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public virtual bool CanExtract(){
		bool folder = this.Folder;
		return folder;
	}
	/// <summary>
	/// Returns the Attributes field.
	/// </summary>
	public virtual uint GetDataSize(){
		uint attributes = this.Attributes;
		return attributes;
	}
	/// <summary>
	/// Releases Source and clears it on this node only; nodes made by GetEntry still hold the same
	/// reference.
	/// </summary>
	public virtual void Refresh(){
		App.Bytes.ByteSearch.ReleaseFileState(this.Source);
		App.Bytes.ByteSearch.ReleaseObject(this.Source);
		this.Source = null;
	}
}
/// <summary>
/// Uses the same lazy listing and chunked extraction as ArchiveFileItem over a StateHeader, with Id
/// and TarEntry records in place of Key and FileRecord.
/// </summary>
internal class PackedFileItem : IArchiveNode {
	public Buffers.StateHeader Source;
	public uint Id;
	public List<ArchiveEntry> Children;
	public string Label;
	public bool Folder = false;
	public uint Attributes = 0U;
	public virtual List<ArchiveEntry> GetChildren(){
		List<ArchiveEntry> children = this.Children;
		return children;
	}
	/// <summary>
	/// Status code as in ArchiveFileItem: probe ProcessHeader with an empty slice for the count,
	/// allocate, read again, then convert each record, clearing the list on the first failure.
	/// </summary>
	public virtual int GetChildCount(){
		if (this.Children != null) {
			return 0;
		}
		ulong count = default(ulong);
		Buffers.ElementSlice probe = Buffers.ElementSlice.FromValueType(null);
		int result = App.Bytes.ByteSearch.ProcessHeader(this.Source, this.Id, probe, ref count);
		if (result != 0) {
			return result;
		}
		Buffers.ElementSlice allocated = new Buffers.ElementSlice((uint)count);
		Buffers.ElementSlice slice = allocated;
		if (Buffers.ElementSlice.Equal(slice, null)) {
			return -205;
		}
		result = App.Bytes.ByteSearch.ProcessHeader(this.Source, this.Id, slice, ref count);
		if (result != 0) {
			App.Bytes.ByteSearch.ReleaseObject(slice);
			return result;
		}
		this.Children = new List<ArchiveEntry>((int)count);
		for (uint index = 0U; index < count; ++index) {
			TarEntry record = new TarEntry();
			result = record.LoadFromTarHeader(ref slice.Items[slice.Offset + (int)index], index);
			if (result != 0) {
				this.Children.Clear();
				App.Bytes.ByteSearch.ReleaseObject(slice);
				return result;
			}
			this.Children.Add(record);
		}
		App.Bytes.ByteSearch.ReleaseObject(slice);
		return 0;
	}
	public virtual IArchiveNode GetEntry(uint index){
		TarEntry record = (TarEntry)(this.Children[(int)(index)]);
		PackedFileItem node = new PackedFileItem();
		node.Source = this.Source;
		// The child's Id comes from the record's Flags.
		node.Id = record.Flags;
		node.Children = null;
		node.Label = record.GetName();
		record.Parent = node;
		IArchiveNode result = node;
		return result;
	}
	public virtual string GetPath(){
		string path = this.Label;
		return path;
	}
	public virtual int IndexOf(ArchiveEntry entry){
		TarEntry record = (TarEntry)entry;
		// Returns 0 or the nonzero code from ReadWholeFile; no position is returned.
		int result = App.Bytes.ByteSearch.ReadWholeFile(this.Source, record.Flags);
		if (result != 0) {
			return result;
		}
		return 0;
	}
	public virtual int ExtractEntries(System.Collections.Generic.List<ArchiveEntry> entries, System.Windows.Forms.Form owner, string path){
		IArchiveNode.ListingState state = new IArchiveNode.ListingState();
		state.Owner = this;
		state.Children = entries;
		state.Path = path;
		QuestionProgressDialog dialog = new QuestionProgressDialog(new QuestionProgressDialog.WorkerStartFunc(ArchiveExtractor.ExtractWorker),state);
		dialog.ShowProgress(owner);
		int result = dialog.ResultCode;
		return result;
	}
	/// <summary>
	/// Codes match ArchiveFileItem.ExtractEntry: -205, -203, 1 on cancel, 0, or the decoder's own
	/// code; the decoder state is released on every path after it is created.
	/// </summary>
	public virtual int ExtractEntry(System.IO.FileStream output,ArchiveEntry entry,Buffers.BufferPointer buffer,uint chunkSize,QuestionProgressDialog.ContinueFunc onProgress,object context){
		TarEntry record = (TarEntry)entry;
		ulong total = record.Size;
		Buffers.ClusterRange range = new Buffers.ClusterRange();
		Buffers.PageHeader2 state = App.Bytes.ByteSearch.CreateDecoderState();
		if (state == null) {
			return -205;
		}
		App.Bytes.ByteSearch.InitDecoderState(this.Source, state);
		int result = App.Bytes.ByteSearch.StartDecoding(this.Source, state, record.Flags);
		if (result != 0) {
			App.Bytes.ByteSearch.ReleaseDecoderState(this.Source, state);
			App.Bytes.ByteSearch.ReleaseObject(state);
			return result;
		}
		App.Bytes.ByteSearch.InitChunkCursor(ref range,chunkSize,0,total);
		while (App.Bytes.ByteSearch.HasChunkRemaining(ref range) != 0) {
			result = App.Bytes.ByteSearch.ReadChunkData(this.Source,state, range.ChunkLength,buffer);
			if (result != 0) {
				break;
			}
			try {
				buffer.WriteTo(output, (int)(range.ChunkLength));
			} catch {
				result = -203;
				break;
			}
			// Progress is widened to 64 bits and taken before the cursor advances.
			bool proceed = onProgress((ulong)range.ChunkIndex * (ulong)range.ChunkSize,total,context);
			if (!proceed) {
				result = 1;
				break;
			}
			App.Bytes.ByteSearch.AdvanceChunkCursor(ref range);
		}
		if (result == 0) {
			bool finished = onProgress(total,total,context);
			if (!finished) {
				result = 1;
			} else {
				result = 0;
			}
		}
		App.Bytes.ByteSearch.ReleaseDecoderState(this.Source, state);
		App.Bytes.ByteSearch.ReleaseObject(state);
		return result;
	}
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public virtual bool CanExtract(){
		bool folder = this.Folder;
		return folder;
	}
	public virtual uint GetDataSize(){
		uint attributes = this.Attributes;
		return attributes;
	}
	/// <summary>
	/// Only this node's Source is cleared.
	/// </summary>
	public virtual void Refresh(){
		App.Bytes.ByteSearch.ReleaseFileSystemState(this.Source);
		App.Bytes.ByteSearch.ReleaseObject(this.Source);
		this.Source = null;
	}
}
/// <summary>
/// Same pattern over a BlockHeader, using ChunkList3 buffers, CpioEntry records and a SegmentHeader
/// as the cursor for each extraction.
/// </summary>
internal class BlockFileItem : IArchiveNode {
	public Buffers.BlockHeader Source;
	public ulong Id;
	public List<ArchiveEntry> Children;
	public string Label;
	public bool Folder = false;
	public uint Attributes = 0U;
	public virtual List<ArchiveEntry> GetChildren(){
		List<ArchiveEntry> children = this.Children;
		return children;
	}
	public virtual int GetChildCount(){
		if (this.Children != null) {
			return 0;
		}
		ulong count = default(ulong);
		// FromBoxed(null) yields Items null and Start 0, the empty probe used to learn the count.
		Buffers.ChunkList3 probe = Buffers.ChunkList3.FromBoxed(null);
		int result = App.Bytes.ByteSearch.ReadNodeData(this.Source, this.Id, probe, ref count);
		if (result != 0) {
			return result;
		}
		Buffers.ChunkList3 allocated = new Buffers.ChunkList3((uint)count);
		Buffers.ChunkList3 list = allocated;
		// IsSameListBoxed against null is true exactly when Items is null, which the
		// ChunkList3(uint) constructor leaves after a failed or oversized allocation; that case is
		// reported as -205.
		if (Buffers.ChunkList3.IsSameListBoxed(list, null)) {
			return -205;
		}
		result = App.Bytes.ByteSearch.ReadNodeData(this.Source, this.Id, list, ref count);
		if (result != 0) {
			App.Bytes.ByteSearch.ReleaseObject(list);
			return result;
		}
		this.Children = new List<ArchiveEntry>((int)count);
		for (uint index = 0U; index < count; ++index) {
			CpioEntry record = new CpioEntry();
			// Records are read from Start onward, so index 0 is Items[Start].
			result = record.LoadFromCpioHeader(ref list.Items[list.Start + (int)index], index);
			if (result != 0) {
				this.Children.Clear();
				App.Bytes.ByteSearch.ReleaseObject(list);
				return result;
			}
			this.Children.Add(record);
		}
		App.Bytes.ByteSearch.ReleaseObject(list);
		return 0;
	}
	public virtual IArchiveNode GetEntry(uint index){
		CpioEntry record = (CpioEntry)(this.Children[(int)(index)]);
		BlockFileItem node = new BlockFileItem();
		node.Source = this.Source;
		// The child's Id is the record's CompressedSize.
		node.Id = record.CompressedSize;
		node.Children = null;
		node.Label = record.GetName();
		record.Parent = node;
		IArchiveNode result = node;
		return result;
	}
	public virtual string GetPath(){
		string path = this.Label;
		return path;
	}
	/// <summary>
	/// Returns 0 without consulting the back end.
	/// </summary>
	public virtual int IndexOf(ArchiveEntry entry){
		int result = 0;
		return result;
	}
	public virtual int ExtractEntries(System.Collections.Generic.List<ArchiveEntry> entries, System.Windows.Forms.Form owner, string path){
		IArchiveNode.ListingState state = new IArchiveNode.ListingState();
		state.Owner = this;
		state.Children = entries;
		state.Path = path;
		QuestionProgressDialog dialog = new QuestionProgressDialog(new QuestionProgressDialog.WorkerStartFunc(ArchiveExtractor.ExtractWorker),state);
		dialog.ShowProgress(owner);
		int result = dialog.ResultCode;
		return result;
	}
	/// <summary>
	/// Same return codes and cleanup as the other ExtractEntry methods, using a SegmentHeader
	/// cursor opened at the record's CompressedSize.
	/// </summary>
	public virtual int ExtractEntry(System.IO.FileStream output,ArchiveEntry entry,Buffers.BufferPointer buffer,uint chunkSize,QuestionProgressDialog.ContinueFunc onProgress,object context){
		CpioEntry record = (CpioEntry)entry;
		ulong total = record.Size;
		Buffers.ClusterRange range = new Buffers.ClusterRange();
		Buffers.SegmentHeader state = App.Bytes.ByteSearch.CreateNodeCursor();
		if (state == null) {
			return -205;
		}
		App.Bytes.ByteSearch.ResetNodeCursor(this.Source, state);
		int result = App.Bytes.ByteSearch.OpenStream(this.Source, state, record.CompressedSize);
		if (result != 0) {
			App.Bytes.ByteSearch.ReleaseNodeCursor(this.Source, state);
			App.Bytes.ByteSearch.ReleaseObject(state);
			return result;
		}
		App.Bytes.ByteSearch.InitChunkCursor(ref range,chunkSize,0,total);
		while (App.Bytes.ByteSearch.HasChunkRemaining(ref range) != 0) {
			result = App.Bytes.ByteSearch.ReadStreamData(this.Source,state, range.ChunkLength,buffer);
			if (result != 0) {
				break;
			}
			try {
				buffer.WriteTo(output, (int)(range.ChunkLength));
			} catch {
				result = -203;
				break;
			}
			bool proceed = onProgress((ulong)range.ChunkIndex * (ulong)range.ChunkSize,total,context);
			if (!proceed) {
				result = 1;
				break;
			}
			App.Bytes.ByteSearch.AdvanceChunkCursor(ref range);
		}
		if (result == 0) {
			bool finished = onProgress(total,total,context);
			if (!finished) {
				result = 1;
			} else {
				result = 0;
			}
		}
		App.Bytes.ByteSearch.ReleaseNodeCursor(this.Source, state);
		App.Bytes.ByteSearch.ReleaseObject(state);
		return result;
	}
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public virtual bool CanExtract(){
		bool folder = this.Folder;
		return folder;
	}
	public virtual uint GetDataSize(){
		uint attributes = this.Attributes;
		return attributes;
	}
	/// <summary>
	/// Releases and clears this node's Source only.
	/// </summary>
	public virtual void Refresh(){
		App.Bytes.ByteSearch.ReleaseExtentState(this.Source);
		App.Bytes.ByteSearch.ReleaseObject(this.Source);
		this.Source = null;
	}
}
}
