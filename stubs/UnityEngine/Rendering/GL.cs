// Stand-in for UnityEngine.GL, Graphics and ScreenCapture: immediate-mode state (matrices, the primitive being built) and clears of the active render texture; nothing is drawn; a screenshot is a PNG of the screen as the stand-in keeps it.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class GL
    {
        public const int LINES = 1;
        private static readonly Stack<Matrix4x4> stack = new Stack<Matrix4x4>();
        private static readonly List<Vector3> vertices = new List<Vector3>();
        private static int mode = -1;
        private static UnityEngine.Color color = UnityEngine.Color.white;

        private static Matrix4x4 modelview = Matrix4x4.identity;

        public static void PushMatrix() { stack.Push(modelview); }
        public static void PopMatrix() { modelview = stack.Count > 0 ? stack.Pop() : Matrix4x4.identity; }

        // Maps pixels (left..right, bottom..top) to the view; only the modelview identity is kept here.
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { modelview = Matrix4x4.identity; }

        public static void Begin(int mode) { GL.mode = mode; vertices.Clear(); }
        public static void Color(UnityEngine.Color c) { color = c; }
        public static void Vertex(Vector3 v) { if (mode >= 0) vertices.Add(v); else Debug.LogError("GL.Vertex outside GL.Begin/GL.End"); }
        public static void End() { mode = -1; }

        public static void Clear(bool clearDepth, bool clearColor, UnityEngine.Color backgroundColor, float depth = 1f)
        {
            if (clearColor && RenderTexture.active != null) RenderTexture.active.Fill(backgroundColor);
        }
    }

    public static class Graphics
    {
        // Checks its arguments as the engine does; nothing is drawn.
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix, int materialIndex)
        {
            if (mesh == null) throw new System.ArgumentNullException("mesh");
            if (materialIndex < 0 || materialIndex >= mesh.subMeshCount) Debug.LogError("Failed getting triangles. Submesh index is out of bounds.");
        }
    }

    public static class ScreenCapture
    {
        // A PNG of the screen, superSize times larger, under persistentDataPath unless the name is a full path.
        public static void CaptureScreenshot(string filename, int superSize)
        {
            var screen = RenderTexture.Screen();
            int k = System.Math.Max(superSize, 1), w = screen.width * k, h = screen.height * k;
            var shot = new Texture2D(w, h, TextureFormat.RGBA32, false);
            var c = screen.pixels.Length > 0 ? screen.pixels[0] : UnityEngine.Color.black;
            shot.Fill(c);
            File.WriteAllBytes(Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename), shot.EncodeToPNG());
        }
    }
}
