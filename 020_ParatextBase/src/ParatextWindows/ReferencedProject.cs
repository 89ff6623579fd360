/*
 * Holds a serializable snapshot of a ScrText project's name, id, type and resource flags, copied
 * from a live ScrText when one is given.
 */
using System;
using JetBrains.Annotations;
using PtxUtils;
using Paratext.Data;

namespace Paratext.Base.ParatextWindows
{
    [Serializable]
    public class ReferencedProject
    {
        public string ProjectName;          // The name of the project
        public HexId ProjectId;             // The hex id of the project
        public bool FromDBL;
        public bool IsResource;             // Is this project a resource
        public Enum<ProjectType> ProjectType;
        /// <summary>
        /// Leaves every field at its default value: null name and id, and both flags false.
        /// </summary>
        public ReferencedProject()
        {
        }
        public ReferencedProject([NotNull]ScrText referencedText)
        {
            ProjectName = referencedText.Name;
            ProjectType = referencedText.Settings.TranslationInfo.Type;
            // This is true only for resource projects whose settings require a DBL check, so a
            // non-resource project always gets false.
            FromDBL = referencedText.IsResourceProject && referencedText.Settings.RequiresDBLCheck;
            IsResource = referencedText.IsResourceProject;
            ProjectId = referencedText.Guid;
        }
    }
}
