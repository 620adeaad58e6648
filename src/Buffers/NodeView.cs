namespace Buffers
{
    /// <summary>
    /// A view over the buffer of a node block; Handle.Wrap builds its HeaderBlock from the
    /// buffer this view exposes.
    /// </summary>
    internal class NodeView
    {
        public BufferPointer Buffer;

        public NodeView(BufferPointer buffer) { this.Buffer = buffer; }

        public BufferPointer ExposeHandle() { BufferPointer buffer = this.Buffer; return buffer; }
    }
}
