using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Net.BITS.Properties;

namespace System.Net.BITS
{
	/// <summary>
    /// Class used to manipulate SID.
    /// </summary>
	static class SID
	{
	    #region Constants
		const int NO_ERROR = 0;
  		const int ERROR_INSUFFICIENT_BUFFER = 122;
		#endregion
		#region Externals
		[System.Runtime.InteropServices.DllImport("advapi32.dll", CharSet=CharSet.Auto,
		SetLastError=true)]
		static extern
		bool LookupAccountSid(
			string lpSystemName,
			IntPtr Sid,
			StringBuilder Name,
			ref long cbName,
			StringBuilder DomainName,
			ref long cbDomainName,
			out SID_NAME_USE psUse);
		[System.Runtime.InteropServices.DllImport("advapi32.dll")]
		static extern bool ConvertStringSidToSid(
			string StringSID,
			out IntPtr SID);
		#endregion
		#region Helper Functions
        /// <summary>
        /// Get the Account Name of a given SID.
        /// </summary>
        /// <param name="SID">String version of the SID you wish to get the name of.</param>
        /// <returns>String, the name of the account the SID represents.</returns>
        internal static string GetName(string SID) {
            StringBuilder DomainName = new StringBuilder(1024);
            StringBuilder AccName = new StringBuilder(1024);
            long accNameLength=1024,domainNameLength=1024;
            IntPtr sidPointer;

            // A malformed SID string gives empty text rather than an exception.
            if(!ConvertStringSidToSid(SID, out sidPointer))
                return string.Empty;

            // A failed lookup also gives empty text, indistinguishable from a failed conversion.
            if(!LookupAccountSid(string.Empty, sidPointer, AccName, ref accNameLength, DomainName, ref domainNameLength,
                out SID_NAME_USE n))
                return string.Empty;

            string Name = AccName.ToString();
            string domain = DomainName.ToString();
            // The format receives the domain as argument 0 and the account as argument 1.
            return string.Format(Properties.Resources.UserNameFormat, domain, Name);
        }

		#endregion
		#region SID_NAME_USE enum

		/// <summary>
		/// Members count up from 1 in Win32 SID_NAME_USE order, so reordering or inserting one
		/// changes what each returned number means.
		/// </summary>
		enum SID_NAME_USE
		{
			SidTypeUser = 1,
			SidTypeGroup,
			SidTypeDomain,
			SidTypeAlias,
			SidTypeWellKnownGroup,
			SidTypeDeletedAccount,
			SidTypeInvalid,
			SidTypeUnknown,
			SidTypeComputer
		}
		#endregion
	}
}
