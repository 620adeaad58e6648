// Temporary empty types so that the compiler reaches method bodies. Replace each with the real type, then delete its line.
namespace Archives { public class ArchiveEntry {} public delegate int rj(object a, Buffers.qf b, object c); }
namespace Buffers { public delegate byte qf(uint a, uint b, object c); }
