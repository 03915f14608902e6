namespace LorreVex.Share.Utils
{
    /// <summary>
    /// Exit codes of the batches; bad options exit with 1.
    /// </summary>
    public enum BatchResults
    {
        Success = 0,
        ErrorExit = 2,
    }
}
