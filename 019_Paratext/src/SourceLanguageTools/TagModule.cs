#region Using

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PtxUtils;

#endregion

namespace Paratext.SourceLanguageTools
{
	internal static class TagModule
	{
		/// <summary>
		/// Adds the sub nodes to the passed SLT.
		/// </summary>
		/// <param name="tSLT">The source language tools window.</param>
		/// <param name="node">The node to add to.</param>
		/// <param name="tForms">The strongs code tags for this node.</param>
		public static void AddSubNodes( SLT tSLT, TreeView tv, TreeNode node, List<String> tForms )
		{
			// Nodes that already have children are treated as expanded, so tags are never added
			// twice.
			if ( node.Nodes.Count > 0 )
			{
				return;
			}

			// With no explicit forms, every tag of the current source text is scanned.
			List<String> tagList = tForms ?? tSLT.SearchModule.TagsForSource( tSLT.SearchModule.CurrentScriptureText );

			String nodeTag = ( String ) node.Tag;
			String valid = String.Empty;
			String numberOf = String.Empty;
			Int16 xNumber = (Int16) 0;

			try
			{
				// We lop off a node matching criteria.
				// First we look through every tag in the tag list
				foreach ( String tag in tagList )
				{
					// If the tag is longer than our node being examined we need to do something
					// about adding it. 
					String validString = String.Empty;
					// Tags no longer than the node leave validString empty. IndexOf("") is 0, so
					// empty strings are never added to valid.
					if ( tag.Length > nodeTag.Length )
					{
						xNumber = (Int16) 0;

						//first we validate it starts like the node we're examining
						Boolean validStart = true;
						// Without '?', a plain prefix test suffices. With '?', each '?' matches
						// any character at that position.
						if ( nodeTag.IndexOf( '?' ) == -1 )
						{
							// if our node doesn't have a question mark, we can just check if the tag starts
							//  with our node.
							if ( tag.IndexOf( nodeTag ) != 0 )
							{
								validStart = false;
							}
						}
						else
						{
							//if our node has wild cards we have to go through every char and see if they
							// match the tag's chars.
							for ( Int16 i = (Int16) 0; i <= nodeTag.Length - 1; i++ )
							{
								if ( nodeTag.Substring( i, 1 ) != "?"
									 && nodeTag.Substring( i, 1 ) != tag.Substring( i, 1 ) )
								{
									validStart = false;
									break;
								}
							}
						}

						if ( validStart )
						{
							// if we are valid we go down each character after the node's criteria
							for ( Int32 charIndex = nodeTag.Length; charIndex <= tag.Length - 1; charIndex++ )
							{
								// Leading 'x' placeholders are counted, not branched on. In HEB
								// under the "v" node, and always in GRK, the 'x' itself becomes
								// the branch character.
								if ( tag.Substring( charIndex, 1 ) == "x" )
								{
									if ( tSLT.SearchModule.CurrentScriptureText == "HEB" && nodeTag == "v" )
									{
										validString = tag.Substring( charIndex, 1 );
										break;
									}
									else if ( tSLT.SearchModule.CurrentScriptureText == "GRK" )
									{
										validString = tag.Substring( charIndex, 1 );
										break;
									}

									//if we find an X we keep track of how many we've found, but continue untill we find a letter
									xNumber++;
								}
								else
								{
									//once we find the next non-x we have encountered the character we needed to lopp off
									//  and count all the x's that came before it.
									validString = tag.Substring( charIndex, 1 );
									break;
								}
							}
						}
					}

					//if we have encountered a new character we add it to our list
					if ( valid.IndexOf( validString ) == -1 )
					{
						// valid and numberOf stay parallel: one branch character and one
						// single-digit x count per position.
						valid += validString;

						// and we add the corresponding number of x's before it in the totals string
						numberOf += xNumber.ToString();
					}
				}

				//now for the second pass, if we don't have any valid characters, we just move on, silly developer
				if ( !String.IsNullOrEmpty( valid ) && !String.IsNullOrEmpty( numberOf ) )
				{
					// A wildcard "any ..." child is offered only when there is more than one
					// choice. Its x padding uses the first character's count.
					if ( valid.Length > 1 )
					{
						//first we add a wild card branch is there are more than one valid characters.
						String nextChonk = numberOf.Substring( 0, 1 );

						// We have to do some crap here, because the wild card node works differntly.
						// The rules are as follows, if we have no characters until our next char choice
						// we tag the wildcard onto the existing tag. If there are we acrually add that
						// many wild cards first.

						if ( int.Parse( nextChonk ) == 0 || node.Tag.ToString().EndsWith( "x" ) )
						{
							nodeTag = node.Tag + "?";
						}
						else
						{
							nodeTag = ( String ) node.Tag;
							for ( Int16 i = (Int16) 1; i <= int.Parse( nextChonk ); i++ )
							{
								nodeTag += "x";
							}
							nodeTag += "?";
						}

						String nodeTagKey = SearchModule.KeyFromCode( nodeTag );
						//and of course since we've changed from digits to text, our tags no longer match.
						String nodeTagValue = "any " + tSLT.SearchModule.GetTagType( nodeTag.Substring( 0, 1 ), node.Level );

						node.Nodes.Add( nodeTagKey, nodeTagValue.ToLower().Trim() );
						// The child's Tag holds the raw code, while its key is the converted form
						// used for later lookups.
						tv.Nodes.Find( nodeTagKey, true )[0].Tag = nodeTag;
					}

					//and then we add all the others.
					for ( Int16 i = (Int16) 1; i <= valid.Length; i++ )
					{
						String validChar = valid.Substring( (Int32) i - 1, 1 );
						String xNumbers = numberOf.Substring( (Int32) i - 1, 1 );
						if ( int.Parse( xNumbers ) == 0 || node.Tag.ToString().EndsWith( "x" ) )
						{
							nodeTag = node.Tag + validChar;
						}
						else
						{
							nodeTag = ( String ) node.Tag;
							for ( Int16 j = (Int16) 1; j <= int.Parse( xNumbers ); j++ )
							{
								nodeTag += "x";
							}
							nodeTag += validChar;
						}

						String nodeTagKey = SearchModule.KeyFromCode( nodeTag );

						// We have to do some crap here because our source text, has sources. (i.e. 
						//  the '|' characters which separate multiple sources) to make a nice tree we do a bit
						// more stuff when grabbing the text from the file.
						List<Enum<TextSource>> sources = TextSource.StringToEnums( tSLT.SearchModule.CurrentScriptureText );
						// Only the first source is used for the label.
						String fullAnalysis = tSLT.SearchModule.TagAnalysis( sources[0], nodeTag, "|", true );

						if ( !String.IsNullOrEmpty( fullAnalysis ) )
						{
							if ( fullAnalysis.IndexOf( '.' ) > -1 )
							{
								// Dots become non-breaking spaces in the label text.
								fullAnalysis = fullAnalysis.Replace( ".", "\u00A0" );
							}
							String[] tokens = fullAnalysis.Split( '|' );
							// The label is the last '|' segment of the analysis. An empty analysis
							// adds no child.
							String nodeTagValue = tokens[tokens.Length - 1];
							node.Nodes.Add( nodeTagKey, nodeTagValue );
							tv.Nodes.Find( nodeTagKey, true )[0].Tag = nodeTag;
						}
					}
				}
			}
			catch ( Exception )
			{
				// We're not really caring if this happened
			}
		}
	}
}
