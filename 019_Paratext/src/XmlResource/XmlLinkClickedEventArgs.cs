/*
 * Carries what was resolved from a clicked link to LinkClicked subscribers: project, verse,
 * dictionary entry, raw link text, source element and file name. Fields a given link form does not
 * set keep their empty or default values.
 */
using System;
using quavitra;
using Paratext.Data;
using SIL.Scripture;

namespace Paratext.XmlResource 
{
  public class XmlLinkClickedEventArgs : EventArgs
  {
    public readonly string RawArg;
    public readonly IHTMLElement SrcElement;
    public readonly VerseRef VerseRef;
    public readonly string DictionaryEntry;
    public readonly ScrText ScrText;
    public readonly string FileName;

    public XmlLinkClickedEventArgs(ScrText scrText, VerseRef verseref, string dictionaryEntry, string args, IHTMLElement srcElement, string fileName)
    {
      this.ScrText = scrText;
      this.VerseRef = verseref;
      this.DictionaryEntry = dictionaryEntry;
      this.RawArg = args;
      this.SrcElement = srcElement;
      this.FileName = fileName;
    }


  }
}
