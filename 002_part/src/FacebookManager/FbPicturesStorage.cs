using System;
using System.Collections.Generic;
using UnityEngine;

namespace FacebookManager
{
    /// <summary>
    /// Facebook users' pictures, loaded once an id and kept.
    /// </summary>
    public static class FbPicturesStorage
    {
        private static readonly Dictionary<string, Sprite> pictures = new Dictionary<string, Sprite>();

        public static event Action<string> PictureLoaded = delegate { };

        public static string GetPictureUrl(string fbId)
        {
            return "https://graph.facebook.com/" + fbId + "/picture";
        }

        public static Sprite GetPicture(string fbId)
        {
            Sprite picture;
            pictures.TryGetValue(fbId, out picture);
            return picture;
        }

        /// <summary>
        /// The picture's image can't be downloaded here: a placeholder texture named after the id
        /// stands for it.
        /// </summary>
        public static void LoadPicture(string fbId)
        {
            var texture = new Texture2D(50, 50) { name = GetPictureUrl(fbId) };
            pictures[fbId] = Sprite.Create(texture, new Rect(0, 0, 50, 50), new Vector2(0.5f, 0.5f));
            PictureLoaded(fbId);
        }
    }
}
