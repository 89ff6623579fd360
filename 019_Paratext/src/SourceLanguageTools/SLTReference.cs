using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows.Forms;
using SIL.Scripture;
using Paratext.Data;

namespace Paratext.SourceLanguageTools
{
	/// <summary>
	/// A class to facilitate movement by reference .
	/// </summary>
	[SuppressMessage( "Microsoft.Performance", "CA1812: AvoidUninstantiatedInternalClasses" ), SuppressMessage( "Microsoft.Design", "1035" )]
	internal class SLTReference
	{
		/// <summary>
		/// The books index.
		/// </summary>
		public Int32 Book { get; set; }

		/// <summary>
		/// The chapters index.
		/// </summary>
		public Int32 Chapter { get; set; }

		/// <summary>
		/// The verse.
		/// </summary>
		public Int32 Verse { get; set; }

		/// <summary>
		/// The sub verse.
		/// </summary>
		public Int32 SubVerse { get; set; }

		/// <summary>
		/// The word.
		/// </summary>
		public Int32 Word { get; private set; }

		/// <summary>
		/// The morpheme.
		/// </summary>
		public Int32 Morpheme { get; private set; }

		/// <summary>
		/// The position.
		/// </summary>
		public Int32 Position { get; private set; }

		/// <summary>
		/// Parses the specified t string.
		/// </summary>
		/// <param name="tString">The t string.</param>
		public void Parse( String tString )
		{
			// Packed code layout is 3+3+3+2+2+2+2 = 17 digits. A shorter string leaves the missing
			// trailing fields at 0, e.g. "04000100102" gives Book 40, Chapter 1, Verse 1, SubVerse
			// 2. Non-digit text throws FormatException.
			Book = tString.Length >= 3
				   ? Int32.Parse( tString.Substring( 0, 3 ) )
				   : 0;
			Chapter = tString.Length >= 6
					  ? Int32.Parse( tString.Substring( 3, 3 ) )
					  : 0;
			Verse = tString.Length >= 9
					? Int32.Parse( tString.Substring( 6, 3 ) )
					: 0;
			SubVerse = tString.Length >= 11
					   ? Int32.Parse( tString.Substring( 9, 2 ) )
					   : 0;
			Word = tString.Length >= 13
				   ? Int32.Parse( tString.Substring( 11, 2 ) )
				   : 0;
			Morpheme = tString.Length >= 15
					   ? Int32.Parse( tString.Substring( 13, 2 ) )
					   : 0;
			Position = tString.Length >= 17
					   ? Int32.Parse( tString.Substring( 15, 2 ) )
					   : 0;
		}

		/// <summary>
		/// Asstrings this instance.
		/// </summary>
		/// <returns>String</returns>
		public String AsString()
		{
			String retval = "";

			// Book 0 (an empty or short code) gives an empty string.
			if ( Book > 0 )
			{
				retval = Canon.BookNumberToId( Book );
				retval += " " + Chapter;
				retval += ":" + Verse;

				// SubVerse 2..10 maps to 'a'..'i' (2+95 = 97 = 'a'). Values above 10 use +96, so
				// 11 gives 'k'. 0 and 1 add no letter.
				if ( SubVerse >= 2 && SubVerse <= 10 )
				{
					retval += Char.ConvertFromUtf32( SubVerse + 95 ); // Start at 'a'
				}
				else if ( SubVerse != 0 && SubVerse != 1 )
				{
					retval += Char.ConvertFromUtf32( SubVerse + 96 );
				}
			}
			return retval;
		}

		/// <summary>
		/// Returns the code for the current position.
		/// Intentionally returned as a String to maintain fixed width.
		/// </summary>
		/// <returns>String</returns>
		public String Code()
		{
			// Mirrors the layout Parse reads. A value wider than its field (e.g. Chapter 1000)
			// widens the code and shifts every later field.
			StringBuilder fullCode = new StringBuilder();
			fullCode.Append( Book.ToString( "000" ) );
			fullCode.Append( Chapter.ToString( "000" ) );
			fullCode.Append( Verse.ToString( "000" ) );
			fullCode.Append( SubVerse.ToString( "00" ) );
			fullCode.Append( Word.ToString( "00" ) );
			fullCode.Append( Morpheme.ToString( "00" ) );
			fullCode.Append( Position.ToString( "00" ) );

			return fullCode.ToString();
		}
	}

	/// <summary>
	/// Defines a few helper functions that come in handy.
	/// </summary>
	internal static class SLTUtils
	{
		/// <summary>
		/// Gets  ScrText handle of the proper Dictionary for the specified language.
		/// If a valid value is not specified, null is returned.
		/// </summary>
		/// <param name="scriptureTextName">Name of the scripture text.</param>
		/// <returns></returns>
		public static ScrText GetDictionaryScrText( String scriptureTextName )
		{
			// Null and empty both return null rather than throwing.
			if ( String.IsNullOrEmpty( scriptureTextName ) )
				return null;

			switch ( scriptureTextName )
			{
				case "HEB":
				// ARM shares the HEB dictionary text.
				case "ARM":
					return ScrTextCollection.Find( "HEB", false, false );

				case "GRK":
					return ScrTextCollection.Find( "GRK", false, false );

				case "LXX":
					return ScrTextCollection.Find( "LXX", false, false );

				case "SYR":
					return ScrTextCollection.Find( "SYR", false, false );

				default:
					return null;
			}
		}

		/// <summary>
		/// Answer if the specified language should be RTL.
		/// </summary>
		/// <param name="keyLanguage">The key language.</param>
		/// <returns>RightToLeft.Yes iff the key language should be RTL.</returns>
		/// <exception cref="ArgumentException">If the key language is invalid.</exception>
		public static RightToLeft IsKeyLanguageRTL( String keyLanguage )
		{
			// A null keyLanguage throws NullReferenceException here, not the documented
			// ArgumentException. ToLower uses the current culture.
			switch ( keyLanguage.ToLower() )
			{
				case "hebrew":
					return RightToLeft.Yes;

				case "greek":
					return RightToLeft.No;

				case "syriac":
					return RightToLeft.Yes;

				case "english":
					return RightToLeft.No;

				case "spanish":
					return RightToLeft.No;

				default:
					throw new ArgumentException( "keyLanguage : Invalid value: " + keyLanguage );
			}
		}
	}
}
