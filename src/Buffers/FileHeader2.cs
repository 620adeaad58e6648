namespace Buffers
{
	/// <summary>
	/// A parsed VMDK text descriptor (ByteSearch.InitializeState / ParseDescriptor). Text fields
	/// point into the descriptor's own buffer, so they are valid only while it is held.
	/// </summary>
	internal struct FileHeader2
	{
		/// <summary>
		/// Number of extent lines used in Items (at most 1000).
		/// </summary>
		public uint Depth;
		private DescriptorExtent[] items;
		/// <summary>
		/// The extent lines in order. The array is created on first use, so a default header
		/// already has its 1000 slots.
		/// </summary>
		public DescriptorExtent[] Items { get { if (this.items == null) { this.items = new DescriptorExtent[1000]; } return this.items; } }
		/// <summary>
		/// "version" of the descriptor.
		/// </summary>
		public uint Mode;
		/// <summary>
		/// "createType", "ddb.adapterType", "ddb.virtualHWVersion", "ddb.uuid", "parentFileNameHint"
		/// and "ddb.longContentID".
		/// </summary>
		public NativeString Primary;
		public NativeString Secondary;
		public NativeString Extra;
		public NativeString Tertiary;
		public NativeString Quaternary;
		public NativeString Quinary;
		/// <summary>
		/// "parentCID"; uint.MaxValue means the disk has no parent.
		/// </summary>
		public uint Marks;
		/// <summary>
		/// 1 while every extent is writable (RW), 0 once an extent is RDONLY or NOACCESS.
		/// </summary>
		public uint Kind;
		/// <summary>
		/// "CID" and the geometry "ddb.geometry.heads", ".sectors" and ".cylinders".
		/// </summary>
		public uint Limit;
		public uint Start;
		public uint End;
		public uint Total;
		/// <summary>
		/// 0 when the descriptor is embedded in its single sparse extent (monolithicSparse,
		/// streamOptimized), 1 when it is a file of its own that names its extents.
		/// </summary>
		public uint Width;
		/// <summary>
		/// 0 for sparse extents (KDMV), 1 for flat extents.
		/// </summary>
		public uint Height;
		/// <summary>
		/// 1 when the disk has a parent, named by Quaternary.
		/// </summary>
		public uint Pitch;
	}
}
