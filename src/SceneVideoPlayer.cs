using AForge.Video.DirectShow;
using AlriLio.Utils.Common;
using SuperMap.Realspace;
using SuperMap.Realspace.SpatialAnalyst;
using System;
using System.IO;

namespace AlriLio.Utils.Supermap
{
    /// <summary>
    /// 视频播放类(半球视图中播放)
    /// </summary>
    public class SceneVideoPlayer : IDisposable
    {
        /// <summary>
        /// 支持循环播放
        /// </summary>
        public bool IsLoop { get { return isLoop; } set { isLoop = value; } }

        /// <summary>
        /// 在三维视图中播放视频
        /// </summary>
        /// <param name="scene">三维场景</param>
        /// <param name="videoFile">视频文件</param>
        /// <param name="playSetting">播放设置</param>
        public void Play(Scene scene, string videoFile, VideoPalySetting playSetting)
        {
            if (scene == null || string.IsNullOrEmpty(videoFile) || playSetting == null) return;
            if (!File.Exists(videoFile)) throw new FileNotFoundException(string.Format("视频文件：{0} 不存在。", videoFile));
            // The projection image is created once for a scene and reused on later calls; another
            // scene first releases the player from the one before.
            if (m_scene != scene) Dispose();
            if (m_projectionImage == null) m_projectionImage = new ProjectionImage(scene);
            m_scene = scene;
            // Removing before adding keeps scene_Closed subscribed only once when Play is called
            // again.
            scene.Closed -= new SuperMap.UI.SceneClosedEventHandler(scene_Closed);
            scene.Closed += new SuperMap.UI.SceneClosedEventHandler(scene_Closed);
            m_projectionImage.Position = playSetting.Position;
            m_projectionImage.Heading = playSetting.Heading;
            m_projectionImage.Pitch = playSetting.Pitch;
            m_projectionImage.VerticalFov = playSetting.VerticalFov;
            m_projectionImage.HorizontalFov = playSetting.HorizontalFov;
            m_projectionImage.Build();
            Play(videoFile);
        }

        ProjectionImage m_projectionImage = null;
        Scene m_scene = null;
        FileVideoSource fileVideoSource = null;
        bool isLoop = true;

        void Play(string videoFile)
        {
            // Any earlier source is detached and stopped before a new one starts, so only one
            // source ever feeds frames.
            Stop();
            fileVideoSource = new FileVideoSource(videoFile);
            fileVideoSource.NewFrame += new AForge.Video.NewFrameEventHandler(fileVideoSource_NewFrame);
            fileVideoSource.PlayingFinished += new AForge.Video.PlayingFinishedEventHandler(fileVideoSource_PlayingFinished);
            fileVideoSource.Start();
         }

        /// <summary>
        /// 停止播放
        /// </summary>
        public void Stop()
        {
            if (fileVideoSource != null)
            {
                fileVideoSource.NewFrame -= new AForge.Video.NewFrameEventHandler(fileVideoSource_NewFrame);
                fileVideoSource.PlayingFinished -= new AForge.Video.PlayingFinishedEventHandler(fileVideoSource_PlayingFinished);
                fileVideoSource.Stop();
                fileVideoSource = null;
            }
        }

        void fileVideoSource_PlayingFinished(object sender, AForge.Video.ReasonToFinishPlaying reason)
        {
            try
            {
                // Only a normal end of the file restarts playback when looping; a stop or an error
                // ends it. The finished source raises this on its own thread, so it is let go
                // rather than stopped: Stop would wait on that very thread.
                if (reason == AForge.Video.ReasonToFinishPlaying.EndOfStreamReached && isLoop)
                {
                    string videoFile = fileVideoSource.Source;
                    fileVideoSource = null;
                    Play(videoFile);
                }
            }
            catch (Exception exp)
            {
                LoggingService.Error("播放失败：" + exp.Message);
                LoggingService.Debug(exp.StackTrace);
            }
        }

        void fileVideoSource_NewFrame(object sender, AForge.Video.NewFrameEventArgs eventArgs)
        {
            if (m_projectionImage != null)
            {
                // Each decoded frame replaces the image projected into the scene.
                m_projectionImage.SetImage(eventArgs.Frame);
            }
        }

        #region IDisposable 成员

        void scene_Closed(object sender, System.EventArgs e)
        {
            // Closing the scene stops playback and disposes the projection image, so Play must be
            // called again after the scene reopens.
            Dispose();
         }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            if (fileVideoSource != null)
            {
                fileVideoSource.NewFrame -= new AForge.Video.NewFrameEventHandler(fileVideoSource_NewFrame);
                fileVideoSource.PlayingFinished -= new AForge.Video.PlayingFinishedEventHandler(fileVideoSource_PlayingFinished);
                fileVideoSource.Stop();
                fileVideoSource = null;
            }
            if (m_projectionImage != null)
            {
                m_projectionImage.Dispose();
                m_projectionImage = null;
            }
            if (m_scene != null)
            {
                m_scene.Closed -= new SuperMap.UI.SceneClosedEventHandler(scene_Closed);
                m_scene = null;
            }
        }
        #endregion
    }

    /// <summary>
    /// 播放设置类
    /// </summary>
    public class VideoPalySetting
    {
        /// <summary>
        /// 视频中心点位置
        /// </summary>
        public SuperMap.Data.Point3D Position { get; set; }

        /// <summary>
        /// 图像朝向(0 - 360)
        /// </summary>
        public double Heading { get; set; }

        /// <summary>
        /// 图像俯仰(0 - 360)
        /// </summary>
        public double Pitch { get; set; }

        /// <summary>
        /// 垂直视场角(0 - 360)
        /// </summary>
        public double VerticalFov { get; set; }

        /// <summary>
        /// 水平视场角(0 - 360)
        /// </summary>
        public double HorizontalFov { get; set; }
    }
}
