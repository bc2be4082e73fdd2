// Stand-in for Unity's VideoPlayer: renders nothing; every URL's clip lasts 300 frames at 30 fps, counted once prepared; a missing local file is an error, and a VideoClip source (no clips here) never prepares.
using System;
using System.IO;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        const float FrameRate = 30f;
        const ulong Frames = 300;

        public string url;
        public VideoSource source;
        public VideoRenderMode renderMode;
        public Renderer targetMaterialRenderer;
        public bool playOnAwake = true;
        [field: NonSerialized] public event EventHandler prepareCompleted;
        [field: NonSerialized] public event ErrorEventHandler errorReceived;
        [NonSerialized] bool preparing, prepared, playing, scheduled;
        [NonSerialized] long currentFrame;
        [NonSerialized] double time;

        public bool isPrepared { get { return prepared; } }
        public bool isPlaying { get { return playing; } }
        public long frame { get { return currentFrame; } }
        public ulong frameCount { get { return prepared ? Frames : 0; } }

        public void Prepare()
        {
            if (prepared || source == VideoSource.VideoClip) return;
            preparing = true;
            Schedule();
        }

        public void Play()
        {
            playing = true;
            Prepare();
            Schedule();
        }

        public void Stop()
        {
            preparing = prepared = playing = false;
            currentFrame = 0;
            time = 0;
        }

        void Schedule()
        {
            if (scheduled) return;
            scheduled = true;
            NextFrame.Add(Step);
        }

        void Step()
        {
            scheduled = false;
            if (destroyed) return;
            if (!prepared)
            {
                if (!preparing) return;
                preparing = false;
                var path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
                // A URL with any other scheme, such as http, prepares without being fetched.
                if (!path.Contains("://") && !File.Exists(path))
                {
                    playing = false;
                    if (errorReceived != null) errorReceived(this, "Cannot read file " + path);
                    return;
                }
                prepared = true;
                if (prepareCompleted != null) prepareCompleted(this);
            }
            else if (playing)
            {
                time += Time.deltaTime;
                // Playback just stops at the end: there is no isLooping or loopPointReached here,
                // unlike Unity, which raises loopPointReached at the end and restarts when
                // isLooping is set.
                if (time >= Frames / FrameRate) playing = false;
                else currentFrame = (long)(time * FrameRate);
            }
            if (playing) Schedule();
        }
    }
}
