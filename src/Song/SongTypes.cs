namespace Lanrovia.Common.Song
{
    /// <summary>
    /// Loads a song from a file for a background load task; the caller hands one in.
    /// </summary>
    public interface ISongLoader
    {
        SongInformation Load(string fileName);
    }

    /// <summary>
    /// Decodes an audio file format; registered with AudioDecoderManager by the caller.
    /// </summary>
    public interface IAudioDecoder
    {
        string DecoderName { get; }
        byte[] Decode(string fileName, int channel, int smaplerate, int samplebits);
        AudioFileInformation LoadInformation(string fileName);
        void ReleaseResources();
    }

    public enum BattutaCategory
    {
        Unknown = 0,
        Intro,
        Mero,
        Sabi,
        Interlude,
        AfterSabi,
        Conclusion,
        Silent,
    }

    public enum BattutaSabiCategory
    {
        NotSabi = 0,
        Sabi,
    }

    public enum BattutaSegmentCategory
    {
        Normal = 0,
        SegmentChange,
    }

    public enum BattutaVocalCategory
    {
        Silent = 0,
        OffVocal,
        OnVocal,
    }

    public enum BeatCategory
    {
        Unknown = 0,
    }
}
