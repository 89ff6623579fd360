using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Data.Checking
{
	/// <summary>
	/// The check messages a project's users denied (said are not errors), kept in the project's ErrorDenials.xml:
	/// <c>&lt;Denials&gt;&lt;Denial ref="GEN 1:3" key="CV_VerseEmpty" text="and"/&gt;...&lt;/Denials&gt;</c>.
	/// A denial is for one message id at one reference with one selected text; a message whose id is unknown
	/// (<see cref="MessageId.UnknownUseMsgText"/>) is told apart by its text, kept in a "message" attribute.
	/// </summary>
	public class ErrorMessageDenials
	{
		public const string FileName = "ErrorDenials.xml";

		private static readonly ConditionalWeakTable<ScrText, ErrorMessageDenials> denialsForProject =
			new ConditionalWeakTable<ScrText, ErrorMessageDenials>();

		private readonly HashSet<string> denials = new HashSet<string>();
		private readonly List<XElement> denialElements = new List<XElement>();

		private ErrorMessageDenials(ScrText scrText)
		{
			ScrText = scrText;
			if (!scrText.FileManager.Exists(FileName))
				return;
			XDocument doc = XDocument.Parse(scrText.FileManager.ReadAllText(FileName));
			foreach (XElement element in doc.Root?.Elements("Denial") ?? Enumerable.Empty<XElement>())
			{
				string key = Key((string)element.Attribute("key"), (string)element.Attribute("ref"),
					(string)element.Attribute("message"), (string)element.Attribute("text"));
				if (denials.Add(key))
					denialElements.Add(element);
			}
		}

		/// <summary>The denials of the given project (read once, then shared)</summary>
		public static ErrorMessageDenials Get(ScrText scrText)
		{
			return denialsForProject.GetValue(scrText, s => new ErrorMessageDenials(s));
		}

		public ScrText ScrText { get; }

		public bool IsDenied(Enum<MessageId> messageId, VerseRef verseRef, string message, string selectedText)
		{
			return denials.Contains(Key(messageId, verseRef, message, selectedText));
		}

		public void AddDenial(Enum<MessageId> messageId, VerseRef verseRef, string message, string selectedText)
		{
			if (!denials.Add(Key(messageId, verseRef, message, selectedText)))
				return;
			var element = new XElement("Denial", new XAttribute("ref", verseRef.ToString()),
				new XAttribute("key", KeyName(messageId)));
			if (!string.IsNullOrEmpty(selectedText))
				element.Add(new XAttribute("text", selectedText));
			if (KeyName(messageId) == MessageId.UnknownUseMsgText.InternalValue)
				element.Add(new XAttribute("message", message ?? ""));
			denialElements.Add(element);
		}

		public void RemoveDenial(Enum<MessageId> messageId, VerseRef verseRef, string message, string selectedText)
		{
			string key = Key(messageId, verseRef, message, selectedText);
			if (!denials.Remove(key))
				return;
			denialElements.RemoveAll(e => Key((string)e.Attribute("key"), (string)e.Attribute("ref"),
				(string)e.Attribute("message"), (string)e.Attribute("text")) == key);
		}

		/// <summary>Writes the denials to the project's denials file</summary>
		public void Save()
		{
			var doc = new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement("Denials", denialElements));
			ScrText.FileManager.WriteAllText(FileName, doc.Declaration + Environment.NewLine + doc.Root);
		}

		private static string KeyName(Enum<MessageId> messageId)
		{
			string name = messageId.InternalValue;
			return string.IsNullOrEmpty(name) || name == MessageId.None.InternalValue ? MessageId.UnknownUseMsgText.InternalValue : name;
		}

		private static string Key(Enum<MessageId> messageId, VerseRef verseRef, string message, string selectedText)
		{
			return Key(KeyName(messageId), verseRef.ToString(), message, selectedText);
		}

		private static string Key(string key, string reference, string message, string selectedText)
		{
			// Messages with a known id are told apart by id, reference and text alone, so a denial still holds
			// when the message is worded differently (e.g. in another interface language).
			if (key != MessageId.UnknownUseMsgText.InternalValue)
				message = "";
			return key + "\u0001" + reference + "\u0001" + (selectedText ?? "") + "\u0001" + (message ?? "");
		}
	}
}
