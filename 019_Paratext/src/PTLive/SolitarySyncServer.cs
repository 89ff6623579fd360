/*
 * Simulates a sync partner on the local machine, with no network involved. The constructor picks
 * two edit positions in chapter 1 of the book given by verseRef. Each Sync call that does not
 * grant the lock advances a step counter. The steps move a "Solitary" cursor to those positions
 * and queue changes that insert or delete "!" there. Queued change sets stay cached until the
 * client's BaseOrdinal shows it has taken them. Offsets are shifted by the client's own edits so
 * the scripted changes keep landing on the same text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
// ReSharper disable LocalizableElement
using System.Text.RegularExpressions;
using System.Diagnostics;
using Paratext.Data;
using Paratext.Data.Users;
using SIL.Scripture;
using PTLiveBase;

namespace Paratext.PTLive
{
	internal class SolitarySyncServer : SyncServer
	{
		private const string ptLiveServerVersion = "2";
		private const string ptLiveServerMinorVersion = "3";
		private readonly string projectId;
		private readonly string filename;
		/// <summary>
		/// Step counter for the scripted cycle; it runs from 1 up to 30 and then starts over.
		/// </summary>
		private int insertWaitDeleteWait;
		/// <summary>
		/// Ordinal of the first entry in cachedChangeSets, as seen by the client.
		/// </summary>
		private int baseOrdinal;
		private readonly ScrText scrText;
		private readonly VerseRef verseRef;
		public string ServerDisplayName
		{
			get { return "Solitary server"; }
		}
		public string ServerAddress
		{
			get { return "1.1.1.1"; }
		}
		private readonly List<ChangeSet> cachedChangeSets = new List<ChangeSet>();
		/// <summary>
		/// In each two-slot array, index 0 is the first chosen position and index 1 is the second.
		/// </summary>
		private readonly int[] changeOffsets = new int[2];
		private readonly int[] verseOffsets = new int[2];
		private readonly string[] beforeSelection = new string[2];
		private readonly string[] afterSelection = new string[2];
		private readonly string[] verseNames = new string[2];

		public SolitarySyncServer(ScrText scrText, VerseRef verseRef)
		{
			projectId = scrText.Name + '+' + scrText.Guid;
			this.scrText = scrText;
			filename = scrText.Settings.BookFileName(verseRef.BookNum, false);
			this.verseRef = verseRef;
			// Only do synchronizing changes to one chpater at a time
			this.verseRef.ChapterNum = 1;
			GetTwoVerses();
		}

		private void GetTwoVerses()
		{
			var text = scrText.GetText(verseRef, true, true);
			// Group 1 captures the \v marker and group 2 captures the verse number that follows
			// it.
			MatchCollection verses = Regex.Matches(text, @"(\\v)\s(\S+)", RegexOptions.Singleline);
			// With no verse markers, the positions fall at one third and two thirds of the text;
			// for a length of 300 that gives 100 and 200.
			if (verses.Count == 0)
			{
				verseNames[0] = verseNames[1] = "0";
				verseOffsets[0] = verseOffsets[1] = 0;
				changeOffsets[0] = text.Length / 3;
				changeOffsets[1] = (text.Length * 2) / 3;
			}
			else
			{
				// The first position is halfway to the marker. The second is halfway between the
				// end of "\v" and the end of the text; with the marker at 40 and a length of 200
				// that gives 20 and (42+200)/2 = 121.
				if (verses.Count == 1) // there's one verse marker: chapter ordinal missing
				{
					verseNames[0] = "0";
					verseNames[1] = verses[0].Groups[2].Captures[0].Value;
					verseOffsets[0] = 0;
					verseOffsets[1] = verses[0].Groups[1].Captures[0].Index;
					changeOffsets[0] = verses[0].Groups[1].Captures[0].Index / 2;
					changeOffsets[1] = (verses[0].Groups[1].Captures[0].Index + 2 + text.Length) / 2;
				}
				else if (verses.Count == 2) // there's two verse markers: chapter ordinal confused with first verse marker
				{
					verseNames[0] = verses[0].Groups[2].Captures[0].Value;
					verseNames[1] = verses[1].Groups[2].Captures[0].Value;
					verseOffsets[0] = verses[0].Groups[1].Captures[0].Index;
					verseOffsets[1] = verses[1].Groups[1].Captures[0].Index;
					changeOffsets[0] = (verses[0].Groups[2].Captures[0].Index + verses[1].Groups[1].Captures[0].Index) / 2;
					changeOffsets[1] = (verses[1].Groups[2].Captures[0].Index + text.Length) / 2;
				}
				else
				{
					verseNames[0] = verses[0].Groups[2].Captures[0].Value;
					verseNames[1] = verses[1].Groups[2].Captures[0].Value;
					verseOffsets[0] = verses[0].Groups[1].Captures[0].Index;
					verseOffsets[1] = verses[1].Groups[1].Captures[0].Index;
					changeOffsets[0] = (verses[0].Groups[2].Captures[0].Index + verses[1].Groups[1].Captures[0].Index) / 2;
					changeOffsets[1] = (verses[1].Groups[2].Captures[0].Index + verses[2].Groups[1].Captures[0].Index) / 2;
				}
			}
			// Keeps up to 10 characters of context on each side of a position, cut short at either
			// end of the text.
			for (int i = 0; i < 2; i++)
			{
				beforeSelection[i] = changeOffsets[i] >= 10
					? text.Substring(changeOffsets[i] - 10, 10)
					: text.Substring(0, changeOffsets[i]);
				afterSelection[i] = changeOffsets[i] + 10 < text.Length
					? text.Substring(changeOffsets[i], 10)
					: text.Substring(changeOffsets[i]);
			}
		}

		public void AssertSessionLock()
		{
			Trace.Assert(HaveSessionLock, "This client does not have the server lock (but it should have!).");
		}

		public bool SessionActive { get; private set; }

		/// <summary>
		/// targetRevision is not used; the new instance reads the text again and rebuilds its
		/// positions.
		/// </summary>
		public SyncServer CloneWithSpoofedUsername(string targetRevision)
		{
			return new SolitarySyncServer(scrText, verseRef);
		}

		public bool Ping()
		{
			return true;
		}

		public int Version => 1;

		public ServerStatusResponse Status()
		{
			throw new NotImplementedException();
		}

		public void JoinSession(string hgRev)
		{
			baseOrdinal = 0;
			SessionActive = true;
		}

		public void CloseSession(byte[] bundle, string updateHgRev)
		{
		}

		public void LeaveSession(bool userLeaving)
		{
			HaveSessionLock = false;
			SessionActive = false;
		}

		public ServerSyncResponse Sync(ServerSyncRequest request)
		{
			ServerSyncResponse response = new ServerSyncResponse();
			List<KVP> kvps = new List<KVP>();
			// Update status of KVPs
			if (request.NewKVPs.Any())
			{
				kvps = new List<KVP>
				{
					new KVP("active:Solitary", "true"),
					new KVP("running:Solitary", "true"),
					new KVP("paratextVersion:Solitary", ptLiveServerVersion),
					new KVP("paratextMinorVersion:Solitary", ptLiveServerMinorVersion),
					new KVP("runningMinorVersion:Solitary", ptLiveServerMinorVersion)
				};
				// Each copy succeeds only if the client sent that key under its own user name.
				CopyKVP(request, "primaryEditor", kvps);
				CopyKVP(request, "hgBaseRevision", kvps);
				CopyKVP(request, "hgCommonBaseRevision", kvps);
				CopyKVP(request, "sharedBooks", kvps);
				CopyKVP(request, "syncIndex", kvps);
			}
			// Client is saying "this is what was at the end of your cache when I connected" (naturally).
			if (request.BaseOrdinal > baseOrdinal)
			{
				cachedChangeSets.RemoveRange(0, request.BaseOrdinal - baseOrdinal);
				baseOrdinal = request.BaseOrdinal;
			}
			// The lock is granted only while no scripted changes are pending. Otherwise the call
			// advances the script by one step.
			if (request.ObtainLock && cachedChangeSets.Count == 0)
			{
				response.LockStatus = ServerLockStatus.Yours;
				HaveSessionLock = true;
			}
			else
			{
				insertWaitDeleteWait++;
				ChangeSetFile changeSetSpec = null;
				VerseRef v = verseRef.Clone();
				// Odd steps 1 to 11 run the six actions with one idle call between each. Steps 13
				// to 18 run the same actions back to back. Any other value does nothing, and step
				// 30 resets the counter so the next call is step 1.
				switch (insertWaitDeleteWait)
				{
					case 1:
					case 0xd: // at start of files verses
						v.Verse = verseNames[0];
						// Cursor value format: verse reference / offset from the verse marker /
						// text before // text after.
						kvps.Add(new KVP("cursor:Solitary",
							v + "/" + (changeOffsets[0] - verseOffsets[0]) + "/" + beforeSelection[0] + "//" + afterSelection[0]));
						break;
					case 3:
					case 0xe: // insert
						changeSetSpec = new ChangeSetFile
						{
							Name = filename,
							DiffData = new DiffData { Inserted = "!", Position = changeOffsets[0], Deleted = 0 }
						};
						break;
					case 5:
					case 0xf: // delete
						changeSetSpec = new ChangeSetFile
						{
							Name = filename,
							DiffData = new DiffData { Deleted = 1, Position = changeOffsets[0], Inserted = "" }
						};
						break;
					case 7:
					case 0x10: // in "middles" of files at verses
						v.Verse = verseNames[1];
						kvps.Add(new KVP("cursor:Solitary",
							v + "/" + (changeOffsets[1] - verseOffsets[1]) + "/" + beforeSelection[1] + "//" + afterSelection[1]));
						break;
					case 9:
					case 0x11: // insert
						changeSetSpec = new ChangeSetFile
						{
							Name = filename,
							DiffData = new DiffData { Inserted = "!", Position = changeOffsets[1], Deleted = 0 }
						};
						break;
					case 0xb:
					case 0x12: // delete
						changeSetSpec = new ChangeSetFile
						{
							Name = filename,
							DiffData = new DiffData { Deleted = 1, Position = changeOffsets[1], Inserted = "" }
						};
						break;
					case 30:
						insertWaitDeleteWait = 0;
						break;
				}
				if (changeSetSpec != null)
					cachedChangeSets.Add(new ChangeSet { Files = new[] { changeSetSpec } });
			}
			// Null, not an empty array, signals that nothing is pending.
			response.ChangeSets = (cachedChangeSets.Count == 0 ? null : cachedChangeSets.ToArray());
			// The client's changes are counted only when nothing is pending. Each tracked offset
			// is then shifted past those changes.
			if (response.ChangeSets == null && request.ChangeSets.Length > 0)
			{
				baseOrdinal += request.ChangeSets.Length;
				AdjustOffset(request, ref verseOffsets[0]);
				AdjustOffset(request, ref verseOffsets[1]);
				AdjustOffset(request, ref changeOffsets[0]);
				AdjustOffset(request, ref changeOffsets[1]);
			}
			if (PTLiveControlCentre.ThoroughPTLiveDebugging.Enabled && response.ChangeSets != null)
			{
				foreach (ChangeSet changeSet in response.ChangeSets)
				{
					foreach (ChangeSetFile file in changeSet.Files)
					{
						PTLiveControlCentre.PTLivePrintDebugWithID(projectId, "Rcvd", file.ToString());
					}
				}
			}
			response.NewKVPs = (kvps.ToArray());
			return response;
		}

		/// <summary>
		/// Every change to the same book file, compared case-insensitively, whose position is at or
		/// before the original offset shifts it by inserted length minus deleted count. An offset
		/// of 50 with "abc" inserted at 20 and 1 character deleted becomes 52. fixedOffset keeps
		/// the comparison against the starting value.
		/// </summary>
		private void AdjustOffset(ServerSyncRequest request, ref int offset)
		{
			int fixedOffset = offset;
			foreach (ChangeSetFile file in request.ChangeSets
				.SelectMany(changeSet => changeSet.Files
					.Where(file => file.Name.ToLowerInvariant() == filename.ToLowerInvariant())
					.Where(file => file.DiffData.Position <= fixedOffset)))
			{
				offset += (file.DiffData.Inserted.Length - file.DiffData.Deleted);
			}
		}

		private void CopyKVP(ServerSyncRequest request, string key, List<KVP> newKVPs)
		{
			// Uses the last matching entry, so a key sent twice in one request takes its latest
			// value.
			KVP kvp = request.NewKVPs.LastOrDefault(o => o.Key == key + ":" + scrText.User.Name);
			if (kvp != null)
				newKVPs.Add(new KVP(key + ":Solitary", kvp.Value));
		}

		public void ReleaseLock()
		{
			HaveSessionLock = false;
		}

		public void AbortSession()
		{
			SessionActive = false;
		}

		public bool HaveSessionLock { get; private set; }

		public bool SupportsKvpOnlySync
		{
			get { return true; }
		}
	}
}
