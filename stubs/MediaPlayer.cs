// Stand-in for the part of XNA 4.0's MediaPlayer that MonoGame leaves out: song visualization
// (IsVisualizationEnabled, GetVisualizationData and VisualizationData.Frequencies). The other members
// that the game calls hand on to MonoGame's own MediaPlayer. Frequencies is the spectrum of the playing
// song's own samples at PlayPosition: the NVorbis inside MonoGame decodes the song's .ogg from the
// content folder, and FftSharp transforms it.
extern alias MonoGame;

using System;
using System.Collections.ObjectModel;
using System.IO;
using NVorbis;
using Base = MonoGame::Microsoft.Xna.Framework.Media.MediaPlayer;

namespace Microsoft.Xna.Framework.Media
{
    static class MediaPlayer
    {
        /// <summary>
        /// Samples per transform: 512 give the 256 bins of VisualizationData.
        /// </summary>
        const int WINDOW = 2 * VisualizationData.SIZE;
        /// <summary>
        /// Decibels below full scale that map to 0; full scale maps to 1.
        /// </summary>
        const double RANGE_DB = 80;

        static Song song;
        static VorbisReader reader;

        public static bool IsVisualizationEnabled { get; set; }

        public static float Volume
        {
            get { return Base.Volume; }
            set { Base.Volume = value; }
        }

        public static TimeSpan PlayPosition
        {
            get { return Base.PlayPosition; }
        }

        public static void Play(Song song)
        {
            if (song != MediaPlayer.song)
            {
                if (reader != null) { reader.Dispose(); }
                // The content pipeline leaves the song's .ogg beside its .xnb under the song's name.
                reader = new VorbisReader(TitleContainer.OpenStream(Path.Combine("Content", song.Name + ".ogg")), true);
                MediaPlayer.song = song;
            }
            Base.Play(song);
        }

        public static void Pause()
        {
            Base.Pause();
        }

        public static void Resume()
        {
            Base.Resume();
        }

        public static void GetVisualizationData(VisualizationData data)
        {
            Array.Clear(data.values, 0, data.values.Length);
            if (!IsVisualizationEnabled || reader == null)
            {
                return;
            }

            reader.DecodedTime = Base.PlayPosition;
            float[] samples = new float[WINDOW * reader.Channels];
            int read = reader.ReadSamples(samples, 0, samples.Length) / reader.Channels;
            // Channels are mixed down to one; past the song's end the rest stays silent.
            double[] mono = new double[WINDOW];
            for (int i = 0; i < read; i++)
            {
                for (int c = 0; c < reader.Channels; c++)
                {
                    mono[i] += samples[i * reader.Channels + c] / reader.Channels;
                }
            }
            new FftSharp.Windows.Hanning().ApplyInPlace(mono);
            double[] decibels = FftSharp.FFT.Power(FftSharp.FFT.Forward(mono));
            for (int i = 0; i < data.values.Length; i++)
            {
                data.values[i] = (float)Math.Clamp(1 + decibels[i] / RANGE_DB, 0, 1);
            }
        }
    }

    class VisualizationData
    {
        public const int SIZE = 256;

        internal readonly float[] values = new float[SIZE];

        /// <summary>
        /// Loudness of each frequency band from low to high, 0 to 1.
        /// </summary>
        public ReadOnlyCollection<float> Frequencies { get; }

        public VisualizationData()
        {
            Frequencies = Array.AsReadOnly(values);
        }
    }
}
