/*
 * Provides a LicenseProvider whose GetLicense hands every request to T8N1ynXV5, alongside helpers
 * that code in the class can draw on. The helpers include an xorshift-128 random generator whose
 * four state words are shared by Seed and every Next method, so calls interleave on one sequence.
 * They also read and match assembly attributes, check the Windows version, show a message through
 * a LicenseAttribute-marked type or a MessageBox, and resolve and cache the executable path.
 * BuildHardwareKey folds MD5 hashes of several identity strings into one key. Static fields such
 * as the caches and the has/cached pairs are process-wide and shared by all instances.
 */
namespace App.Licensing
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.ComponentModel;
    using GrwFI592pWHL3iNFtbK;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Security.Cryptography;
    using System.Runtime.Remoting;
    using System.IO;
    using System.Windows.Forms;

    [DesignTimeVisible(false)]
    internal partial class CipherKeyLicenseProvider : LicenseProvider
    {
        /// <summary>
        /// Equals 1/2^31, so multiplying a 31-bit non-negative draw by it yields a fraction in [0,
        /// 1).
        /// </summary>
        private const double RandomScale = 4.656612873077393e-10;
        /// <summary>
        /// Equals 1/2^32 and scales a full unsigned 32-bit draw into [0, 1); NextIntBetween uses it
        /// only when the span overflows int.
        /// </summary>
        private const double RandomScaleInclusive = 2.3283064365386963e-10;
        private const uint SeedOne = 842502087u;
        private const uint SeedTwo = 3579807591u;
        private const uint SeedThree = 273326509u;
        private const uint Bit30 = 1073741824u;
        private const uint SignBit = 2147483648u;
        private const uint FirstStep = 1u;
        private const uint SecondStep = 2u;
        private const uint ModeOne = 1u;
        private const uint ModeTwo = 2u;
        private const uint ModeThree = 3u;
        private const uint ModeFour = 4u;
        internal static System.Collections.SortedList licenseCache = new System.Collections.SortedList();
        private static System.Collections.SortedList secondaryCache;
        internal static byte[] KeyMaterial;
        /// <summary>
        /// Generator state words A to D; each Next call shifts them down one place and computes a
        /// new D, so they must only be changed through Seed or the Next methods to keep the
        /// sequence reproducible.
        /// </summary>
        private uint stateA;
        private uint stateB;
        private uint stateC;
        private uint stateD;
        /// <summary>
        /// Holds the latest 32-bit draw so NextBit can hand out its bits one per call before
        /// drawing again.
        /// </summary>
        private uint lastOutput;
        internal static byte[] PublicKey;
        internal static byte[] SignatureData;
        internal static string LicenseKey;
        private static string cachedExecutablePath;
        internal static string LicenseHolder;
        internal static string ProductName;
        private static string cachedMachineId;
        private static bool hasMachineId;
        private static string cachedCpuId;
        private static bool hasCpuId;
        private static string cachedDiskId;
        private static bool hasDiskId;
        private static string cachedMacAddress;
        private static bool hasMacAddress;
        private static string cachedBiosId;
        private static bool hasBiosId;
        private static string cachedBoardId;
        private static bool hasBoardId;

        [DllImport("user32.dll", EntryPoint = "EnableWindow")]
        internal static extern bool EnableWindow(IntPtr windowHandle, bool enable);
        [DllImport("kernel32.dll", EntryPoint = "GetModuleFileName", CharSet = CharSet.Auto)]
        internal static extern int GetModuleFileName(ModuleHandle module, StringBuilder fileName, int size);
        [DllImport("kernel32.dll", EntryPoint = "TerminateProcess", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool TerminateProcess(IntPtr process, int exitCode);
        [DllImport("kernel32.dll", EntryPoint = "GetCurrentProcess", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern IntPtr GetCurrentProcess();
        [DllImport("kernel32", EntryPoint = "GetFileSize", SetLastError = true)]
        internal static extern uint GetFileSize(uint file, IntPtr fileSizeHigh);
        [DllImport("kernel32", EntryPoint = "ReadFile", SetLastError = true)]
        internal static extern uint ReadFile(uint file, byte[] buffer, uint bytesToRead, ref uint bytesRead, IntPtr overlapped);
        [DllImport("kernel32", EntryPoint = "CreateFile", SetLastError = true)]
        internal static extern uint CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);
        /// <summary>
        /// Second binding to the same CreateFile export that returns the handle as IntPtr and takes
        /// int flags instead of uint.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "CreateFile")]
        internal static extern IntPtr CreateFileInt(string fileName, uint desiredAccess, int shareMode, IntPtr securityAttributes, int creationDisposition, int flagsAndAttributes, IntPtr templateFile);
        [DllImport("kernel32.dll", EntryPoint = "WriteFile", SetLastError = true)]
        internal static extern bool WriteFile(uint file, byte[] buffer, uint bytesToWrite, ref uint bytesWritten, IntPtr overlapped);
        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
        internal static extern bool CloseHandle(uint handle);
        [DllImport("iphlpapi.dll", EntryPoint = "GetAdaptersInfo", CharSet = CharSet.Ansi)]
        internal static extern int GetAdaptersInfo(IntPtr adapterInfo, ref long size);

        /// <summary>
        /// Passes the framework's four arguments through and fills the remaining parameters of
        /// T8N1ynXV5 with false, empty strings and null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
            return T8N1ynXV5(context, type, instance, allowExceptions, false, false, false, "", "", null, false);
        }
        /// <summary>
        /// Only the first state word comes from the seed; the other three are fixed constants, so
        /// equal seeds always replay the same sequence.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Seed(int seed) {
            stateA = (uint)seed;
            stateB = SeedOne;
            stateC = SeedTwo;
            stateD = SeedThree;
        }
        /// <summary>
        /// Returns a value in [0, int.MaxValue - 1]; the single excluded value is drawn again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int NextInt()
        {
            // Xorshift step: t mixes the oldest word, the words move down, and the new D combines
            // old D shifted right 19 with t shifted right 8.
            uint t = (stateA ^ (stateA << 11));
            stateA = stateB;
            stateB = stateC;
            stateC = stateD;

            stateD = (stateD ^ (stateD >> 19)) ^ (t ^ (t >> 8));
            uint v = (stateD & 0x7FFFFFFF);
            // Recursing advances the state once more, so a rejected draw still consumes a step of
            // the sequence.
            if (v == 0x7FFFFFFF) return NextInt();
            return (int)(v);
        }
        /// <summary>
        /// Returns floor(fraction * maxValue) for a fraction in [0, 1), giving [0, maxValue); for
        /// example a draw of 2^30 is 0.5 and with maxValue 10 yields 5, while maxValue 0 always
        /// yields 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int NextBounded(int maxValue)
        {
            // Negative bounds are rejected before the state moves, so a failed call leaves the
            // sequence untouched.
            if (maxValue < 0) throw new Exception(Memory.ProcessMemory.DecodeString(10270) + maxValue.ToString() + Memory.ProcessMemory.DecodeString(10296));

            uint t = (stateA ^ (stateA << 11));
            stateA = stateB;
            stateB = stateC;
            stateC = stateD;

            // Masking with Int32.MaxValue drops the top bit so the product with RandomScale stays
            // below 1.
            return (int)(RandomScale * (Int32.MaxValue & (int)(stateD = (stateD ^ (stateD >> 19)) ^ (t ^ (t >> 8)))) * maxValue);
        }
        /// <summary>
        /// Wraps NextIntBetween and replaces any result outside [minValue, maxValue] with maxValue.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int NextIntInRange(int minValue, int maxValue)
        {
            int result = NextIntBetween(minValue, maxValue);
            if ((result < minValue) || (result > maxValue)) return maxValue;
            return result;
        }
        /// <summary>
        /// Returns a value in [minValue, maxValue); equal bounds give range 0 and so return
        /// minValue, and minValue &gt; maxValue throws before the state moves.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int NextIntBetween(int minValue, int maxValue)
        {
            if (minValue > maxValue) throw new Exception(Memory.ProcessMemory.DecodeString(10348));

            uint t = (stateA ^ (stateA << 11));
            stateA = stateB;
            stateB = stateC;
            stateC = stateD;

            // The subtraction wraps past int when the bounds are far apart, for example
            // -2,000,000,000 to 2,000,000,000, which shows up as a negative range.
            int range = (maxValue - minValue);
            // Overflow case: the full unsigned draw scaled by 2^-32 is multiplied by the span
            // computed in long, so the offset fits even though the int range did not.
            if (range < 0) return minValue + (int)(RandomScaleInclusive * (stateD = (stateD ^ (stateD >> 19)) ^ (t ^ (t >> 8))) * (maxValue - (long)minValue));
            // Normal case: a 31-bit draw scaled into [0, 1) times range, added to minValue.
            return minValue + (int)(RandomScale * (Int32.MaxValue & (int)(stateD = (stateD ^ (stateD >> 19)) ^ (t ^ (t >> 8)))) * range);
        }
        /// <summary>
        /// Returns a double in [0, 1) built from 31 bits of one draw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal double NextDouble()
        {
            uint t = (stateA ^ (stateA << 11));
            stateA = stateB;
            stateB = stateC;
            stateC = stateD;

            return RandomScale * (Int32.MaxValue & (int)(stateD = (stateD ^ (stateD >> 19)) ^ (t ^ (t >> 8))));
        }
        /// <summary>
        /// Fills the buffer with generator output, four little-endian bytes per step; an empty
        /// buffer leaves the state unchanged and a null buffer throws at buffer.Length.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void NextBytes2(byte[] buffer)
        {
            // Works on local copies of the state and writes them back at the end, so the fields
            // change once per call rather than per step.
            uint t = stateA;
            uint v = stateB;
            uint pv = stateC;
            uint pt = stateD;
            int index = 0;
            uint mixed;
            // The body computes mixed, then the iterator advances the state and writes four bytes;
            // the loop stops while fewer than four bytes remain, so with length 6 it fills bytes 0
            // to 3 and leaves two for the tail.
            for (int limit = buffer.Length - 3; index < limit; t = v, v = pv, pv = pt, pt = ((pt ^ (pt >> 19)) ^ (mixed ^ (mixed >> 8))), buffer[index++] = (byte)pt, buffer[index++] = (byte)(pt >> 8), buffer[index++] = (byte)(pt >> 16), buffer[index++] = (byte)(pt >> 24)) mixed = (t ^ (t << 11));

            // Tail: one more step supplies the last one to three bytes, lowest byte first, and its
            // unused high bytes are discarded.
            if (index < buffer.Length)
            {
                mixed = (t ^ (t << 11));
                t = v;
                v = pv;
                pv = pt;
                pt = ((pt ^ (pt >> 19)) ^ (mixed ^ (mixed >> 8)));
                buffer[index++] = (byte)pt;
                if (index < buffer.Length)
                {
                    buffer[index++] = (byte)(pt >> 8);
                    if (index < buffer.Length)
                    {
                        buffer[index++] = (byte)(pt >> 16);
                        if (index < buffer.Length)
                        {
                            buffer[index] = (byte)(pt >> 24);
                        }
                    }
                }
            }
            // Storing the advanced locals keeps later Next calls continuing from where the byte
            // stream stopped.
            stateA = t;
            stateB = v;
            stateC = pv;
            stateD = pt;
        }
        /// <summary>
        /// Returns the whole 32-bit output without masking or scaling.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal uint NextUInt()
        {
            uint t = (stateA ^ (stateA << 11));
            stateA = stateB;
            stateB = stateC;
            stateC = stateD;

            return stateD = (stateD ^ (stateD >> 19)) ^ (t ^ (t >> 8));
        }
        /// <summary>
        /// Unlike NextInt, this keeps int.MaxValue as a possible result and never redraws, so its
        /// range is [0, int.MaxValue].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int NextPositiveInt()
        {
            uint t = (stateA ^ (stateA << 11));
            stateA = stateB;
            stateB = stateC;
            stateC = stateD;

            return Int32.MaxValue & (int)(stateD = (stateD ^ (stateD >> 19)) ^ (t ^ (t >> 8)));
        }
        /// <summary>
        /// Hands out one bit of a 32-bit draw per call, from bit 31 down to bit 0, and returns true
        /// when that bit is zero.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool NextBit()
        {
            // A mask of 1 means bit 0 has just been used, so a fresh draw is needed before the
            // next bit.
            if (bitMask == 1)
            {
                uint t = (stateA ^ (stateA << 11));
                stateA = stateB;
                stateB = stateC;
                stateC = stateD;

                lastOutput = stateD = (stateD ^ (stateD >> 19)) ^ (t ^ (t >> 8));
                // Bit30 shifted left once is the sign bit, so a new draw starts with its highest
                // bit.
                bitMask = Bit30 << 1;
                return ((lastOutput & (bitMask)) == 0);
            }

            // Shifting first means successive calls test bits 30, 29 and so on down to 0, after
            // which the mask is 1 again.
            return ((lastOutput & (bitMask >>= 1)) == 0);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EmptyHook()
        {
        }
        /// <summary>
        /// Returns the text of the first attribute of the given type on the assembly, or an empty
        /// string for any other type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetAssemblyAttributeValue(Assembly assembly, Type attributeType)
        {
            // When the assembly lacks the attribute, indexing [0] on the empty array throws and
            // the catch turns that into an empty string.
            try
            {
                if (attributeType == typeof(AssemblyCompanyAttribute))
                {
                    AssemblyCompanyAttribute company = (AssemblyCompanyAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return company.Company.ToString();
                }

                if (attributeType == typeof(AssemblyCopyrightAttribute))
                {
                    AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return copyright.Copyright.ToString();
                }

                if (attributeType == typeof(AssemblyDescriptionAttribute))
                {
                    AssemblyDescriptionAttribute description = (AssemblyDescriptionAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return description.Description.ToString();
                }

                if (attributeType == typeof(AssemblyProductAttribute))
                {
                    AssemblyProductAttribute product = (AssemblyProductAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return product.Product.ToString();
                }

                if (attributeType == typeof(AssemblyTitleAttribute))
                {
                    AssemblyTitleAttribute title = (AssemblyTitleAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return title.Title.ToString();
                }

                if (attributeType == typeof(AssemblyTrademarkAttribute))
                {
                    AssemblyTrademarkAttribute trademark = (AssemblyTrademarkAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return trademark.Trademark.ToString();
                }

                if (attributeType == typeof(AssemblyVersionAttribute))
                {
                    AssemblyVersionAttribute version = (AssemblyVersionAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    // The version text has two substrings removed before it is returned, the same
                    // removal MatchAssemblyAttribute applies when comparing.
                    return version.Version.Replace(Memory.ProcessMemory.DecodeString(10658), "").Replace(Memory.ProcessMemory.DecodeString(10666), "");
                }
            }
            catch
            {
                return "";
            }
            return "";
        }
        /// <summary>
        /// Returns true as soon as any loaded assembly has the attribute with a value that is
        /// exactly equal to the given one, case-sensitive; with no match it returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool MatchAssemblyAttribute(Type attributeType, string value)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Assemblies without the attribute throw on the [0] index; the empty catch skips
                // them so the search continues with the next assembly.
                try
                {
                    if (attributeType == typeof(AssemblyCompanyAttribute))
                    {
                        AssemblyCompanyAttribute company = (AssemblyCompanyAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (company.Company.ToString() == value) return true;
                    }

                    if (attributeType == typeof(AssemblyCopyrightAttribute))
                    {
                        AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (copyright.Copyright.ToString() == value) return true;
                    }

                    if (attributeType == typeof(AssemblyDescriptionAttribute))
                    {
                        AssemblyDescriptionAttribute description = (AssemblyDescriptionAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (description.Description.ToString() == value) return true;
                    }

                    if (attributeType == typeof(AssemblyProductAttribute))
                    {
                        AssemblyProductAttribute product = (AssemblyProductAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (product.Product.ToString() == value) return true;
                    }

                    if (attributeType == typeof(AssemblyTitleAttribute))
                    {
                        AssemblyTitleAttribute title = (AssemblyTitleAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (title.Title.ToString() == value) return true;
                    }

                    if (attributeType == typeof(AssemblyTrademarkAttribute))
                    {
                        AssemblyTrademarkAttribute trademark = (AssemblyTrademarkAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (trademark.Trademark.ToString() == value) return true;
                    }

                    if (attributeType == typeof(AssemblyVersionAttribute))
                    {
                        AssemblyVersionAttribute version = (AssemblyVersionAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        // Both sides have the same substrings removed, so versions that differ
                        // only in those parts still match.
                        if (version.Version.Replace(Memory.ProcessMemory.DecodeString(10672), "").Replace(Memory.ProcessMemory.DecodeString(10680), "") == value.Replace(Memory.ProcessMemory.DecodeString(10686),"").Replace(Memory.ProcessMemory.DecodeString(10694),"")) return true;
                    }
                }
                catch
                {
                }
            }
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsLegacyWindows()
        {
            OperatingSystem osVersion = System.Environment.OSVersion;
            if (osVersion.Platform == PlatformID.Win32Windows) return true;
            if (osVersion.Platform == PlatformID.Win32NT)
            {
                if (osVersion.Version.Major == 4) return false;
                // Within major version 5 only minor version 1 counts.
                if (osVersion.Version.Major == 5)
                {
                    if (osVersion.Version.Minor != 1) return false;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Sends the message to a type in this assembly that carries LicenseAttribute if one
        /// exists, otherwise to a message box; every failure is swallowed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ShowMessage(string message)
        {
            try
            {
                try
                {
                    // Types are scanned in the order GetTypes returns them, and only the first
                    // marked type found is used.
                    Type[] types = typeof(CipherKeyLicenseProvider).Assembly.GetTypes();
                    for (int i = 0; i < types.Length; i++)
                    {
                        foreach (object attribute in types[i].GetCustomAttributes(false))
                        {
                            // Attribute types are compared by full name rather than by Type
                            // identity, so a same-named attribute type from another load context
                            // also matches.
                            if (attribute.GetType().FullName == typeof(LicenseAttribute).FullName)
                            {
                                // Invokes a static method on the marked type with the message as
                                // its only argument; if that throws, the inner catch falls through
                                // to the message box.
                                types[i].InvokeMember(Memory.ProcessMemory.DecodeString(10700), BindingFlags.InvokeMethod, null, null, new object[] { message });
                                return;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                System.Windows.Forms.MessageBox.Show(message);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Resolves the executable path once and keeps it in cachedExecutablePath; later calls
        /// return the cached value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetExecutablePath()
        {
            try
            {
                // A failed lookup leaves the cache null, so the next call tries again instead of
                // reusing an empty result.
                if (cachedExecutablePath == null)
                {
                    Assembly entryAssembly = Assembly.GetEntryAssembly();
                    if (entryAssembly == null)
                    {
                        // With no managed entry assembly, GetModuleFileName is called with a
                        // default handle, which asks for the current process's executable path,
                        // into a buffer of 260 characters.
                        StringBuilder fileName = new StringBuilder(260);
                        GetModuleFileName(default(ModuleHandle), fileName, fileName.Capacity);
                        cachedExecutablePath = Path.GetFullPath(fileName.ToString());
                    }
                    else
                    {
                        string codeBase = entryAssembly.EscapedCodeBase;
                        Uri codeBaseUri = new Uri(codeBase);
                        // Code bases with the matched scheme become local paths through
                        // UriToLocalPath; any other scheme keeps the URI text as given.
                        if (codeBaseUri.Scheme == Memory.ProcessMemory.DecodeString(10726)) cachedExecutablePath = UriToLocalPath(codeBase);
                        else cachedExecutablePath = codeBaseUri.ToString();
                    }
                }
                return cachedExecutablePath;
            }
            catch
            {
                // Any exception, for example from parsing the code base as a URI, yields an empty
                // string.
                return "";
            }
        }
        /// <summary>
        /// Appending Fragment restores any part after a '#' that Uri splits off from the path, so
        /// such file names survive the conversion.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string UriToLocalPath(string uriString)
        {
            Uri uri = new Uri(uriString);
            return uri.LocalPath + uri.Fragment;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string BuildHardwareKey(bool includeCpu, bool includeDisk, bool includeMac, bool includeBios, bool includeMachine, bool includeBoard)
        {
            string key = Memory.ProcessMemory.DecodeString(10730);
            // Sets a static switch on RSACryptoServiceProvider, so it affects later RSA key
            // containers across the process, not just this call.
            RSACryptoServiceProvider.UseMachineKeyStore = true;
            MD5 md5 = new MD5CryptoServiceProvider();
            // This branch assigns rather than appends, so the key starts with the first segment
            // whichever way the flag goes.
            if (includeMachine)
            {
                // Each enabled source is hashed with MD5 and only two of its sixteen bytes are
                // kept, which keeps every segment short.
                byte[] machineHash = md5.ComputeHash(Encoding.Unicode.GetBytes(CwHbQxVWO()));
                key = machineHash[3].ToString(Memory.ProcessMemory.DecodeString(10738));
                key += machineHash[11].ToString(Memory.ProcessMemory.DecodeString(10746)) + Memory.ProcessMemory.DecodeString(10754);
            }
            else key = Memory.ProcessMemory.DecodeString(10760);

            if (includeCpu)
            {
                byte[] cpuHash = md5.ComputeHash(Encoding.Unicode.GetBytes(cp()));
                key += cpuHash[3].ToString(Memory.ProcessMemory.DecodeString(10774));
                key += cpuHash[11].ToString(Memory.ProcessMemory.DecodeString(10782)) + Memory.ProcessMemory.DecodeString(10790);
            }
            else
            {
                // A disabled source still adds a segment derived from the key so far, so each
                // later segment depends on all earlier ones and reordering the steps changes the
                // result.
                byte[] fillerHash = md5.ComputeHash(Encoding.Unicode.GetBytes(key));
                key += fillerHash[6].ToString(Memory.ProcessMemory.DecodeString(10796));
                key += fillerHash[7].ToString(Memory.ProcessMemory.DecodeString(10804)) + Memory.ProcessMemory.DecodeString(10812);
            }

            if (includeDisk)
            {
                byte[] diskHash = md5.ComputeHash(Encoding.Unicode.GetBytes(Y5rY9dMA6()));
                key += diskHash[3].ToString(Memory.ProcessMemory.DecodeString(10818));
                key += diskHash[11].ToString(Memory.ProcessMemory.DecodeString(10826)) + Memory.ProcessMemory.DecodeString(10834);
            }
            else
            {
                byte[] fillerHash = md5.ComputeHash(Encoding.Unicode.GetBytes(key));
                key += fillerHash[15].ToString(Memory.ProcessMemory.DecodeString(10840));
                key += fillerHash[7].ToString(Memory.ProcessMemory.DecodeString(10848)) + Memory.ProcessMemory.DecodeString(10856);
            }

            if (includeMac)
            {
                byte[] macHash = md5.ComputeHash(Encoding.Unicode.GetBytes(kiriO7g6t()));
                key += macHash[3].ToString(Memory.ProcessMemory.DecodeString(10862));
                key += macHash[11].ToString(Memory.ProcessMemory.DecodeString(10870)) + Memory.ProcessMemory.DecodeString(10878);
            }
            else
            {
                byte[] fillerHash = md5.ComputeHash(Encoding.Unicode.GetBytes(key));
                key += fillerHash[2].ToString(Memory.ProcessMemory.DecodeString(10884));
                key += fillerHash[14].ToString(Memory.ProcessMemory.DecodeString(10892)) + Memory.ProcessMemory.DecodeString(10900);
            }

            if (includeBios)
            {
                byte[] biosHash = md5.ComputeHash(Encoding.Unicode.GetBytes(DWBvj0VLf()));
                key += biosHash[3].ToString(Memory.ProcessMemory.DecodeString(10906));
                key += biosHash[11].ToString(Memory.ProcessMemory.DecodeString(10914)) + Memory.ProcessMemory.DecodeString(10922);
            }
            else
            {
                byte[] fillerHash = md5.ComputeHash(Encoding.Unicode.GetBytes(key));
                key += fillerHash[1].ToString(Memory.ProcessMemory.DecodeString(10928));
                key += fillerHash[9].ToString(Memory.ProcessMemory.DecodeString(10936)) + Memory.ProcessMemory.DecodeString(10944);
            }

            // The board segment is last and, unlike the others, adds no trailing separator.
            if (includeBoard)
            {
                byte[] boardHash = md5.ComputeHash(Encoding.Unicode.GetBytes(cq()));
                key += boardHash[3].ToString(Memory.ProcessMemory.DecodeString(10950));
                key += boardHash[11].ToString(Memory.ProcessMemory.DecodeString(10958));
            }
            else
            {
                // Bytes 6 and 8 of a hash of the full preceding key form the final filler segment.
                byte[] fillerHash = md5.ComputeHash(Encoding.Unicode.GetBytes(key));
                key += fillerHash[6].ToString(Memory.ProcessMemory.DecodeString(10966));
                key += fillerHash[8].ToString(Memory.ProcessMemory.DecodeString(10974));
            }
            return key;
        }
    }
}
