namespace Buffers
{
    /// <summary>
    /// Element of RecordCursor2; it carries no data of its own.
    /// </summary>
    internal struct Record10
    {
    }
}
