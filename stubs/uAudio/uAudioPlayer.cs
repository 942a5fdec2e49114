// Stand-in for the uAudio MP3 player: a small replacement that decodes the file for real with
// NLayer's MpegFile but has no sound device. Play starts a background loop (through
// NAudio.runFunc.fireSafe) that reads the decoded samples at real-time pace and drops them.
using System;
using System.Diagnostics;
using System.Threading;
using NLayer;
using UnityEngine;
using uAudio.uAudio_backend;

namespace uAudio.uAudio_backend
{
    public enum PlayBackState
    {
        Unknown, Ready, Playing, Stopped
    }
}

namespace uAudio
{
    public class uAudioPlayer : MonoBehaviour
    {
        private readonly object m_lock = new object();
        private MpegFile m_file;
        private volatile int m_generation;
        private volatile PlayBackState m_state = PlayBackState.Stopped;
        private long m_playedTicks;

        /// <summary>
        /// 0 to 1; kept, as there is no device to send it to.
        /// </summary>
        public float Volume = 1f;

        public TimeSpan TotalTime { get; private set; }

        public TimeSpan CurrentTime
        {
            get { return new TimeSpan(Interlocked.Read(ref m_playedTicks)); }
        }

        public PlayBackState PlaybackState
        {
            get { return m_state; }
        }

        public bool IsPlaying
        {
            get { return m_state == PlayBackState.Playing; }
        }

        /// <summary>
        /// A readable file is Ready; one NLayer can't read is Unknown with zero TotalTime.
        /// </summary>
        public void LoadFile(string p_fileName)
        {
            Stop();
            Interlocked.Exchange(ref m_playedTicks, 0);
            TotalTime = TimeSpan.Zero;
            try
            {
                m_file = new MpegFile(p_fileName);
                TotalTime = m_file.Duration;
                m_state = PlayBackState.Ready;
            }
            catch (Exception)
            {
                m_file = null;
                m_state = PlayBackState.Unknown;
            }
        }

        public void Play()
        {
            if (m_state != PlayBackState.Ready)
            {
                return;
            }
            m_state = PlayBackState.Playing;
            if (m_file != null)
            {
                MpegFile file = m_file;
                int generation = m_generation;
                m_file = null;
                NAudio.runFunc.fireSafe(() => PlayLoop(file, generation));
            }
        }

        /// <summary>
        /// Holds the song (Ready) or goes on playing.
        /// </summary>
        public void Pause()
        {
            if (m_state == PlayBackState.Playing)
            {
                m_state = PlayBackState.Ready;
            }
            else
            {
                Play();
            }
        }

        public void Stop()
        {
            lock (m_lock)
            {
                m_generation++;
                m_file?.Dispose();
                m_file = null;
                m_state = PlayBackState.Stopped;
            }
        }

        private void PlayLoop(MpegFile p_file, int p_generation)
        {
            double samplesPerSecond = p_file.SampleRate * p_file.Channels;
            float[] buffer = new float[Math.Max(1, (int)samplesPerSecond / 20)];
            long samples = 0;
            Stopwatch clock = new Stopwatch();
            try
            {
                while (p_generation == m_generation)
                {
                    if (m_state != PlayBackState.Playing)
                    {
                        clock.Stop();
                        Thread.Sleep(10);
                        continue;
                    }
                    clock.Start();
                    if (samples / samplesPerSecond > clock.Elapsed.TotalSeconds)
                    {
                        Thread.Sleep(5);
                        continue;
                    }
                    int read = p_file.ReadSamples(buffer, 0, buffer.Length);
                    if (read <= 0)
                    {
                        break;
                    }
                    samples += read;
                    Interlocked.Exchange(ref m_playedTicks, TimeSpan.FromSeconds(samples / samplesPerSecond).Ticks);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                p_file.Dispose();
                lock (m_lock)
                {
                    if (p_generation == m_generation)
                    {
                        m_state = PlayBackState.Stopped;
                    }
                }
            }
        }
    }
}
