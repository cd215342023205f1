/*
 * Reports the licence state from the provider's static grantedLicense and licenseCache. The shared
 * instance keeps no state of its own, so each answer reflects the provider at the moment of the
 * call.
 */
using System.Collections;
using App.Licensing;

namespace SplitFileDialogs
{
	enum LicenseState
	{
		Unlicensed,
		Licensed
	}

	/// <summary>
	/// View of what the licence provider recorded in this process.
	/// </summary>
	class LicenseService
	{
		private static readonly LicenseService instance = new LicenseService();

		public static LicenseService GetInstance()
		{
			return instance;
		}

		public LicenseState GetLicenseState()
		{
			return CipherKeyLicenseProvider.grantedLicense != null ? LicenseState.Licensed : LicenseState.Unlicensed;
		}

		public SortedList GetLicenseProperties()
		{
			return CipherKeyLicenseProvider.licenseCache;
		}

		public bool IsActivated()
		{
			return CipherKeyLicenseProvider.grantedLicense != null && CipherKeyLicenseProvider.grantedLicense.Activated;
		}

		/// <summary>
		/// Both this method and GetUsageLimit return the host's Level, and both return 0 when no
		/// licence was granted.
		/// </summary>
		public int GetUsageCount()
		{
			return CipherKeyLicenseProvider.grantedLicense != null ? CipherKeyLicenseProvider.grantedLicense.Level : 0;
		}

		public int GetUsageLimit()
		{
			return CipherKeyLicenseProvider.grantedLicense != null ? CipherKeyLicenseProvider.grantedLicense.Level : 0;
		}
	}
}
