/*
 * Models a morph group: a root, an optional gloss item and one MorphGroupInfl per distinct
 * inflection set, each holding the surface forms seen with that set. Match counts are not
 * XML-serialized. Groups are equal when root and inflection-set keys match, whatever their surface
 * forms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Linguistics.Morph
{
    [XmlRoot("morphGroup")]
	public class MorphGroup: Item
	{
        [XmlElement("root")]
        public Root Root;

        [XmlElement("glossItem")]
        public Item GlossItem;

		[XmlIgnore]
		public int SumMatchCount;

		[XmlIgnore]
		public int SrcCount;

		private Dictionary<InflSet, MorphGroupInfl> morphGroupInfls;

		public MorphGroup()
		{
			morphGroupInfls = new Dictionary<InflSet, MorphGroupInfl>(10);
		}

		/// <summary>
		/// Returns null when the set is absent.
		/// </summary>
		public MorphGroupInfl this[InflSet inflSet]
		{
			get
			{
				MorphGroupInfl morphGroupInfl;
				morphGroupInfls.TryGetValue(inflSet, out morphGroupInfl);
				return morphGroupInfl;
			}
		}

		public override string ToString()
		{
			return "/" + Root + "/";
		}

		public override string ToSimpleString()
		{
			return Root.ToString();
		}

		public override bool Equals(object obj)
		{
			var other = obj as MorphGroup;
			if (other == null)
				return false;

			if (!other.Root.Equals(Root))
				return false;

			if (morphGroupInfls.Count != other.morphGroupInfls.Count)
				return false;

			foreach (MorphGroupInfl mgInfl in morphGroupInfls.Values)
			{
				if (!other.morphGroupInfls.ContainsKey(mgInfl.InflSet))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Uses the root alone, which Equals also requires to match.
		/// </summary>
		public override int GetHashCode()
		{
			return Root.GetHashCode();
		}

		public void AddMorphGroupInfl(MorphGroupInfl morphGroupInfl)
		{
			// When the inflection set is already present, its surface forms are extended and its MatchCount stays.
			if (morphGroupInfls.ContainsKey(morphGroupInfl.InflSet))
			{
				MorphGroupInfl curMorphGroupInfl = this[morphGroupInfl.InflSet];
				foreach (string surfForm in morphGroupInfl.SurfForms)
					curMorphGroupInfl.AddSurfaceForm(surfForm);
			}
			else
			{
				morphGroupInfls.Add(morphGroupInfl.InflSet, morphGroupInfl);
			}
			// SumMatchCount grows by the incoming MatchCount even when the set was merged.
			SumMatchCount += morphGroupInfl.MatchCount;
		}

		[XmlElement("morphGroupInfls")]
		public MorphGroupInfl[] MorphGroupInfls
		{
			// Returns a new array on each call; changing the array leaves the group alone, but
			// changing its elements does not.
			get { return morphGroupInfls.Values.ToArray(); }
			set
			{
				// Replaces all sets without recomputing SumMatchCount; a repeated inflection set
				// in the value makes Dictionary.Add throw.
				morphGroupInfls.Clear();
				foreach (MorphGroupInfl mgInfl in value)
					morphGroupInfls.Add(mgInfl.InflSet, mgInfl);
			}
		}
	}

	public class MorphGroupInfl
	{
        public InflSet InflSet;

        public string[] SurfForms;

        [XmlIgnore]
		public int MatchCount;

		public void AddSurfaceForm(string surfForm)
		{
			// SurfForms must already be set; a form already present is ignored, otherwise the
			// array is replaced by a copy one longer.
			if (Array.IndexOf(SurfForms, surfForm) == -1)
			{
				var newSurfaces = new string[SurfForms.Length + 1];
				SurfForms.CopyTo(newSurfaces, 0);
				newSurfaces[SurfForms.Length] = surfForm;
				SurfForms = newSurfaces;
			}
		}
	}
}
