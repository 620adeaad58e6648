// Temporary empty types so that the compiler reaches method bodies. Replace each with the real type, then delete its line.
namespace Buffers {
internal class BlockRecord {}
internal class BlockSpan {}
internal class CloseEntry {}
internal class EntrySpan {}
internal class FormatEntry {}
internal class GeometryEntry {}
internal class ReadEntry {}
}
