// Stand-in for a job of the Windows Background Intelligent Transfer Service (BITS): Resume downloads the
// job's files on a background thread (through the job's proxy settings) into temporary files that
// Complete puts in place and Cancel deletes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

namespace System.Net.BITS
{
	public enum JobState
	{
		Suspended,
		Transferring,
		Transferred,
		Acknowledged,
		Error,
		Cancelled,
		Inactive
	}

	public class Job
	{
		/// <summary>
		/// Downloads are written to the local name plus this extension, and only Complete moves
		/// them onto the local name, so an unfinished job does not overwrite the target file.
		/// </summary>
		private const string partExtension = ".bits";
		private Credentials credentials;

		public Job(string displayName)
		{
			DisplayName = displayName;
			Files = new FileCollection();
			Progress = new JobProgress();
		}

		internal Manager Manager { get; set; }

		public string DisplayName { get; }
		public JobState State { get; private set; }
		public JobProgress Progress { get; }
		public JobError Error { get; private set; }
		public FileCollection Files { get; }
		public JobProxySettings ProxySettings { get; set; }
		/// <summary>Complete the job as soon as its files are transferred.</summary>
		public bool AutoComplete { get; set; }
		public bool AutoCancelOnTransientError { get; set; }
		/// <summary>Cancel the job when a transfer fails instead of leaving it in the Error state.</summary>
		public bool AutoCancelOnError { get; set; }
		public int NoProgressTimeout { get; set; }
		public int MinimumRetryDelay { get; set; }
		public bool CanCancel => State != JobState.Acknowledged && State != JobState.Cancelled;

		public void SetCredentials(Credentials credentials)
		{
			this.credentials = credentials;
		}

		public void Resume()
		{
			// Only a suspended or failed job can be resumed. A call in any other state, such as
			// during a transfer, is ignored, so no second transfer thread starts for a running
			// job.
			if (State != JobState.Suspended && State != JobState.Error)
				return;
			Error = null;
			SetState(JobState.Transferring);
			// As a background thread, the transfer does not keep the process alive on exit.
			new Thread(Transfer) { IsBackground = true }.Start();
		}

		public void Complete()
		{
			if (State != JobState.Transferred)
				throw new InvalidOperationException("The job's files are not transferred.");
			foreach (File file in Files)
			{
				// An existing target is deleted first because File.Move fails when the destination
				// exists; deleting a file that does not exist is not an error.
				System.IO.File.Delete(file.LocalFileName);
				System.IO.File.Move(file.LocalFileName + partExtension, file.LocalFileName);
			}
			SetState(JobState.Acknowledged);
		}

		public void Cancel()
		{
			if (!CanCancel)
				throw new InvalidOperationException("The job is already " + State + ".");
			// The state changes before the partial files are deleted, so the transfer thread sees
			// Cancelled at its next check and starts no further file.
			SetState(JobState.Cancelled);
			foreach (File file in Files)
				System.IO.File.Delete(file.LocalFileName + partExtension);
		}

		/// <summary>
		/// Runs on the thread started by Resume. Each state check below guards against a Cancel
		/// made from another thread in the meantime, so a cancelled job is not moved to Transferred
		/// or Error.
		/// </summary>
		private void Transfer()
		{
			try
			{
				using (var client = new WebClient())
				{
					client.Proxy = CreateProxy();
					if (credentials != null && credentials.Target == AuthTarget.Server)
						client.Credentials = credentials.ToNetworkCredential();
					foreach (File file in Files)
					{
						if (State != JobState.Transferring)
							return;
						client.DownloadFile(file.RemoteFileName, file.LocalFileName + partExtension);
						// Sizes are taken from each downloaded file, so the totals grow file by
						// file rather than being known up front: after files of 100 and 50 bytes,
						// BytesTotal and BytesTransferred are both 150.
						ulong length = (ulong)new FileInfo(file.LocalFileName + partExtension).Length;
						file.FileProgress.BytesTotal = file.FileProgress.BytesTransferred = length;
						Progress.BytesTotal += length;
						Progress.BytesTransferred += length;
					}
				}
				if (State != JobState.Transferring)
					return;
				SetState(JobState.Transferred);
				if (AutoComplete)
					Complete();
			}
			catch (Exception e)
			{
				if (State != JobState.Transferring)
					return;
				Error = new JobError(e.Message);
				// With AutoCancelOnError the job ends Cancelled, its partial files deleted and
				// Error still set; otherwise it waits in Error for another Resume.
				if (AutoCancelOnError)
					Cancel();
				else
					SetState(JobState.Error);
			}
		}

		private IWebProxy CreateProxy()
		{
			if (ProxySettings == null || ProxySettings.ProxyUsage != ProxyUsage.Override)
				return WebRequest.DefaultWebProxy;
			// The list is "scheme=address" entries (or bare addresses) separated by spaces or semicolons.
			string address = null;
			foreach (string entry in ProxySettings.ProxyList.Split(new[] { ' ', ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int equals = entry.IndexOf('=');
				// A bare address, or one with the http scheme, is taken, and a later match
				// overrides an earlier one: 'http=a:80;https=b:80 c:81' yields 'c:81'.
				if (equals < 0 || entry.Substring(0, equals) == "http")
					address = entry.Substring(equals + 1);
			}
			// The true argument is WebProxy's bypass-on-local flag, and the bypass list is split
			// on the same separators as the proxy list.
			var proxy = new WebProxy(address, true, ProxySettings.ProxyBypassList?.Split(new[] { ' ', ';' }, StringSplitOptions.RemoveEmptyEntries));
			if (credentials != null && credentials.Target == AuthTarget.Proxy)
				proxy.Credentials = credentials.ToNetworkCredential();
			return proxy;
		}

		private void SetState(JobState state)
		{
			// Every state change goes through here so the owning Manager, when set, is notified;
			// this also happens from the transfer thread.
			State = state;
			Manager?.NotifyModification(this);
		}
	}

	public class JobProgress
	{
		public ulong BytesTotal { get; internal set; }
		public ulong BytesTransferred { get; internal set; }
	}

	public class JobError
	{
		public JobError(string description)
		{
			Description = description;
		}

		public string Description { get; }

		public override string ToString()
		{
			return Description;
		}
	}

	public class File
	{
		internal File(string remoteFileName, string localFileName)
		{
			RemoteFileName = remoteFileName;
			LocalFileName = localFileName;
		}

		public string RemoteFileName { get; }
		public string LocalFileName { get; }
		public JobProgress FileProgress { get; } = new JobProgress();
	}

	public class FileCollection : IEnumerable
	{
		private readonly List<File> files = new List<File>();

		public void Add(string remoteFileName, string localFileName)
		{
			files.Add(new File(remoteFileName, localFileName));
		}

		public int Count => files.Count;

		public File this[int index] => files[index];

		public IEnumerator GetEnumerator()
		{
			return files.GetEnumerator();
		}
	}

	public enum ProxyUsage
	{
		Preconfig,
		NoProxy,
		Override
	}

	public class JobProxySettings
	{
		public ProxyUsage ProxyUsage { get; set; }
		public string ProxyList { get; set; }
		public string ProxyBypassList { get; set; }
	}

	public enum AuthScheme
	{
		Basic
	}

	public enum AuthTarget
	{
		Server,
		Proxy
	}

	public class Credentials
	{
		public SecureString UserName { get; set; }
		public SecureString Password { get; set; }
		public AuthScheme Scheme { get; set; }
		public AuthTarget Target { get; set; }

		internal NetworkCredential ToNetworkCredential()
		{
			// The user name is copied to unmanaged memory only while the string is built, and the
			// finally block zeroes and frees it even if the constructor throws; the password stays
			// a SecureString.
			IntPtr user = Marshal.SecureStringToGlobalAllocUnicode(UserName);
			try
			{
				return new NetworkCredential(Marshal.PtrToStringUni(user), Password);
			}
			finally
			{
				Marshal.ZeroFreeGlobalAllocUnicode(user);
			}
		}
	}
}
