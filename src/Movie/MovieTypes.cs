namespace Lanrovia.Common.Movie
{
    /// <summary>
    /// Writes movies; the caller registers its encoders with MovieEncoderManager.
    /// </summary>
    public interface IMovieEncoder
    {
        void ReleaseResources();
    }

    public enum MoviePublishSpan
    {
        All,
        Split,
    }
}
