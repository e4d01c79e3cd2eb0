/*
 * Caches the license status and edition in static fields and derives trial days, subscription
 * days, serial number and tenant-user limit from them. Most public members go through Stat. On
 * first use, Stat calls initLicenseStatusAndEdition, which gets a validated license through
 * getLicense and checks its signature with LicenseManager.AdditionalSignatureCheck. Stat then
 * moves a Valid or Trial status to an expired state once its date has passed. getLicense works
 * only on SaaS installations and reads the license string from permanent storage, waiting ten
 * minutes before asking again after storage held none. Reset clears the cache; LicenseManager
 * calls it after saving a new license.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Base;
using MivaVex.Standard;
using MivaVex.Standard.IL;
using System.Linq;

namespace MivaVex.SecurityManager.Business.Activation
{
	public static class L
	{
		/// <summary>
		/// All expiry checks compare the calendar date of this UTC time, so a license ending today
		/// still counts as valid today.
		/// </summary>
		public static DateTime CurrentTime => DateTime.UtcNow;

		public static bool Delete()
		{
			return LicensePermanentStorageManager.DeleteFromStorage();
		}

		public static void Reset()
		{
			// Going back to NotResolved makes the next Stat or DaysLeftTrial run initialization
			// again.
			_licenseStatus = LSE.NotResolved;
			_licenseEdition = trialEdition;
			IsLstatResolved = false;
			// Assigning through the setter clears the force flag and stamps a "no license" time,
			// so the force flag must be set again after it; otherwise getLicense would wait ten
			// minutes before reading storage.
			licenseString = null;
			_forceLicenseFetchFromStorage = true;
		}

        /// <summary>
        /// getLicense and ActivateWithLicenseString pass this to
        /// AuthenticatedLicenseProvider.SetParameters before they create a provider.
        /// </summary>
        internal static string LP => MivaVex.Standard.Product.LicenseManager.GetPublicLicenseParameters(
            MivaVex.Standard.Product.ProductFamilyEnum.SMC, Assembly.GetExecutingAssembly().GetName().Version.Major);

        /// <summary>
        /// Reading this goes through E and therefore through Stat, so it can trigger
        /// initialization.
        /// </summary>
        public static string Name => EnumExtensions.GetDescription(E);

		private static LSE _licenseStatus = LSE.NotResolved;
		private static string _licenseString = null;
		private static DateTime _lastNoLicenseInStorageFetchTime = DateTime.MinValue;
		private static bool _forceLicenseFetchFromStorage = true;
		/// <summary>
		/// Each assignment, including null, counts as a finished storage fetch. A null or empty
		/// value also records the local time so that storage is not asked again right away.
		/// </summary>
		private static string licenseString
		{
			get => _licenseString;
			set
			{
				_licenseString = value;
				_forceLicenseFetchFromStorage = false;
				if (string.IsNullOrEmpty(value))
				{
					_lastNoLicenseInStorageFetchTime = DateTime.Now;
				}
			}
		}
		/// <summary>
		/// Example: storage returned nothing at 12:00, so a call at 12:05 reuses the cached null
		/// and the first call after 12:10 reads storage again. A non-null string is kept until
		/// Reset forces a new read.
		/// </summary>
		private static bool shouldFetchLicenseFromStorage()
		{
			return _forceLicenseFetchFromStorage
				|| (licenseString == null && _lastNoLicenseInStorageFetchTime.AddMinutes(10) < DateTime.Now);
		}

		/// <summary>
		/// Unlike Stat, this does not move the status to expired; a past end date gives a negative
		/// count, which is clamped to 0 below.
		/// </summary>
		public static int DaysLeftTrial()
		{
			if(_licenseStatus == LSE.NotResolved)
			{
				initLicenseStatusAndEdition();
			}

			// Set by the second try block of initLicenseStatusAndEdition when that step threw; the
			// stored exception is logged as the inner exception.
			if (_registryErrorOccured)
			{
				LogManager.WriteException(new Exception("License is invalid or you do not have right to write to registry.", _lastRegistryError), "", false);
				return 0;
			}

			int trialDaysLeft;
			if (_licenseStatus == LSE.Valid && _licenseEdition == LEE.Trial)
			{
				// Whole calendar days: a ValidTo three days ahead gives 3, and a ValidTo later
				// today gives 0.
				trialDaysLeft = (int)(ValidTo.Date - CurrentTime.Date).TotalDays;
			}
			else
			{
				// When no license was found, initialization sets _trialValidUntil to yesterday,
				// which gives -1 here and then 0.
				trialDaysLeft = (int)(_trialValidUntil.ToUniversalTime().Date - CurrentTime.Date).TotalDays;
			}

			if (trialDaysLeft < 0)
			{
				trialDaysLeft = 0;
			}
			return trialDaysLeft;
		}

		public static string ActiveLicensePath => AppProperties.ApplicationDataFolder + @"\" + AppConstants.ApplicationName + @".lic";

		public static int DaysLeftSubscription()
		{
			// -1 means there is no valid license, so it can be told apart from 0, which means the
			// subscription ends today.
			if (Stat() != LSE.Valid)
			{
				return -1;
			}

			return (int)(ValidTo.Date - CurrentTime.Date).TotalDays;
		}


		/// <summary>
		/// Written directly as an out argument by AdditionalSignatureCheck during initialization;
		/// it stays NeverValue until a license with ValidTo is checked.
		/// </summary>
		private static DateTime _validTo = DateTimeUtils.NeverValue;
		public static DateTime ValidTo => _validTo.ToUniversalTime();

		private static DateTime _activatedOn = DateTime.MinValue;

		private static LEE trialEdition => LEE.Trial;

		/// <summary>
		/// Meaningful only while the status is Valid; E hides it otherwise, and Stat resets it to
		/// the trial edition when the license expires.
		/// </summary>
		private static LEE _licenseEdition = trialEdition;

		public static LEE E
		{
			get
			{
				// Calls Stat, so reading the edition can run initialization and the expiry
				// downgrade.
				if (Stat() != LSE.Valid)
				{
					return trialEdition;
				}

				return _licenseEdition;
			}
		}

		public static int NumOfAppUsers => int.MaxValue;


		/// <summary>
		/// Lets the first failed license read log a "not valid for this computer" error only once.
		/// </summary>
		private static bool _firstRun = true;
		private static bool _registryErrorOccured = false;
		/// <summary>
		/// Set by Stat's finally block even when Stat throws; Reset clears it.
		/// </summary>
		public static bool IsLstatResolved = false;

		private static Exception _lastRegistryError;


		private static DateTime _trialValidUntil = System.DateTime.UtcNow.Date;



		/// <summary>
		/// Example: a valid Enterprise license whose ValidTo was yesterday becomes Expired, and the
		/// edition reverts to trial. The change stays in the static fields until Reset.
		/// </summary>
		public static LSE Stat()
		{
			try
			{
				if (_licenseStatus == LSE.NotResolved)
				{
					initLicenseStatusAndEdition();
				}

				if (_licenseStatus == LSE.Valid)
				{
					if (ValidTo.Date < CurrentTime.Date)
					{
						if (_licenseEdition == LEE.Trial)
						{
							_licenseStatus = LSE.TrialExpired;
						}
						else
						{
							_licenseStatus = LSE.Expired;
						}
						_licenseEdition = trialEdition;
					}
				}

				if (_licenseStatus == LSE.Trial)
				{
					if (_trialValidUntil.Date < CurrentTime.Date)
					{
						_licenseEdition = trialEdition;
						_licenseStatus = LSE.TrialExpired;
					}
				}


				// NotResolved is kept internally, so each later call initializes again, but
				// callers see it as NotValid.
				if (_licenseStatus == LSE.NotResolved)
				{
					return LSE.NotValid;
				}
				else
				{
					return _licenseStatus;
				}

			}
			finally
			{
				IsLstatResolved = true;
			}
		}


		private static DateTime _currentTime = DateTime.UtcNow;

		public static int No
		{
			get
			{
				try
				{
					// getLicense runs again on every read, so the serial number comes from a
					// freshly read and validated license; any exception is logged and gives 0.
					if (Stat() == LSE.Trial)
					{
						return 0;
					}

					AuthenticatedLicense lic = getLicense();
					if (lic != null)
					{
						return lic.SerialNo;
					}
					return 0;

				}
				catch (Exception ex)
				{
					LogManager.WriteException(ex, "", true);
					return 0;
				}

			}
		}

		/// <summary>
		/// Computed again on every read, through Stat.
		/// </summary>
		public static int MaxNumberOfTenantUsers => readProductInfoString();

		private const int _NDT = 30;

		/// <summary>
		/// Example: ProductInfo "E;250" splits into ["E","250"] and gives 250; "E" or "E;abc" gives
		/// -1. NotValid gives 0, trial status or edition gives 500000, and any expired status falls
		/// to the default -1.
		/// </summary>
		private static int readProductInfoString()
		{
			var dadpaw = 1;
			string[] productInfo;
			var lsepcv = Stat();
			switch (lsepcv)
			{
				case LSE.NotValid:
					return 0;
				case LSE.Trial:
					return 500000;
				case LSE.Valid:
					if (E == LEE.Trial)
					{
						return 500000;
					}

					productInfo = getLicense().ProductInfo.Split(new[] { ';' });
					if (productInfo.Count() > dadpaw)
					{
						try
						{
							return int.Parse(productInfo[dadpaw]);
						}
						catch
						{
							return -1;
						}
					}
					else
					{
						return -1;
					}
				default:
					return -1;
			}
		}


		/// <summary>
		/// Inits static parts of code (licenseStatus, validTo, activatedOn and everything that depends on them).
		/// </summary>
		private static void initLicenseStatusAndEdition()
		{
			AuthenticatedLicense license = null;
			try
			{
				license = getLicense();
				_firstRun = false;
			}
			catch (Exception ex)
			{
				LogManager.WriteException(ex, "", true);
				// The first run's "not valid for this computer" failure is written once, with the
				// true flag; any other failure, or the same failure on a later run, is also
				// written with false.
				if (!_firstRun || !ex.Message.Contains("The license is not valid for this computer."))
				{
					LogManager.WriteException(ex, "", false);
				}
				license = null;
				_firstRun = false;
			}


			try
			{
				_registryErrorOccured = false;
				// Needs both the validated license object and the cached string. With
				// verifyInstalledOn true, the check also demands this machine's encrypted
				// InstalledOn and ActivatedOn, and it fills _validTo and _activatedOn.
				if (license != null && licenseString != null)
				{
					if (LicenseManager.AdditionalSignatureCheck(licenseString, true, out _validTo, out _activatedOn))
					{
						_licenseStatus = LSE.Valid;
					}
					else
					{
						_licenseStatus = LSE.NotValid;
					}
				}
				else
				{
					// With no license, the status stays NotResolved so that Stat retries. The
					// trial end is set to yesterday's local date, so trial day counts come out as
					// zero.
					_licenseStatus = LSE.NotResolved;
					DateTime trialStartOn = System.DateTime.Now.Date;
					_trialValidUntil = trialStartOn.AddDays(-1);
					_validTo = _trialValidUntil;
				}
			}
			catch (Exception ex)
			{
				LogManager.WriteException(ex, "", true);
				// Kept so that DaysLeftTrial can report 0 and log the cause.
				_registryErrorOccured = true;
				_lastRegistryError = ex;
			}

			// The status can be Valid here only through the branch that required a non-null
			// license.
			if (_licenseStatus == LSE.Valid)
			{
				_licenseEdition = getLicenseEditionFromProductInfo(license.ProductInfo);
			}
		}

		/// <summary>
		/// Prefixes are checked in this order. "NC;10" gives NonCommercial, "TP…" gives the trial
		/// edition, and anything else, such as "X;5", gives Enterprise.
		/// </summary>
		private static LEE getLicenseEditionFromProductInfo(string productInfo)
		{
			if (productInfo.StartsWith("E"))
			{
				return LEE.Enterprise;
			}
			if (productInfo.StartsWith("NC"))
			{
				return LEE.NonCommercial;
			}
			if (productInfo.StartsWith("TP"))
			{
				return trialEdition;
			}
			return LEE.Enterprise; // enterprise by default
		}


		private static AuthenticatedLicense getLicense()
		{
			// Outside SaaS installations the result is null, which initialization treats as having
			// no license.
			if (AppProperties.IsSaaSInstallation)
			{
				if (shouldFetchLicenseFromStorage())
				{
					licenseString = LicensePermanentStorageManager.GetLicenseStringFromStorage();
				}

				if (licenseString == null)
				{
					return null;
				}

				// The parameters are set before the provider is created, in the same order as
				// ActivateWithLicenseString. The provider receives this machine's FQDN for
				// validation.
				AuthenticatedLicenseProvider.SetParameters(LP);
				var provider = new AuthenticatedLicenseProvider(EnvironmentData.Current.FQDN);
				var lic = provider.ReadLicenseFromString(_licenseString);
				provider.ValidateLicense(lic);
				return lic;
			}
			else
			{
				return null;
			}
		}
	}
}
