/*
 * Keeps a single manager object that survives scene loads and turns queued downloads into
 * textures. A caller passes a WWW to CreateTextureUnwrapper and gets back a TextureUnwrapper,
 * which is placed on a shared queue. Each frame, Update takes at most one unwrapper off the queue
 * and reads its texture. The caller yields on WaitForUnwrapCompletion and then reads Texture.
 */
using System.Collections;
using UnityEngine;

public class TextureLoadManagerPromo : MonoBehaviour
{
    private static TextureLoadManagerPromo _instance;

    private Queue _waitingTextureQueue;

    public static TextureLoadManagerPromo FindTextureLoadManager()
    {
        // The instance is built lazily on first request, and DontDestroyOnLoad keeps the same
        // manager across scene changes.
        if (_instance == null) {
            GameObject go = new GameObject("_TextureLoadManager");
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<TextureLoadManagerPromo>();
            _instance.Init();
        }

        return _instance;
    }

    private void Init()
    {
        // The synchronized wrapper locks each Enqueue and Dequeue, so callers on other threads can
        // add work safely.
        _waitingTextureQueue = Queue.Synchronized(new Queue());
    }

    public TextureUnwrapper CreateTextureUnwrapper(WWW loadingTexture)
    {
        TextureUnwrapper unwrapper = new TextureUnwrapper(loadingTexture);
        _waitingTextureQueue.Enqueue(unwrapper);
        return unwrapper;
    }

    private void Update()
    {
        // Only one unwrapper is handled per frame, so a backlog of N textures takes N frames to
        // clear.
        if (_waitingTextureQueue.Count > 0) {
            TextureUnwrapper unwrapper = (TextureUnwrapper) _waitingTextureQueue.Dequeue();
            unwrapper.Unwrap();
        }
    }

    public class TextureUnwrapper {
        private WWW _loadingTexture;
        private Texture2D _texture;
        private bool _isUnwrapped;

        public TextureUnwrapper(WWW loadingTexture) {
            _loadingTexture = loadingTexture;
        }

        public Texture2D Texture {
            get {
                return _texture;
            }
        }

        /// <summary>
        /// This yields once per frame until Unwrap has run; before that, Texture returns null.
        /// </summary>
        public IEnumerator WaitForUnwrapCompletion() {
            while (!_isUnwrapped) {
                yield return 0;
            }
        }

        public void Unwrap() {
            _texture = _loadingTexture.texture;
            _loadingTexture = null;
            _isUnwrapped = true;
        }
    }
}
