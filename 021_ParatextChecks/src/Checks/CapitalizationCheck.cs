/*
 * Runs three capitalization checks (mixed capitalization, capitalization after sentence-final
 * punctuation, and uncapitalized styles) as one check of type Capitalization. Each member forwards
 * to all three parts in the same order: mixed, then sentence-final, then styles. Initialize and
 * Run pass the same data source, and Run also passes the same error recorder, so every part
 * reports into one result stream. The needed data format is the bitwise union of the parts'
 * formats. Setup counts as complete only when all three parts are set up.
 */
using System;
using System.Collections.Generic;
using NetLoc;
using Paratext.Data.Checking;
using PtxUtils;

namespace Paratext.Checks.Checks
{
    /// <summary>
    /// Capitalization Check abstraction - just combines all of the different kinds of capitalization
    /// checks.
    /// </summary>
    public class CapitalizationCheck : ScriptureCheckBase
    {
        /// <summary>
        /// The parts are created along with this check and reused for every Initialize and Run call
        /// on it, never replaced.
        /// </summary>
        private readonly MixedCapitalizationCheck mixedCapitalizationCheck =
            new MixedCapitalizationCheck();
        private readonly SentenceFinalPunctCapitalizationCheck sentenceCapitalizationCheck =
            new SentenceFinalPunctCapitalizationCheck();
        private readonly UncapitalizedStylesCheck uncapitalizedStylesCheck =
            new UncapitalizedStylesCheck();

        /// <summary>
        /// Type of the check
        /// </summary>
        public override Enum<CheckType> Type => CheckType.Capitalization;

        ///<summary>Format of data needed</summary>
        public override CheckDataFormat NeededFormat =>
            mixedCapitalizationCheck.NeededFormat | sentenceCapitalizationCheck.NeededFormat |
            uncapitalizedStylesCheck.NeededFormat;

        /// <summary></summary>
        public override string CheckMarkSettingsKey => "Check_Capitalization";

        /// <summary></summary>
        public override bool SetupComplete => mixedCapitalizationCheck.SetupComplete &&
                                              sentenceCapitalizationCheck.SetupComplete &&
                                              uncapitalizedStylesCheck.SetupComplete;

        /// <summary>The inventories the three parts need are set up (each part's own SetupComplete)</summary>
        public bool MixedCapitalizationSetupComplete => mixedCapitalizationCheck.SetupComplete;
        public bool SentenceCapitalizationSetupComplete => sentenceCapitalizationCheck.SetupComplete;
        public bool UncapitalizedStylesSetupComplete => uncapitalizedStylesCheck.SetupComplete;

        /// <summary></summary>
        public override string LocalizedSetupCommand
        {
            get
            {
                List<string> commands = new List<string>();
                // Only parts that are not set up add their setup command, in the fixed part order.
                if (!mixedCapitalizationCheck.SetupComplete)
                    commands.Add(mixedCapitalizationCheck.LocalizedSetupCommand);
                if (!sentenceCapitalizationCheck.SetupComplete)
                    commands.Add(sentenceCapitalizationCheck.LocalizedSetupCommand);
                if (!uncapitalizedStylesCheck.SetupComplete)
                    commands.Add(uncapitalizedStylesCheck.LocalizedSetupCommand);
                // Builds a readable list from the missing commands, for example "A, B and C" for
                // three or "A and B" for two; only the " and " separator is localized.
                string str = Localizer.Str(" and ");
                if (commands.Count == 3)
                    return commands[0] + ", " + commands[1] + str + commands[2];
                if (commands.Count == 2)
                    return commands[0] + str + commands[1];
                // Asked only while some part is not set up, so there is at least one command.
                return commands[0];
            }
        }

        /// <summary></summary>
        public override void Initialize(ChecksDataSource source)
        {
            // The same source reaches each part, so all three read the same project settings and
            // text.
            mixedCapitalizationCheck.Initialize(source);
            sentenceCapitalizationCheck.Initialize(source);
            uncapitalizedStylesCheck.Initialize(source);
        }

        /// <summary></summary>
        public override void Run(int bookNum, ChecksDataSource source, IRecordCheckError recordError)
        {
            // All parts record through the same recordError, so their results come back in part
            // order within one book.
            mixedCapitalizationCheck.Run(bookNum, source, recordError);
            sentenceCapitalizationCheck.Run(bookNum, source, recordError);
            uncapitalizedStylesCheck.Run(bookNum, source, recordError);
        }
    }
}
