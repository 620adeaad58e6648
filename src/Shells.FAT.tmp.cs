// Temporary empty types so that the compiler reaches method bodies. Replace each with the real type, then delete its line.
namespace Buffers {
internal class BlockRef {}
internal class BlockSpan2 {}
internal class BufferRecord {}
internal class CompactRecordArray {}
internal class CompactRecordHandle {}
internal class ContextHolder {}
internal class Counters {}
internal class Descriptor {}
internal class Element {}
internal class Entry2 {}
internal class EntryRecord {}
internal class LeafRecord {}
internal class Meta {}
internal class Node {}
internal class NodeRecord {}
internal class RecordHandle {}
internal class RecordRef {}
internal class RecordSequence {}
internal class RecordSpan {}
internal class Segment {}
internal class Slot2 {}
internal class SmallRecord {}
internal class StateHeader {}
internal class ViewWrapper {}
internal class WideRecordArray {}
internal class WideRecordHandle {}
}
