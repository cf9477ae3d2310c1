using System;
using System.Collections;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace CYTATOR.Syverio.IO
{
    public static class FileLoader
    {
        /// <summary>
        /// Coroutine reading an image file in the background, then giving it as a sprite to onLoaded
        /// (not called when the file can't be read or decoded).
        /// </summary>
        public static IEnumerator LoadSpriteAsync(string path, Action<Sprite> onLoaded)
        {
            Task<byte[]> reading = File.ReadAllBytesAsync(path);
            yield return new WaitUntil(() => reading.IsCompleted);

            Texture2D texture = new Texture2D(2, 2);
            if (reading.IsCompletedSuccessfully && texture.LoadImage(reading.Result))
            {
                onLoaded?.Invoke(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
            }
            else
            {
                Debug.LogError("FileLoader: unable to load the image " + path);
            }
        }
    }
}
