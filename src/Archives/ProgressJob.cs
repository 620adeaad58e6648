namespace Archives
{
    /// <summary>
    /// The job ProgressDialog runs on a worker thread: its parameter, the progress callback and
    /// that callback's parameter. Returns 0 when done, 1 when stopped, or an error code.
    /// </summary>
    internal delegate int ProgressJob(object param, Buffers.ProgressCallback onProgress, object progressParam);
}
