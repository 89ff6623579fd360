/*
 * Builds the HTML for each row of the project progress tasks grid. The markup varies by row kind:
 * column heading, optional-checks heading or border, stage heading, task row or check row. RowInfo
 * holds what every row shares: the stage, the book portion, the task or check, the position within
 * its group and the project it reads permissions and users from. AllRowInfo.GetHtml picks the row
 * kind from those fields, then resolves the chapter assignment shown for the row. It then emits
 * cells whose links carry the row's RowId after a command prefix such as toggle:, addUser: or
 * assignChapters:. The user, chapter and status helpers fill in the assignment and status cells.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Text;
using System.Web;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.ProjectComments.Filters;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Users;
using PtxUtils;
using Image = System.Drawing.Image;

namespace Paratext.ProjectProgress
{
	/// ----------------------------------------------------------------------------------------------------
	public partial class TasksControl : ProgressUserControl
	{
		#region AllRowInfo
		/// ------------------------------------------------------------------------------------
		protected partial class AllRowInfo : RowInfo
		{
			#region Overrides
			/// ------------------------------------------------------------------------------------
			public override string GetHtml(bool isReadOnly = false)
			{
				// Computed before any branch because the column-heading, unrecognized and
				// task/check paths all reuse it; the stage-row path uses its own heading class
				// with index -1 instead.
				stageClass = GetCellClass(IndexInGroup, false, null, false);

				// A row without progress data is a heading: either part of the optional-checks
				// block or the regular column header.
				if (progress == null)
				{
					if (optionalCheck)
					{
						// Only the first row of the optional block carries the clickable title and
						// expand/collapse toggle; later rows render as a six-column border row.
						if (IndexInGroup == 0)
						{
							return string.Concat("<th colspan='6' class='optionalHeading'><a",
								" href='toggleoptional:", stage.Id.ToSafeId(), "' class='",
								OptionalChecksExpanded ? "collapse" : "expand", "'>&#160;</a>",
								"<a href='toggleoptional:", stage.Id.ToSafeId(), "'",
								" class='optionalTitle' title='",
								Localizer.Str("TasksControl_126",
									"Issues reported in this section do not need to be resolved in order" +
									" to progress to the next stage."), "'>",
								Localizer.Str("TasksControl_125",
									"Optional Tasks/Checks"), "</a></th>");
						}

						return "<td colspan='6' class='optionalBorderRow'></td>";
					}
					else
					{
						// Regular heading
						return string.Format(
							"<th{0}></th><th{0}>{1}</th><th{0}></th><th{0}>{2}{3}</th><th{0}></th><th{0}>{4}</th>",
							stageClass, taskColumnStr, assignmentColumnStr,
							isReadOnly ? "" :
							ProjectProgressAssignmentUtils.GetAssignStagesDropdown(ProjectProgressUtils.ToSafeId(stage.Id),
								BookNum, scrText, ':'), statusColumnStr);
					}
				}

				// With neither task nor check the row is a stage heading, numbered from 1
				// (stageIndex 0 shows as "1.").
				if (Task == null && Check == null)
				{
					// Stage row
					string stageClass = GetCellClass(-1, false, "stage heading", false);

					string targetDateAndStatus = "";
					// The stage target date is shown only when includeStageStatus is set; a
					// missing date renders as a non-breaking space so the date box keeps its size.
					if (includeStageStatus)
					{
						string postStageLabel = string.Format(targetCompletionDateStr,
							CanonX.BookNumberToLocalizedId(BookNum), stageIndex + 1);

						string postStageTooltip = string.Format(" title='{0}'", targetCompletionDateTooltipStr);

						DateTimeOffset? completionTargetDate = stage.GetTargetDate(BookNum);
						// In read-only progress the date link gets the disabled class and loses
						// the targetDate arrow class.
						string targetBoxClass = progress.IsReadOnly ? "class='disabled' " : "";
						string arrowClass = progress.IsReadOnly ? "" : "targetDate";
						string targetDateStr = !completionTargetDate.HasValue ? "&#160;" :
							DateTimeUtils.InternationalDateFormat(completionTargetDate.Value);

						targetDateAndStatus = string.Format(" <span class=stageStatus>- {0}</span>" +
							"<div class='targetLabel'><span>{1}</span><a {4}href='selectdate:{6}'{2}>" +
							"<span id='dateBox'>{3}</span><span class='{5}'>&#160;</span></a></div>",
							StageStatusStr, postStageLabel, postStageTooltip,
							targetDateStr, targetBoxClass, arrowClass,
							stage.Id.ToSafeId());
					}

					string description = "";

					// The stage name becomes a viewstagedesc link only when the stage has a
					// description.
					if (stage.BestDescription.Length > 0)
						description = "<a href='viewstagedesc:" + RowId + "'>" + stage.BestName + "</a>";
					else
						description = stage.BestName;

					// An expanded stage shows the collapse icon and a collapsed one shows the
					// expand icon, so the class names the action a click will take.
					string cellClass = ExpandedStages.Contains(stageIndex) ? "collapse" : "expand";

					return "<td colspan='6'" + stageClass + "><a href='toggle:" + stage.Id.ToSafeId() + "' class='" + cellClass + "'>&#160;</a>" +
					stageStr + " " + string.Format("{0}. {1} {2}</td>", (stageIndex + 1), description, targetDateAndStatus);
				}

				// Tasks and checks that are not recognized get a single two-column cell with a
				// fixed message and no assignment or status cells.
				if (TaskBase.IsUnrecognized)
				{
					return string.Format("<td colspan='2'{0}>{1}</td>",
						stageClass, unrecognizedTaskOrCheckStr);
				}

				// Optional checks with no required stage, checks holding per-user data and checks
				// assigned through permissions have no chapter assignment to show.
				bool isAssignmentForMissingUser = optionalCheck && RequiredStageIndex < 0;
				ChapterAssignment taskAssignment;
				if (isAssignmentForMissingUser || checkHasUserData || checkUsesPermissions)
					taskAssignment = null;
				else if (IndexInGroup > BookAssignments.ChapterAssignments.Count - 1)
				{
					taskAssignment = (IsIncompleteAssignmentRow && owningCtrl.TryGetIncompleteAssignment(TaskBase, BookPortion, out var savedChapters)) ?
						savedChapters : GetUnaccountedForChaptersAssignment();
				}
				else
					taskAssignment = BookAssignments.ChapterAssignments.Count > IndexInGroup ?
						BookAssignments.ChapterAssignments[IndexInGroup] : null;

				// The current user, "Team" and the empty (unassigned) name are kept even without a
				// project role.
				if (taskAssignment != null &&
						taskAssignment.ParatextUser != scrText.User.Name &&
						scrText.Permissions.GetRole(taskAssignment.ParatextUser) == UserRoles.None &&
						taskAssignment.ParatextUser != "Team" && taskAssignment.ParatextUser != "")
				{
					// An assignment that is not the admin and is not valid should be blanked out.
					taskAssignment = null;
				}

				var assignmentString = new StringBuilder();

				string chapterStr = "";
				// Chapter text applies only to task types assigned by chapter and only when an
				// assignment survived the checks above.
				if (TaskTypeExtensions.AssignedByChapters(type) && taskAssignment != null)
				{
					// With no saved assignments and an assignment with no chapters, the whole
					// portion is shown: all chapters of a 50-chapter book give "1-50", otherwise
					// the portion's selected chapters.
					chapterStr = (BookAssignments.ChapterAssignments.Count == 0 &&
						string.IsNullOrEmpty(taskAssignment.ChaptersStr)) ?
						(BookPortion.AllChaptersSelected ? $"1-{chaptersInBook}" : BookPortion.SelectedChapters) :
						taskAssignment.ChaptersStr;
					// An empty result outside the incomplete row falls back to a range string of
					// the chapters not yet assigned to anyone.
					if (chapterStr == "" && !IsIncompleteAssignmentRow)
					{
						chapterStr = ListUtils.CreateRangeString(ProjectProgressAssignmentUtils.GetUnaccountedChapters(
							BookAssignments, BookPortion, NumChapters), ch => ch.ToString());
					}
				}
				else if (checkHasUserData || checkUsesPermissions)
				{
					// Permission-based and per-user-data checks show chapters only when the
					// portion is a subset of the book.
					if (!BookPortion.AllChaptersSelected)
						chapterStr = BookPortion.SelectedChapters;
				}

				// Adding a user is allowed only from the first row of a chapter-assigned item. The
				// item must already have assignments, every chapter must be covered, no incomplete
				// assignment may be pending, and the assignment count must differ from one less
				// than the number of assignable users.
				var addUserDisabled = IndexInGroup != 0 || optionalCheck || checkHasUserData || checkUsesPermissions ||
					BookAssignments.ChapterAssignments.Count == 0 ||
					ProjectProgressAssignmentUtils.GetUnaccountedChapters(BookAssignments, BookPortion, NumChapters).Any() ||
					BookAssignments.ChapterAssignments.Count ==
					CommentThread.GetAssignToUsers(scrText, true).Count() - 1 ||
					owningCtrl.TryGetIncompleteAssignment(TaskBase, BookPortion, out _);

				// Descriptions appear once per group: only on its first row and only in the first
				// portion.
				bool firstRowInPortion = IndexInGroup == 0 && firstPortion;

				if (Task != null)
				{
					if (Task.IsUnrecognized)
					{
						return string.Format("<td colspan='6'{0}>{1}</td>",
							stageClass, Task.BestName);
					}

					string description = "";

					if (Task.BestDescription.Length > 0)
						description = "<a href='viewtaskdesc:" + RowId + "'>" + Task.BestName + "</a>";
					else
						description = Task.BestName;

					// Later rows in the group get a non-breaking space so the description column
					// stays aligned.
					description = firstRowInPortion ? description : "&#160;";

					// Users who can edit progress get the add-user icon, the assignment control
					// from GetUserString and the chapter list from GetAssignmentChaptersForAdmin.
					// Others get plain text.
					if (scrText.Permissions.CanEdit(PermissionType.Progress, null))
					{
						assignmentString.AppendFormat("<td{0}></td><td{0}>{1}</td><td{0}></td><td{0}><form action=''><fieldset><ul>" +
							"<li><div class='icon'>{2}</div></li><li groupindex='{3}' id='{4}' class='{5}'>{6}</li>{7}" +
							"</ul></fieldset></form></td><td{0}></td>",
							GetCellClass(IndexInGroup, true, null, false), description,
							GetAddUserHtml(addUserDisabled), IndexInGroup, Task.Id.ToSafeId(), UserClassName,
							GetUserString(taskAssignment), GetAssignmentChaptersForAdmin(chapterStr, taskAssignment));
					}
					else
					{
						string cellClass = GetCellClass(IndexInGroup, true, null, false);
						assignmentString.AppendFormat("<td{0}></td><td{0}>{1}</td><td{0}></td><td{0}><form action=''><fieldset><ul>" +
							"<li groupindex='{2}' id='{3}' class='{5}'>{4}</li><li></li>",
							cellClass, description, IndexInGroup, Task.Id.ToSafeId(),
							GetUserString(taskAssignment), UserClassName);

						// Project-wide manual tasks show the project name instead of a book and
						// chapter reference.
						if (type == TaskType.ManualByProject)
							assignmentString.AppendFormat("<li id='ref'>{0}</li>", scrText.Name);
						else
							assignmentString.AppendFormat("<li id='ref' title='{0} {1}'>{0} {2}</li>", BookId,
								chapterStr, ElipsedChapters(chapterStr));

						assignmentString.AppendFormat("</ul></fieldset></form></td><td{0}></td>", cellClass);
					}

					// The status cells come from the subclass's TaskStatusHtml and follow the
					// assignment cells.
					assignmentString.Append(TaskStatusHtml);
				}
				else if (!progress.IsReadOnly)
				{
					if (Check.IsUnrecognized)
					{
						return string.Format("<td colspan='2'>{0}</td>", Check.GetDescription(scrText));
					}
					// A check that uses neither permissions nor per-user data is assigned per
					// portion like a task, so it can get the add-user icon and chapter assignment.
					bool oneCheckPerPortion = !checkUsesPermissions && !checkHasUserData;

					var description = GetCheckDescriptionHyperlinked();

					// Editors on a per-portion check also get the check's full description as a
					// tooltip on the first row.
					if (!optionalCheck && oneCheckPerPortion &&
						scrText.Permissions.CanEdit(PermissionType.Progress, null))
					{
						assignmentString.AppendFormat("<td{0}></td><td{0}{1}>{2}</td><td{0}></td><td{0}><form action=''><fieldset><ul>" +
							"<li><div class='icon'>{3}</div></li><li groupindex='{4}' id='{5}' class='{6}' title='{9}'>{7}</li>{8}" +
							"</ul></fieldset></form></td><td{0}></td>",
							GetCellClass(IndexInGroup, true, null, false),
							firstRowInPortion ? " title='" + Check.GetDescription(scrText) + "'" : "",
							firstRowInPortion ? description : "",
							GetAddUserHtml(addUserDisabled), IndexInGroup, Check.Id.ToSafeId(), UserClassName,
							GetUserString(taskAssignment), GetAssignmentChaptersForAdmin(chapterStr, taskAssignment),
							UserColumnTooltip);
					}
					else if (!optionalCheck && oneCheckPerPortion)
					{
						// Non-editors see the user and reference as text. The ellipsed chapter
						// form is computed only when there are chapters.
						assignmentString.AppendFormat("<td{0}></td><td{0}>{1}</td><td{0}></td><td{0}><form action=''><fieldset><ul>" +
							"<li groupindex='{2}' id='{3}' class='{8}' title='{9}'>{4}</li><li></li>" +
							"<li id='ref' title='{5} {6}'>{5} {7}</li></ul></fieldset></form></td><td{0}></td>",
							GetCellClass(IndexInGroup, true, null, false), firstRowInPortion ? description : "&#160;",
							IndexInGroup, Check.Id.ToSafeId(), GetUserString(taskAssignment),
							BookId, chapterStr, !string.IsNullOrEmpty(chapterStr) ? ElipsedChapters(chapterStr) : "",
							UserClassName, UserColumnTooltip);
					}
					else if (!optionalCheck)
					{
						// Permission-based and per-user-data checks show the chapter reference
						// greyed out with a blank icon cell, since chapters cannot be reassigned
						// there.
						assignmentString.AppendFormat("<td{0}></td><td{0}>{1}</td><td{0}></td><td{0}><form action=''><fieldset><ul>" +
							"<li><div class='icon'>&#160;</div></li><li groupindex='{2}' id='{3}' class='{8}' title='{9}'>{4}</li>" +
							"<li id='ref' title='{5} {6}'><span class='disabled'>{5} {7}</span></li></ul></fieldset></form></td><td{0}></td>",
							GetCellClass(IndexInGroup, true, null, false), firstRowInPortion ? description : "&#160;",
							IndexInGroup, Check.Id.ToSafeId(), GetUserString(taskAssignment),
							BookId, chapterStr, !string.IsNullOrEmpty(chapterStr) ? ElipsedChapters(chapterStr) : "",
							UserClassName, UserColumnTooltip);
					}
					else
					{
						//For optional checks
						var userAndToolTip = GetOptionalCheckUser();
						// Optional checks use fixed optional classes, show the description on the
						// first row of the group regardless of portion, and take the user and
						// tooltip from GetOptionalCheckUser.
						assignmentString.AppendFormat("<td class='optionalCheckFirstCell'></td>" +
							"<td class='optionalCheckName'>{1}</td>" +
							"<td{0}></td><td{0}><form action=''><fieldset><ul>" +
							"<li><div class='icon'>&#160;</div></li><li groupindex='{2}' id='{3}' class='{8}' title='{9}'>{4}</li>" +
							"<li id='ref' title='{5} {6}'>{5} {7}</li></ul></fieldset></form></td><td{0}></td>",
							" class='optionalCheck'", IndexInGroup == 0 ? description : "&#160;",
							IndexInGroup, Check.Id.ToSafeId(), userAndToolTip.Item1, BookId,
							chapterStr, !string.IsNullOrEmpty(chapterStr) ? ElipsedChapters(chapterStr) : "",
							UserClassName, userAndToolTip.Item2);
					}

					assignmentString.Append(CheckStatusHtml);
				}

				// For a task or editable check this is the joined assignment and status cells.
				return assignmentString.ToString();
			}

			/// ------------------------------------------------------------------------------------
			public override string ToString()
			{
				// A row without a stage is the column heading.
				if (stage == null)
					return "Heading row";

				if (Task == null && Check == null)
				{
					return this.progress.GetStage(stageIndex).BestName;
				}
				else if (Check == null)
				{
					return "Task: " + Task.BestName;
				}
				else
				{
					return "Check: " + Check.GetDescription(scrText);
				}
			}

			/// ------------------------------------------------------------------------------------
			/// <summary>Gets the HTML for the AddUser link that appears above the description for
			/// the first check in a portion when "Add User" is applicable. This HTML will be an empty
			/// string in other cases where a spacer is needed for alignment.</summary>
			/// ------------------------------------------------------------------------------------
			private string GetAddUserHtml(bool addUserDisabled)
			{
				// Returns a spacer when adding users cannot apply. That covers manual by-book or
				// by-project tasks, one-chapter books, users without progress edit rights,
				// read-only progress and any row after the group's first.
				if (Task != null &&
					(Task.Type == TaskType.ManualByBook || Task.Type == TaskType.ManualByProject) ||
					chaptersInBook == 1 || !scrText.Permissions.CanEdit(PermissionType.Progress, null) ||
					progress.IsReadOnly || IndexInGroup > 0)
				{
					return "&#160;";
				}

				// When add-user applies but is disabled, a tooltip-only span keeps the icon space
				// and explains the action.
				if (!addUserDisabled)
					return string.Format("<a href='addUser:{0}' title='{1}'>&#160;</a>", RowId, addUserTooltipStr);
				return string.Format("<span title='{0}'>&#160;</span>", addUserTooltipStr);
			}

			/// ------------------------------------------------------------------------------------
			private string GetAssignmentChaptersForAdmin(string chapterStr,
				ChapterAssignment assignment)
			{
				// Chapter-level assignment is offered only for books with more than one chapter
				// and for checks or by-chapter tasks. Task.Type is read only when Check is null.
				if (chaptersInBook > 1)
				{
					if (Check != null || Task.Type == TaskType.ManualByChapter)
					{
						// A null assignment or an empty user name counts as unassigned.
						bool isUnassigned = assignment == null || assignment.ParatextUser == "";

						var chaptersStr = chapterStr == "" ? noChaptersStr :
							string.Format("{0} {1}", BookId, ElipsedChapters(chapterStr));

						// The tooltip adds the still-unassigned prefix before the reference when
						// no user holds these chapters, or shows the no-chapters text when the
						// list is empty.
						var tooltip = chapterStr == "" ? noChaptersToAssignTooltipStr :
							string.Format("{0}{1} {2}", isUnassigned ? stillUnassignedTooltipStr + " " : "",
								BookId, chapterStr);
						StringBuilder sb = new StringBuilder();
						sb.AppendFormat("<li id='ref' title='{0}'>", tooltip);
						// The chapters link is replaced by a read-only span or a disabled span.
						// Only an editable row with a real user links to assignChapters with the
						// row id and the escaped user name.
						if (progress.IsReadOnly)
							sb.AppendFormat("<span class='disabledReadOnly'>{0}</span>", chaptersStr);
						// Disable the link if there's no user assigned
						else if (isUnassigned)
							sb.AppendFormat("<span class='disabled'>{0}</span>", chaptersStr);
						else
							sb.AppendFormat("<a href='assignChapters:{0}:{1}'>{2}</a>",
								RowId, StringUtils.EscapeString(assignment.ParatextUser), chaptersStr);
						sb.Append("</li>");
						return sb.ToString();
					}
				}

				// Outside chapter-level assignment, the cell is a plain reference: the project
				// name for project-wide tasks, else the book and chapters.
				if (Task != null && Task.Type == TaskType.ManualByProject)
				{
					return string.Format("<li id='ref'>{0}</li>", scrText.Name);
				}
				else
				{
					return string.Format("<li id='ref' title='{0} {1}'>{0} {2}</li>", BookId, chapterStr, ElipsedChapters(chapterStr));
				}
			}

			/// ------------------------------------------------------------------------------------
			private ChapterAssignment GetUnaccountedForChaptersAssignment()
			{
				// An assignment with an empty user name that covers every chapter of the portion
				// no saved assignment holds, used for the trailing unassigned row.
				return new ChapterAssignment(string.Empty,
					ProjectProgressAssignmentUtils.GetUnaccountedChapters(BookAssignments, BookPortion, NumChapters));
			}

			/// ------------------------------------------------------------------------------------
			private string GetChapterTaskStatus(ChapterAssignment fullAssignment,
				ChapterAssignment availableAssignment, string waitHtml)
			{
				int numberCompleted;
				string completedChapters = GetCompletedChaptersStr(fullAssignment, out numberCompleted);

				// The percentage is integer division against the assignment's chapters, or the
				// whole book when the assignment has none. For example, 3 of 12 completed gives
				// 25, drawn as a bar 50 pixels wide.
				var progressRatio = (fullAssignment != null &&
					fullAssignment.Chapters.Count > 0) ? (100 * numberCompleted) / fullAssignment.Chapters.Count : (100 * numberCompleted) / chaptersInBook;

				var className = GetCellClass(IndexInGroup, true, null, false);

				var status = new StringBuilder();
				if (canChangeStatus)
				{
					GetToggleMultipleChaptersSettings(availableAssignment, fullAssignment,
						numberCompleted, out string completeText, out string enableCheckboxClass, out string tooltipText);

					// The next chapter to complete drives the add-chapter button; -1 means none
					// remains.
					int nextChapter = Task.FindNextChapterToComplete(BookPortion, chaptersInBook,
						fullAssignment, availableAssignment);

					// Add is also disabled for read-only progress and, under a closed-ended
					// license, when the next chapter is above 1000.
					bool addChapterDisabled = nextChapter == -1 || progress.IsReadOnly ||
						scrText.Permissions.LicenseType == ProjectLicenseType.ClosedEnded && nextChapter > 1000;

					string remCheckBoxClass, checkBoxClass;
					// Read-only progress marks both buttons Removed. Otherwise subtract is
					// disabled only when nothing is completed yet.
					if (progress.IsReadOnly)
					{
						checkBoxClass = remCheckBoxClass = "Removed";
					}
					else
					{
						checkBoxClass = addChapterDisabled ? "Disabled" : "";
						remCheckBoxClass = string.IsNullOrEmpty(completedChapters) ? "Disabled" : "";
					}

					string chaptersList = !string.IsNullOrEmpty(completedChapters) ? completedChapters : noChaptersStr;

					// Read-only rows prefix the commands with "ignore:" and add the disabled
					// class. A non-null waitHtml adds a waiting message and switches the summary
					// to the two-part class.
					status.AppendFormat("<td{0}><span class='exStatus'><ul><li><a href='{4}:{1}' class='{5}' title='{8}'>&#160;</a></li>" +
						"<li id='progress'><span id=progressSummary{15}><div id=completedMessage>" +
						"<a {13}href='selectChapter:{1}'{9}>{10}</div>{11}</a></span><div id='bar' style='width:{12}px'></div></li>" +
						"<li><a href={14}'subtractChapter:{1}' class='subtractChapter{2}' title='{6}'>&#160;</a></li>" +
						"<li><a href={14}'addChapter:{1}' class='addChapter{3}' title='{7}'>&#160;</a></li></ul></span></td>",
						className, RowId, remCheckBoxClass,
						checkBoxClass,
						completeText,
						enableCheckboxClass,
						removeChapterTooltipStr,
						addChapterTooltipStr,
						tooltipText,
						string.Format(" title='{0}'",
							selectCompletedChaptersTooltipStr + "\n" + TasksControl.completedChaptersStr + " " +
							WrapLongChapterList(chaptersList)),
						string.Format("<span class=completedStr>{0} </span>{1}", TasksControl.completedChaptersStr, chaptersList),
						waitHtml != null ? "<div id='waitingMessage'>" + waitHtml + "</div>" : "",
						2 * progressRatio,
						progress.IsReadOnly ? "class = 'disabled' " : "",
						progress.IsReadOnly ? "ignore:" : "",
						waitHtml != null ? " class='twoPartSummary'" : "");
				}
				else
				{
					// Users who cannot change status see only the completed-chapters text.
					status.AppendFormat("<td{0}><ul><li>{1}</li></ul></td>", className,
						string.Format("<span class=completedStr>{0} </span>{1}",
							TasksControl.completedChaptersStr, !string.IsNullOrEmpty(completedChapters) ?
							completedChapters : noChaptersStr));
				}

				return status.ToString();
			}

			/// ------------------------------------------------------------------------------------
			/// <summary>
			/// Gets the other assigned users, so that the referenced row can also remove those users
			/// as assignment options.
			/// </summary>
			/// ------------------------------------------------------------------------------------
			private List<string> GetOtherAssignedUsers()
			{
				var otherAssignedUsers = new List<string>();
				// Takes the user of every saved assignment except this row's. The pending
				// incomplete assignment's user is added only when this row is not that incomplete
				// row itself.
				otherAssignedUsers.AddRange(BookAssignments.ChapterAssignments.Where(
					(t, i) => i != IndexInGroup).Select(t => t.ParatextUser));
				// Include the assigned user for the incomplete assignment, if applicable.
				if (!IsIncompleteAssignmentRow &&
					owningCtrl.TryGetIncompleteAssignment(TaskBase, BookPortion, out var incomplete))
				{
					otherAssignedUsers.Add(incomplete.ParatextUser);
				}

				return otherAssignedUsers;
			}

			/// ------------------------------------------------------------------------------------
			private string CreateAssignToUserComboBox(
				string rowId, int taskIndex, ChapterAssignment chapterAssignment)
			{
				// Determine the value for the control
				string assignedName = (chapterAssignment != null) ?
					chapterAssignment.ParatextUser : unassignedUserStr;

				// Users assigned in other rows are not offered
				var otherAssignedUsers = GetOtherAssignedUsers();

				// Build the HTML for the control and its options.
				StringBuilder chk = new StringBuilder();
				// The select id is "rowId:taskIndex" and its class is the row id, so the row's
				// controls can be found by class.
				chk.AppendFormat(
					"<select id='{0}' name='assignTo' class='{1}' onchange=\"javascript:selectedIndexChanged('{0}')\">",
					rowId + ":" + taskIndex,
					rowId);
				// Users already assigned in other rows are skipped so one user cannot hold two
				// rows of the same item.
				foreach (var item in CommentThread.GetAssignToUsers(scrText, true))
				{
					if (otherAssignedUsers.Contains(item))
						continue;

					string localizedName = UserFilter.GetLocalizedUsername(item);
					chk.Append("<option value='").Append(item).Append("'");
					// An option is selected when it matches the assigned name. The empty user is
					// also selected when there is no assignment or its user is null.
					if (item == assignedName ||
						(String.IsNullOrEmpty(item) && (chapterAssignment == null ||
						chapterAssignment.ParatextUser == null)))
					{
						chk.Append(" selected");
					}
					chk.Append(">");
					chk.Append(localizedName).Append("</option>");
				}

				chk.Append("</select>");

				// A hidden indexchanged link with id "rowId:taskIndex:ic" follows the select and
				// carries the same row and index.
				chk.AppendFormat("<a href='indexchanged:{0}:{1}' id='{0}:{1}:ic'></a>",
					rowId, taskIndex);
				return chk.ToString();
			}

			/// ------------------------------------------------------------------------------------
			private string GetUserString(ChapterAssignment assignment)
			{
				// Optional checks and permission-based checks take their user text from other
				// sources before any chapter assignment is looked at.
				if (optionalCheck)
					return GetOptionalCheckUser().Item1;
				if (checkUsesPermissions)
					return ProjectProgressAssignmentUtils.GetUsersWithPermission(scrText, Check, true,
						"assignPerm:" + RowId);
				// With no assigned user, editors get the combo box and others get the unassigned
				// text.
				if (assignment == null || string.IsNullOrEmpty(assignment.ParatextUser))
				{
					if (!checkHasUserData)
					{
						if (!scrText.Permissions.CanEdit(PermissionType.Progress, null) || progress.IsReadOnly)
							return unassignedUserStr;
						return CreateAssignToUserComboBox(RowId, IndexInGroup, null);
					}
					// Checks with per-user data list users by issue count instead. The row index
					// picks from the sorted issues, and rows beyond the list show as unassigned.
					var issues = UserIssues;
					return IndexInGroup < issues.Count ?
						UserFilter.GetLocalizedUsername(issues[IndexInGroup].UserName) : unassignedUserStr;
				}

				// Editors on editable progress always get a combo box so they can reassign.
				if (scrText.Permissions.CanEdit(PermissionType.Progress, null) &&
					!progress.IsReadOnly)
				{
					return CreateAssignToUserComboBox(RowId, IndexInGroup, assignment);
				}

				// Otherwise the name is read straight from the saved assignment at this row's
				// index.
				return BookAssignments.ChapterAssignments[IndexInGroup].ParatextUser;
			}

			/// ------------------------------------------------------------------------------------
			private Tuple<string, string> GetOptionalCheckUser()
			{
				// Look for user in a permission.
				string user;
				string tooltipText = null;
				string userString;
				// Returns the display text and its tooltip. Permission-based checks look up a user
				// with the needed permission, and a null result gives the unassigned text for
				// both.
				if (Check.Type.UsersAssignedByPermission())
				{
					bool hasUser;
					user = ProjectProgressAssignmentUtils.GetUserNameWithPermissionAndTooltip(scrText,
						Check, out hasUser, out tooltipText);

					if (user == null)
						return new Tuple<string, string>(unassignedUserStr, unassignedUserStr);
				}
				else
				{
					BookAssignments assignments = Check.GetBookAssignments(BookPortion);
					// Per-user-data checks, or checks without saved assignments, are shown as
					// unassigned.
					if (checkHasUserData || assignments == null ||
						assignments.ChapterAssignments.Count == 0)
					{
						return new Tuple<string, string>(unassignedUserStr, unassignedUserStr);
					}

					// Rows beyond the saved assignments show the unassigned text.
					user = IndexInGroup < assignments.ChapterAssignments.Count ?
						assignments.ChapterAssignments[IndexInGroup].ParatextUser : unassignedUserStr;
				}

				// Build the description of the stage to correspond to the assigned user.
				userString = string.Format("{0} {1}: {2}", TasksControl.stageStr, RequiredStageIndex + 1, user);
				// The display reads like "Stage 2: name" when RequiredStageIndex is 1. The tooltip
				// falls back to this text when the lookup gave none.
				return new Tuple<string, string>(userString, tooltipText ??
					userString);
			}
			#endregion
		}
		#endregion

		#region RowInfo
		/// ------------------------------------------------------------------------------------
		protected abstract partial class RowInfo
		{
			#region Private data members
			/// <summary>
			/// Each instance takes the next value of the shared counter, so RowId gives distinct
			/// ids such as "row7" across all rows created.
			/// </summary>
			private int rowId = nextRowId++;
			public readonly Task Task;
			public readonly Check Check;
			protected readonly Enum<TaskType> type;
			public readonly BookPriority BookPortion;
			protected readonly int chaptersInBook;

			public readonly Stage stage;
			private readonly bool highlightTask;
			private readonly bool highlightStage;
			protected readonly bool displayErrorStatus;
			List<UserIssueCount> userIssuesForCheck;
			protected readonly ReadOnlyProjectProgressInfo progress;
			protected readonly TaskAndCheckProgressManager manager;
			protected readonly ScrText scrText;
			#endregion

			#region Constructor
			/// ------------------------------------------------------------------------------------
			/// <summary>One of task or check must be null</summary>
			/// ------------------------------------------------------------------------------------
			protected RowInfo(ScrText scrText, ReadOnlyProjectProgressInfo progress, Stage stage,
				BookPriority bookPortion, Task task, Check check, int indexInGroup,
				bool highlightTask = false, bool highlightStage = false)
			{
				this.stage = stage;
				IndexInGroup = indexInGroup;
				this.highlightTask = highlightTask;
				this.highlightStage = highlightStage;

				// Only heading and stage rows may omit the book portion; a row with a task or
				// check and no portion throws.
				if (bookPortion == null)
				{
					if (task != null || check != null)
						throw new ArgumentNullException("bookPortion", "bookPortion must not be null for rows with a task or check");
				}

				BookPortion = bookPortion;

				manager = TaskAndCheckProgressManager.Get(scrText);

				// With no portion the chapter count is -1. It is read once here, while NumChapters
				// queries the project on every access.
				chaptersInBook = (bookPortion != null) ? scrText.GetLastChapterEditableByAnyUser(bookPortion.BookNum) : -1;

				Task = task;
				Check = check;
				// type stays at its default when the row has neither task nor check.
				if (Task != null)
					type = Task.Type;
				else if (Check != null)
					type = Check.Type;

				this.progress = progress;
				this.scrText = scrText;
				// Error status is shown only for rows with a book portion whose book the manager
				// runs checks for.
				displayErrorStatus = bookPortion != null && manager.ShouldRunChecksForBook(bookPortion.BookNum);
			}
			#endregion

			#region Properties
			/// ------------------------------------------------------------------------------------
			public int BookNum
			{
				get { return BookPortion.BookNum; }
			}

			/// ------------------------------------------------------------------------------------
			public string BookId
			{
				get { return BookPortion.BookId; }
			}

			/// ------------------------------------------------------------------------------------
			public int NumChapters
			{
				get { return scrText.GetLastChapterEditableByAnyUser(BookNum); }
			}

			/// ------------------------------------------------------------------------------------
			protected BookAssignments BookAssignments
			{
				get
				{
					// Looked up on every access. A row with neither task nor check gets a new
					// empty set, so callers can read ChapterAssignments without null checks.
					return TaskBase?.GetBookAssignments(BookPortion) ?? new BookAssignments();
				}
			}

			/// ------------------------------------------------------------------------------------
			public List<UserIssueCount> UserIssues
			{
				get
				{
					// Issues are fetched and sorted on first access and then cached for the row's
					// lifetime, so later changes to check results are not reflected.
					if (userIssuesForCheck == null)
					{
						userIssuesForCheck = GetUserIssues();
						userIssuesForCheck.Sort();
					}
					return userIssuesForCheck;
				}
			}

			/// ------------------------------------------------------------------------------------
			public TaskBase TaskBase
			{
				// Gives the task when there is one, else the check.
				get { return Task ?? (TaskBase)Check; }
			}

			/// ------------------------------------------------------------------------------------
			public virtual string UserName
			{
				get
				{
					return scrText.User.Name;
				}
			}

			/// ------------------------------------------------------------------------------------
			public virtual string RowId => string.Format("row{0}", rowId);

			/// ------------------------------------------------------------------------------------
			public int StageIndex
			{
				get { return progress.GetStageIndex(stage); }
			}

			/// ------------------------------------------------------------------------------------
			public int IndexInGroup;

			/// ------------------------------------------------------------------------------------
			protected abstract string CheckStatusHtml { get; }

			/// ------------------------------------------------------------------------------------
			protected abstract string TaskStatusHtml { get; }
			#endregion

			#region Methods
			/// ------------------------------------------------------------------------------------
			protected virtual List<UserIssueCount> GetUserIssues()
			{
				// A book with no result for this check gives an empty list rather than null.
				var checkResult = manager.GetOrCreate(BookNum).GetCheckResult(Check);
				return checkResult?.GetUserIssues(BookPortion).ToList() ?? new List<UserIssueCount>();
			}

			/// ------------------------------------------------------------------------------------
			protected string GetProjectTaskStatus(int indexInGroup, bool canChangeStatus)
			{
				string cellClass = GetCellClass(indexInGroup, true, null, false);
				string suffix;
				DateTimeOffset dateModified;
				bool taskCompleted;

				// The task's completion flag for this book picks both the description text and the
				// toggle command.
				Task.GetStatus(BookNum, out suffix, out dateModified, out taskCompleted);

				string taskDescription = taskCompleted ? completedProjectStr :
					incompleteProjectStr;

				string desc = progress.IsReadOnly ?
					string.Format("<span class='text'>{0}</span>", taskDescription) :
					taskDescription;

				// The toggle link flips the current state. Read-only progress prefixes the command
				// with "ignore:" and adds a ReadOnly class named after the command.
				if (canChangeStatus)
				{
					string command = taskCompleted ? "uncompleteProjectTask" : "completeProjectTask";

					return string.Format("<td colspan='2'{0}><a {5}href='{1}:{2}' title='{3}'>&#160;</a>{4}</td>",
						cellClass, progress.IsReadOnly ? "ignore:" + command : command, RowId,
						taskCompleted ? uncompleteProjectTaskTooltipStr : completeProjectTaskTooltipStr,
						desc, progress.IsReadOnly ? "class='" + command + "ReadOnly' " : "");
				}

				// Without the right to change status, a non-link icon shows the finished or
				// unfinished state.
				return string.Format("<td colspan='2'{0}><span class='{1}'>&#160;</span>{2}</td>",
					cellClass, taskCompleted ? "finishedDisabled" : "unfinishedDisabled", taskDescription);
			}

			/// ------------------------------------------------------------------------------------
			public abstract string GetHtml(bool isReadOnly = false);
			#endregion
		}
		#endregion
	}
}
