/*
 * Shows an optional logo. At Start it looks in the streaming assets Client folder for a file named
 * client_logo with any extension and loads the first match that is not a .meta file into the
 * attached Image, asynchronously. When no such file is found, it hides its GameObject.
 */
using CYTATOR.Syverio.IO;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CYTATOR.SyverioLive.UI
{
    [RequireComponent(typeof(Image))]
    public class ClientLogo : MonoBehaviour
    {
        private const string CLIENT_LOGO_NAME = "client_logo";

        public Image Image
        {
            get { return GetComponent<Image>(); }
        }

        void Start()
        {
            string logoFolder = Application.streamingAssetsPath + "/Client";
            bool hasALogo = false;
            if (System.IO.Directory.Exists(logoFolder))
            {
                System.IO.DirectoryInfo clientDirectory = new System.IO.DirectoryInfo(logoFolder);
                System.IO.FileInfo[] clientLogos = clientDirectory.GetFiles(CLIENT_LOGO_NAME + ".*");
                if (clientLogos.Length > 0)
                {
                    foreach (System.IO.FileInfo clientLogo in clientLogos)
                    {
                        // Example: with client_logo.png and client_logo.png.meta present, the
                        // .meta file is skipped, and the loop stops at whichever other match comes
                        // first after starting its load.
                        if (!clientLogo.Name.EndsWith(".meta"))
                        {
                            StartCoroutine(FileLoader.LoadSpriteAsync(clientLogo.FullName, (Sprite) => {
                                Image.sprite = Sprite;
                            }));
                            hasALogo = true;
                            break;
                        }
                    }
                }
            }
            // The Image is enabled as soon as the load starts; the sprite appears once the
            // coroutine's callback assigns it.
            if (hasALogo)
                Image.enabled = true;
            else
                gameObject.SetActive(false);
        }
    }
}
