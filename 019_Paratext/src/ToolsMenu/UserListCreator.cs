using PtxUtils;
using PtxUtils.Progress;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Paratext.ToolsMenu
{
	/// <summary>
	/// Class to allow creation of an XML file for distribution to user's that have usage data enabled in Paratext
	/// </summary>
	public static class UserListCreator
	{
		/// <summary>
		/// Read in a CSV file for a user list.
		/// </summary>
		/// <param name="csvFilename">the file to read</param>
		/// <returns>A list of names</returns>
		public static List<string> CreateUserList(string csvFilename)
		{
			List<string> userList = new List<string>();

			// Read in the CSV file
			try
			{
				using (TextReader sr = new StreamReader(csvFilename))
				{
					// Only the second field of each row is kept, and rows with fewer than two
					// fields are skipped.
					foreach (string[] fields in CSVFile.Read(sr))
					{
						if (fields.Length >= 2)
						{
							userList.Add(fields[1]);
						}
					}
				}
			}
			catch (Exception)
			{
				Alert.Show("Unable to read user names from " + Path.GetFileName(csvFilename) + "\nFile must exist and have the full user name in the second column.", "");
				// Null, not an empty list, means the file could not be read.
				return null;
			}

			return userList;
		}

		public static bool WriteUserList(string xmlFilename, List<string> userList)
		{
			try
			{
				using (XmlWriter writer = XmlWriter.Create(xmlFilename))
				{
					// The progress total is the number of users, with one step per user written.
					using (IProgressSession progressSession = Progress.Mgr.StartTask(0, userList.Count))
					{
						writer.WriteStartElement("users"); // The root element
						{
							foreach (string userName in userList)
							{
								writer.WriteStartElement("user"); //Start the user element
								string romanName = StringUtils.GetRomanLetters(userName);
								// The romanized name is hashed for the attribute and is also the
								// key when encrypting the full name.
								string hash = StringUtils.FindHashBase64(romanName, 100);
								writer.WriteAttributeString("hash", hash);
								string encrypted = StringUtils.EncryptStringToBase64(userName, romanName);
								writer.WriteCData(encrypted); // We are writing it to a cdata record to get away from escaping characters
								writer.WriteEndElement();     // End the user element
								progressSession.Incr(1);
							}
						}
						writer.WriteEndElement();
					}
				}
			}
			catch (Exception)
			{
				// Any failure, including a null list, returns false after an alert shown later. A
				// partly written file may be left behind.
				Alert.ShowLater("Failed to write XML file to " + xmlFilename, "");
				return false;
			}

			return true;
		}
	}
}
