/*
 * Builds one row per ColoredBone value, in enum order, with a frame count and a percentage column
 * for each level. It saves the rows as a single sheet in a timestamped .xlsx in the chosen folder
 * and returns the path for the message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CYTATOR.Syverio.Ergo;
using CYTATOR.Syverio.Export;
using MiniExcelLibs;

namespace CYTATOR.Syverio.Storage.Exporter.Excel
{
    /// <summary>
    /// An .xlsx of an avatar's assessment statistics: per coloured bone, the frames and the share of frames spent at
    /// each level.
    /// </summary>
    public class ExcelStatisticExporter : AbstractExporter
    {
        private readonly SyverioAvatar m_Avatar;

        public ExcelStatisticExporter(SyverioAvatar avatar)
        {
            m_Avatar = avatar;
        }

        protected override string Export(string folder)
        {
            AvatarAssessment assessment = m_Avatar.Assessment;
            var rows = new List<Dictionary<string, object>>();
            foreach (ColoredBone bone in Enum.GetValues(typeof(ColoredBone)))
            {
                int[] counts = assessment.GetLevelFrameCounts(bone);
                var row = new Dictionary<string, object> { ["Bone"] = bone.ToString() };
                for (int level = 0; level < counts.Length; level++)
                {
                    row[$"Level {level} frames"] = counts[level];
                    // The share is of all assessed frames, and a FrameCount of 0 gives 0 instead
                    // of dividing by zero. For example, 30 of 120 frames gives 25.
                    row[$"Level {level} %"] = assessment.FrameCount > 0 ? 100.0 * counts[level] / assessment.FrameCount : 0.0;
                }
                rows.Add(row);
            }

            string path = Path.Combine(folder, $"Statistics-{DateTime.Now.ToFormatedFileName()}.xlsx");
            // overwriteFile lets the later of two exports with the same timestamp replace the
            // earlier one.
            MiniExcel.SaveAs(path, rows, sheetName: "Statistics", overwriteFile: true);
            return path;
        }
    }
}
