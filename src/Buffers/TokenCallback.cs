namespace Buffers
{
    /// <summary>
    /// Receives one markup token: its kind (see ScanMarkup), its bytes and length, and the parse
    /// context. Returns 1 to go on, 0 to stop the scan.
    /// </summary>
    internal delegate byte TokenCallback(int kind, BytePointer bytes, uint length, object context);
}
