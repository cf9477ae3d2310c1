/*
 * Each frame rewrites the text with one line per ColoredBone value, giving its translated name and
 * the focused avatar's level for it. The text is cleared when no avatar is focused.
 */
using System;
using System.Linq;
using CYTATOR.Syverio.Common;
using CYTATOR.Syverio.Ergo;
using UnityEngine;
using UnityEngine.UI;

namespace CYTATOR.Syverio.UI
{
    /// <summary>
    /// The focused avatar's assessment level of each coloured bone, one line each.
    /// </summary>
    public class AssessmentResultGui : MonoBehaviour
    {
        [SerializeField]
        private Text m_ResultText;

        private void Update()
        {
            SyverioAvatar avatar = MonoBehaviourSingleton<ErgoController>.Instance.FocusedAvatar;
            m_ResultText.text = avatar == null ? "" : string.Join("\n", Enum.GetValues(typeof(ColoredBone)).Cast<ColoredBone>()
                .Select(bone => $"{I18n.Tr(bone.ToString())}: {avatar.Assessment.ColorLevels.GetBoneLevel(bone)}"));
        }
    }
}
