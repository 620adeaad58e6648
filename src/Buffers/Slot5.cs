namespace Buffers
{
    /// <summary>
    /// Element of ArrayCursor; it carries no data of its own.
    /// </summary>
    internal struct Slot5
    {
    }
}
