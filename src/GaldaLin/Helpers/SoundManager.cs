/*
 * Plays short WAV clips through one shared mixer. Load decodes a file from the sound folder into a
 * float array at 44100 Hz stereo and caches it under a case-insensitive id. Play and PlayLoop wrap
 * a cached sound in a new Voice, scale it by the clip's volume and add it to the mixer. Initialize
 * must run first: until it builds the mixer, which it never does off Windows, both play calls
 * return quietly. Stopping sets a flag on the clip's tracked voice, so that voice's next read
 * returns zero and the mixer drops it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace RenviRa.GaldaLin.Helpers
{
    public static class SoundManager
    {
        private const string SoundExtension = ".wav";
        /// <summary>
        /// Every decoded clip is brought to this rate and channel count so it matches the mixer
        /// format built in Initialize, which AddMixerInput requires.
        /// </summary>
        private const int TargetSampleRate = 44100;
        private const int TargetChannels = 2;

        /// <summary>
        /// Output needs WaveOut, which opens only on Windows; elsewhere clips still load.
        /// </summary>
        private static readonly bool Enabled = OperatingSystem.IsWindows();
        /// <summary>
        /// Ids ignore case, so "Hit" and "hit" share one entry.
        /// </summary>
        private static readonly Dictionary<string, Clip> Clips = new Dictionary<string, Clip>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, DateTime> LastPlay = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The trailing separator matters because Load joins folder, id and extension by plain
        /// concatenation.
        /// </summary>
        private static string soundFolder = @"Sound\";
        private static WaveOutEvent outputDevice;
        private static MixingSampleProvider mixer;

        public static bool Muted { get; set; }

        private class CachedSound
        {
            public float[] Samples;
            public WaveFormat WaveFormat;
        }

        private class Clip
        {
            public CachedSound Sound;
            public bool Loops;
            public double Volume;
            public bool ExclusiveVoice;
            /// <summary>
            /// Stop and PlayLoop act on this voice. Play sets it only for exclusive clips, so a
            /// non-exclusive Play leaves it unchanged.
            /// </summary>
            public Voice ActiveVoice;
        }

        private class Voice : ISampleProvider
        {
            private readonly CachedSound sound;
            private readonly bool loop;
            private int position;

            /// <summary>
            /// Volatile because the output device's thread reads this in Read while callers set it
            /// from another thread.
            /// </summary>
            public volatile bool Stopped;

            public Voice(CachedSound sound, bool loop)
            {
                this.sound = sound;
                this.loop = loop;
            }

            public WaveFormat WaveFormat => sound.WaveFormat;

            /// <summary>
            /// Copies from the current position onward. For a 100-sample clip and count 60, the
            /// first call returns 60. The second copies 40, then a non-looping voice stops and
            /// returns 40, which is short, so the mixer removes it. A looping voice instead wraps
            /// to 0 and returns 60.
            /// </summary>
            public int Read(float[] buffer, int offset, int count)
            {
                if (Stopped) return 0;

                var written = 0;
                while (written < count)
                {
                    if (position >= sound.Samples.Length)
                    {
                        // A clip played to its end counts as stopped, so PlayLoop can start it
                        // again.
                        if (!loop) { Stopped = true; break; }
                        position = 0;
                    }

                    var remaining = sound.Samples.Length - position;
                    var toCopy = Math.Min(remaining, count - written);
                    Array.Copy(sound.Samples, position, buffer, offset + written, toCopy);
                    position += toCopy;
                    written += toCopy;
                }

                return written;
            }
        }

        public static void Initialize()
        {
            if (!Enabled) return;

            var format = WaveFormat.CreateIeeeFloatWaveFormat(TargetSampleRate, TargetChannels);
            // ReadFully keeps the mixer returning silence when it has no inputs, so the device
            // keeps running rather than ending playback.
            mixer = new MixingSampleProvider(format) { ReadFully = true };
            outputDevice = new WaveOutEvent();
            outputDevice.Init(mixer);
            outputDevice.Play();
        }

        /// <summary>
        /// Reads clips from the given folder, then starts output. A missing folder throws, so the
        /// caller can report it.
        /// </summary>
        public static void Initialize(string folder)
        {
            if (!Directory.Exists(folder)) throw new DirectoryNotFoundException(folder);

            // With '/' as the separator, "Audio/" and "Audio" both become "Audio/".
            soundFolder = Path.TrimEndingDirectorySeparator(folder) + Path.DirectorySeparatorChar;
            Initialize();
        }

        public static void Shutdown()
        {
            // Voices are flagged and inputs removed before the device is disposed.
            Stop();
            outputDevice?.Dispose();
            outputDevice = null;
            mixer = null;
        }

        public static bool Load(string id, double initialVolume, bool loops, bool exclusive)
        {
            // An id already cached returns true without rereading, and any new volume, loops or
            // exclusive values are ignored.
            if (Clips.ContainsKey(id)) return true;

            var path = soundFolder + id + SoundExtension;
            // A missing file gives false, but a decode failure such as an unsupported channel
            // count throws.
            if (!File.Exists(path)) return false;

            var sound = Decode(path);
            Clips[id] = new Clip
            {
                Sound = sound,
                Loops = loops,
                Volume = initialVolume,
                ExclusiveVoice = exclusive
            };

            return true;
        }

        public static void Play(string id)
        {
            if (Muted) return;
            if (mixer == null) return;

            Clip clip;
            if (!Clips.TryGetValue(id, out clip)) return;

            // For an exclusive clip the earlier copy is cut off, so only one sounds. Other clips
            // may overlap themselves.
            if (clip.ExclusiveVoice && clip.ActiveVoice != null)
            {
                clip.ActiveVoice.Stopped = true;
            }

            // Play never loops, even for a clip loaded with loops.
            var voice = new Voice(clip.Sound, false);
            if (clip.ExclusiveVoice)
                clip.ActiveVoice = voice;

            var processor = new VolumeSampleProvider(voice)
            {
                Volume = (float)clip.Volume
            };

            mixer.AddMixerInput(processor);
        }

        public static void PlayLoop(string id)
        {
            if (Muted) return;
            if (mixer == null) return;

            Clip clip;
            if (!Clips.TryGetValue(id, out clip)) return;

            // A still-running tracked voice blocks a restart. A non-looping voice that played to
            // its end has Stopped set, so it does not block.
            if (clip.ActiveVoice != null && !clip.ActiveVoice.Stopped) return;

            // The voice loops only if the clip was loaded with the loops flag.
            var voice = new Voice(clip.Sound, clip.Loops);
            // Tracked whatever the exclusive flag, so Stop(id) can reach it.
            clip.ActiveVoice = voice;

            var processor = new VolumeSampleProvider(voice)
            {
                Volume = (float)clip.Volume
            };

            mixer.AddMixerInput(processor);
        }

        public static void Stop(string id)
        {
            Clip clip;
            if (!Clips.TryGetValue(id, out clip)) return;
            if (clip.ActiveVoice == null) return;

            clip.ActiveVoice.Stopped = true;
            // Clearing the reference lets PlayLoop start the clip again at once.
            clip.ActiveVoice = null;
        }

        public static void Stop()
        {
            foreach (var clip in Clips.Values)
            {
                if (clip.ActiveVoice != null)
                {
                    clip.ActiveVoice.Stopped = true;
                    clip.ActiveVoice = null;
                }
            }

            // Also drops voices from non-exclusive Play calls, which no clip tracks and so no flag
            // above can reach.
            mixer?.RemoveAllMixerInputs();
        }

        private static CachedSound Decode(string asset)
        {
            using (var reader = new WaveFileReader(asset))
            {
                var list = new List<float>();

                ISampleProvider converter = reader.ToSampleProvider();
                // Resampling comes before the channel step, so a 22050 Hz mono file is resampled
                // and then duplicated to stereo.
                if (converter.WaveFormat.SampleRate != TargetSampleRate)
                    converter = new WdlResamplingSampleProvider(converter, TargetSampleRate);

                var channels = converter.WaveFormat.Channels;
                // Mono is copied to both channels. Any other count but two, for example 6, throws
                // and the clip is not cached.
                if (channels == 1)
                    converter = new MonoToStereoSampleProvider(converter);
                else if (channels != TargetChannels)
                    throw new NotSupportedException("Unsupported channel count: " + channels.ToString());

                // One second of audio per read: 44100 × 2 = 88200 floats.
                var buffer = new float[TargetSampleRate * TargetChannels];
                while (true)
                {
                    var read = converter.Read(buffer, 0, buffer.Length);
                    if (read == 0)
                        break;
                    for (int i = 0; i < read; i++)
                        list.Add(buffer[i]);
                }

                // The format comes from the end of the converter chain, so it is the 44100 Hz
                // stereo float format the mixer expects.
                return new CachedSound
                {
                    Samples = list.ToArray(),
                    WaveFormat = converter.WaveFormat,
                };
            }
        }
    }
}
