// Temporary empty types so that the compiler reaches method bodies. Replace each with the real type, then delete its line.
namespace Buffers {
internal class BitCursor {}
internal class Block2 {}
internal class ClusterRange {}
internal class ObjectSegment {}
internal class ObjectTable {}
internal class PhysicalVolumeRecord {}
internal class ValueSlot {}
}
