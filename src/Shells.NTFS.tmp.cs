// Temporary empty types so that the compiler reaches method bodies. Replace each with the real type, then delete its line.
namespace Buffers {
internal class BlockList {}
internal class ByteCountFunc {}
internal class CharLengthFunc {}
internal class CompareFunc {}
internal class DecodeFunc {}
internal class Descriptor3 {}
internal class ElementSegment {}
internal class ElementSlice {}
internal class EncodeFunc {}
internal class EntryList {}
internal class HeaderBlock {}
internal class PacketHeader {}
internal class SlotList {}
internal class TableDescriptor {}
internal class TableList3 {}
}
