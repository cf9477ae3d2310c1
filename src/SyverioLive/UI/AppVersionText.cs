/*
 * Shows the application version in a sibling Text. In the editor it shows "dev-" plus the current
 * time; otherwise it shows the contents of AppVersion.txt under StreamingAssets, or a translated
 * "unknown version" when that file is missing.
 */
using System;
using System.IO;
using System.Text;
using CYTATOR.Syverio;
using UnityEngine;
using UnityEngine.UI;

namespace CYTATOR.SyverioLive.UI
{
	[RequireComponent(typeof(Text))]
	public class AppVersionText : MonoBehaviour
	{
		private const string VersionFileName = "AppVersion.txt";

		private string UnknownVersion { get { return I18n.Tr("unknown version"); } }

		/// <summary>
		/// Writes to the required Text and returns the value written.
		/// </summary>
		private string SetVersion(string version) { return GetComponent<Text>().text = version; }

		private void Start()
		{
			if (Application.isEditor)
			{
				SetVersion("dev-" + DateTime.Now.ToFormatedString());
				return;
			}

			try
			{
				// The file content is shown as read, including any trailing newline; only
				// FileNotFoundException is caught here.
				string version = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, VersionFileName), Encoding.UTF8);
				SetVersion(version);
				Debug.Log("SyverioLive application version: " + version);
			}
			catch (FileNotFoundException)
			{
				Debug.LogError("Can't find AppVersion.txt file in StreamingAssets.");
				SetVersion(UnknownVersion);
			}
		}
	}
}
