// Stand-in for AForge.Video and AForge.Video.DirectShow (video decoding through DirectShow), written
// from the library's callers: FileVideoSource decodes the frames of an animated GIF with
// System.Drawing on a background thread. Leaves out every other video format and source.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;

namespace AForge.Video
{
    public class NewFrameEventArgs : EventArgs
    {
        public NewFrameEventArgs(Bitmap frame) { Frame = frame; }
        public Bitmap Frame { get; private set; }
    }

    public enum ReasonToFinishPlaying { EndOfStreamReached, VideoSourceError }

    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);

    public delegate void PlayingFinishedEventHandler(object sender, ReasonToFinishPlaying reason);
}

namespace AForge.Video.DirectShow
{
    public class FileVideoSource
    {
        private const int FrameDelayTag = 0x5100;
        private Thread thread;
        private volatile bool stopping;

        public FileVideoSource(string fileName) { Source = fileName; }

        public string Source { get; private set; }
        public event NewFrameEventHandler NewFrame;
        public event PlayingFinishedEventHandler PlayingFinished;

        public void Start()
        {
            stopping = false;
            thread = new Thread(Decode) { IsBackground = true };
            thread.Start();
        }

        /// <summary>Ends playback; from another thread it also waits for the decoder to finish.</summary>
        public void Stop()
        {
            stopping = true;
            if (thread != null && thread != Thread.CurrentThread) thread.Join();
        }

        private void Decode()
        {
            var reason = ReasonToFinishPlaying.EndOfStreamReached;
            try
            {
                using (var video = Image.FromFile(Source))
                {
                    int count = video.GetFrameCount(FrameDimension.Time);
                    for (int i = 0; i < count && !stopping; i++)
                    {
                        video.SelectActiveFrame(FrameDimension.Time, i);
                        using (var frame = new Bitmap(video))
                        {
                            var handler = NewFrame;
                            if (handler != null) handler(this, new NewFrameEventArgs(frame));
                        }
                        Thread.Sleep(Delay(video, i));
                    }
                }
            }
            catch (Exception)
            {
                reason = ReasonToFinishPlaying.VideoSourceError;
            }
            if (stopping) return;
            var finished = PlayingFinished;
            if (finished != null) finished(this, reason);
        }

        /// <summary>
        /// The frame's delay in milliseconds (the GIF stores hundredths of a second), 40 when absent.
        /// The property holds every frame's delay, or (libgdiplus) only the active frame's.
        /// </summary>
        private static int Delay(Image video, int frame)
        {
            try
            {
                byte[] delays = video.GetPropertyItem(FrameDelayTag).Value;
                int delay = BitConverter.ToInt32(delays, delays.Length > 4 ? frame * 4 : 0) * 10;
                return delay > 0 ? delay : 40;
            }
            catch (Exception)
            {
                return 40;
            }
        }
    }
}
