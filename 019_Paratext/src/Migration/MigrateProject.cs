using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Paratext.Data;
using Paratext.Data.Languages;
using Paratext.Data.RegistryServerAccess;
using Paratext.Data.Repository;
using Paratext.Data.Users;
using Paratext.FileMenu;

namespace Paratext.Migration
{
	/// <summary>
	/// Used to perform migrations of projects between Paratext versions
	/// </summary>
	public class MigrateProject
	{
		/// <summary>
		/// Upon migration, users from a Paratext7 project's PermissionLevelHelper are added to the
		/// migrated Paratext8 project.
		/// </summary>
		public virtual void UpdateUserRolesFrom(ScrText migratedScrText)
		{
			RegistryServer.Default.UpdateUserRolesFrom(migratedScrText);
		}

		/// <summary>
		/// Connects a project and the registry.
		/// </summary>
		/// <param name="migratedScrText">Scripture Text of project being migrated</param>
		/// <param name="projectRegistration">Project registration being applied to the Scripture Text</param>
		public virtual void ConnectProjectToMetaData(ScrText migratedScrText, ProjectMetadata projectRegistration)
		{
			RegistryServer.Default.ConnectProjectToMetaData(migratedScrText, projectRegistration);
		}

		/// <summary>
		/// Updates the user roles of the migrated project on the registry.
		/// </summary>
		public virtual void UpdateUserRolesTo(ScrText migratedScrText, out bool usersChanged)
		{
			RegistryServer.Default.UpdateUserRolesTo(migratedScrText, out usersChanged, out _);
		}

		internal bool Migrate(Paratext7ProjectInfo projInfo, ProjectMetadata projectRegistration, SharedRepositorySource repoSource, bool allowOfflineMigration)
		{
			if (projInfo is null)
				throw new ArgumentNullException(nameof(projInfo));
			// A null repoSource passes this check; only a non-null source of another type is
			// rejected.
			if (repoSource is object && repoSource.Type != SRSourceTypes.Internet)
				throw new ArgumentException("Attempted migration of project using non Interent repoSource");
			if (projInfo.Blacklisted)
				throw new ArgumentException("Attempted migration of project that was incorrectly converted from a PT 7.0 created project. The project needs to be reconverted before it can be migrated to 8.0.");

			if (projInfo.IsSharedProject)
			{
				// According to discussions early on in the 8.0 work,
				// we just go ahead and convert a derived project anyway, because
				// we will recreate the correct base/dervived relationships as soon
				// as they register the project. (EPIC-206)
				if (projInfo.TranslationInfo.Type.NeedOwnProjectLicense()
					&& projectRegistration is null)
				{
					// With offline migration allowed, an unregistered shared project is still
					// upgraded, and the registry and send/receive steps below are skipped.
					if (!allowOfflineMigration)
						throw new ArgumentException("Attempted migration of a project (" + projInfo.ShortName + ") without registration");
				}
				else if (projInfo.TranslationInfo.Type.SharesProjectLicenseWithParent()
					&& (projInfo.TranslationInfo.BaseScrText is null
						|| !projInfo.TranslationInfo.BaseScrText.Permissions.LicenseType.IsValidRegisteredProject()))
				{
					// A derived project whose base is missing or has no valid registered licence
					// can only be migrated offline.
					if (!allowOfflineMigration)
						throw new ArgumentException("Attempted migration of a derived project (" + projInfo.ShortName + ") without registered base project.");
				}
			}

			LanguageId languageId = projInfo.Language;
			if (projectRegistration is object)
			{
				languageId = projectRegistration.LanguageId;
			}

			// Nothing is connected, synced or shared unless the upgrade itself succeeds, so a
			// failed upgrade leaves the registry untouched.
			if (false == ProjectUpgrader.UpgradeProject(projInfo, languageId))
				return false;

			// The upgraded project is looked up again by short name because later steps need the
			// new-format ScrText, not the older project info.
			var migratedScrText = ScrTextCollection.Get(projInfo.ShortName);

			if (projectRegistration != null)
			{
				ConnectProjectToMetaData(migratedScrText, projectRegistration);
			}

			// This is decided from the upgraded project's own settings rather than projInfo, so
			// the branch follows the result of the upgrade.
			if (migratedScrText.IsProjectShared && !allowOfflineMigration)
			{
				if (migratedScrText.Settings.TranslationInfo.Type.NeedOwnProjectLicense())
				{
					UpdateUserRolesFrom(migratedScrText);

					// Roles are pulled from the registry first and then pushed back, and
					// permissions are saved only when that push reports a change.
					UpdateUserRolesTo(migratedScrText, out bool usersChanged);
					if (usersChanged)
					{
						migratedScrText.Permissions.Save();
					}
				}
				else if (migratedScrText.Settings.TranslationInfo.Type.SharesProjectLicenseWithParent())
				{
					var baseScrText = migratedScrText.Settings.TranslationInfo.BaseScrText;
					if (baseScrText is object && baseScrText.FileManager.Exists("license.json"))
					{
						// A derived project has no licence of its own, so it takes a copy of the
						// base project's file and reloads to pick it up.
						migratedScrText.FileManager.WriteAllText("license.json", baseScrText.FileManager.ReadAllText("license.json"));
						migratedScrText.Reload(true, false);
					}
				}

				// repoSource is dereferenced here without a null check; only the guard at the top
				// limits it, and that guard accepts null, so a shared migration needs a non-null
				// Internet source.
				var sharedProject = SharingLogic.CreateSharedProject(migratedScrText.Guid, migratedScrText.Name, repoSource, repoSource.GetRepositories());

				SharedRepository sharedRepository = null;
				if (repoSource.SendReceiveAllowedForProject(migratedScrText, false))
				{
					sharedRepository = repoSource.CreateRepository(migratedScrText);
				}
				// A missing repository is only traced and migration still reports success; a
				// failed send/receive instead returns false.
				if (sharedRepository is null || sharedProject is null || sharedProject.Repository is null)
				{
					Trace.TraceWarning("Could not find repository for {0} (GUID={1}), send/receive after migration skipped.", migratedScrText.Name,
						sharedRepository is object ? sharedRepository.SendReceiveId : null);
				}
				else
				{
					sharedProject.Repository.SendReceiveId = sharedRepository.SendReceiveId;
					// Only one project is shared, so the first result is the only one checked.
					if (!(SharingLogic.ShareChanges(new List<SharedProject> { sharedProject }, repoSource, out var sendReceiveResults)
					   && sendReceiveResults.First().Result == SendReceiveResultEnum.Success))
					{
						return false;
					}
					Repository.SendReceiveProjectsForm.UpdateMementoTipId(repoSource, sendReceiveResults.First().Project);
				}
			} // End if shared project
			else
			{
				// get derived projects to upgrade--but this should fail gracefully for a poorly converted base project
				var derivedProject = Paratext7ProjectLocator.Default.UpgradableProjects(true)
					.Where(dp => dp.TranslationInfo.Type.SharesProjectLicenseWithParent()
						&& dp.TranslationInfo.BaseProjectGuid == projInfo.Guid
					 && !dp.UpgradeComplete);

				// Derived projects are upgraded one by one, and the first failure stops the rest
				// and fails the whole migration.
				foreach (var derived in derivedProject)
				{
					if (!ProjectUpgrader.UpgradeProject(derived, null))
					{
						return false;
					}
				}
			}

			return true;
		}
	}
}
