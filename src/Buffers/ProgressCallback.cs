namespace Buffers
{
    /// <summary>
    /// Progress callback that ProgressDialog hands to its worker: sectors done, sectors in all and
    /// the callback's parameter. Returns 1 to go on and 0 to stop.
    /// </summary>
    internal delegate byte ProgressCallback(uint done, uint total, object param);
}
