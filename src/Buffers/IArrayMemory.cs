namespace Buffers
{
    /// <summary>
    /// A byte store that can hand out its backing array for block copies.
    /// </summary>
    internal interface IArrayMemory
    {
        System.Array ToArray();
    }
}
