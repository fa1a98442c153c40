// Stand-in for scene loading and file fetching: AsyncOperation, SceneManager.LoadSceneAsync (runs the scene
// builder the start registered), WWW and UnityWebRequest on file:// paths (read the file, or set error).
using System.IO;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; protected set; }
        public float progress { get; protected set; }
        public bool allowSceneActivation = true;
    }

    public class WWW
    {
        public string text { get; }
        public string error { get; }
        public bool isDone => true;
        public WWW(string url)
        {
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            if (path != "" && File.Exists(path)) text = System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(path));
            else { error = "Cannot read: " + url; text = ""; }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public class LoadingOperation : AsyncOperation
    {
        internal int sceneIndex;
        internal LoadingOperation(int index) { sceneIndex = index; progress = 0.9f; }
        internal void Finish() { progress = 1; isDone = true; }
    }

    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            LoadingOperation op = new LoadingOperation(sceneBuildIndex);
            Engine.loading = op;
            return op;
        }
    }
}

namespace UnityEngine.Networking
{
    public static class DownloadHandlerTexture
    {
        public static Texture2D GetContent(UnityWebRequest www) => www.texture;
    }

    /// <summary>Reads a file:// address; a texture request gives a blank texture of placeholder size.</summary>
    public class UnityWebRequest
    {
        readonly string url;
        internal Texture2D texture;
        public string error { get; private set; }
        public bool isNetworkError => error != null;
        public bool isHttpError => false;
        public UnityWebRequest(string url) { this.url = url; }

        public AsyncOperation SendWebRequest()
        {
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            // The file is not decoded: the texture is blank and of fixed size, while Unity gives
            // the image's pixels and real size.
            if (File.Exists(path)) texture = new Texture2D(112, 112) { name = Path.GetFileNameWithoutExtension(path) };
            else error = "Cannot connect to destination host";
            return new DoneOperation();
        }
        public void Dispose() => texture = null;
        class DoneOperation : AsyncOperation { public DoneOperation() { isDone = true; progress = 1; } }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri);
    }
}
