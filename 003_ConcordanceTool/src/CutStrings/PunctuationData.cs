using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace ConcordanceTool.CutStrings
{
	/// <summary>
	/// Store information on punctuation in a UCT data file, so punctuation can be taken into account.
	/// </summary>
	public class PunctuationData
	{
		public List<PunctuationMark> Marks = new List<PunctuationMark>();

		/// <summary>
		/// Create the default punctuation data for English.
		/// </summary>
		public static PunctuationData CreateDefault()
		{
			PunctuationData data = new PunctuationData();
			// The trailing space is part of each mark, so a mark at the very end of a verse does
			// not match.
			data.Marks.Add(new PunctuationMark(". ", PuncType.After, 1.0));
			data.Marks.Add(new PunctuationMark("? ", PuncType.After, 1.0));
			data.Marks.Add(new PunctuationMark("! ", PuncType.After, 1.0));
			// Clause marks score below sentence ends.
			data.Marks.Add(new PunctuationMark(", ", PuncType.Inside, 0.8));
			data.Marks.Add(new PunctuationMark("; ", PuncType.Inside, 0.9));
			data.Marks.Add(new PunctuationMark(": ", PuncType.Inside, 0.9));
			return data;
		}

		/// <summary>
		/// Load the given XML file, to read punctuation data.
		/// </summary>
		public static PunctuationData Load(string path)
		{
			try
			{
				XmlSerializer xs = new XmlSerializer(typeof(PunctuationData));
				TextReader reader = new StreamReader(path);
				System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
				// DTDs and external resources are ignored when loading the XML file.
				settings.DtdProcessing = System.Xml.DtdProcessing.Ignore;
				settings.XmlResolver = null;
				PunctuationData data;
				using (System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(reader, settings))
					data = (PunctuationData)xs.Deserialize(xmlReader);
				// The reader is not closed if deserialization throws.
				reader.Close();
				return data;
			}
			catch (IOException)
			{
				// If and IO exception occured, it's ok.  It just didn't exist.
				return null;
			}
		}

		/// <summary>
		/// Save the given punctuation data to an specified file.
		/// </summary>
		/// <param name="puncData"></param>
		/// <param name="path"></param>
		public static void Save(PunctuationData puncData, string path)
		{
			XmlSerializer xs = new XmlSerializer(typeof(PunctuationData));
			System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(path, Encoding.UTF8);
			writer.Formatting = System.Xml.Formatting.Indented;
			xs.Serialize(writer, puncData);
			writer.Close();
		}

	}

	public class PunctuationMark
	{
		public string Mark;
		public PuncType Type;
		public double Goodness;

		public PunctuationMark(string mark, PuncType type, double goodness)
		{
			Mark = mark;
			Type = type;
			Goodness = goodness;
		}


	}

	public enum PuncType
	{
		/// <summary>
		/// The numeric values are kept explicit.
		/// </summary>
		Before = 0,
		After = 1,
		Inside = 2,
		Outside = 3
	}
}
