using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ApplicationUtils {
	/// <summary>
	/// Images downloaded from the web root (images/&lt;id&gt;.png), one texture per id for the whole
	/// session. GetImage returns the texture at once; the download fills it in when it arrives.
	/// </summary>
	public static class ExternalImages {
		private static Dictionary<string, Texture2D> images = new Dictionary<string, Texture2D>();

		public static Texture2D GetImage (string id) {
			Texture2D image;
			if (!images.TryGetValue(id, out image)) {
				image = new Texture2D(1, 1, TextureFormat.ARGB32, false);
				image.name = id;
				GameObject.DontDestroyOnLoad(image);
				images.Add(id, image);
				Coroutines.Run(Load(Support.absoluteAddress + "images/" + id + ".png", image));
			}
			return image;
		}

		static IEnumerator Load (string address, Texture2D image) {
			WWW www = new WWW(address);
			yield return www;

			if (string.IsNullOrEmpty(www.error)) {
				www.LoadImageIntoTexture(image);
			} else {
				Debug.LogError("Error loading image from '" + address + "'.\n" + www.error);
			}
		}
	}
}
