/*
 * Decides whether this process holds a licence. T8N1ynXV5 reads the licence file from the
 * program's folder and passes its bytes to LicenseSettings.TryLoadLicense. On success it builds a
 * LicenseHost, records the licensed type and file path in licenseCache, and stores the host in the
 * static grantedLicense, which LicenseService reads. Any other outcome shows settings.InfoText and
 * returns null. gMvpuOyOg and NPRcV0uG9 load an RSA key from XML and check an SHA-1 signature, and
 * static readers collect machine identifiers from WMI and the network stack, each cached after its
 * first call.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Cryptography;

namespace App.Licensing
{
    internal partial class CipherKeyLicenseProvider
    {
        /// <summary>
        /// Name of the licence file that sits beside the program.
        /// </summary>
        internal const string LicenseFileName = "SoldaVel.license";
        /// <summary>
        /// The licence granted in this process, or null.
        /// </summary>
        internal static LicenseHost grantedLicense;
        private uint bitMask = 1;

        /// <summary>
        /// Grants a licence only when the file beside the program carries a valid signature;
        /// otherwise shows the licence text and returns null, so that Validate throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal License T8N1ynXV5(LicenseContext context, Type type, object instance, bool allowExceptions, bool isDesignTime, bool isSilent, bool isRetry, string licenseFolder, string licenseName, byte[] licenseData, bool isCached)
        {
            // Created outside the try so that InfoText is still available for the message when
            // reading or parsing throws.
            LicenseSettings settings = new LicenseSettings();
            try
            {
                // A missing file, a read error or any other exception from here on is swallowed by
                // the empty catch and ends at the message below.
                string path = Path.Combine(Path.GetDirectoryName(GetExecutablePath()), LicenseFileName);
                if (settings.TryLoadLicense(File.ReadAllBytes(path)))
                {
                    // The key of the granted licence is the licensed type's full name, not
                    // anything read from the file.
                    LicenseHost host = new LicenseHost(type.FullName);
                    SetSortedListItem(licenseCache, "Licensed type", type.FullName);
                    SetSortedListItem(licenseCache, "License file", path);
                    SetHostFk(host, true);
                    // Level takes settings.Limit1, which LicenseService reports as both the usage
                    // count and the usage limit.
                    SetHostLevel(host, settings.Limit1);
                    // Set before returning, so LicenseService sees the licensed state as soon as
                    // Validate succeeds.
                    grantedLicense = host;
                    return host;
                }
            }
            catch
            {
            }
            // Reached both when TryLoadLicense returns false and when anything in the try throws.
            ShowMessage(settings.InfoText);
            return null;
        }

        /// <summary>
        /// FromXmlString throws CryptographicException on malformed key text. The caller owns the
        /// returned provider and disposes of it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static RSACryptoServiceProvider gMvpuOyOg(string keyXml)
        {
            RSACryptoServiceProvider key = new RSACryptoServiceProvider();
            key.FromXmlString(keyXml);
            return key;
        }

        /// <summary>
        /// True only when the signature matches the SHA-1 hash of exactly these bytes under this
        /// key. The tests show that changing one byte of the data turns the result false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool NPRcV0uG9(RSACryptoServiceProvider key, byte[] data, byte[] signature)
        {
            return key.VerifyData(data, new SHA1CryptoServiceProvider(), signature);
        }

        // machine name
        internal static string CwHbQxVWO()
        {
            return ReadOnce(ref cachedMachineId, ref hasMachineId, () => Environment.MachineName);
        }

        // processor id
        internal static string cp()
        {
            // ReadManagementValue gives an empty string where the WMI class or property cannot be
            // read, and that empty value is cached like any other.
            return ReadOnce(ref cachedCpuId, ref hasCpuId, () => ReadManagementValue("Win32_Processor", "ProcessorId"));
        }

        // serial number of the first disk
        internal static string Y5rY9dMA6()
        {
            return ReadOnce(ref cachedDiskId, ref hasDiskId, () => ReadManagementValue("Win32_DiskDrive", "SerialNumber"));
        }

        // address of the first network adapter that has one
        internal static string kiriO7g6t()
        {
            return ReadOnce(ref cachedMacAddress, ref hasMacAddress, ReadMacAddress);
        }

        // BIOS serial number
        internal static string DWBvj0VLf()
        {
            return ReadOnce(ref cachedBiosId, ref hasBiosId, () => ReadManagementValue("Win32_BIOS", "SerialNumber"));
        }

        // board serial number
        internal static string cq()
        {
            return ReadOnce(ref cachedBoardId, ref hasBoardId, () => ReadManagementValue("Win32_BaseBoard", "SerialNumber"));
        }

        /// <summary>
        /// The separate has flag, rather than a null check, makes a null or empty result count as
        /// read, so a failed read is not retried.
        /// </summary>
        private static string ReadOnce(ref string cached, ref bool has, Func<string> read)
        {
            if (!has)
            {
                cached = read();
                has = true;
            }
            return cached;
        }

        private static string ReadMacAddress()
        {
            try
            {
                // Adapters are taken in the order the system lists them. Adapters with no physical
                // address give an empty string and are skipped.
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // PhysicalAddress.ToString gives the bytes as hex digits with no separators.
                    string address = adapter.GetPhysicalAddress().ToString();
                    if (address.Length > 0)
                    {
                        return address;
                    }
                }
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// First value of a property of a management class; empty where the system has no such
        /// source.
        /// </summary>
        private static string ReadManagementValue(string className, string propertyName)
        {
            try
            {
                // The query is built from the two arguments. Only the first row the searcher
                // yields is used, so with two disks only one serial is returned.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT " + propertyName + " FROM " + className))
                {
                    foreach (ManagementBaseObject item in searcher.Get())
                    {
                        // Convert.ToString turns a null property into an empty string, and Trim
                        // strips surrounding spaces.
                        return Convert.ToString(item[propertyName]).Trim();
                    }
                }
            }
            catch
            {
            }
            // Reached when the query returns no rows or throws.
            return "";
        }
    }

    /// <summary>
    /// The licence that the provider grants, keeping what the SetHost* wrappers set.
    /// </summary>
    internal class LicenseHost : License
    {
        /// <summary>
        /// Fixed at construction and returned unchanged by LicenseKey.
        /// </summary>
        private readonly string licenseKey;
        internal bool Activated;
        internal bool Hf;
        internal bool Lvg;
        internal bool W8;
        internal bool Rx;
        internal int Level;

        internal LicenseHost(string licenseKey)
        {
            this.licenseKey = licenseKey;
        }

        public override string LicenseKey
        {
            get { return licenseKey; }
        }

        public override void Dispose()
        {
        }

        /// <summary>
        /// Each setter writes one public field. Of these fields, LicenseService reads only
        /// Activated and Level.
        /// </summary>
        internal void fk(bool value) { Activated = value; }
        internal void hf89MfelEB(bool value) { Hf = value; }
        internal void LVg9o1lRES(bool value) { Lvg = value; }
        internal void W8j9xvKCh4(bool value) { W8 = value; }
        internal void D229ymS6nE(int value) { Level = value; }
        internal void RXn9NNFttK(bool value) { Rx = value; }
    }
}
