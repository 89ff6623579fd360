/*
 * Pairs a passage's original USFM with its Study Bible additions. The additions are kept as a
 * Base64 string, so two objects compare and hash by plain string equality. One constructor
 * serializes a UsfmModify list with the shared BinaryFormatter, the other takes an existing Base64
 * string, and Additions deserializes the list on each read. Pane is carried along but takes no
 * part in equality or hashing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Paratext.Data.StudyBible;

namespace Paratext.InternalShared.ScriptureEditor
{
	public struct StudyBibleSourceObject
	{
		private readonly string _originalUsfm;
		private readonly string _additionsState;

		public bool Equals(StudyBibleSourceObject other)
		{
			return string.Equals(_originalUsfm, other._originalUsfm) && Equals(_additionsState, other._additionsState);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				return ((_originalUsfm != null ? _originalUsfm.GetHashCode() : 0) * 397) ^ (_additionsState != null ? _additionsState.GetHashCode() : 0);
			}
		}

		public static BinaryFormatter BinaryFormatter = new BinaryFormatter();

		public StudyBibleSourceObject(string originalUsfm, List<UsfmModify> additionsState, object pane = null)
		{
			_originalUsfm = originalUsfm;
			Pane = pane;
			using (var stream = new MemoryStream())
			{
				BinaryFormatter.Serialize(stream, additionsState);
				_additionsState = Convert.ToBase64String(stream.GetBuffer());
			}
		}
		public StudyBibleSourceObject(string originalUsfm, string rawBase64Additions, object pane = null)
		{
			_originalUsfm = originalUsfm;
			_additionsState = rawBase64Additions;
			Pane = pane;
		}
		public override bool Equals(object obj)
		{
			if(!(obj is StudyBibleSourceObject)) return false;

			var other = (StudyBibleSourceObject) obj;
			if (_originalUsfm != other._originalUsfm) return false;
			return _additionsState == other._additionsState;
		}

		/// <summary>
		/// Converting to string yields only the USFM, or an empty string when it is null; the
		/// additions are dropped.
		/// </summary>
		public static implicit operator string(StudyBibleSourceObject d)
		{
			return d.ToString();
		}

		public override string ToString()
		{
			return _originalUsfm ?? string.Empty;
		}

		public List<UsfmModify> Additions
		{
			get
			{
				// A fresh list is deserialized on every read, so changes to the returned list do
				// not alter this object.
				using(var stream = new MemoryStream(Convert.FromBase64String(_additionsState)))
					return (List<UsfmModify>) BinaryFormatter.Deserialize(stream);
			}
		}

		public string RawAdditionsState => _additionsState;

		public string RawUsfm => _originalUsfm;

		public object Pane { get; }
	}
}
