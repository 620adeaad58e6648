// Temporary empty types so that the compiler reaches method bodies. Replace each with the real type, then delete its line.
namespace Buffers {
internal class BootSector2 {}
internal class ChainLink {}
internal class EntryHandle2 {}
internal class FileHandle {}
internal class FileHeader2 {}
internal class IndexRecord2 {}
internal class ItemSlice {}
internal class LargeRecordHandle {}
internal class LargeRecordRef {}
internal class PacketArray {}
internal class PacketHandle {}
internal class RecordHandle5 {}
internal class RecordRef2 {}
internal class SectorList {}
internal class SegmentArray {}
internal class SegmentHandle {}
internal class StreamState {}
}
namespace a { class ImageStream{} class ImageSection{} }
namespace Compression { class Adler32{} class DeflateEngine{} class InflateEngine{} }
