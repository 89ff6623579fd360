using System;
using System.Collections.Generic;
using System.Xml;
using Paratext.Data;
using Paratext.Data.UsfmDiff;

// ReSharper disable once CheckNamespace
namespace Paratext.Base.UsfmDiff
{
	/// <summary>
	/// Builds a USX-style XML tree from diff tokens. Tokens with the dominant op become real
	/// elements tagged with diffop/diffid. Recessive tokens are flattened into "text" elements
	/// holding their USFM in difftext. Tokens with neither op are written with no diff attributes.
	/// </summary>
	internal class DiffToXml
	{
		private XmlWriter xmlw;
		private readonly DiffTokenOps dominantOp;
		private readonly DiffTokenOps recessiveOp;
		private readonly string dominantOpName;
		private readonly string recessiveOpName;

		// store the marker of the outermost note or char opening marker so we can elegantly close the tags
		private string chapMarker;
		private string paraMarker;
		private string noteMarker;
		private string charMarker;
		private string charEndMarker;
		private string noteEndMarker;

		/// <summary>
		/// With addDominant true, Add is dominant and named "add" while Remove is recessive and
		/// named "remove". With false, the roles and names swap.
		/// </summary>
		public DiffToXml(bool addDominant, string addOpName = "add", string removeOpName = "remove")
		{
			dominantOp = addDominant ? DiffTokenOps.Added : DiffTokenOps.Deleted;
			recessiveOp = addDominant ? DiffTokenOps.Deleted : DiffTokenOps.Added;
			dominantOpName = addDominant ? addOpName : removeOpName;
			recessiveOpName = addDominant ? removeOpName : addOpName;
		}

		public XmlDocument ConvertToXmlDocument(List<DiffToken> diffTokens)
		{
			var xDoc = new XmlDocument();
			// The writer appends into xDoc, so it must be flushed and closed before xDoc is
			// returned.
			using (var xmlw = xDoc.CreateNavigator().AppendChild())
			{
				Convert(diffTokens, xmlw);
				xmlw.Flush();
			}

			return xDoc;
		}

		private void Convert(List<DiffToken> diffTokens, XmlWriter xmlw)
		{
			// The open-marker fields are reset here so that one instance can convert several
			// lists.
			this.xmlw = xmlw;
			chapMarker = null;
			paraMarker = null;
			noteEndMarker = null;
			noteMarker = null;
			charMarker = null;
			xmlw.WriteStartElement("usx");
			// tokens and diffTokens stay parallel by index, so every DiffToken must also be a
			// UsfmToken.
			List<UsfmToken> tokens = new List<UsfmToken>(diffTokens.Count);
			foreach (DiffToken dt in diffTokens)
			{
				tokens.Add((UsfmToken)dt);
			}
			for (int i = 0; i < tokens.Count; i++)
			{
				UsfmToken tok = tokens[i];
				DiffTokenOps op = diffTokens[i].Op;
				// Recessive tokens never open or close elements, so the open-tag state only
				// follows the dominant and unchanged sides.
				if (op == recessiveOp)
				{
					// This is not part of the dominant side so write the data out to an attribute
					xmlw.WriteStartElement("text");
					xmlw.WriteAttributeString("diffid", diffTokens[i].Id);
					xmlw.WriteAttributeString("diffop", recessiveOpName);
					xmlw.WriteAttributeString("difftext", tok.ToUsfm(false, true));
					xmlw.WriteEndElement();
				}
				else
				{
					// An unknown marker outside of a note that has no closing marker is treated as a paragraph
					bool isUnknownPara = false;
					// The noteMarker check comes first, so inside an open note an unknown marker
					// is always treated as character-like.
					if (tok.Type == UsfmTokenType.Unknown && noteMarker == null && GetCloseTag(diffTokens, i) == null)
					{
						isUnknownPara = true;
					}

					// First close any required tags
					switch (tok.Type)
					{
						// Book and chapter elements contain everything up to the next book or chapter
						case UsfmTokenType.Book:
						case UsfmTokenType.Chapter:
							CloseCharStyle();
							CloseNoteStyle();
							CloseParaStyle();
							// Book and Chapter share chapMarker, so a chapter closes the preceding
							// book element. Chapters therefore become siblings of book, not
							// children of it.
							CloseChapStyle();
							break;
						case UsfmTokenType.Paragraph:
							// Paras are allowed to nest char and notes into the tag, until another para closes.
							CloseCharStyle();
							CloseNoteStyle();
							CloseParaStyle();
							break;
						case UsfmTokenType.Verse:
						case UsfmTokenType.Character:
							CloseCharStyle();
							break;
						case UsfmTokenType.Note:
							// any unclosed char before a note and the note should close
							CloseCharStyle();
							CloseNoteStyle();
							break;
						case UsfmTokenType.End:
							// No char or note may be open here; the marker is then compared
							// against null and counts as unmatched.
							if (tok.Marker.Equals(charEndMarker))
								CloseCharStyle();
							else if (tok.Marker.Equals(noteEndMarker))
							{
								CloseCharStyle();
								CloseNoteStyle();
							}
							else
							{
								// unmatched end marker
								xmlw.WriteStartElement("unmatched");
								xmlw.WriteAttributeString("marker", tok.Marker);
								WriteDiffInfo(diffTokens[i]);
								xmlw.WriteEndElement();
							}
							break;
						case UsfmTokenType.Unknown:
							if (isUnknownPara)
							{
								CloseCharStyle();
								CloseNoteStyle();
								CloseParaStyle();
							}
							else
							{
								CloseCharStyle();
							}
							break;
					}


					switch (tok.Type)
					{
						case UsfmTokenType.Book:
							chapMarker = tok.Marker;
							xmlw.WriteStartElement("book");
							xmlw.WriteAttributeString("code", tok.Data);
							xmlw.WriteAttributeString("style", tok.Marker);
							WriteDiffInfo(diffTokens[i]);
							break;
						case UsfmTokenType.Chapter:
							chapMarker = tok.Marker;
							xmlw.WriteStartElement("chapter");
							xmlw.WriteAttributeString("number", tok.Data);
							xmlw.WriteAttributeString("style", tok.Marker);
							WriteDiffInfo(diffTokens[i]);
							break;
						case UsfmTokenType.Verse:
							// Verse tags cannot contain any children
							xmlw.WriteStartElement("verse");
							xmlw.WriteAttributeString("number", tok.Data);
							xmlw.WriteAttributeString("style", tok.Marker);
							WriteDiffInfo(diffTokens[i]);
							xmlw.WriteEndElement();
							break;
						case UsfmTokenType.Paragraph:
							paraMarker = tok.Marker;
							xmlw.WriteStartElement("para");
							xmlw.WriteAttributeString("style", paraMarker);
							WriteDiffInfo(diffTokens[i]);
							break;
						case UsfmTokenType.Character:
							charMarker = tok.Marker;
							charEndMarker = tok.EndMarker;
							xmlw.WriteStartElement("char");
							xmlw.WriteAttributeString("style", charMarker);
							WriteDiffInfo(diffTokens[i]);
							DiffToken closeTag = GetCloseTag(diffTokens, i);
							if (closeTag == null)
							{
								xmlw.WriteAttributeString("closed", "false");
							}
							else if (closeTag.Op == dominantOp)
							{
								// Otherwise these ids overwrite the open ids, no point
								// in tagging the attribute if neither tag was part of the difference
								xmlw.WriteAttributeString("closediffop", dominantOpName);
								xmlw.WriteAttributeString("closediffid", closeTag.Id);
							}

							break;
						case UsfmTokenType.Note:
							noteMarker = tok.Marker;
							noteEndMarker = tok.EndMarker;
							xmlw.WriteStartElement("note");
							xmlw.WriteAttributeString("style", noteMarker);
							xmlw.WriteAttributeString("caller", tok.Data);
							WriteDiffInfo(diffTokens[i]);
							closeTag = GetCloseTag(diffTokens, i);
							if (closeTag == null)
							{
								xmlw.WriteAttributeString("closed", "false");
							}
							else if (closeTag.Op == dominantOp)
							{
								// Otherwise these ids overwrite the open ids, no point
								// in tagging the attribute if neither tag was part of the difference
								xmlw.WriteAttributeString("closediffop", dominantOpName);
								xmlw.WriteAttributeString("closediffid", closeTag.Id);
							}

							break;
						case UsfmTokenType.Unknown:
							if (isUnknownPara)
							{
								paraMarker = tok.Marker;
								xmlw.WriteStartElement("para");
								xmlw.WriteAttributeString("style", paraMarker);
								WriteDiffInfo(diffTokens[i]);
							}
							else
							{
								charMarker = tok.Marker;
								charEndMarker = tok.EndMarker;
								xmlw.WriteStartElement("char");
								xmlw.WriteAttributeString("style", charMarker);
								WriteDiffInfo(diffTokens[i]);
								closeTag = GetCloseTag(diffTokens, i);
								if (closeTag == null)
								{
									xmlw.WriteAttributeString("closed", "false");
								}
								else if (closeTag.Op == dominantOp)
								{
									// Otherwise these ids overwrite the open ids, no point
									// in tagging the attribute if neither tag was part of the difference
									xmlw.WriteAttributeString("closediffop", dominantOpName);
									xmlw.WriteAttributeString("closediffid", closeTag.Id);
								}
							}

							// This goes on whichever element was just started, para or char. It
							// must come before any content, because attributes can only follow a
							// start tag.
							xmlw.WriteAttributeString("status", "unknown");
							break;
						case UsfmTokenType.Text:
							// Dominant text gets its own element so it can carry diff attributes;
							// unchanged text is written bare into the open element.
							if (op == dominantOp)
							{
								xmlw.WriteStartElement("text");
								WriteDiffInfo(diffTokens[i]);
								xmlw.WriteString(tok.Text);
								xmlw.WriteEndElement();
							}
							else
							{
								xmlw.WriteString(tok.Text);
							}

							break;
						case UsfmTokenType.Milestone:
						case UsfmTokenType.MilestoneEnd:
							xmlw.WriteStartElement("ms");
							xmlw.WriteAttributeString("style", tok.Marker);
							xmlw.WriteAttributeString("status", tok.Type == UsfmTokenType.Milestone ? "start" : "end");
							if (tok.Attributes != null)
							{
								foreach (var attrib in tok.Attributes)
								{
									// Token attribute names must differ from style, status, diffop
									// and diffid, because the writer rejects a repeated attribute.
									xmlw.WriteAttributeString(attrib.Name.InternalValue, attrib.Value);
								}
							}

							WriteDiffInfo(diffTokens[i]);
							xmlw.WriteEndElement();
							break;
					}
				}
			}

			// Closes whatever is still open so the document ends well-formed.
			CloseCharStyle();
			CloseNoteStyle();
			CloseParaStyle();
			CloseChapStyle();
			xmlw.WriteEndElement();
		}

		/// <summary>
		/// Closes the open book or chapter tag, if any
		/// </summary>
		private void CloseChapStyle()
		{
			if (chapMarker != null)
			{
				chapMarker = null;
				xmlw.WriteEndElement();
			}
		}

		/// <summary>
		/// Closes the open para tag, if any
		/// </summary>
		private void CloseParaStyle()
		{
			if (paraMarker != null)
			{
				paraMarker = null;
				xmlw.WriteEndElement();
			}
		}

		private void CloseNoteStyle()
		{
			if (noteMarker != null)
			{
				noteMarker = null;
				noteEndMarker = null;
				xmlw.WriteEndElement();
			}
		}

		private void CloseCharStyle()
		{
			if (charMarker != null)
			{
				charMarker = null;
				charEndMarker = null;
				xmlw.WriteEndElement();
			}
		}

		/// <summary>
		/// Call this only while a start tag is still open, before any child content. Only dominant
		/// tokens get diff attributes.
		/// </summary>
		private void WriteDiffInfo(DiffToken diffToken)
		{
			if (diffToken.Op == dominantOp)
			{
				xmlw.WriteAttributeString("diffop", dominantOpName);
				xmlw.WriteAttributeString("diffid", diffToken.Id);
			}
		}

		/// <summary>
		/// Scans forward past recessive tokens for the end token that closes the marker at index.
		/// It returns null when a structural marker comes first or the list runs out. The result
		/// depends on noteEndMarker at call time, and it throws for any type other than Note,
		/// Character or Unknown.
		/// </summary>
		private DiffToken GetCloseTag(List<DiffToken> tokens, int index)
		{
			if (((UsfmToken)tokens[index]).Type == UsfmTokenType.Note)
			{
				for (int j = index + 1; j < tokens.Count; j++)
				{
					if (tokens[j].Op != recessiveOp)
					{
						switch (((UsfmToken)tokens[j]).Type)
						{
							// Reaching a book, chapter, verse, paragraph or another note before
							// the note's end marker means that the note is not closed
							case UsfmTokenType.Book:
							case UsfmTokenType.Chapter:
							case UsfmTokenType.Verse:
							case UsfmTokenType.Paragraph:
							case UsfmTokenType.Note:
								return null;
							case UsfmTokenType.End:
								if (((UsfmToken)tokens[j]).Marker.Equals(((UsfmToken)tokens[index]).EndMarker))
								{
									return tokens[j];
								}

								break;
						}
					}
				}

				return null;
			}
			else if (((UsfmToken)tokens[index]).Type == UsfmTokenType.Character || ((UsfmToken)tokens[index]).Type == UsfmTokenType.Unknown)
			{
				for (int j = index + 1; j < tokens.Count; j++)
				{
					if (tokens[j].Op != recessiveOp)
					{
						switch (((UsfmToken)tokens[j]).Type)
						{
							// similar logic to note tags
							case UsfmTokenType.Book:
							case UsfmTokenType.Chapter:
							case UsfmTokenType.Verse:
							case UsfmTokenType.Paragraph:
							case UsfmTokenType.Character:
							case UsfmTokenType.Note:
							case UsfmTokenType.Unknown:
								return null;
							case UsfmTokenType.End:
								if (((UsfmToken)tokens[j]).Marker == ((UsfmToken)tokens[index]).EndMarker)
								{
									return tokens[j];
								}

								// a note could close unmatched char tags
								if (noteEndMarker != null && ((UsfmToken)tokens[j]).Marker == noteEndMarker)
								{
									return null;
								}

								break;
						}
					}
				}

				return null;
			}

			throw new ArgumentException("Token not character or note");
		}
	}
}
