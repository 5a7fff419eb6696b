using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using TMPro;
using UnityEngine;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;

namespace Ixtefen
{
	/// <summary>
	/// The studio's helpers. Duello.Utils derives from this class, so both names reach the same
	/// members.
	/// </summary>
	public class Utils
	{
		private static readonly DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Waits in real time, so it keeps running while Time.timeScale is 0.
		/// </summary>
		public static IEnumerator WaitForSecondsIgnoreTimeScale(float time)
		{
			float endTime = Time.realtimeSinceStartup + time;
			while (Time.realtimeSinceStartup < endTime)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Now, in whole seconds since 1970-01-01 UTC.
		/// </summary>
		public static long GetGMTInSeconds()
		{
			return GetTimeStampInSeconds(DateTime.UtcNow);
		}

		/// <summary>
		/// Whole seconds since 1970-01-01 UTC; a local time is converted to UTC first.
		/// </summary>
		public static long GetTimeStampInSeconds(DateTime time)
		{
			return (long)(time.ToUniversalTime() - unixEpoch).TotalSeconds;
		}

		/// <summary>
		/// Splits a duration in seconds; hours are not wrapped at a day, e.g. 90061 gives 25:01:01.
		/// </summary>
		public static void GetTime(long timeInSeconds, out int hours, out int minutes, out int seconds)
		{
			hours = (int)(timeInSeconds / 3600);
			minutes = (int)(timeInSeconds % 3600 / 60);
			seconds = (int)(timeInSeconds % 60);
		}

		/// <summary>
		/// Splits a duration in seconds into days, hours and minutes, e.g. 90061 gives 1 d 1 h 1 min.
		/// </summary>
		public static void GetTimeWithDay(long timeInSeconds, out int days, out int hours, out int minutes)
		{
			days = (int)(timeInSeconds / 86400);
			hours = (int)(timeInSeconds % 86400 / 3600);
			minutes = (int)(timeInSeconds % 3600 / 60);
		}

		/// <summary>
		/// The width of the label's text in world units; withScale applies the label's x scale.
		/// </summary>
		public static float GetTextWidth(TextMeshPro label, bool withScale)
		{
			float width = label.preferredWidth;
			if (withScale)
			{
				width *= label.transform.localScale.x;
			}
			return width;
		}

		/// <summary>
		/// Shrinks the font size so the scaled text is no wider than width; narrower text is left as
		/// it is.
		/// </summary>
		public static void FitTextToWidth(TextMeshPro label, float width)
		{
			float textWidth = GetTextWidth(label, true);
			if (textWidth > width && textWidth > 0f)
			{
				label.fontSize *= width / textWidth;
			}
		}

		public static void SetPriceString(string price, TextMeshPro label)
		{
			label.text = price;
		}

		/// <summary>
		/// "1" for true and "0" for false, as XmlDataHelper.ParseBool reads them.
		/// </summary>
		public static string ConvertToString(bool value)
		{
			return value ? "1" : "0";
		}

		/// <summary>
		/// Comma-separated, e.g. [1, 2, 3] gives "1,2,3"; ConvertToIntArray reads it back.
		/// </summary>
		public static string ConvertToString(int[] values)
		{
			return string.Join(",", values);
		}

		/// <summary>
		/// "1,2,3" gives [1, 2, 3]; an empty string gives an empty array.
		/// </summary>
		public static int[] ConvertToIntArray(string value)
		{
			string[] parts = value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			int[] values = new int[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				values[i] = int.Parse(parts[i]);
			}
			return values;
		}

		/// <summary>
		/// "x,y", e.g. "1.5,-2" gives (1.5, -2).
		/// </summary>
		public static Vector2 ParseVector2(string value)
		{
			string[] parts = value.Split(',');
			return new Vector2(float.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture));
		}

		public static void Swap<T>(ref T a, ref T b)
		{
			T temp = a;
			a = b;
			b = temp;
		}

		/// <summary>
		/// Tweens the sprite to toColor and back once, then calls onComplete.
		/// </summary>
		public static void ShowButtonTwinkleAnim(SpriteRenderer sprite, Color toColor, TweenDelegate.TweenCallback onComplete)
		{
			HOTween.To(sprite, 0.25f, new TweenParms().Prop("color", toColor).Loops(2, LoopType.Yoyo).OnComplete(onComplete));
		}

		/// <summary>
		/// Moves the transform up to toPosition while the text fades to toColor, then calls
		/// onComplete.
		/// </summary>
		public static void ShowUpAndFadeAnim(TextMeshPro text, Color toColor, TweenDelegate.TweenCallback onComplete, Transform transform, Vector3 toPosition)
		{
			HOTween.To(text, 1f, new TweenParms().Prop("color", toColor));
			HOTween.To(transform, 1f, new TweenParms().Prop("position", toPosition).Ease(EaseType.EaseOutQuad).OnComplete(onComplete));
		}

		/// <summary>
		/// MD5 of the UTF-8 bytes, as 32 lower-case hex digits.
		/// </summary>
		public static string CreateMd5(string value)
		{
			using (MD5 md5 = MD5.Create())
			{
				byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(value));
				StringBuilder sb = new StringBuilder(hash.Length * 2);
				foreach (byte b in hash)
				{
					sb.Append(b.ToString("x2"));
				}
				return sb.ToString();
			}
		}

		/// <summary>
		/// A size x size texture of the QR code of url, black on white.
		/// </summary>
		public static Texture2D CreateQRCode(string url, int size)
		{
			BarcodeWriterPixelData writer = new BarcodeWriterPixelData
			{
				Format = BarcodeFormat.QR_CODE,
				Options = new EncodingOptions { Width = size, Height = size, Margin = 1 }
			};
			PixelData pixelData = writer.Write(url);
			int width = pixelData.Width;
			int height = pixelData.Height;
			byte[] bgra = pixelData.Pixels;
			Color32[] pixels = new Color32[width * height];
			// The pixel data rows run top to bottom, texture rows bottom to top.
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int i = ((height - 1 - y) * width + x) * 4;
					pixels[y * width + x] = new Color32(bgra[i + 2], bgra[i + 1], bgra[i], bgra[i + 3]);
				}
			}
			Texture2D texture = new Texture2D(width, height);
			texture.SetPixels32(pixels);
			texture.Apply();
			return texture;
		}

		/// <summary>
		/// Appends the parameters as an escaped query, e.g. ("http://h/", {a: "x y"}) gives
		/// "http://h/?a=x%20y".
		/// </summary>
		public static string CreateUrl(string baseUrl, Dictionary<string, string> parameters)
		{
			StringBuilder sb = new StringBuilder(baseUrl);
			char separator = baseUrl.Contains("?") ? '&' : '?';
			foreach (KeyValuePair<string, string> parameter in parameters)
			{
				sb.Append(separator);
				sb.Append(Uri.EscapeDataString(parameter.Key));
				sb.Append('=');
				sb.Append(Uri.EscapeDataString(parameter.Value ?? string.Empty));
				separator = '&';
			}
			return sb.ToString();
		}
	}
}
