/*
 * Exposes a project comment thread to plugins as a note, with read-only views of its anchor,
 * comments, status and users. AddNewComment and Resolve follow the same order. They get the
 * project's comment manager and build a write scope for the current user's comment file. They
 * check that the caller's lock covers that scope, then add a new comment to the thread. Last, they
 * give the comment to the manager, save, and mark the scope as modified on the lock. The static
 * verifiers turn bad input into ParatextPluginException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Data;
using Paratext.Data.ProjectComments;
using Paratext.InternalShared.ProjectComments;
using Paratext.PluginInterfaces;
using PtxUtils;

namespace Paratext.Base.Plugins
{
	internal class CommentThreadWrapper : IProjectNote
	{
		private readonly CommentThread thread;
		private readonly LazyInitHelper<IReadOnlyList<IComment>> cachedComments;

		public CommentThreadWrapper(CommentThread thread)
		{
			this.thread = thread;
			// ToList builds the comment wrappers once, on first access, and keeps that snapshot
			// for later reads.
			cachedComments = new LazyInitHelper<IReadOnlyList<IComment>>(() => thread.Comments.Select(c => new CommentWrapper(c, thread.ScrText)).ToList());
		}

		public IScriptureTextSelection Anchor => new ScriptureSelectionWrapper(thread.ScriptureSelection);
		public IReadOnlyList<IComment> Comments => cachedComments.Value;
		public bool IsRead => thread.ReadStatus == TagReadStatus.Read;
		public bool IsResolved => thread.Status == NoteStatus.Resolved;
		public IUserInfo AssignedUser => thread.AssignedUser != null ? new UserInfo(thread.AssignedUser) : null;
		public IUserInfo ReplyToUser => !string.IsNullOrEmpty(thread.ReplyToUser) ? new UserInfo(thread.ReplyToUser) : null;

		public IComment AddNewComment(
			IWriteLock writeLock,
			IEnumerable<CommentParagraph> contentParagraphs,
			ILanguage language = null,
			IUserInfo assignedUser = null)
		{
			var scrText = thread.ScrText;
			var man = ParatextCommentManager.Get(scrText);
			// The scope is the current user's own comment file, so the caller's lock must cover
			// that file.
			var setting = WriteScope.ProjectFile(scrText, man.GetUserFileName(scrText.User.Name));
			// The lock and the paragraphs are checked before the thread is touched, so invalid
			// input throws without adding a comment.
			var lockWrapper = VerifyLock(writeLock, setting);
			var paragraphs = VerifyParagraphs(contentParagraphs);

			var comment = thread.AddNewComment();
			comment.Contents = paragraphs.CreateXMLDocumentFromParagraphs();
			// A missing language is stored as an empty string, and a missing assigned user as
			// null.
			comment.Language = language?.Id ?? "";
			comment.AssignedUser = assignedUser?.Name;

			man.AddComment(comment);
			man.Save(false);
			lockWrapper.SetDataModified(setting);

			return new CommentWrapper(comment, scrText);
		}

		public void Resolve(IWriteLock writeLock)
		{
			var scrText = thread.ScrText;
			var man = ParatextCommentManager.Get(scrText);
			var setting = WriteScope.ProjectFile(scrText, man.GetUserFileName(scrText.User.Name));
			var lockWrapper = VerifyLock(writeLock, setting);

			// Nothing to do
			if (thread.Status == NoteStatus.Resolved)
				return;

			// Resolving adds a new comment with Resolved status; it does not change existing
			// comments.
			var comment = thread.AddNewComment();
			// Make it Resolved; no additional user message currently supported.
			comment.Status = NoteStatus.Resolved;

			man.AddComment(comment);
			man.Save(false);
			lockWrapper.SetDataModified(setting);
		}

		public static WriteLockWrapper VerifyLock(IWriteLock writeLock, WriteScope writeScope)
		{
			var lockWrapper = writeLock.Convert();
			if (!lockWrapper.Lock.Scope.Contains(writeScope))
				throw new ParatextPluginException(new ArgumentException("Scope of write lock does not cover project notes."));
			return lockWrapper;
		}

		public static List<CommentParagraph> VerifyParagraphs(IEnumerable<CommentParagraph> contentParagraphs)
		{
			if (contentParagraphs == null)
				throw new ParatextPluginException(new ArgumentNullException(nameof(contentParagraphs)));

			// The input is enumerated only once. A null input and an empty input both throw.
			var paragraphs = contentParagraphs.ToList();
			if (paragraphs.Count == 0)
				throw new ParatextPluginException(new ArgumentException(@"Empty list of paragraphs.", nameof(contentParagraphs)));
			return paragraphs;
		}
	}
}
