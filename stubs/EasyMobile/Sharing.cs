// Stand-in for the EasyMobile plugin (sharing): the image is saved as a PNG under persistentDataPath and the share is logged.
using System.IO;
using UnityEngine;

namespace EasyMobile
{
    public static class Sharing
    {
        public static void ShareTexture2D(Texture2D texture, string filename, string message, string subject)
        {
            if (texture == null)
            {
                Debug.LogWarning("EasyMobile: nothing to share");
                return;
            }
            string path = Path.Combine(Application.persistentDataPath, filename + ".png");
            File.WriteAllBytes(path, texture.EncodeToPNG());
            Debug.Log("EasyMobile: sharing " + path + " (message: \"" + message + "\", subject: \"" + subject + "\")");
        }
    }
}
