/*
 * Settings panel that links its controls to user-session values. Start shows the project path,
 * wires up the buttons, and syncs the HD toggle and its warning. It also selects the current
 * language in the dropdown. Changing the project folder or resetting the settings asks for
 * confirmation in a popup first. A language change is applied at once and then confirmed:
 * accepting saves it and refreshes the translated texts, refusing restores the old locale and
 * dropdown entry. A new path is stored only if the directory check passes.
 */
using CYTATOR.StandaloneFileBrowser;
using UnityEngine;
using UnityEngine.UI;
using CYTATOR.Syverio;
using CYTATOR.Syverio.Infra;
using CYTATOR.SyverioLive.UI;
using CYTATOR.Syverio.UI.Popups;
using CYTATOR.Syverio.Common;
using System;

namespace CYTATOR.SyverioLive.UI
{
	public class SettingsManager : MonoBehaviour
	{
		[SerializeField] Text m_ProjectPathText;
		[SerializeField] Button m_LicenseViewButton;
		[SerializeField] Button m_ProjectPathButton;
		[SerializeField] Button m_ResetSettingsButton;
		[SerializeField] Button m_PreferencesButton;
		[SerializeField] Toggle m_HighDefinitionToggle;
		[SerializeField] RectTransform m_HighDefinitionWarning;
		[SerializeField] Dropdown m_LanguageDropdown;
		[SerializeField] InteractablePopupWindow m_PreferencesPopup;

		private void Start()
		{
			m_ProjectPathText.text = UserSession.Instance.ProjectPath;
			m_LicenseViewButton.onClick.AddListener(LicenseManager.OpenLicenseInformation);
			m_ProjectPathButton.onClick.AddListener(OpenBrowserForMocapPath);
			m_ResetSettingsButton.onClick.AddListener(ResetSettings);
			m_PreferencesButton.onClick.AddListener(OpenPreferencesPopup);

			m_HighDefinitionToggle.isOn = UserSession.Instance.HDQualityRecord;
			// Two listeners on one toggle: one saves the HD choice, the other shows or hides the
			// warning with it.
			m_HighDefinitionToggle.onValueChanged.AddListener((value) => UserSession.Instance.HDQualityRecord = value);
			m_HighDefinitionWarning.gameObject.SetActive(m_HighDefinitionToggle.isOn);
			m_HighDefinitionToggle.onValueChanged.AddListener(m_HighDefinitionWarning.gameObject.SetActive);

			SetDropdownLanguage(I18n.CurrentLocale);
			m_LanguageDropdown.onValueChanged.AddListener(SetLocale);
		}

		void SetProjectPath(string path)
		{
			// An invalid directory is silently ignored, so the label keeps the old path.
			if (Syverio.Common.FileUtil.CheckDirectory(path))
			{
				UserSession.Instance.ProjectPath = path;
				m_ProjectPathText.text = UserSession.Instance.ProjectPath;
			}
		}

		void OpenBrowserForMocapPath()
		{
			var folder = FileBrowser.OpenSingleFolder(I18n.Tr("Select Folder"), UserSession.Instance.ProjectPath);

			// Skips a cancelled dialog (null or empty result) and a folder equal to the current
			// one once formatted, so no warning appears then.
			if (!string.IsNullOrEmpty(folder) && !UserSession.Instance.ProjectPath.Equals(Syverio.Common.FileUtil.FormatedPath(folder)))
			{
				PopupManager.OpenMessageBox(
					message: I18n.Tr("Do you really want to set another folder ? If you do, all links between existing takes will be lost."),
					buttonValidateCallback: (popup) =>
					{
						if (popup.Validated)
						{
							SetProjectPath(folder);
						}
					},
					type: PopupType.WARNING,
					textButtonValidate: I18n.Tr("Understood"),
					textButtonRefuse: I18n.Tr("Cancel")
				);
			}
		}

		private void ResetSettings()
		{
			PopupManager.OpenMessageBox(
				message: I18n.Tr("Do you really want to reset the settings ?"),
				buttonValidateCallback: (popup) =>
				{
					if (popup.Validated)
					{
						// Setting value notifies onValueChanged only when it differs, so
						// SetLocale(0) and its confirmation popup run only if another language was
						// selected.
						m_LanguageDropdown.value = 0;
						m_LanguageDropdown.RefreshShownValue();

						SetProjectPath(UserSession.Instance.DefaultMocapDirectory);
					}
				},
				type: PopupType.WARNING,
				textButtonValidate: I18n.Tr("Yes"),
				textButtonRefuse: I18n.Tr("No")
			);
		}

		private void OpenPreferencesPopup()
		{
			PopupManager.OpenCustomInteractablePopup(m_PreferencesPopup);
		}

		void SetLocale(int languageIndex)
		{
			// Rejects indexes outside the Language enum, such as -1, with an error popup and
			// leaves the locale unchanged.
			if(languageIndex < 0 || languageIndex >= EnumExtension.Count<Language>())
			{
				PopupManager.OpenMessageBox(
						message: I18n.Tr("Unable to change the language."),
						buttonValidateCallback: null,
						type: PopupType.ERROR,
						textButtonValidate: I18n.Tr("OK"),
						textButtonRefuse: null
				);
				return;
			}

			var oldLanguage = I18n.CurrentLocale;
			var newLanguage = (Language)languageIndex;
			// Switched before the popup opens, so the confirmation text below is already
			// translated into the new language.
			I18n.CurrentLocale = newLanguage;			

			PopupManager.OpenMessageBox(
					message: I18n.Tr("You won't have a full translation until the next restart."),
					buttonValidateCallback: (popup) =>
					{
						if (popup.Validated)
						{
							// Saved to the session only on confirmation; until then the change is
							// only in I18n.CurrentLocale.
							UserSession.Instance.Language = newLanguage.ToLanguageName();
							foreach (var c in FindObjectsOfType<TextTranslate>())
							{
								c.UpdateLanguage();
							}
						}
						else
						{
							I18n.CurrentLocale = oldLanguage;
							// Restores the dropdown without notifying, so SetLocale is not run
							// again.
							SetDropdownLanguage(oldLanguage);
						}
					},
					type: PopupType.QUESTION,
					textButtonValidate: I18n.Tr("OK"),
					textButtonRefuse: I18n.Tr("Cancel")
			);
		}

		void SetDropdownLanguage(Language language)
		{
			// Relies on the dropdown's option order matching the Language enum values.
			m_LanguageDropdown.SetValueWithoutNotify((int)language);
			m_LanguageDropdown.RefreshShownValue();
		}
	}
}
