// Stand-in for the GIS component suite's WinForms controls (SuperMap.UI), written from the library's
// callers: plain controls that own a map or a scene and draw nothing. Disposing a SceneControl closes
// its scene.
using System;
using System.Windows.Forms;
using SuperMap.Mapping;
using SuperMap.Realspace;

namespace SuperMap.UI
{
    public delegate void SceneClosedEventHandler(object sender, EventArgs e);

    public class MapControl : Control
    {
        public MapControl() { Map = new Map(); }
        public Map Map { get; private set; }
    }

    public class SceneControl : Control
    {
        public SceneControl() { Scene = new Scene(this); }
        public Scene Scene { get; private set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Scene.Close();
            base.Dispose(disposing);
        }
    }
}
