// Temporary empty types so that the compiler reaches method bodies. Replace each with the real type, then delete its line.
namespace Buffers {
internal class Address {}
internal class BufferCursor2 {}
internal class BufferView {}
internal class Cell {}
internal class Chunk2 {}
internal class CompactHeader {}
internal class ControlBlock3 {}
internal class Cursor2 {}
internal class DataRun {}
internal class DiskGeometry2 {}
internal class ElementItem {}
internal class EntryArray {}
internal class EntryRecord2 {}
internal class ExtentEntry {}
internal class Frame3 {}
internal class FrameHeader {}
internal interface INibbleBuffer {}
internal class Locator {}
internal class NodeView {}
internal class Quote {}
internal class Record10 {}
internal class ShortCursor2 {}
internal class Slot5 {}
internal class SlotRecord {}
internal class Stamp {}
internal class StridedView {}
}
