/*
 * Compares the lemma links in an enhanced resource's (ER) book tokens with the terms of a Biblical
 * Terms list (BT), and writes the result as an indented text report plus a parallel XML file.
 * Analyze walks each selected book and turns every lexical link into ReferenceMap records through
 * rendering-status lookups. It then adds the list's own references that no link matched. Each
 * record is filed under a LemmaMap keyed by a normalized lemma; alias keys can point several
 * lemmas at one map. A LemmaMap splits records into ER and BT SenseMaps, whose per-sense states
 * roll up through MatchAggregate counters into lemma-level and overall classifications. Enum
 * declaration order ranks matches from weakest to strongest, and the sorted views and rolled-up
 * aggregates are built lazily and discarded on each added record, so the expected call order is
 * constructor, Analyze, optionally Sort, then PrintAnalysis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using Paratext.Marble;
using Paratext.Data;
using Paratext.Data.Terms;
using SIL.Scripture;
using PtxUtils;
using SIL.Linq;

namespace Paratext.Marble
{
    internal partial class ErToBtMapping
    {
        /// <summary>
        /// Counts lookups in GetLemmaMap where the BT lemma already has a different, populated
        /// LemmaMap while the map being returned holds no senses yet.
        /// </summary>
        private int BtLemmaNotUsedCount = 0;
        /// <summary>
        /// Counts lookups in GetLemmaMap where the BT lemma's separate map and the map being
        /// returned both already hold senses.
        /// </summary>
        private int ErAndBtLemmasExistCount = 0;
        private readonly MarbleForm owner;
        private readonly string btListName;
        private readonly string btListFullPath;
        /// <summary>
        /// Passed to NormalizeLemma for ER lemmas and to TermRenderingStatus; BT lemmas are always
        /// normalized with false instead.
        /// </summary>
        internal readonly bool isBtListNormalEncoding;
        private readonly MarbleScrText currentScrText;
        private readonly string bookString;
        /// <summary>
        /// Selected book numbers inside the constructor's range; Analyze reads tokens only from
        /// these books and keeps only BT references that fall in them.
        /// </summary>
        private readonly List<int> BookNums;
        /// <summary>
        /// Counts LemmaMaps created by GetLemmaMap; alias keys added by AddAlternateLemma are not
        /// counted, so this is the number of distinct maps printed as "Lemmas".
        /// </summary>
        private int LemmasCount = 0;

        /// <summary>
        /// Label prefix for the file-level aggregates, giving report titles such as "Overall Lemma
        /// Matches".
        /// </summary>
        private const string Name = "Overall";
        /// <summary>
        /// Supplies the report wording for each ReferenceMatch value and the list of all values in
        /// ranking order.
        /// </summary>
        private static class ReferenceMatchInfo
        {
            public const string TypeName = "Reference";
            public static string Text(ReferenceMatch referenceMatch)
            {
                switch (referenceMatch)
                {
                    case ReferenceMatch.NoReferences: return "No References";
                    case ReferenceMatch.OnlyPresentInBiblicalTerms: return "Only Present In Biblical Terms";
                    case ReferenceMatch.ReferenceFoundLemmasDontMatch: return "Reference Found; Lemmas Don't Match";
                    case ReferenceMatch.OnlyPresentInERTerms: return "Only Present In ER Terms";
                    case ReferenceMatch.LemmaAlternateFound: return "Lemma Alternate Found";
                    case ReferenceMatch.LemmaFound: return "Lemma Found";
                    case ReferenceMatch.ReferenceFoundLemmasMatchEquivalently: return "Reference Found; Lemmas Match Equivalently";
                    case ReferenceMatch.ReferenceFoundLemmasMatchExactly: return "Reference Found; Lemmas Match Exactly";
                    default: return "Error! Invalid ReferenceMatch";
                }
            }
            /// <summary>
            /// Enum.GetValues returns values sorted by their underlying numbers, so this list runs
            /// from weakest to strongest and each item's position equals its int value, which the
            /// array-indexed counters rely on.
            /// </summary>
            public readonly static List<ReferenceMatch> Values = ((ReferenceMatch[])Enum.GetValues(typeof(ReferenceMatch))).Cast<ReferenceMatch>().ToList();
            public readonly static ReferenceMatch Min = Values.Min();
            public readonly static ReferenceMatch Max = Values.Max();
        }
        /// <summary>
        /// Same role as ReferenceMatchInfo, for the per-sense classification.
        /// </summary>
        private static class SenseMatchInfo
        {
            public const string TypeName = "Sense";
            public static string Text(SenseMatch senseMatch)
            {
                switch (senseMatch)
                {
                    case SenseMatch.Empty: return "Empty";
                    case SenseMatch.OnlyPresentInBiblicalTerms: return "Only Present In Biblical Terms";
                    case SenseMatch.MismatchedSensesAndReferences: return "Mismatched Senses And References";
                    case SenseMatch.MismatchedSenses: return "Mismatched Senses";
                    case SenseMatch.MismatchedReferences: return "Mismatched References";
                    case SenseMatch.OnlyPresentInERTerms: return "Only Present In ER Terms";
                    case SenseMatch.SenseMatches: return "Sense Matches";
                    default: return "Error! Invalid SenseMatch";
                }
            }
            public readonly static List<SenseMatch> Values = ((SenseMatch[])Enum.GetValues(typeof(SenseMatch))).Cast<SenseMatch>().ToList();
            public readonly static SenseMatch Min = Values.Min();
            public readonly static SenseMatch Max = Values.Max();
        }
        /// <summary>
        /// Same role as ReferenceMatchInfo, for the per-lemma classification.
        /// </summary>
        private static class LemmaMatchInfo
        {
            public const string TypeName = "Lemma";
            public static string Text(LemmaMatch lemmaMatch)
            {
                switch (lemmaMatch)
                {
                    case LemmaMatch.Empty: return "Empty";
                    case LemmaMatch.OnlyPresentInBiblicalTerms: return "Only Present In Biblical Terms";
                    case LemmaMatch.PartialMatch: return "Partial Match";
                    case LemmaMatch.SensesAndReferencesMatchLemmasDontMatch: return "Senses and References Match; Lemmas Don't Match";
                    case LemmaMatch.SensesAndReferencesMatchSomeLemmasMatch: return "Senses and References Match; Some Lemmas Match";
                    case LemmaMatch.SensesAndReferencesMatchLemmasMatchEquivalentlyOrExactly: return "Senses and References Match; Lemmas Match Equivalently or Exactly";
                    case LemmaMatch.OnlyPresentInERTerms: return "Only Present In ER Terms";
                    case LemmaMatch.SensesAndReferencesMatchLemmasMatchExactly: return "Senses and References Match; Lemmas Match Exactly";
                    default: return "Error! Invalid LemmaMatch";
                }
            }
            public readonly static List<LemmaMatch> Values = ((LemmaMatch[])Enum.GetValues(typeof(LemmaMatch))).Cast<LemmaMatch>().ToList();
            public readonly static LemmaMatch Min = Values.Min();
            public readonly static LemmaMatch Max = Values.Max();
        }

        /// <summary>
        /// Declaration order is the ranking: MatchExtrema compares values with
        /// Comparer&lt;T&gt;.Default, which orders enums by underlying number, so earlier members
        /// count as weaker. Moving a member changes which value is reported as weakest or strongest
        /// and how lemmas and senses sort. No explicit values are given, so members run 0 to n-1,
        /// and arrays indexed by (int) casts depend on that.
        /// </summary>
        private enum ReferenceMatch
        {
            NoReferences,
            OnlyPresentInBiblicalTerms,
            ReferenceFoundLemmasDontMatch,
            OnlyPresentInERTerms,
            LemmaAlternateFound,
            LemmaFound,
            ReferenceFoundLemmasMatchEquivalently,
            ReferenceFoundLemmasMatchExactly,
        }
        /// <summary>
        /// Ranked weakest to strongest by declaration order; SenseMap.AddReferenceMap moves a sense
        /// between these states as references arrive.
        /// </summary>
        private enum SenseMatch
        {
            Empty,
            OnlyPresentInBiblicalTerms,
            MismatchedSensesAndReferences,
            MismatchedSenses,
            MismatchedReferences,
            OnlyPresentInERTerms,
            SenseMatches,
        }
        /// <summary>
        /// Ranked weakest to strongest by declaration order; LemmaInfo.GetLemmaMatch picks one
        /// value per lemma from its sense and reference aggregates.
        /// </summary>
        private enum LemmaMatch
        {
            Empty,
            OnlyPresentInBiblicalTerms,
            PartialMatch,
            SensesAndReferencesMatchLemmasDontMatch,
            SensesAndReferencesMatchSomeLemmasMatch,
            SensesAndReferencesMatchLemmasMatchEquivalentlyOrExactly,
            OnlyPresentInERTerms,
            SensesAndReferencesMatchLemmasMatchExactly,
        }
        private partial class MatchExtrema<T> where T : Enum
        {
            /// <summary>
            /// MatchExtrema tracks the weakest and strongest enum values added so far and which
            /// values were seen at all; name is the label prefix used when printing.
            /// </summary>
            protected readonly string name;
            protected readonly string typeName;
            public bool Unset { get; private set; }
            public MatchExtrema(string name)
            {
                this.name = name;
                // Report wording for the enum type, e.g. SenseMatch gives "Sense" and
                // ReferenceMatch gives "Reference".
                typeName = typeof(T).Name.Replace("Match", "");
                Unset = true;
                // One flag per enum value, indexed by the value's int; the (int)(object) casts
                // only land in range because the enums used here run 0 to n-1.
                hasMatch = new bool[Enum.GetValues(typeof(T)).Length];
            }
            /// <summary>The value's name in words, e.g. "Sense Matches" for SenseMatches</summary>
            protected static string GetMatchText(T match)
            {
                // Inserts a space wherever a lowercase letter is followed by an uppercase one, so
                // "ReferenceFoundLemmasMatchExactly" becomes "Reference Found Lemmas Match
                // Exactly".
                return Regex.Replace(match.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
            }
            private T weakestMatch;
            public T WeakestMatch
            {
                get { return weakestMatch; }
                private set
                {
                    weakestMatch = value;
                    // Clears the cached display text so WeakestMatchText is rebuilt from the new
                    // value on its next read.
                    _weakestMatchText = null;
                }
            }
            private T strongestMatch;
            public T StrongestMatch
            {
                get { return strongestMatch; }
                private set
                {
                    strongestMatch = value;
                    _strongestMatchText = null;
                }
            }
            /// <summary>
            /// False until the first AddMatch, then true only while the weakest and strongest
            /// values are the same; Print uses it to collapse output to one line.
            /// </summary>
            public bool AllMatchesEqual { get; private set; }
            private bool AreAllMatchesEqual()
            {
                return WeakestMatch.Equals(StrongestMatch);
            }
            private bool[] hasMatch;
            public bool HasMatch(T matchToCheck)
            {
                // Boxing through object is needed because a generic Enum type parameter cannot be
                // cast straight to int.
                return hasMatch[(int)(object)matchToCheck];
            }
            /// <summary>
            /// True when every value seen so far belongs to matchesToCheck. For example, seen
            /// {Exactly, Equivalently} against {Equivalently, Exactly} gives true, while adding
            /// DontMatch makes it false. With nothing seen, it returns true.
            /// </summary>
            public bool OnlyHasMatches(IEnumerable<T> matchesToCheck)
            {
                for (int i = 0; i < hasMatch.Length; i++)
                {
                    if (hasMatch[i] && !matchesToCheck.Any(matchToCheck => (int)(object)matchToCheck == i))
                    {
                        return false;
                    }
                }
                return true;
            }
            public virtual void AddMatch(T newMatch)
            {
                // The first value becomes both extremes, so AllMatchesEqual turns true.
                if (this.Unset)
                {
                    this.WeakestMatch = newMatch;
                    this.StrongestMatch = newMatch;
                    this.AllMatchesEqual = this.AreAllMatchesEqual();
                    this.Unset = false;
                }
                else
                {
                    // Compares by underlying number. For example, with weakest SenseMatches (6),
                    // adding Empty (0) makes Empty the weakest, and the strongest stays
                    // SenseMatches, so AllMatchesEqual becomes false.
                    if (Comparer<T>.Default.Compare(newMatch, this.WeakestMatch) < 0)
                    {
                        this.WeakestMatch = newMatch;
                        this.AllMatchesEqual = this.AreAllMatchesEqual();
                    }
                    if (Comparer<T>.Default.Compare(newMatch, this.StrongestMatch) > 0)
                    {
                        this.StrongestMatch = newMatch;
                        this.AllMatchesEqual = this.AreAllMatchesEqual();
                    }
                }
                // Recorded even when neither extreme moves, so OnlyHasMatches sees every value
                // ever added.
                hasMatch[(int)(object)newMatch] = true;
            }
            public void AddMatches(IEnumerable<T> newMatches)
            {
                foreach (var newMatch in newMatches)
                {
                    AddMatch(newMatch);
                }
            }
            private string _weakestMatchText;
            /// <summary>
            /// Built on first read and kept until the WeakestMatch setter clears it.
            /// </summary>
            public string WeakestMatchText
            {
                get
                {
                    if (_weakestMatchText == null)
                    {
                        _weakestMatchText = GetMatchText(WeakestMatch);
                    }
                    return _weakestMatchText;
                }
            }
            private string _strongestMatchText;
            public string StrongestMatchText
            {
                get
                {
                    if (_strongestMatchText == null)
                    {
                        _strongestMatchText = GetMatchText(StrongestMatch);
                    }
                    return _strongestMatchText;
                }
            }
            /// <summary>
            /// Writes one collapsed line, such as title "Overall Sense Matches" and text "Sense
            /// Matches (All)", with extraInfo inserted before " (All)".
            /// </summary>
            protected void PrintAllMatchesText(Action<int, string, string> write, int indent, string extraInfo = null)
            {
                write(indent, name + " " + typeName + " Matches", WeakestMatchText + (extraInfo ?? "") + " (All)");
            }
            /// <summary>
            /// Prints a single "(All)" line when every added value was the same; otherwise it
            /// prints separate weakest and strongest lines.
            /// </summary>
            public virtual void Print(Action<int, string, string> write, int indent)
            {
                if (AllMatchesEqual)
                {
                    PrintAllMatchesText(write, indent);
                    return;
                }
                write(indent, name + " Weakest " + typeName + " Match", WeakestMatchText);
                write(indent, name + " Strongest " + typeName + " Match", StrongestMatchText);
            }
        }

        private partial class MatchAggregate<T> : MatchExtrema<T> where T : Enum
        {
            /// <summary>
            /// Per-value counts indexed by the enum's int, plus the running total across all
            /// values.
            /// </summary>
            private int[] matches;
            private int numMatches;
            public MatchAggregate(string name) : base(name)
            {
                matches = new int[Enum.GetValues(typeof(T)).Length];
            }
            public int CountMatches (T match)
            {
                return matches[(int)(object)match];
            }
            /// <summary>
            /// Calls the base first so the extrema and seen-flags update, then bumps the per-value
            /// count and the total.
            /// </summary>
            public override void AddMatch(T newMatch)
            {
                base.AddMatch(newMatch);
                matches[(int)(object)newMatch]++;
                numMatches++;
            }
            /// <summary>
            /// Merges another aggregate by replaying each counted value through AddMatch, so
            /// extrema, flags and totals all combine. For example, an aggregate with 2 SenseMatches
            /// and 1 Empty causes three AddMatch calls. The other aggregate's name is not carried
            /// over.
            /// </summary>
            public void AddAggregate(MatchAggregate<T> newMatchAggregate)
            {
                for (int i = 0; i < matches.Length; i++)
                {
                    T matchType = (T)(object)i;
                    for (int j = 0; j < newMatchAggregate.matches[i]; j++)
                    {
                        this.AddMatch(matchType);
                    }
                }
            }
            /// <summary>
            /// With all values equal, it writes one line such as "Sense Matches: 5 (All)".
            /// Otherwise it writes the total and then one line per non-zero value. When nothing was
            /// added, AllMatchesEqual is false, so only the total "0" is written.
            /// </summary>
            public override void Print(Action<int, string, string> write, int indent)
            {
                if (AllMatchesEqual)
                {
                    PrintAllMatchesText(write, indent, ": " + numMatches);
                    return;
                }
                write(indent, name + " " + typeName + " Matches", $"{numMatches}");
                indent++;
                for (int i = 0; i < matches.Length; i++)
                {
                    string msg = null;
                    if (!AllMatchesEqual)
                    {
                        // Marks the weakest value; a value that is both weakest and strongest
                        // cannot reach here because that case returned early.
                        if (i == (int)(object)WeakestMatch)
                        {
                            msg = " (Weakest)";
                        }
                        else if (i == (int)(object)StrongestMatch)
                        {
                            msg = " (Strongest)";
                        }
                    }
                    var count = matches[i];
                    // Values never added are left out of the listing.
                    if (count > 0)
                    {
                        write(indent, name + " " + typeName + " Match", $"{GetMatchText((T)(object)i)}: {count}" + (msg ?? ""));
                    }
                }
            }
        }

        /// <summary>
        /// Keyed by normalized lemma. Alias keys from AddAlternateLemma share the LemmaMap of
        /// another key; only the key equal to the map's PrimaryLemma is its own entry.
        /// </summary>
        private Dictionary<string, LemmaMap> lemmaMaps = new Dictionary<string, LemmaMap>();
        /// <summary>
        /// Maps a raw ER lemma to its normalized form followed by its normalized alternates;
        /// ReferenceMap reads it to decide equivalent matches.
        /// </summary>
        private Dictionary<string, List<string>> erSimplifiedLemmasMap = new Dictionary<string, List<string>>();
        private ILookup<LemmaMatch, LemmaMap> _sortedLemmaMatchMaps;
        private ILookup<LemmaMatch, LemmaMap> sortedLemmaMatchMaps
        {
            get
            {
                // Groups primary maps by lemma-level match. Within each group they are ordered by
                // weakest sense match, then weakest reference match, then how many references
                // exist only in the BT, then the larger of the ER and BT sense counts. ToLookup
                // keeps that order inside each group.
                if (_sortedLemmaMatchMaps == null)
                {
                    // Dropping alias keys keeps each LemmaMap from appearing once per alias.
                    _sortedLemmaMatchMaps = lemmaMaps.Where(lemmaMapEntry => lemmaMapEntry.Key == lemmaMapEntry.Value.PrimaryLemma) // filter out equivalent, non-primary lemmas
                        .OrderBy(lemmaMapEntry => lemmaMapEntry.Value.AllLemmasInfo.SenseMatchAggregate.WeakestMatch)
                        .ThenBy(lemmaMapEntry => lemmaMapEntry.Value.AllLemmasInfo.RefMatchAggregate.WeakestMatch)
                        .ThenBy(lemmaMapEntry => lemmaMapEntry.Value.AllLemmasInfo.RefMatchAggregate.CountMatches(ReferenceMatch.OnlyPresentInBiblicalTerms))
                        .ThenBy(lemmaMapEntry => Math.Max(lemmaMapEntry.Value.ErSensesCount, lemmaMapEntry.Value.BtSensesCount))
                        .ToLookup(lemmaMapEntry => lemmaMapEntry.Value.AllLemmasInfo.Match, lemmaMapEntry => lemmaMapEntry.Value);
                    // Forces each map to build its own sorted views and aggregates; alias keys
                    // revisit the same map, but its caches make the repeat cheap.
                    foreach (LemmaMap lemmaMap in lemmaMaps.Values)
                    {
                        lemmaMap.Sort();
                    }
                }
                return _sortedLemmaMatchMaps;
            }
            set
            {
                _sortedLemmaMatchMaps = value;
            }
        }
        /// <summary>
        /// Receives every ReferenceMap directly from AddReferenceMap, so it counts references
        /// rather than lemmas or senses.
        /// </summary>
        private readonly MatchAggregate<ReferenceMatch> RefMatchAggregate = new MatchAggregate<ReferenceMatch>(Name);
        private MatchAggregate<LemmaMatch> _lemmaMatchAggregate;
        /// <summary>
        /// Built on first read together with the sense aggregates, from the current LemmaMaps.
        /// </summary>
        private MatchAggregate<LemmaMatch> LemmaMatchAggregate
        {
            get
            {
                if (_lemmaMatchAggregate == null)
                {
                    SetCachedAggregates();
                }
                return _lemmaMatchAggregate;
            }
        }
        private MatchAggregate<SenseMatch> _bothSenseMatchAggregate;
        private MatchAggregate<SenseMatch> BothSenseMatchAggregate
        {
            get
            {
                if (_bothSenseMatchAggregate == null)
                {
                    SetCachedAggregates();
                }
                return _bothSenseMatchAggregate;
            }
        }
        private MatchAggregate<SenseMatch> _erSenseMatchAggregate;
        private MatchAggregate<SenseMatch> ErSenseMatchAggregate
        {
            get
            {
                if (_erSenseMatchAggregate == null)
                {
                    SetCachedAggregates();
                }
                return _erSenseMatchAggregate;
            }
        }
        private MatchAggregate<SenseMatch> _btSenseMatchAggregate;
        private MatchAggregate<SenseMatch> BtSenseMatchAggregate
        {
            get
            {
                if (_btSenseMatchAggregate == null)
                {
                    SetCachedAggregates();
                }
                return _btSenseMatchAggregate;
            }
        }
        /// <summary>
        /// Adds one lemma-level match per primary LemmaMap and merges each map's ER and BT sense
        /// aggregates. The "Both" aggregate is then the ER totals followed by the BT totals.
        /// </summary>
        private void SetCachedAggregates()
        {
            if (_lemmaMatchAggregate != null && _erSenseMatchAggregate != null && _btSenseMatchAggregate != null)
            {
                return;
            }
            _lemmaMatchAggregate = new MatchAggregate<LemmaMatch>(Name);
            _bothSenseMatchAggregate = new MatchAggregate<SenseMatch>(Name + " Both");
            _erSenseMatchAggregate = new MatchAggregate<SenseMatch>(Name + " ER");
            _btSenseMatchAggregate = new MatchAggregate<SenseMatch>(Name + " BT");
            // Each lookup group holds only primary maps, so no map is counted twice.
            foreach (var lemmaMapping in sortedLemmaMatchMaps)
            {
                foreach (var lemmaMap in lemmaMapping)
                {
                    _lemmaMatchAggregate.AddMatch(lemmaMap.AllLemmasInfo.Match);
                    _erSenseMatchAggregate.AddAggregate(lemmaMap.ErSenseMatchAggregate);
                    _btSenseMatchAggregate.AddAggregate(lemmaMap.BtSenseMatchAggregate);
                }
            }
            _bothSenseMatchAggregate.AddAggregate(_erSenseMatchAggregate);
            _bothSenseMatchAggregate.AddAggregate(_btSenseMatchAggregate);
        }
        /// <summary>
        /// Called after every added ReferenceMap, so the cached views only last once Analyze has
        /// stopped adding.
        /// </summary>
        private void Stale()
        {
            _sortedLemmaMatchMaps = null;
            _lemmaMatchAggregate = null;
            _bothSenseMatchAggregate = null;
            _erSenseMatchAggregate = null;
            _btSenseMatchAggregate = null;
        }

        /// <summary>
        /// One pairing of an ER lexical link and/or a BT term at one reference. It is classified
        /// once, in the constructor, and never changes.
        /// </summary>
        private struct ReferenceMap
        {
            public readonly MarbleToken ErToken;
            public readonly string ErSenseId;
            public readonly string Reference;
            public readonly Term BtTerm;
            public readonly string Language;
            public readonly string ErLemma;
            public readonly string ErLemmaSimplified;
            public readonly string BtLemma;
            public readonly string BtLemmaSimplified;
            public readonly string PrimaryLemma;
            public readonly ReferenceMatch RefMatch;
            public readonly string RefMatchText;
            /// <summary>
            /// BT-only record: with no token or link, the classification falls through to
            /// OnlyPresentInBiblicalTerms.
            /// </summary>
            public ReferenceMap(string reference, Term btTerm, bool isBtListNormalEncoding) : this(null, null, null, reference, btTerm, isBtListNormalEncoding) { }
            /// <summary>
            /// Derives sense ids, lemmas, language and the ReferenceMatch from whichever of the ER
            /// link and BT term are present.
            /// </summary>
            public ReferenceMap(MarbleToken erToken, MarbleLexicalLink erLexicalLink, List<string> erSimplifiedLemmas, string reference, Term btTerm, bool isBtListNormalEncoding)
            {
                ErToken = erToken;
                Reference = reference;
                BtTerm = btTerm;
                if (erLexicalLink != null)
                {
                    ErSenseId = erLexicalLink.DbKey;
                    ErLemma = erLexicalLink.Lemma;
                }
                else
                {
                    ErSenseId = null;
                    ErLemma = null;
                }
                if (BtTerm != null)
                {
                    // The BT lemma is the term id with its sense number removed; the full id stays
                    // available as BtSenseId.
                    BtLemma = BiblicalTerms.RemoveSenseNumber(BtTerm.Id);
                    Language = BtTerm.Language;
                }
                else
                {
                    BtLemma = null;
                    // Without a BT term, the language comes from the ER link's DbKey: a prefix
                    // before the first colon equal to "SDBH" means Hebrew, and any other prefix
                    // means Greek.
                    Language = erLexicalLink.DbKey.Split(':')[0] == "SDBH" ? "Hebrew" : "Greek";
                }
                // The ER lemma is normalized with the list's encoding flag and the BT lemma with
                // false; these forms are the LemmaMap keys.
                ErLemmaSimplified = ErLemma != null ? StringUtils.NormalizeLemma(ErLemma, Language, isBtListNormalEncoding) : null;
                BtLemmaSimplified = BtLemma != null ? StringUtils.NormalizeLemma(BtLemma, Language, false) : null;
                // Prefers the ER form, so a record with an ER link is filed under the ER lemma's
                // map even when its BT lemma differs.
                PrimaryLemma = ErLemmaSimplified ?? BtLemmaSimplified;
                if (ErLemma != null && BtLemma != null)
                {
                    // Equal either as stored or after canonical decomposition (FormD), so
                    // precomposed and decomposed accents of the same lemma count as an exact
                    // match.
                    if (ErLemma == BtLemma || ErLemma.Normalize(NormalizationForm.FormD) == BtLemma.Normalize(NormalizationForm.FormD))
                    {
                        RefMatch = ReferenceMatch.ReferenceFoundLemmasMatchExactly;
                    }
                    else
                    {
                        string language = this.Language;
                        // The BT term id can yield several lemmas; any overlap with the ER lemma's
                        // normalized forms counts as an equivalent match.
                        List<string> btSimplifiedLemmas = BiblicalTerms.ParseLemmasFromTermId(BtTerm.Id, language);
                        // erSimplifiedLemmas must already be set up for this link's lemma (Analyze
                        // calls SetUpSimplifiedLemmas first); a null list here would make Any
                        // throw ArgumentNullException.
                        if (erSimplifiedLemmas.Any(erSimplifiedLemma => btSimplifiedLemmas.Contains(erSimplifiedLemma)))
                        {
                            RefMatch = ReferenceMatch.ReferenceFoundLemmasMatchEquivalently;
                        }
                        else
                        {
                            RefMatch = ReferenceMatch.ReferenceFoundLemmasDontMatch;
                        }
                    }
                }
                else if (ErToken != null)
                {
                    // An ER token with no BT term is NoReferences when the token had no target
                    // references at all, and OnlyPresentInERTerms when references were tried but
                    // none yielded a term.
                    if (reference == null)
                    {
                        RefMatch = ReferenceMatch.NoReferences;
                    }
                    else
                    {
                        RefMatch = ReferenceMatch.OnlyPresentInERTerms;
                    }
                }
                else
                {
                    // No ER token means the record came from the BT list alone.
                    RefMatch = ReferenceMatch.OnlyPresentInBiblicalTerms;
                }
                RefMatchText = ReferenceMatchInfo.Text(RefMatch);
            }
            /// <summary>
            /// The full term id, including any sense number, which identifies the BT sense.
            /// </summary>
            public string BtSenseId { get { return BtTerm?.Id; } }
            /// <summary>
            /// Writes the reference, then indents its match text and whichever sense ids are
            /// present.
            /// </summary>
            public void Print(Action<int, string, string> write, int indent)
            {
                write(indent, "Ref", Reference);
                indent++;
                write(indent, "Reference Match", RefMatchText);
                if (BtSenseId != null)
                {
                    write(indent, "BT Sense Ref", BtSenseId);
                }
                if (ErSenseId != null)
                {
                    write(indent, "ER Sense Ref", ErSenseId);
                }
            }
        }

        /// <summary>
        /// SenseMap holds one sense on one side (ER or BT), the references filed under it, and a
        /// running SenseMatch state that AddReferenceMap advances.
        /// </summary>
        private abstract class SenseMap
        {
            private class ReferenceMatchMap
            {
                /// <summary>
                /// One bucket per ReferenceMatch, indexed by the value's int and created on first
                /// use.
                /// </summary>
                private readonly List<ReferenceMap>[] matchMaps = new List<ReferenceMap>[ReferenceMatchInfo.Values.Count];
                public int ReferencesCount { get; private set; }
                private int[] matchCounts = new int[ReferenceMatchInfo.Values.Count];
                private readonly bool IsBiblicalTerm;
                public ReferenceMatchMap(bool isBiblicalTerm)
                {
                    IsBiblicalTerm = isBiblicalTerm;
                }
                public bool AddReferenceMap(ReferenceMap referenceMap)
                {
                    // Computed before the new record is stored. A BT sense is flagged when the new
                    // record and any stored one both carry ER sense ids that differ; an ER sense
                    // is flagged when they carry differing BT sense ids. In either case the sense
                    // is linked to more than one sense on the other side.
                    bool possibleDuplicate = matchMaps.Any(referenceMatchMap => referenceMatchMap != null && (IsBiblicalTerm ? referenceMatchMap.Any(existingReferenceMap => referenceMap.ErSenseId != null && existingReferenceMap.ErSenseId != null && referenceMap.ErSenseId != existingReferenceMap.ErSenseId) : referenceMatchMap.Any(existingReferenceMap => referenceMap.BtSenseId != null && existingReferenceMap.BtSenseId != null && referenceMap.BtSenseId != existingReferenceMap.BtSenseId)));
                    var referenceMapList = matchMaps[(int)referenceMap.RefMatch];
                    if (referenceMapList == null)
                    {
                        referenceMapList = matchMaps[(int)referenceMap.RefMatch] = new List<ReferenceMap>();
                    }
                    referenceMapList.Add(referenceMap);
                    ReferencesCount++;
                    matchCounts[(int)referenceMap.RefMatch]++;
                    // The flag drives SenseMap's state changes toward MismatchedSenses.
                    return possibleDuplicate;
                }
                public void Print(Action<int, string, string> write, int indent)
                {
                    write(indent, "References", $"{ReferencesCount}");
                    indent++;
                    var indent2 = indent + 1;
                    // Buckets are printed in ranking order, weakest first, and empty buckets are
                    // skipped.
                    foreach (var matchType in ReferenceMatchInfo.Values)
                    {
                        var referenceMapList = matchMaps[(int)matchType];
                        if (referenceMapList != null)
                        {
                            write(indent, "Reference Match Type", $"{ReferenceMatchInfo.Text(matchType)}: {matchCounts[(int)matchType]}");
                            foreach (ReferenceMap referneceMap in referenceMapList)
                            {
                                referneceMap.Print(write, indent2);
                            }
                        }
                    }
                }
            }
            public abstract string Type { get; }
            private ReferenceMatchMap ReferenceMaps;
            /// <summary>
            /// Set by LemmaMap from btLemmaExists, and sticky once true; it only adds the "May
            /// exist elsewhere" suffix when printing.
            /// </summary>
            public bool PossibleDuplicate;
            public abstract bool IsBiblicalTerm { get; }

            public readonly string Lemma;
            public readonly string SenseId;
            private SenseMatch match;
            public SenseMatch Match
            {
                get { return match; }
                private set
                {
                    match = value;
                    _matchText = null;
                }
            }
            private string _matchText;
            private string MatchText
            {
                get
                {
                    if (_matchText == null)
                    {
                        _matchText = SenseMatchInfo.Text(Match);
                    }
                    return _matchText;
                }
            }
            /// <summary>
            /// Counts each reference's match for this sense; LemmaMap orders senses by its weakest
            /// value.
            /// </summary>
            public readonly MatchAggregate<ReferenceMatch> RefMatchAggregate = new MatchAggregate<ReferenceMatch>("Sense");
            public SenseMap(string senseId, string lemma)
            {
                SenseId = senseId;
                Lemma = lemma;
                // IsBiblicalTerm is virtual, but both overrides return constants, so calling it
                // from the base constructor already gives the subclass's value.
                ReferenceMaps = new ReferenceMatchMap(IsBiblicalTerm);
            }
            private void Stale()
            {
                _matchText = null;
            }
            /// <summary>
            /// Files the reference, then advances Match. For example, an exact reference moves
            /// Empty to SenseMatches, and a later ER-only reference moves it to
            /// MismatchedReferences. NoReferences never moves Empty, and
            /// MismatchedSensesAndReferences has no way out.
            /// </summary>
            public SenseMatch AddReferenceMap(ReferenceMap referenceMap)
            {
                var possibleDuplicate = ReferenceMaps.AddReferenceMap(referenceMap);
                RefMatchAggregate.AddMatch(referenceMap.RefMatch);
                switch (Match)
                {
                    // First reference: any kind with a BT term found sets SenseMatches, and the
                    // one-sided kinds set their one-sided state.
                    case SenseMatch.Empty:
                        switch (referenceMap.RefMatch)
                        {
                            case ReferenceMatch.ReferenceFoundLemmasDontMatch:
                            case ReferenceMatch.LemmaAlternateFound:
                            case ReferenceMatch.LemmaFound:
                            case ReferenceMatch.ReferenceFoundLemmasMatchEquivalently:
                            case ReferenceMatch.ReferenceFoundLemmasMatchExactly:
                                Match = SenseMatch.SenseMatches;
                                break;
                            case ReferenceMatch.OnlyPresentInBiblicalTerms:
                                Match = SenseMatch.OnlyPresentInBiblicalTerms;
                                break;
                            case ReferenceMatch.OnlyPresentInERTerms:
                                Match = SenseMatch.OnlyPresentInERTerms;
                                break;
                        }
                        break;
                    // A sense that started ER-only becomes MismatchedReferences once any reference
                    // finds a BT term.
                    case SenseMatch.OnlyPresentInERTerms:
                        switch (referenceMap.RefMatch)
                        {
                            case ReferenceMatch.ReferenceFoundLemmasDontMatch:
                            case ReferenceMatch.LemmaAlternateFound:
                            case ReferenceMatch.LemmaFound:
                            case ReferenceMatch.ReferenceFoundLemmasMatchEquivalently:
                            case ReferenceMatch.ReferenceFoundLemmasMatchExactly:
                                Match = SenseMatch.MismatchedReferences;
                                break;
                        }
                        break;
                    // A sense that started BT-only keeps that state whatever arrives later.
                    case SenseMatch.OnlyPresentInBiblicalTerms:
                        switch (referenceMap.RefMatch)
                        {
                            case ReferenceMatch.OnlyPresentInBiblicalTerms:
                            case ReferenceMatch.ReferenceFoundLemmasDontMatch:
                            case ReferenceMatch.LemmaAlternateFound:
                            case ReferenceMatch.LemmaFound:
                            case ReferenceMatch.ReferenceFoundLemmasMatchEquivalently:
                            case ReferenceMatch.ReferenceFoundLemmasMatchExactly:
                                break;
                        }
                        break;
                    // A one-sided reference added to a matching sense makes the references
                    // mismatched; a found reference flagged as linking to another sense makes the
                    // senses mismatched.
                    case SenseMatch.SenseMatches:
                        switch (referenceMap.RefMatch)
                        {
                            case ReferenceMatch.OnlyPresentInERTerms:
                                Match = SenseMatch.MismatchedReferences;
                                break;
                            case ReferenceMatch.OnlyPresentInBiblicalTerms:
                                Match = SenseMatch.MismatchedReferences;
                                break;
                            case ReferenceMatch.ReferenceFoundLemmasDontMatch:
                            case ReferenceMatch.LemmaAlternateFound:
                            case ReferenceMatch.LemmaFound:
                            case ReferenceMatch.ReferenceFoundLemmasMatchEquivalently:
                            case ReferenceMatch.ReferenceFoundLemmasMatchExactly:
                                if (possibleDuplicate)
                                {
                                    Match = SenseMatch.MismatchedSenses;
                                }
                                break;
                        }
                        break;
                    // Mismatched senses plus a one-sided reference combine into
                    // MismatchedSensesAndReferences.
                    case SenseMatch.MismatchedSenses:
                        switch (referenceMap.RefMatch)
                        {
                            case ReferenceMatch.OnlyPresentInBiblicalTerms:
                            case ReferenceMatch.OnlyPresentInERTerms:
                                Match = SenseMatch.MismatchedSensesAndReferences;
                                break;
                            case ReferenceMatch.LemmaAlternateFound:
                            case ReferenceMatch.LemmaFound:
                            case ReferenceMatch.ReferenceFoundLemmasMatchEquivalently:
                            case ReferenceMatch.ReferenceFoundLemmasMatchExactly:
                                break;
                        }
                        break;
                    // Mismatched references plus a reference linking to a different sense combine
                    // into MismatchedSensesAndReferences.
                    case SenseMatch.MismatchedReferences:
                        if (possibleDuplicate)
                        {
                            Match = SenseMatch.MismatchedSensesAndReferences;
                        }
                        break;
                }
                Stale();
                return Match;
            }
            /// <summary>
            /// Lists the sense, its overall state, its reference aggregate and then every reference
            /// grouped by match type.
            /// </summary>
            public void Print(Action<int, string, string> write, int indent)
            {
                write(indent, $"{Type} Sense", SenseId + (PossibleDuplicate ? " - May exist elsewhere" : ""));
                indent++;
                var indent2 = indent + 1;
                write(indent, "Overall Sense Match", MatchText);
                RefMatchAggregate.Print(write, indent);
                write(indent, "Reference Count", $"{ReferenceMaps.ReferencesCount}");
                ReferenceMaps.Print(write, indent);
            }
        }
        /// <summary>
        /// ER-side sense, keyed by the ER link's DbKey.
        /// </summary>
        private class ErSenseMap : SenseMap
        {
            public override string Type { get { return "ER"; } }
            public override bool IsBiblicalTerm { get { return false; } }
            public ErSenseMap(string senseId, string lemma) : base(senseId, lemma) { }
        }
        /// <summary>
        /// BT-side sense, keyed by the term id.
        /// </summary>
        private class BtSenseMap : SenseMap
        {
            public override string Type { get { return "BT"; } }
            public override bool IsBiblicalTerm { get { return true; } }
            public BtSenseMap(string senseId, string lemma) : base(senseId, lemma) { }
        }
        private class LemmaMap
        {
            /// <summary>
            /// All ER and BT senses and references filed under one normalized lemma, plus
            /// per-raw-lemma details in Lemmas and a combined view in AllLemmasInfo.
            /// </summary>
            public readonly string PrimaryLemma;
            /// <summary>
            /// Receives every occurrence that any entry in Lemmas receives, so it describes the
            /// whole map.
            /// </summary>
            public readonly LemmaInfo AllLemmasInfo;
            /// <summary>
            /// LemmaInfo tracks occurrences of one raw lemma (or of all of them, for
            /// AllLemmasInfo), the senses they touch and a lemma-level match.
            /// </summary>
            public class LemmaInfo
            {
                private const string Name = "Lemma";
                public readonly string Lemma;
                public readonly string Language;
                public readonly string Transliteration;
                /// <summary>
                /// Only changes the printed label to "Overall Lemma Match".
                /// </summary>
                private readonly bool allLemmas;
                private LemmaMatch? _match;
                /// <summary>
                /// Computed on first read and cleared by every Add*Occurrence, so it reflects the
                /// senses' states at the time of reading.
                /// </summary>
                public LemmaMatch Match
                {
                    get
                    {
                        if (!_match.HasValue)
                        {
                            _match = GetLemmaMatch();
                            _matchText = null;
                        }
                        return _match.Value;
                    }
                }
                /// <summary>
                /// Checks senses and references together. If every sense is SenseMatches and every
                /// reference is Exactly, the result is the exact match. A mix of Exactly and
                /// Equivalently gives EquivalentlyOrExactly, and a mix that also includes DontMatch
                /// gives SomeLemmasMatch. Anything else becomes PartialMatch when any reference was
                /// recorded, or Empty when none was.
                /// </summary>
                private LemmaMatch GetLemmaMatch()
                {
                    if (SenseMatchAggregate.AllMatchesEqual)
                    {
                        if (SenseMatchAggregate.WeakestMatch == SenseMatch.OnlyPresentInBiblicalTerms)
                        {
                            return LemmaMatch.OnlyPresentInBiblicalTerms;
                        }
                        else if (SenseMatchAggregate.WeakestMatch == SenseMatch.OnlyPresentInERTerms)
                        {
                            return LemmaMatch.OnlyPresentInERTerms;
                        }
                        else if (SenseMatchAggregate.WeakestMatch == SenseMatch.SenseMatches)
                        {
                            // All references sharing one value decides early for the two pure
                            // cases; other uniform values fall through to the set checks below.
                            if (RefMatchAggregate.AllMatchesEqual)
                            {
                                if (RefMatchAggregate.WeakestMatch == ReferenceMatch.ReferenceFoundLemmasMatchExactly)
                                {
                                    return LemmaMatch.SensesAndReferencesMatchLemmasMatchExactly;
                                }
                                else if (RefMatchAggregate.WeakestMatch == ReferenceMatch.ReferenceFoundLemmasDontMatch)
                                {
                                    return LemmaMatch.SensesAndReferencesMatchLemmasDontMatch;
                                }
                            }
                            // Allowed sets are defined in ReferenceMatchEquivalentlyOrExactly and
                            // ReferenceMatchSome near the constructor.
                            if (RefMatchAggregate.OnlyHasMatches(ReferenceMatchEquivalentlyOrExactly))
                            {
                                return LemmaMatch.SensesAndReferencesMatchLemmasMatchEquivalentlyOrExactly;
                            }
                            else if (RefMatchAggregate.OnlyHasMatches(ReferenceMatchSome))
                            {
                                return LemmaMatch.SensesAndReferencesMatchSomeLemmasMatch;
                            }
                        }
                    }
                    // Reached when the senses disagree or are one-sided, or when references fall
                    // outside the allowed sets.
                    if (!RefMatchAggregate.Unset)
                    {
                        return LemmaMatch.PartialMatch;
                    }
                    return LemmaMatch.Empty;
                }
                private string _matchText;
                private string MatchText
                {
                    get
                    {
                        if (_matchText == null)
                        {
                            _matchText = LemmaMatchInfo.Text(Match);
                        }
                        return _matchText;
                    }
                }
                /// <summary>
                /// Counts the match of each occurrence added to this lemma, one per Add*Occurrence
                /// call.
                /// </summary>
                public readonly MatchAggregate<ReferenceMatch> RefMatchAggregate = new MatchAggregate<ReferenceMatch>(Name);
                private MatchAggregate<SenseMatch> _bothSenseMatchAggregate;
                public MatchAggregate<SenseMatch> SenseMatchAggregate
                {
                    get
                    {
                        if (_bothSenseMatchAggregate == null)
                        {
                            SetCachedAggregates();
                        }
                        return _bothSenseMatchAggregate;
                    }
                }
                private MatchAggregate<SenseMatch> _erSenseMatchAggregate;
                public MatchAggregate<SenseMatch> ErSenseMatchAggregate
                {
                    get
                    {
                        if (_erSenseMatchAggregate == null)
                        {
                            SetCachedAggregates();
                        }
                        return _erSenseMatchAggregate;
                    }
                }
                private MatchAggregate<SenseMatch> _btSenseMatchAggregate;
                public MatchAggregate<SenseMatch> BtSenseMatchAggregate
                {
                    get
                    {
                        if (_btSenseMatchAggregate == null)
                        {
                            SetCachedAggregates();
                        }
                        return _btSenseMatchAggregate;
                    }
                }
                /// <summary>
                /// Reads each distinct sense's current Match; the sense sets are HashSets, so a
                /// sense touched by many references counts once.
                /// </summary>
                private void SetCachedAggregates()
                {
                    if (_bothSenseMatchAggregate != null && _erSenseMatchAggregate != null && _btSenseMatchAggregate != null)
                    {
                        return;
                    }
                    _bothSenseMatchAggregate = new MatchAggregate<SenseMatch>(Name + " Overall");
                    _erSenseMatchAggregate = new MatchAggregate<SenseMatch>(Name + " ER");
                    _btSenseMatchAggregate = new MatchAggregate<SenseMatch>(Name + " BT");
                    // "Both" receives the ER senses and then the BT senses, while the ER and BT
                    // aggregates each receive one side only.
                    foreach (SenseMap erSenseMap in erSenseMaps)
                    {
                        _bothSenseMatchAggregate.AddMatch(erSenseMap.Match);
                        _erSenseMatchAggregate.AddMatch(erSenseMap.Match);
                    }
                    foreach (SenseMap btSenseMap in btSenseMaps)
                    {
                        _bothSenseMatchAggregate.AddMatch(btSenseMap.Match);
                        _btSenseMatchAggregate.AddMatch(btSenseMap.Match);
                    }
                }
                /// <summary>
                /// Drops the computed match and sense aggregates so they are rebuilt from the sense
                /// sets, which have just changed.
                /// </summary>
                private void Stale()
                {
                    _match = null;
                    _matchText = null;
                    _bothSenseMatchAggregate = null;
                    _erSenseMatchAggregate = null;
                    _btSenseMatchAggregate = null;
                }
                private int erOccurrences = 0;
                public int ErOccurrences
                {
                    get { return erOccurrences; }
                    private set { erOccurrences = value; }
                }
                /// <summary>
                /// ER-only occurrence: the record's match was not an exact lemma match.
                /// </summary>
                public void AddErOccurrence(SenseMap senseMap, ReferenceMap referenceMap)
                {
                    ErOccurrences++;
                    erSenseMaps.Add(senseMap);
                    RefMatchAggregate.AddMatch(referenceMap.RefMatch);
                    Stale();
                }
                private int bothOccurrences = 0;
                public int BothOccurrences
                {
                    get { return bothOccurrences; }
                    private set { bothOccurrences = value; }
                }
                /// <summary>
                /// Exact lemma match: one occurrence touches both an ER and a BT sense and is
                /// counted once, not on each side.
                /// </summary>
                public void AddBothOccurrence(ErSenseMap erSenseMap, BtSenseMap btSenseMap, ReferenceMap referenceMap)
                {
                    BothOccurrences++;
                    erSenseMaps.Add(erSenseMap);
                    btSenseMaps.Add(btSenseMap);
                    RefMatchAggregate.AddMatch(referenceMap.RefMatch);
                    Stale();
                }
                private int btOccurrences = 0;
                public int BtOccurrences
                {
                    get { return btOccurrences; }
                    private set { btOccurrences = value; }
                }
                /// <summary>
                /// BT occurrence whose match was not exact.
                /// </summary>
                public void AddBtOccurrence(SenseMap senseMap, ReferenceMap referenceMap)
                {
                    BtOccurrences++;
                    btSenseMaps.Add(senseMap);
                    RefMatchAggregate.AddMatch(referenceMap.RefMatch);
                    Stale();
                }
                /// <summary>
                /// Every occurrence is counted in exactly one of the three totals.
                /// </summary>
                public int Occurrences { get { return ErOccurrences + BothOccurrences + BtOccurrences; } }
                private HashSet<SenseMap> erSenseMaps = new HashSet<SenseMap>();
                private HashSet<SenseMap> btSenseMaps = new HashSet<SenseMap>();
                /// <summary>
                /// Reference values that allow the EquivalentlyOrExactly lemma match.
                /// </summary>
                private readonly List<ReferenceMatch> ReferenceMatchEquivalentlyOrExactly = new List<ReferenceMatch>() { ReferenceMatch.ReferenceFoundLemmasMatchEquivalently, ReferenceMatch.ReferenceFoundLemmasMatchExactly };
                /// <summary>
                /// Reference values that allow the SomeLemmasMatch lemma match; it is checked after
                /// the stricter set.
                /// </summary>
                private readonly List<ReferenceMatch> ReferenceMatchSome = new List<ReferenceMatch>() { ReferenceMatch.ReferenceFoundLemmasMatchEquivalently, ReferenceMatch.ReferenceFoundLemmasMatchExactly, ReferenceMatch.ReferenceFoundLemmasDontMatch };
                public LemmaInfo(string lemma, string language, bool allLemmas = false)
                {
                    Lemma = lemma;
                    Language = language;
                    // Computed once; TransliterateLemma returns the lemma unchanged for languages
                    // other than Hebrew or Greek.
                    Transliteration = TransliterateLemma(Lemma, Language);
                    this.allLemmas = allLemmas;
                }
                /// <summary>
                /// Reading the properties forces the lazy aggregates to be built now, before
                /// printing.
                /// </summary>
                public void Sort()
                {
                    MatchAggregate<SenseMatch> senseMatchAggregate = SenseMatchAggregate;
                    MatchAggregate<SenseMatch> erSenseMatchAggregate = ErSenseMatchAggregate;
                    MatchAggregate<SenseMatch> btSenseMatchAggregate = BtSenseMatchAggregate;
                }
                /// <summary>
                /// Writes the lemma match line followed by the combined, BT, ER and reference
                /// aggregates at the same indent.
                /// </summary>
                public void PrintOccurrences(Action<int, string, string> write, int indent)
                {
                    write(indent, (allLemmas ? "Overall " : "") + "Lemma Match", MatchText);
                    SenseMatchAggregate.Print(write, indent);
                    BtSenseMatchAggregate.Print(write, indent);
                    ErSenseMatchAggregate.Print(write, indent);
                    RefMatchAggregate.Print(write, indent);
                }
                public override string ToString()
                {
                    return Lemma + " (" + Transliteration + ")";
                }
                public void Print(Action<int, string, string> write, int indent)
                {
                    write (indent, Name, ToString());
                    indent++;
                    PrintOccurrences(write, indent);
                }
            }
            /// <summary>
            /// Raw lemmas ordered by lemma match, then weakest sense match, then weakest reference
            /// match; building it also forces each LemmaInfo's caches.
            /// </summary>
            private List<KeyValuePair<string, LemmaInfo>> _sortedLemmas;
            private List<KeyValuePair<string, LemmaInfo>> SortedLemmas
            {
                get
                {
                    if (_sortedLemmas == null)
                    {
                        _sortedLemmas = Lemmas.OrderBy(lemmaEntry => lemmaEntry.Value.Match)
                            .ThenBy(lemmaEntry => lemmaEntry.Value.SenseMatchAggregate.WeakestMatch)
                            .ThenBy(lemmaEntry => lemmaEntry.Value.RefMatchAggregate.WeakestMatch)
                            .ToList();
                        AllLemmasInfo.Sort();
                        foreach (LemmaInfo lemmaInfo in Lemmas.Values)
                        {
                            lemmaInfo.Sort();
                        }
                    }
                    return _sortedLemmas;
                }
                set
                {
                    _sortedLemmas = value;
                }
            }
            /// <summary>
            /// Number of distinct ER sense ids seen; incremented only when a new ErSenseMap is
            /// created.
            /// </summary>
            public int ErSensesCount { get; private set; }
            public int BtSensesCount { get; private set; }
            /// <summary>
            /// Keyed by raw lemma, and always includes the map's PrimaryLemma key from the
            /// constructor, so Print can read that entry directly.
            /// </summary>
            private readonly Dictionary<string, LemmaInfo> Lemmas = new Dictionary<string, LemmaInfo>();
            public readonly Dictionary<string, ErSenseMap> ErSenseMaps = new Dictionary<string, ErSenseMap>();
            public readonly Dictionary<string, BtSenseMap> BtSenseMaps = new Dictionary<string, BtSenseMap>();
            public readonly string Language;
            private List<KeyValuePair<string, ErSenseMap>> _sortedErSenseMaps;
            private List<KeyValuePair<string, ErSenseMap>> SortedErSenseMaps
            {
                get
                {
                    if (_sortedErSenseMaps == null)
                    {
                        // Senses ordered by state, weakest first, then by their weakest reference
                        // match.
                        _sortedErSenseMaps = ErSenseMaps.OrderBy(senseMap => senseMap.Value.Match)
                            .ThenBy(senseMap => senseMap.Value.RefMatchAggregate.WeakestMatch)
                            .ToList();
                    }
                    return _sortedErSenseMaps;
                }
                set
                {
                    _sortedErSenseMaps = value;
                }
            }
            private List<KeyValuePair<string, BtSenseMap>> _sortedBtSenseMaps;
            private List<KeyValuePair<string, BtSenseMap>> SortedBtSenseMaps
            {
                get
                {
                    if (_sortedBtSenseMaps == null)
                    {
                        _sortedBtSenseMaps = BtSenseMaps.OrderBy(senseMap => senseMap.Value.Match)
                            .ThenBy(senseMap => senseMap.Value.RefMatchAggregate.WeakestMatch)
                            .ToList();
                    }
                    return _sortedBtSenseMaps;
                }
                set
                {
                    _sortedBtSenseMaps = value;
                }
            }
            /// <summary>
            /// Every reference that carried an ER sense, counted per match kind.
            /// </summary>
            public readonly MatchAggregate<ReferenceMatch> ErRefMatchAggregate = new MatchAggregate<ReferenceMatch>("ER");
            /// <summary>
            /// Every reference that carried a BT term, counted per match kind.
            /// </summary>
            public readonly MatchAggregate<ReferenceMatch> BtRefMatchAggregate = new MatchAggregate<ReferenceMatch>("BT");
            /// <summary>
            /// The primary lemma gets its own LemmaInfo even before any occurrence, so it may print
            /// with zero occurrences.
            /// </summary>
            public LemmaMap(string primaryLemma, string language)
            {
                PrimaryLemma = primaryLemma;
                Lemmas[PrimaryLemma] = new LemmaInfo(primaryLemma, language);
                AllLemmasInfo = new LemmaInfo(primaryLemma, language, true);
                Language = language;
            }
            private MatchAggregate<SenseMatch> _erSenseMatchAggregate;
            public MatchAggregate<SenseMatch> ErSenseMatchAggregate
            {
                get
                {
                    if (_erSenseMatchAggregate == null)
                    {
                        SetCachedAggregates();
                    }
                    return _erSenseMatchAggregate;
                }
            }
            private MatchAggregate<SenseMatch> _btSenseMatchAggregate;
            public MatchAggregate<SenseMatch> BtSenseMatchAggregate
            {
                get
                {
                    if (_btSenseMatchAggregate == null)
                    {
                        SetCachedAggregates();
                    }
                    return _btSenseMatchAggregate;
                }
            }
            /// <summary>
            /// Rebuilt from each sense's current Match in the ER and BT dictionaries.
            /// </summary>
            private void SetCachedAggregates()
            {
                if (_erSenseMatchAggregate != null && _btSenseMatchAggregate != null)
                {
                    return;
                }
                _erSenseMatchAggregate = new MatchAggregate<SenseMatch>("ER");
                _btSenseMatchAggregate = new MatchAggregate<SenseMatch>("BT");
                _erSenseMatchAggregate.AddMatches(ErSenseMaps.Values.Select(erSenseMap => erSenseMap.Match));
                _btSenseMatchAggregate.AddMatches(BtSenseMaps.Values.Select(btSenseMap => btSenseMap.Match));
            }
            private void Stale()
            {
                _sortedLemmas = null;
                _sortedErSenseMaps = null;
                _sortedBtSenseMaps = null;
                _erSenseMatchAggregate = null;
                _btSenseMatchAggregate = null;
            }
            /// <summary>
            /// Files one record on each side it touches. The ER side gets or creates the
            /// ErSenseMap, and the BT side gets or creates the BtSenseMap. An exact lemma match is
            /// then counted once as a "both" occurrence under the BT lemma; other matches count as
            /// separate ER and BT occurrences. btLemmaExists marks the touched senses
            /// PossibleDuplicate.
            /// </summary>
            public void AddReferenceMap(ReferenceMap result, bool btLemmaExists)
            {
                ErSenseMap erSenseMap = null;
                if (result.ErSenseId != null)
                {
                    if (!ErSenseMaps.TryGetValue(result.ErSenseId, out erSenseMap))
                    {
                        erSenseMap = ErSenseMaps[result.ErSenseId] = new ErSenseMap(result.ErSenseId, result.ErLemma);
                        ErSensesCount++;
                    }
                    // OR-assignment keeps the flag once any record set it.
                    erSenseMap.PossibleDuplicate |= btLemmaExists;
                    erSenseMap.AddReferenceMap(result);
                    ErRefMatchAggregate.AddMatch(result.RefMatch);
                    // Exact matches are skipped here because the BT branch below records them as
                    // "both" occurrences, which avoids counting them twice.
                    if (result.RefMatch != ReferenceMatch.ReferenceFoundLemmasMatchExactly)
                    {
                        LemmaInfo lemmaInfo = null;
                        if (!Lemmas.TryGetValue(result.ErLemma, out lemmaInfo))
                        {
                            lemmaInfo = Lemmas[result.ErLemma] = new LemmaInfo(result.ErLemma, Language);
                        }
                        lemmaInfo.AddErOccurrence(erSenseMap, result);
                        AllLemmasInfo.AddErOccurrence(erSenseMap, result);
                    }
                }
                if (result.BtSenseId != null)
                {
                    BtSenseMap btSenseMap = null;
                    if (!BtSenseMaps.TryGetValue(result.BtSenseId, out btSenseMap))
                    {
                        btSenseMap = BtSenseMaps[result.BtSenseId] = new BtSenseMap(result.BtSenseId, result.BtLemma);
                        BtSensesCount++;
                    }
                    btSenseMap.PossibleDuplicate |= btLemmaExists;
                    btSenseMap.AddReferenceMap(result);
                    BtRefMatchAggregate.AddMatch(result.RefMatch);
                    LemmaInfo lemmaInfo = null;
                    // Keyed by the raw BT lemma, which may differ from the map's normalized
                    // primary key, so one map can list several raw lemmas.
                    if (!Lemmas.TryGetValue(result.BtLemma, out lemmaInfo))
                    {
                        lemmaInfo = Lemmas[result.BtLemma] = new LemmaInfo(result.BtLemma, Language);
                    }
                    // ReferenceFoundLemmasMatchExactly is only assigned when an ER link was
                    // present, so erSenseMap was set above.
                    if (result.RefMatch == ReferenceMatch.ReferenceFoundLemmasMatchExactly)
                    {
                        lemmaInfo.AddBothOccurrence(erSenseMap, btSenseMap, result);
                        AllLemmasInfo.AddBothOccurrence(erSenseMap, btSenseMap, result);
                    }
                    else
                    {
                        lemmaInfo.AddBtOccurrence(btSenseMap, result);
                        AllLemmasInfo.AddBtOccurrence(btSenseMap, result);
                    }
                }
                // Sorted views and sense aggregates are discarded after every record and rebuilt
                // on the next read.
                Stale();
            }
            /// <summary>
            /// Reading the properties builds every cached view and aggregate for this map.
            /// </summary>
            public void Sort()
            {
                List<KeyValuePair<string, LemmaInfo>> SortedLemmas = this.SortedLemmas;
                List<KeyValuePair<string, ErSenseMap>> SortedErSenseMaps = this.SortedErSenseMaps;
                List<KeyValuePair<string, BtSenseMap>> SortedBtSenseMaps = this.SortedBtSenseMaps;
                MatchAggregate<SenseMatch> ErSenseMatchAggregate = this.ErSenseMatchAggregate;
                MatchAggregate<SenseMatch> BtSenseMatchAggregate = this.BtSenseMatchAggregate;
            }
            /// <summary>
            /// Writes the normalized lemma, the overall info, any equivalent raw lemmas, sense
            /// counts and aggregates, then every BT and ER sense.
            /// </summary>
            public void Print(Action<int, string, string> write, int indent)
            {
                write(indent, "Simplified Lemma", $"{this.AllLemmasInfo}");
                indent++;
                var indent2 = indent + 1;
                var indent3 = indent2 + 1;
                write(indent, "Overall Lemma Info", null);
                AllLemmasInfo.PrintOccurrences(write, indent2);
                int primaryLemmaOccurrences = this.Lemmas[PrimaryLemma].Occurrences;
                // The primary raw lemma is listed separately only when it has some occurrences but
                // not all of them. For example, primary 3 of 5 is listed, while primary 5 of 5 or
                // 0 of 5 is not.
                bool primaryLemmaIsNotOverall = primaryLemmaOccurrences != AllLemmasInfo.Occurrences && primaryLemmaOccurrences > 0;
                if (primaryLemmaIsNotOverall || this.Lemmas.Count > 1)
                {
                    write(indent, "Equivalent Lemmas", null);
                    foreach (var lemmaEntry in this.SortedLemmas)
                    {
                        // Other raw lemmas are always listed; the primary one only under the rule
                        // above.
                        if (lemmaEntry.Key != this.PrimaryLemma || primaryLemmaIsNotOverall)
                        {
                            lemmaEntry.Value.Print(write, indent2);
                        }
                    }
                }
                write(indent, "BT Senses Count", $"{this.BtSensesCount}");
                BtSenseMatchAggregate.Print(write, indent2);
                BtRefMatchAggregate.Print(write, indent2);
                write(indent, "ER Senses Count", $"{this.ErSensesCount}");
                ErSenseMatchAggregate.Print(write, indent2);
                ErRefMatchAggregate.Print(write, indent2);
                write(indent, "BT Senses", $"{this.BtSensesCount}");
                BtSenseMatchAggregate.Print(write, indent2);
                BtRefMatchAggregate.Print(write, indent2);
                write(indent2, "Senses", null);
                foreach (var senseEntry in SortedBtSenseMaps)
                {
                    senseEntry.Value.Print(write, indent3);
                }
                write(indent, "ER Senses", $"{this.ErSensesCount}");
                ErSenseMatchAggregate.Print(write, indent2);
                ErRefMatchAggregate.Print(write, indent2);
                write(indent2, "Senses", null);
                foreach (var senseEntry in SortedErSenseMaps)
                {
                    senseEntry.Value.Print(write, indent3);
                }
            }
        }
        /// <summary>
        /// Runs once per raw ER lemma. It stores the normalized lemma and alternates, ensures a
        /// LemmaMap exists under the normalized lemma, and points every alternate at that map.
        /// </summary>
        private void SetUpSimplifiedLemmas(MarbleLexicalLink erLexicalLink)
        {
            if (!erSimplifiedLemmasMap.TryGetValue(erLexicalLink.Lemma, out var erSimplifiedLemmas))
            {
                // The local list is stored in the field map at once, so filling it below fills the
                // stored entry.
                var erSimplifiedLemmasMap = this.erSimplifiedLemmasMap[erLexicalLink.Lemma] = new List<string>();
                // Language rule matches the ReferenceMap constructor's: a DbKey prefix of "SDBH"
                // means Hebrew, anything else Greek.
                string language = erLexicalLink.DbKey.Split(':')[0] == "SDBH" ? "Hebrew" : "Greek";
                var erSimplifiedLemma = StringUtils.NormalizeLemma(erLexicalLink.Lemma, language, isBtListNormalEncoding);
                // Without a lexicon entry, only the normalized lemma itself is stored and no
                // alternates are added.
                var erLemma = MarbleDataAccess.Default.GetEntry(erLexicalLink.DbKey);
                if (erLemma != null)
                {
                    // Distinct keeps the first occurrence, so the normalized lemma stays first
                    // even if an alternate normalizes to the same string.
                    erSimplifiedLemmasMap.AddRange(new List<string>() { erSimplifiedLemma }
                        .Concat(erLemma.AlternateLemmas.Select(lemma => StringUtils.NormalizeLemma(lemma, language, isBtListNormalEncoding)))
                        .Distinct());
                }
                else
                {
                    erSimplifiedLemmasMap.Add(erSimplifiedLemma);
                }
                bool isDuplicate;
                // No BT lemma is passed, so none of GetLemmaMap's BT-lemma checks apply and the
                // out value is always false here.
                LemmaMap lemmaMap = GetLemmaMap(erSimplifiedLemma, null, language, out isDuplicate);
                // The normalized lemma is already a key, so only the alternates add new entries.
                foreach (var alternateSimplifiedLemma in erSimplifiedLemmasMap)
                {
                    AddAlternateLemma(alternateSimplifiedLemma, lemmaMap);
                }
            }
        }
        /// <summary>
        /// Returns null for a lemma SetUpSimplifiedLemmas has not seen yet.
        /// </summary>
        private List<string> GetSimplifiedLemmas(MarbleLexicalLink erLexicalLink)
        {
            List<string> erSimplifiedLemmas = null;
            erSimplifiedLemmasMap.TryGetValue(erLexicalLink.Lemma, out erSimplifiedLemmas);
            return erSimplifiedLemmas;
        }
        /// <summary>
        /// Never overwrites: the first map to claim a key keeps it, so later lemmas with the same
        /// alternate do not redirect it.
        /// </summary>
        private void AddAlternateLemma(string simplifiedLemma, LemmaMap lemmaMap)
        {
            if (!lemmaMaps.TryGetValue(simplifiedLemma, out var _))
            {
                lemmaMaps[simplifiedLemma] = lemmaMap;
            }
        }
        /// <summary>
        /// Returns the map under the primary lemma, creating it if needed. btLemmaExists is true
        /// when the record's normalized BT lemma differs and already keys a different map that
        /// holds senses, which means the BT lemma's references live elsewhere.
        /// </summary>
        private LemmaMap GetLemmaMap(string simplifiedPrimaryLemma, string simplifiedBtLemma, string language, out bool btLemmaExists)
        {
            btLemmaExists = false;
            LemmaMap lemmaMap;
            if (!lemmaMaps.TryGetValue(simplifiedPrimaryLemma, out lemmaMap))
            {
                lemmaMap = lemmaMaps[simplifiedPrimaryLemma] = new LemmaMap(simplifiedPrimaryLemma, language);
                LemmasCount++;
                // A new map must appear in the grouped view, so the cached lookup is dropped.
                _sortedLemmaMatchMaps = null;
                LemmaMap simplifiedBtLemmaMap;
                // A brand-new primary map has no senses, so any hit here counts as the BT lemma
                // not being used by this map.
                if (simplifiedPrimaryLemma != simplifiedBtLemma && simplifiedBtLemma != null && lemmaMaps.TryGetValue(simplifiedBtLemma, out simplifiedBtLemmaMap) && simplifiedBtLemmaMap != lemmaMap && (simplifiedBtLemmaMap.ErSensesCount > 0 || simplifiedBtLemmaMap.BtSensesCount > 0))
                {
                    btLemmaExists = true;
                    BtLemmaNotUsedCount++;
                }
            }
            else
            {
                LemmaMap simplifiedBtLemmaMap;
                if (simplifiedPrimaryLemma != simplifiedBtLemma && simplifiedBtLemma != null && lemmaMaps.TryGetValue(simplifiedBtLemma, out simplifiedBtLemmaMap) && simplifiedBtLemmaMap != lemmaMap)
                {
                    if (simplifiedBtLemmaMap.ErSensesCount > 0 || simplifiedBtLemmaMap.BtSensesCount > 0)
                    {
                        btLemmaExists = true;
                        // Both maps hold senses: the lemma is split across two maps rather than
                        // unused.
                        if (lemmaMap.ErSensesCount > 0 || lemmaMap.BtSensesCount > 0)
                        {
                            ErAndBtLemmasExistCount++;
                        }
                        else
                        {
                            BtLemmaNotUsedCount++;
                        }
                    }
                }
            }
            return lemmaMap;
        }
        /// <summary>
        /// Files a record under its primary lemma's map, counts it file-wide, and, when an ER link
        /// found a BT term, points the BT lemma at this map so later BT-only records of that lemma
        /// join it.
        /// </summary>
        private void AddReferenceMap(ReferenceMap referenceMap)
        {
            LemmaMap lemmaMap = GetLemmaMap(referenceMap.PrimaryLemma, referenceMap.BtLemmaSimplified, referenceMap.Language, out bool btLemmaExists);
            lemmaMap.AddReferenceMap(referenceMap, btLemmaExists);
            RefMatchAggregate.AddMatch(referenceMap.RefMatch);
            if (referenceMap.ErToken != null && referenceMap.BtTerm != null)
            {
                // Same normalization as the record's BtLemmaSimplified, with the encoding flag
                // false.
                var btLemmaSimplified = StringUtils.NormalizeLemma(referenceMap.BtLemma, referenceMap.Language, false);
                AddAlternateLemma(btLemmaSimplified, lemmaMap);
            }
            Stale();
        }
        /// <summary>
        /// Builds one ReferenceMap per lexical link of the token, trying the token's target
        /// references in order until one yields a BT term through TermRenderingStatus.
        /// </summary>
        private List<ReferenceMap> FindReferencesInBiblicalTerms(MarbleToken erToken, List<MarbleLexicalLink> erLexicalLinks, ErToBtMapping erToBtMapping)
        {
            var btTerms = new List<ReferenceMap>();
            var references = new List<string>();
            var buggedRefs = new List<VerseRef>();
            var erLexicalRefs = BiblicalTerms.ParseReferenceList(erToken.TargetLinks);
            // A token with no target references gives each link a record with no reference and no
            // term, which classifies as NoReferences.
            if (erLexicalRefs.Length == 0)
            {
                foreach (var erLexicalLink in erLexicalLinks)
                {
                    btTerms.Add(new ReferenceMap(erToken, erLexicalLink, erToBtMapping.GetSimplifiedLemmas(erLexicalLink), null, null, isBtListNormalEncoding));
                }
                return btTerms;
            }
            // When the token has as many references as links, link i tries only reference i;
            // otherwise every link tries every reference. For example, 2 links with 2 references
            // pair them one to one, while 2 links with 3 references let each link try all 3.
            bool bugged = erLexicalRefs.Length == erLexicalLinks.Count;
            for (int i = 0; i < erLexicalLinks.Count; i++)
            {
                MarbleLexicalLink erLexicalLink = erLexicalLinks[i];
                string[] erLexicalRefsArray = bugged ? new string[] { erLexicalRefs[i] } : erLexicalRefs;
                Term btTerm = null;
                string reference = null;
                foreach (string erLexicalRef in erLexicalRefsArray)
                {
                    reference = erLexicalRef;
                    // The first nine characters of the reference string are parsed as the integer
                    // form that VerseRef accepts, in Original versification.
                    VerseRef verseRef = new VerseRef(Int32.Parse(reference.Substring(0, 9)), ScrVers.Original);
                    var renderingStatus = new TermRenderingStatus(owner.TrackedProject, owner.TermsList, owner.TermRenderings, owner.Analyzer, erLexicalLink, verseRef, reference, isBtListNormalEncoding);
                    TermRenderingStatusCode statusCode = renderingStatus.Code;
                    // Only these status codes (those set once a term was found) supply a term. Any other
                    // status leaves btTerm null, and the next reference is tried.
                    switch (statusCode)
                    {
                        case TermRenderingStatusCode.NoVerseText:
                        case TermRenderingStatusCode.NoRenderingsEntered:
                        case TermRenderingStatusCode.RenderingMissingInVerse:
                        case TermRenderingStatusCode.RenderingDeniedInVerse:
                        case TermRenderingStatusCode.GuessedRendingFound:
                        case TermRenderingStatusCode.RenderingFound:
                            btTerm = renderingStatus.Term;
                            break;
                    }
                    if (btTerm != null)
                    {
                        break;
                    }
                }
                // When no reference yields a term, the last reference tried is kept, so the record
                // classifies as OnlyPresentInERTerms.
                btTerms.Add(new ReferenceMap(erToken, erLexicalLink, erToBtMapping.GetSimplifiedLemmas(erLexicalLink), reference, btTerm, isBtListNormalEncoding));
            }
            return btTerms;
        }
        /// <summary>
        /// Resolves the list name and path and clamps the book range to the project's selected
        /// books. The result is a label and the list of books Analyze will read.
        /// </summary>
        public ErToBtMapping(MarbleForm owner, string btListName, bool isBtListNormalEncoding, MarbleScrText currentScrText, int startBook = -1, int endBook = -1)
        {
            this.owner = owner;
            // An empty name falls back to the loaded terms list's file name; the full path assumes
            // the list sits in the same folder.
            this.btListName = !string.IsNullOrEmpty(btListName) ? btListName : owner.TermsList.Info.FileName;
            btListFullPath = Path.Combine(Path.GetDirectoryName(owner.TermsList.Info.FullPath), this.btListName);
            this.isBtListNormalEncoding = isBtListNormalEncoding;
            this.currentScrText = currentScrText;
            // The start is raised to the first selected book. For example, the default -1 with
            // first selected book 40 becomes 40.
            startBook = Math.Max(startBook, currentScrText.BooksPresentSet.FirstSelectedBookNum);
            // A non-positive end means the last selected book; a given end is lowered to it when
            // larger.
            if (endBook <= 0)
            {
                endBook = currentScrText.BooksPresentSet.LastSelectedBookNum;
            }
            else
            {
                endBook = Math.Min(endBook, currentScrText.BooksPresentSet.LastSelectedBookNum);
            }
            string whichTestament = "";
            // Only these exact ranges get a testament label; any other range is labelled by
            // numbers alone.
            if (startBook == 1 && endBook == 39)
            {
                whichTestament = "Old Testament";
            }
            else if (startBook == 40 && endBook == 66)
            {
                whichTestament = "New Testament";
            }
            else if (startBook == 67 && endBook == 83)
            {
                whichTestament = "Deuterocanonical";
            }
            // For example, books 40 to 66 give "New Testament Books 40 to 66", and books 5 to 9
            // give "Books 5 to 9".
            bookString = $"{(!string.IsNullOrEmpty(whichTestament) ? whichTestament + " " : "")}Books {startBook} to {endBook}";
            // Unselected books inside the range are excluded.
            BookNums = currentScrText.BooksPresentSet.SelectedBookNumbers.Where(bookNum => bookNum >= startBook && bookNum <= endBook).ToList();
        }
        /// <summary>
        /// First pass: files a record for every lexical link in the selected books, remembering
        /// where each BT term was matched. Second pass: adds a BT-only record for every list
        /// reference in those books that no link matched.
        /// </summary>
        public void Analyze()
        {
            // Per BT term, the reference strings at which an ER link found it; the second pass
            // skips these.
            var allReferencesMapFromMatches = new Dictionary<Term, List<string>>();
            foreach (var bookNum in BookNums)
            {
                MarbleBookTokens bookTokens = currentScrText.GetBookTokens(bookNum);
                var erTokens = bookTokens.GetAllLexicalLinks(MarbleForm.FilterOrigin.ScripturePane);
                // Reset per book, so a repeated phrase is only skipped within the same book.
                var lexicalRefTargets = new HashSet<string>();
                foreach (var erToken in erTokens)
                {
                    if (!string.IsNullOrEmpty(erToken.LexicalLinks))
                    {
                        // Tokens without phrase text are always processed; a phrase token is
                        // processed only the first time its target links and phrase text occur
                        // together in this book.
                        if (string.IsNullOrEmpty(erToken.PhraseText) || lexicalRefTargets.Add(erToken.TargetLinks + erToken.PhraseText))
                        {
                            var erLexicalLinks = MarbleLexicalLink.ParseLexicalLinks(erToken.LexicalLinks).ToList();

                            // Must precede FindReferencesInBiblicalTerms, because ReferenceMap
                            // reads these normalized lemma lists while classifying.
                            foreach (var erLexicalLink in erLexicalLinks)
                            {
                                SetUpSimplifiedLemmas(erLexicalLink);
                            }

                            List<ReferenceMap> btTerms = FindReferencesInBiblicalTerms(erToken, erLexicalLinks, this);

                            foreach (var btTerm in btTerms)
                            {
                                AddReferenceMap(btTerm);

                                // Only records that found a term are remembered; NoReferences and
                                // ER-only records have nothing to exclude.
                                if (btTerm.BtTerm != null)
                                {
                                    List<string> allReferencesInMatch = null;
                                    if (!allReferencesMapFromMatches.TryGetValue(btTerm.BtTerm, out allReferencesInMatch))
                                    {
                                        allReferencesInMatch = allReferencesMapFromMatches[btTerm.BtTerm] = new List<string>();
                                    }
                                    allReferencesInMatch.Add(btTerm.Reference);
                                }
                            }
                        }
                    }
                }
            }
            // Walks every term in the BT list, including terms that no ER link found.
            foreach (var term in owner.TermsList.Terms)
            {
                IEnumerable<Verse> vrefs = term.References.Where(verse => BookNums.Contains(verse.VerseRef.BookNum));
                List<string> allReferencesInMatch = null;
                var refs = vrefs?.Select(v => v.VerseRef) ?? Enumerable.Empty<VerseRef>();
                // A term no link matched gets an empty list, so all of its in-range references
                // become BT-only records.
                if (!allReferencesMapFromMatches.TryGetValue(term, out allReferencesInMatch))
                {
                    allReferencesInMatch = new List<string>();
                }
                // For the All list type, each verse's first 14 characters of VerseText are
                // compared against the recorded reference strings.
                if (owner.TermsList.Info.ListType == BiblicalTermsListType.All)
                {
                    foreach(Verse verse in vrefs)
                    {
                        string verseText = verse.VerseText.Length > 14 ? verse.VerseText.Substring(0, 14) : verse.VerseText;
                        if (allReferencesInMatch.Contains(verseText))
                        {
                            continue;
                        }

                        var btTerm = new ReferenceMap(verseText, term, isBtListNormalEncoding);
                        AddReferenceMap(btTerm);
                    }
                }
                else
                {
                    // For other list types, the recorded references are parsed as
                    // Original-versification verses, converted to the list's versification, and
                    // compared as BBBCCCVVV numbers with the list's references.
                    var occurrencesInMatches = allReferencesInMatch.Select(reference =>
                    {
                        var vref = new VerseRef(Int32.Parse(reference.Substring(0, 9)), ScrVers.Original);
                        // Converting first keeps the comparison in the list's own versification,
                        // so one verse numbered differently in the two systems is not added twice.
                        vref.ChangeVersification(owner.TermsList.Versification);
                        var vrefArray = vref.AllVerses().Select(v => v.BBBCCCVVV).ToArray();
                        return vref.BBBCCCVVV;
                    });
                    foreach (VerseRef vref in refs)
                    {
                        if (occurrencesInMatches.Contains(vref.BBBCCCVVV))
                        {
                            continue;
                        }

                        // The BT-only record's reference text is the verse's BBBCCCVVV number.
                        var btTerm = new ReferenceMap(vref.BBBCCCVVV.ToString(), term, isBtListNormalEncoding);
                        AddReferenceMap(btTerm);
                    }
                }
            }
        }
        /// <summary>
        /// Reading the properties builds the grouped lemma view, every map's caches and the
        /// file-level aggregates before printing.
        /// </summary>
        public void Sort()
        {
            var SortedLemmaMatchMaps = sortedLemmaMatchMaps;
            MatchAggregate<LemmaMatch> LemmaMatchAggregate = this.LemmaMatchAggregate;
            MatchAggregate<SenseMatch> BothSenseMatchAggregate = this.BothSenseMatchAggregate;
            MatchAggregate<SenseMatch> ErSenseMatchAggregate = this.ErSenseMatchAggregate;
            MatchAggregate<SenseMatch> BtSenseMatchAggregate = this.BtSenseMatchAggregate;
        }
        /// <summary>
        /// Writes the report to the text path and an XML rendering of the same tree to the XML
        /// path, both driven by one write callback.
        /// </summary>
        public void PrintAnalysis(string outputTextPath, string outputXmlPath)
        {
            using (StreamWriter swText = new StreamWriter(outputTextPath))
            using (StreamWriter swXml = new StreamWriter(outputXmlPath))
            {
                // State shared by the callback: the XML output lags one call behind, so the
                // previous entry's title, text, indent and first-line flag are kept until the next
                // call.
                bool firstLine = true;
                var openTagStack = new Stack<string>();
                int lastIndent = 0;
                string lastTitle = null;
                string lastText = null;
                bool lastFirstLine = firstLine;
                // Each call writes its own text line at once. It writes the previous entry as an
                // XML element only now, because whether that element closes inline or stays open
                // for children depends on this call's indent.
                Action<int, string, string> write = (indent, title, text) =>
                {
                    string indentString = "";
                    for (int i = 0; i < indent; i++)
                    {
                        indentString += "\t";
                    }
                    // Text line layout: a title gets a colon, and text follows after a space; with
                    // no title only the text is written, and with no text only the title.
                    string titleString = !string.IsNullOrEmpty(title) ? title + ":" : "";
                    string textSpacing = " ";
                    string textString = textSpacing + text;
                    if (string.IsNullOrEmpty(text))
                    {
                        textString = "";
                    }
                    else if (string.IsNullOrEmpty(title))
                    {
                        textString = text;
                    }
                    swText.Write((firstLine ? "" : "\n") + indentString + titleString + textString);
                    if (!firstLine)
                    {
                        string lastIndentString = "";
                        for (int i = 0; i < lastIndent; i++)
                        {
                            lastIndentString += "\t";
                        }
                        // The element name is the title with spaces removed, for example
                        // "Reference Count" becomes "ReferenceCount"; an empty title gives "Data".
                        string lastTag = !string.IsNullOrEmpty(lastTitle) ? lastTitle.Trim().Replace(" ", "") : "Data";
                        string lastTextString = string.IsNullOrEmpty(lastText) ? "" : lastText ?? "";
                        // A following entry at the same or a shallower indent means the previous
                        // element has no children, so it closes on the same line.
                        string lastInTag = indent <= lastIndent ? ("</" + lastTag + ">") : "";
                        swXml.Write((lastFirstLine ? "" : "\n") 
                            + lastIndentString + "<" + lastTag + ">" + lastTextString + lastInTag);
                        // A deeper indent opens the previous element for children, and it is
                        // pushed so a later shallower call can close it.
                        if (indent > lastIndent)
                        {
                            openTagStack.Push(lastTag);
                        }
                        // Closes one open element per indent level dropped. For example, calls at
                        // indents 0 ("A","x"), 1 ("B","y") and the final 0 write "<A>x", then
                        // "\t<B>y</B>", then "</A>".
                        if (indent < lastIndent)
                        {
                            for (int i = lastIndent - 1; i >= indent; i--)
                            {
                                string closeIndentString = "";
                                for (int j = 0; j < i; j++)
                                {
                                    closeIndentString += "\t";
                                }
                                swXml.Write("\n" + closeIndentString + "</" + openTagStack.Pop() + ">");
                            }
                        }
                    }
                    lastTitle = title;
                    lastText = text;
                    lastIndent = indent;
                    lastFirstLine = firstLine;
                    firstLine = false;
                };
                Print(write);
                // The final call at indent 0 flushes the last pending element and closes every
                // element still open; it also adds a trailing newline to the text file.
                write(0, "", "");
                swText.Flush();
                swXml.Flush();
            }
        }
        /// <summary>
        /// Writes the heading and paths, the file-level aggregates and the lemma total, then every
        /// lemma map grouped by lemma match type.
        /// </summary>
        private void Print(Action<int, string, string> write)
        {
            int indent = 0;
            write(indent, "", $"Lemma analysis between Biblical Terms List {btListName} (BT) and Enhanced Resource {currentScrText.Name} (ER) {bookString}:");
            int indent2 = indent + 1;
            write(indent2, "Description", $"Compares all terms in a BT to all terms found in an ER, listing all references in both, whether they are shared, and more. Provides insights on where there may be potential issues in the Biblical Terms list like not matching references or senses to the ER terms appropriately.");
            write(indent2, "Help", $"Please visit https://docs.example/lemma-analysis-help to read about how to interpret these results.");
            write(indent2, "BT Path", $"{btListFullPath}");
            write(indent2, "ER Path", $"{currentScrText.FullPath}");
            LemmaMatchAggregate.Print(write, indent2);
            BothSenseMatchAggregate.Print(write, indent2);
            BtSenseMatchAggregate.Print(write, indent2);
            ErSenseMatchAggregate.Print(write, indent2);
            RefMatchAggregate.Print(write, indent2);
            int indent3 = indent2 + 1;
            write(indent2, "Lemmas", $"{LemmasCount}");
            int indent4 = indent3 + 1;
            // Groups are visited from weakest to strongest lemma match, and empty groups are
            // skipped.
            foreach (LemmaMatch matchType in LemmaMatchInfo.Values)
            {
                // Reading the lookup here builds it if Sort was not called first.
                var lemmaMaps = sortedLemmaMatchMaps[matchType];
                if (lemmaMaps != null && lemmaMaps.Count() > 0)
                {
                    write(indent3, "Lemma Match Type", $"{LemmaMatchInfo.Text(matchType)}: {lemmaMaps.Count()}");
                    foreach (var lemmaMap in lemmaMaps)
                    {
                        lemmaMap.Print(write, indent4);
                    }
                }
            }
        }
        /// <summary>
        /// The language name is compared without case; Hebrew and Greek lemmas are transliterated,
        /// and other languages return the lemma unchanged.
        /// </summary>
        private static string TransliterateLemma(string lemma, string language)
        {
            switch (language.ToLower())
            {
                case "hebrew":
                    return SourceLanguageTools.modTransliteration.HebrewTrans(lemma, false);
                case "greek":
                    return SourceLanguageTools.modTransliteration.GreekTrans(lemma);
                default:
                    return lemma;
            }
        }
    }
}
