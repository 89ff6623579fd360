/*
 * Checks the Mercurial repositories of each versioned project in the list, first the local one and
 * then every shared repository reachable through the saved Send/Receive sources, and writes the
 * results into a text report. A file-share or alternate-share repository that fails is repaired
 * from the local working clone when that clone is sound, and then checked again. Projects whose
 * local repository is corrupt and has a backup are collected and returned. The error counts and
 * the restore list together decide whether the method shows a success message, returns quietly, or
 * writes the report to a temp file and opens it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Repository;
using PtxUtils;
using PtxUtils.Progress;
using SIL.IO;
using Alert = PtxUtils.Alert;

namespace Paratext.Repository
{
	public static class RepositoryVerifier
	{
		/// <summary>
		/// WARNING: This may cause the remote repository to be cloned into the local repository.
		/// </summary>
		public static List<ScrText> Verify(List<ScrText> scrTexts)
		{
			// repositoryErrors counts corrupt or unverifiable repositories, local or shared.
			// communcationErrors counts sources whose repository list could not be fetched.
			var repositoryErrors = 0;
			var communcationErrors = 0;
			// A project goes in here only when its local verify returned a message and a backup
			// exists. The list is returned on every exit path, cancellation included.
			var toRestore = new List<ScrText>();

			var report = new StringBuilder();
			try
			{
				// The inner catch filters let ProgressCancelledException pass, so cancelling from
				// any depth reaches the outer catch and stops the whole loop.
				ProgressUtils.Execute(Localizer.Str("RepositoryVerifier_1", "Verifying"), CancelModes.CancelImmediate, () =>
				{
					using (var progress = Progress.Mgr.StartTask(0, scrTexts.Count))
					{
						foreach (var scrText in scrTexts)
						{
							if (!VersioningManager.IsTextVersioned(scrText))
								continue;

							progress.Text = scrText.Name;

							report.AppendFormat(Localizer.Str("RepositoryVerifier_2", "*** Verifying {0} ***"), scrText.Name);
							report.AppendLine();

							// First verify the local repository.
							string message;
							try
							{
								// A null result means the repository is sound; otherwise the
								// result is the problem text that goes into the report.
								message = Hg.Default.Verify(scrText.Directory);
								if (message != null)
								{
									report.AppendLine(Localizer.Str("RepositoryVerifier_3", "Local repository corrupt!!!"));
									report.AppendLine(message);
									repositoryErrors++;
									if (VersionedText.BackupExists(scrText))
										toRestore.Add(scrText);
								}
								else
									report.AppendLine(Localizer.Str("RepositoryVerifier_4", "Local repository ok"));
							}
							catch (Exception ex) when (!(ex is ProgressCancelledException))
							{
								repositoryErrors++;
								report.AppendFormat(Localizer.Str("RepositoryVerifier_5", "Local repository {0} cannot be verified!!!"), scrText.Directory);
								report.AppendLine();
								report.AppendLine(ex.Message);
							}

							// Then the shared repositories
							var memento = Memento.Get<SendReceiveMemento>(typeof(SendReceiveProjectsForm), "SendReceiveProjectsForm"); // This is the form that stores the memento
							var sources = new List<SharedRepositorySource>();
							// Builds a de-duplicated list of sources from the memento. The user's
							// own source is skipped, and so is the Internet source when internet
							// use is disabled.
							foreach (SRSourceTypes srSourceType in EnumUtils.GetValues<SRSourceTypes>())
							{
								if (srSourceType == SRSourceTypes.Me)
									continue;
								if (srSourceType == SRSourceTypes.Internet &&
									InternetAccess.Status == InternetUse.Disabled)
									continue;

								SourceStatus status;
								var source = SendReceiveMementoFactory.CreateSource(memento, srSourceType, scrText.User, out status);
								if (source != null && !sources.Contains(source))
									sources.Add(source);
							}

							using (var progress2 = Progress.Mgr.StartTask(0, sources.Count))
							{
								foreach (var source in sources)
								{
									try
									{
										var repos = source.GetRepositories(new List<HexId> {scrText.Guid});
										using (var progress3 = Progress.Mgr.StartTask(0, repos.Count))
										{
											foreach (var sharedRepository in repos)
											{
												try
												{
													progress3.Text = sharedRepository.ToString();

													// Verify repository on the server
													message = source.Verify(sharedRepository);
													if (message != null)
													{
														// If either the server or working repository is corrupt, we have a problem that can be automatically recovered from.
														if ((source.Type == SRSourceTypes.FileShare ||
															source.Type == SRSourceTypes.AlternateShare))
														{
															// The working clone for a shared repository lives
															// under the project's settings directory, named
															// after that repository. Recovery from it is tried
															// only when the clone itself verifies clean.
															var repositoryDirectory = Path.Combine(scrText.SettingsDirectory, sharedRepository.ScrTextName);
															if (Hg.Default.Verify(repositoryDirectory) == null)
															{
																// Working repository is ok, so try to recover server repository
																var fileSharedRepositorySource = source as FileSharedRepositorySourceBase;
																fileSharedRepositorySource.RecoverAndRetryPush(repositoryDirectory, sharedRepository);
																message = source.Verify(sharedRepository);
																// If the second verify passes, the repository is
																// skipped and adds no error.
																if (message == null)
																	continue; // Ignore this repo if it got verified ok after being recovered
															}
														}

														report.AppendFormat(Localizer.Str("RepositoryVerifier_6", "Repository {0} ({1}) corrupt!!!"), sharedRepository, source);
														report.AppendLine();
														report.AppendLine(message);
														repositoryErrors++;
													}
													else
													{
														report.AppendFormat(Localizer.Str("RepositoryVerifier_7", "Repository {0} ({1}) ok"), sharedRepository, source);
														report.AppendLine();
													}
												}
												catch (Exception ex) when (!(ex is ProgressCancelledException))
												{
													repositoryErrors++;
													report.AppendFormat(Localizer.Str("RepositoryVerifier_8", "Repository {0} ({1}) cannot be verified!!!"), sharedRepository, source);
													report.AppendLine();
													report.AppendLine(ex.Message);
												}

												progress3.Incr();
											}
										}

									}
									catch (Exception ex) when (!(ex is ProgressCancelledException))
									{
										// Failing to list a source's repositories is counted as a
										// communication error, not a repository error, so those
										// repositories are never checked.
										communcationErrors++;
										report.AppendFormat(Localizer.Str("RepositoryVerifier_9", "Error: {0} verifying source {1}"), ex.Message, source);
										report.AppendLine();
									}

									progress2.Incr();
								}
							}

							progress.Incr();
						}
					}
				});
			}
			catch (ProgressCancelledException)
			{
				// On cancel, whatever was collected so far is returned, and no report or alert is
				// shown.
				return toRestore;
			}

			if (repositoryErrors == 0 && communcationErrors == 0)
			{
				Alert.Show(Localizer.Str("RepositoryVerifier_10", "No errors found"), Localizer.Str("RepositoryVerifier_11", "Paratext"));
				Trace.TraceInformation(report.ToString());
				return toRestore;
			}

			// When every error found can be restored, the caller handles it and no error report is shown.
			if (toRestore.Count > 0 && repositoryErrors == toRestore.Count && communcationErrors == 0)
				return toRestore;

			// The report is needed when errors cannot all be restored. For example, 3 repository
			// errors with 2 restorable projects reaches this point, while 2 errors with 2
			// restorable and no communication errors returns earlier.
			var reportPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".txt");
			RobustFile.WriteAllText(reportPath, report.ToString());
			// The alert appears only when nothing can be restored, but the report file is opened
			// in both cases.
			if (toRestore.Count == 0)
			{
				Alert.Show(Localizer.Str("RepositoryVerifier_12", "Errors found! Click OK for details."),
							Localizer.Str("RepositoryVerifier_13", "Paratext"), AlertButtons.OK, AlertLevel.Error, suppressIfNotDebug:false);
			}
			ErrorUtils.IgnoreErrors("Ignore error trying to open output file",
									() => System.Diagnostics.Process.Start(reportPath));
			Trace.TraceError(report.ToString());
			// Trace.Fail fires only for repository errors. A run with only communication errors
			// just traces the report as an error.
			if (repositoryErrors > 0)
				Trace.Fail("Failed verify");
			return toRestore;
		}

	}
}
