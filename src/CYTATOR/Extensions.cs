using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace CYTATOR
{
    public static class UnityExtension
    {
        /// <summary>
        /// The object's T, added when it has none.
        /// </summary>
        public static T GetAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            return component != null ? component : gameObject.AddComponent<T>();
        }

        public static T GetAddComponent<T>(this Component component) where T : Component
        {
            return component.gameObject.GetAddComponent<T>();
        }

        public static void Activate(this GameObject gameObject)
        {
            gameObject.SetActive(true);
        }

        public static void Deactivate(this GameObject gameObject)
        {
            gameObject.SetActive(false);
        }

        public static void DestroyChildren(this Transform transform)
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Object.Destroy(transform.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Turns the other toggles of the group off, then this one on, so its change handlers run
        /// even when it was already on.
        /// </summary>
        public static void SetOnInGroup(this Toggle toggle)
        {
            if (toggle.group != null)
            {
                toggle.group.SetAllTogglesOff();
            }
            toggle.isOn = true;
        }

        public static Coroutine StartEndOfFrameCoroutine(this MonoBehaviour behaviour, Action action)
        {
            return behaviour.StartCoroutine(EndOfFrame(action));
        }

        private static IEnumerator EndOfFrame(Action action)
        {
            yield return new WaitForEndOfFrame();
            action();
        }

        /// <summary>
        /// Writes a PNG of what the rect shows on screen into folder, named after the rect and the
        /// time, and returns the captured texture.
        /// </summary>
        public static Texture2D CaptureTexture2D(this RectTransform rectTransform, string folder)
        {
            Vector3[] corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);

            Texture2D screen = ScreenCapture.CaptureScreenshotAsTexture();
            int x = Mathf.Clamp(Mathf.RoundToInt(corners[0].x), 0, screen.width - 1);
            int y = Mathf.Clamp(Mathf.RoundToInt(corners[0].y), 0, screen.height - 1);
            int width = Mathf.Clamp(Mathf.RoundToInt(corners[2].x), x + 1, screen.width) - x;
            int height = Mathf.Clamp(Mathf.RoundToInt(corners[2].y), y + 1, screen.height) - y;

            Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
            texture.SetPixels(screen.GetPixels(x, y, width, height));
            texture.Apply();
            Object.Destroy(screen);

            File.WriteAllBytes(Path.Combine(folder, $"{rectTransform.name}-{DateTime.Now.ToFormatedFileName()}.png"), texture.EncodeToPNG());
            return texture;
        }

        /// <summary>
        /// The vector with x negated.
        /// </summary>
        public static Vector3 OpposeX(this Vector3 vector)
        {
            return new Vector3(-vector.x, vector.y, vector.z);
        }

        public static Vector3 SetZ(this Vector3 vector, float z)
        {
            return new Vector3(vector.x, vector.y, z);
        }
    }

    public static class CollectionsExtension
    {
        /// <summary>
        /// Sets every element to value and returns the array.
        /// </summary>
        public static T[] Populate<T>(this T[] array, T value)
        {
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = value;
            }
            return array;
        }

        /// <summary>
        /// Adds default values until the list holds at least count elements.
        /// </summary>
        public static void EnsureCount<T>(this List<T> list, int count)
        {
            while (list.Count < count)
            {
                list.Add(default);
            }
        }
    }

    public static class TimeExtension
    {
        public static string ToFormatedString(this DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static string ToFormatedFileName(this DateTime date)
        {
            return date.ToString("yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Minutes and seconds, e.g. "02m:05s".
        /// </summary>
        public static string ToFormattedString(this TimeSpan time)
        {
            return $"{(int)time.TotalMinutes:00}m:{time.Seconds:00}s";
        }
    }

    public static class EnumExtension
    {
        /// <summary>
        /// The number of distinct values of the enum (aliases count once).
        /// </summary>
        public static int Count<T>() where T : Enum
        {
            return Enum.GetValues(typeof(T)).Cast<T>().Distinct().Count();
        }
    }
}
