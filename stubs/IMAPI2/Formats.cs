/*
 * Stand-in for Windows' IMAPI2 disc engine (namespace IMAPI2): the data, track-at-once (audio)
 * and erase formats. They work on the simulated medium of the one simulated burner: writing
 * requires a blank disc and appends the stream's bytes to the medium file, erasing empties it.
 * Data is counted in 2048-byte sectors, audio in 2352-byte sectors.
 */
namespace IMAPI2
{
    /// <summary>Burns one data image onto the blank simulated disc.</summary>
    public class MsftDiscFormat2Data
    {
        public MsftDiscRecorder2 Recorder { get; set; }
        public string ClientName { get; set; }
        public bool ForceMediaToBeClosed { get; set; }

        public bool IsCurrentMediaSupported(MsftDiscRecorder2 recorder)
        {
            return true;    // the simulated medium is a CD-RW, which takes data
        }

        public bool MediaHeuristicallyBlank
        {
            get { return SimulatedMedium.IsBlank; }
        }

        public int FreeSectorsOnMedia
        {
            get { return SimulatedMedium.FreeSectors(2048); }
        }

        public void Write(IStream data)
        {
            SimulatedMedium.Append(data);
        }
    }

    /// <summary>Burns audio tracks, one stream each, onto the blank simulated disc.</summary>
    public class MsftDiscFormat2TrackAtOnce
    {
        public MsftDiscRecorder2 Recorder { get; set; }
        public string ClientName { get; set; }

        /// <summary>An audio CD needs a blank disc.</summary>
        public bool IsCurrentMediaSupported(MsftDiscRecorder2 recorder)
        {
            return SimulatedMedium.IsBlank;
        }

        /// <summary>Nothing to lock on the simulated disc.</summary>
        public void PrepareMedia()
        {
        }

        public int FreeSectorsOnMedia
        {
            get { return SimulatedMedium.FreeSectors(2352); }
        }

        public void AddAudioTrack(IStream data)
        {
            SimulatedMedium.Append(data);
        }

        public void ReleaseMedia()
        {
        }
    }

    /// <summary>Erases the simulated CD-RW.</summary>
    public class MsftDiscFormat2Erase
    {
        public MsftDiscRecorder2 Recorder { get; set; }
        public string ClientName { get; set; }
        public bool FullErase { get; set; }

        public bool IsCurrentMediaSupported(MsftDiscRecorder2 recorder)
        {
            return true;    // the simulated medium is rewritable
        }

        public void EraseMedia()
        {
            SimulatedMedium.Erase();
        }
    }
}
