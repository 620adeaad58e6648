// Temporary empty types so that the compiler reaches method bodies. Replace each with the real type, then delete its line.
namespace Buffers {
internal class AttributeList {}
internal class ChannelArray {}
internal class ChannelConfig {}
internal class ChannelRef {}
internal class Container {}
internal class ControlBlock4 {}
internal class DescriptorArray {}
internal class DescriptorRef {}
internal class ExtendedBlock {}
internal class FileContext {}
internal class HeaderRecord3 {}
internal class Metadata {}
internal class Node3 {}
internal class Range {}
internal class RecordInfo {}
internal class Table2 {}
internal class TokenCallback {}
internal class VectorSlice {}
internal class Workspace {}
}
