/*
 * Serializes license fields to and from encrypted text, and splits a length-prefixed byte block
 * for a further check. LicensePayload.EncryptPayload joins eight name/value pairs in a fixed order
 * using names from LicenseKeys, encodes them as UTF-16, encrypts them with Rijndael in CBC mode
 * and returns Base64. TryDecrypt reverses the Base64 and cipher steps, splits the text on '|' and
 * assigns each recognised field. LicenseSettings holds default options and passes the two parts of
 * a length-prefixed buffer to NPRcV0uG9. The one-line static wrappers at the top cast object
 * arguments to concrete types and forward them to a single framework or LicenseHost call.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Collections;
using System.Diagnostics;
using System.Management;
using System.Web.Services.Protocols;
using System.Web.Services;


namespace App.Licensing
{
    #region License

    internal partial class CipherKeyLicenseProvider : System.ComponentModel.LicenseProvider
    {
        /// <summary>
        /// Each SetHost wrapper casts host to LicenseHost and passes value unchanged to one of its
        /// members; a host of any other type throws InvalidCastException, and a null host throws
        /// NullReferenceException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static void SetHostFk(object host, bool value) { ((LicenseHost)host).fk(value); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static void SetHostHf(object host, bool value) { ((LicenseHost)host).hf89MfelEB(value); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static void SetHostLvg(object host, bool value) { ((LicenseHost)host).LVg9o1lRES(value); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static void SetHostW8(object host, bool value) { ((LicenseHost)host).W8j9xvKCh4(value); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static void SetHostLevel(object host, int value) { ((LicenseHost)host).D229ymS6nE(value); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static void SetHostRx(object host, bool value) { ((LicenseHost)host).RXn9NNFttK(value); }
        /// <summary>
        /// The SortedList indexer adds the key or replaces its value, so a duplicate key overwrites
        /// rather than throws; a null key throws ArgumentNullException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static void SetSortedListItem(object list, object key, object value) { ((System.Collections.SortedList)list)[key]=value; }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static object GetProcessName(object process) { return ((System.Diagnostics.Process)process).ProcessName; }
        /// <summary>
        /// Returns the Process array boxed as object; when no process has that name the array is
        /// empty, not null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static object GetProcessesByName(object name) { return System.Diagnostics.Process.GetProcessesByName((string)name); }
        /// <summary>
        /// Math.Abs throws OverflowException for int.MinValue, because +2147483648 does not fit in
        /// an int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static int AbsoluteValue(int value) { return System.Math.Abs(value); }
        /// <summary>
        /// The result is negative, zero or positive as first is earlier than, equal to or later
        /// than second; only the sign is meaningful.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static int CompareDates(System.DateTime first, System.DateTime second) { return System.DateTime.Compare(first, second); }
        /// <summary>
        /// Equal instants count as on-or-after, so comparing a value with itself returns true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static bool IsOnOrAfter(System.DateTime first, System.DateTime second) { return first >= second; }
        /// <summary>
        /// Returns a constant regardless of any state, so a caller branching on it always takes the
        /// same path; IsCheckFailed is its constant opposite.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static bool IsCheckPassed() { return true; }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static bool IsCheckFailed() { return false; }
        /// <summary>
        /// UseMachineKeyStore is static, so this changes the setting for every
        /// RSACryptoServiceProvider later created in the process.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static void SetMachineKeyStore(bool value) { System.Security.Cryptography.RSACryptoServiceProvider.UseMachineKeyStore = value; }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static void SetCipherMode(object algorithm, System.Security.Cryptography.CipherMode mode) { ((System.Security.Cryptography.SymmetricAlgorithm)algorithm).Mode=mode; }
        /// <summary>
        /// The key and IV must suit the algorithm's key and block sizes, or CreateEncryptor throws
        /// CryptographicException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static object CreateEncryptor2(object algorithm, object key, object iv) { return ((System.Security.Cryptography.SymmetricAlgorithm)algorithm).CreateEncryptor((byte[])key, (byte[])iv); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static object GetUnicodeEncoding() { return System.Text.Encoding.Unicode; }
        /// <summary>
        /// Encoding.Unicode is UTF-16 little-endian, so each char of text becomes two bytes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static object GetEncodedBytes(object encoding, object text) { return ((System.Text.Encoding)encoding).GetBytes((string)text); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static void WriteStreamBytes2(object stream, object buffer, int offset, int count) { ((System.IO.Stream)stream).Write((byte[])buffer, offset, count); }
        /// <summary>
        /// FlushFinalBlock writes the padded last block into the underlying stream; it must run
        /// before ToMemoryArray reads the bytes, and calling it a second time throws
        /// NotSupportedException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static void FlushCryptoStream2(object stream) { ((System.Security.Cryptography.CryptoStream)stream).FlushFinalBlock(); }
        /// <summary>
        /// MemoryStream.ToArray still returns the contents after the stream is closed, so this may
        /// run either before or after CloseStream2.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static object ToMemoryArray(object stream) { return ((System.IO.MemoryStream)stream).ToArray(); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static void CloseStream2(object stream) { ((System.IO.Stream)stream).Close(); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static object ToBase64(object bytes) { return System.Convert.ToBase64String((byte[])bytes); }
        /// <summary>
        /// Like IsCheckPassed, these four return constants and never depend on their surroundings.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static bool IsFlagSet() { return true; }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static bool IsFlagClear() { return false; }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static bool IsModeActive() { return true; }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static bool IsModeInactive() { return false; }

        /// <summary>
        /// Holds the field names and tags that LicensePayload writes into and matches against
        /// payload text.
        /// </summary>
        internal class LicenseKeys
        {
            internal static String KeyHeader;
            internal static String KeyMarker;
            internal static String KeySeparator;
            internal static String KeyNumberFormat;
            internal static String KeyDateFormat;
            internal static String KeyEncryptField;
            internal static String KeyFieldName;
            internal static String KeyFieldValue;
            internal static String KeyIssuedOn;
            internal static String KeyExpiresOn;
            internal static String KeyQuantity;
            internal static String KeyUnits;
            internal static String KeyEdition;
            internal static String KeySerial;
            internal static String KeyFlagOne;
            internal static String KeyOwner;
            internal static String KeyFlagTwo;
            internal static String KeyFlagThree;
            internal static String KeyFlagFour;
            internal static String KeyProduct;
            internal static String KeyVendor;
            internal static String KeyRegion;
            internal static String KeyLanguage;
            internal static String KeyQuantityTag;
            internal static String KeyUnitsTag;
            internal static String KeyEditionTag;
            internal static String KeyRevisionTag;
            internal static String KeySerialTag;
            internal static String KeyIssuedTag;
            internal static String KeyExpiresTag;
            internal static String KeyOwnerTag;
            internal static String KeyTimestamp;
            internal static String KeyChecksum;

            /// <summary>
            /// The runtime runs this once, before the first access to any LicenseKeys field, and
            /// fills every field through Memory.ProcessMemory.DecodeString, each from its own
            /// numeric identifier.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            static LicenseKeys()
            {
                KeyHeader = Memory.ProcessMemory.DecodeString(12878);
                KeyMarker = Memory.ProcessMemory.DecodeString(12928);
                KeySeparator = Memory.ProcessMemory.DecodeString(12944);
                KeyNumberFormat = Memory.ProcessMemory.DecodeString(12982);
                KeyDateFormat = Memory.ProcessMemory.DecodeString(13020);
                KeyEncryptField = Memory.ProcessMemory.DecodeString(13062);
                KeyFieldName = Memory.ProcessMemory.DecodeString(13104);
                KeyFieldValue = Memory.ProcessMemory.DecodeString(13142);
                KeyIssuedOn = Memory.ProcessMemory.DecodeString(13180);
                KeyExpiresOn = Memory.ProcessMemory.DecodeString(13226);
                KeyQuantity = Memory.ProcessMemory.DecodeString(13260);
                KeyUnits = Memory.ProcessMemory.DecodeString(13322);
                KeyEdition = Memory.ProcessMemory.DecodeString(13354);
                KeySerial = Memory.ProcessMemory.DecodeString(13380);
                KeyFlagOne = Memory.ProcessMemory.DecodeString(13410);
                KeyOwner = Memory.ProcessMemory.DecodeString(13434);
                KeyFlagTwo = Memory.ProcessMemory.DecodeString(13472);
                KeyFlagThree = Memory.ProcessMemory.DecodeString(13504);
                KeyFlagFour = Memory.ProcessMemory.DecodeString(13546);
                KeyProduct = Memory.ProcessMemory.DecodeString(13582);
                KeyVendor = Memory.ProcessMemory.DecodeString(13620);
                KeyRegion = Memory.ProcessMemory.DecodeString(13654);
                KeyLanguage = Memory.ProcessMemory.DecodeString(13690);
                KeyQuantityTag = Memory.ProcessMemory.DecodeString(13718);
                KeyUnitsTag = Memory.ProcessMemory.DecodeString(13724);
                KeyEditionTag = Memory.ProcessMemory.DecodeString(13730);
                KeyRevisionTag = Memory.ProcessMemory.DecodeString(13736);
                KeySerialTag = Memory.ProcessMemory.DecodeString(13742);
                KeyIssuedTag = Memory.ProcessMemory.DecodeString(13748);
                KeyExpiresTag = Memory.ProcessMemory.DecodeString(13754);
                KeyOwnerTag = Memory.ProcessMemory.DecodeString(13760);
                KeyTimestamp = Memory.ProcessMemory.DecodeString(13766);
                KeyChecksum = Memory.ProcessMemory.DecodeString(13774);
            }
        }

        /// <summary>
        /// Stores one license's values in memory, along with the working text that EncryptPayload
        /// builds up.
        /// </summary>
        internal class LicensePayload
        {
            internal DateTime IssuedOn;
            internal DateTime ExpiresOn;
            internal int Quantity;
            internal int Units;
            internal int Edition;
            internal ulong Serial;
            internal int Revision;
            internal string Owner;
            /// <summary>
            /// Accumulates the plain pairs during EncryptPayload and ends up holding the Base64
            /// result; TryDecrypt never touches it.
            /// </summary>
            String payloadText;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public LicensePayload()
            {
                // Both dates keep only today's local year, month and day, so their time of day is
                // midnight. Quantity, Units, Revision and Serial keep their default of 0.
                IssuedOn = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                ExpiresOn = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                Edition = 1;
                Owner = "";
                payloadText = "";
                // This sets a static property, so merely constructing a payload affects RSA key
                // storage for the whole process.
                RSACryptoServiceProvider.UseMachineKeyStore = true;
            }

            /// <summary>
            /// Returns false only when parsing a field fails. Invalid Base64 or a decryption
            /// failure throws out of the method instead, because those steps run before the try
            /// block.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal bool TryDecrypt(String text, Byte[] key, Byte[] iv)
            {
                // Uses RijndaelManaged defaults apart from the mode: a 128-bit block and PKCS7
                // padding. That means iv must be 16 bytes, and key must be 16, 24 or 32 bytes.
                byte[] cipherBytes = Convert.FromBase64String(text); RijndaelManaged rijndael = new RijndaelManaged(); rijndael.Mode = CipherMode.CBC; ICryptoTransform decryptor = rijndael.CreateDecryptor(key, iv);
                MemoryStream memory = new MemoryStream(); CryptoStream crypto = new CryptoStream((Stream)memory, decryptor, CryptoStreamMode.Write); crypto.Write(cipherBytes, 0, cipherBytes.Length); crypto.FlushFinalBlock();
                // The parameter text is reused to hold the decrypted UTF-16 string, which replaces
                // the Base64 input.
                byte[] plainBytes = memory.ToArray(); memory.Close(); crypto.Close(); text = Encoding.Unicode.GetString(plainBytes, 0, plainBytes.Length);
                try
                {
                    String[] parts; int index; char[] separators = new char[1]; separators[0] = '|';
                    // Split keeps empty entries, so adjacent separators produce empty names or
                    // values rather than shifting the pairs.
                    parts = text.Split(separators);
                    // Only whole pairs are read. With five parts the loop sees parts 0/1 and 2/3
                    // and ignores part 4. Unknown names are skipped, a repeated name lets its last
                    // value win, and a parse failure midway leaves the fields assigned so far
                    // already changed.
                    for (index = 0; index < parts.Length / 2; index++)
                        if (parts[index * 2] == CipherKeyLicenseProvider.LicenseKeys.KeyQuantityTag) Quantity = ParseInt(parts[index * 2 + 1]);
                        else if (parts[index * 2] == CipherKeyLicenseProvider.LicenseKeys.KeyUnitsTag) Units = ParseInt(parts[index * 2 + 1]);
                        else if (parts[index * 2] == CipherKeyLicenseProvider.LicenseKeys.KeyEditionTag) Edition = ParseInt(parts[index * 2 + 1]);
                        else if (parts[index * 2] == CipherKeyLicenseProvider.LicenseKeys.KeyRevisionTag) Revision = ParseInt(parts[index * 2 + 1]);
                        else if (parts[index * 2] == CipherKeyLicenseProvider.LicenseKeys.KeySerialTag) Serial = ParseULong(parts[index * 2 + 1]);
                        else if (parts[index * 2] == CipherKeyLicenseProvider.LicenseKeys.KeyIssuedTag) IssuedOn = ParseDate(parts[index * 2 + 1]);
                        else if (parts[index * 2] == CipherKeyLicenseProvider.LicenseKeys.KeyExpiresTag) ExpiresOn = ParseDate(parts[index * 2 + 1]);
                        else if (parts[index * 2] == CipherKeyLicenseProvider.LicenseKeys.KeyOwnerTag) Owner = parts[index * 2 + 1];
                }
                catch { return false; }
                return true;
            }

            /// <summary>
            /// Uses ordinal, case-sensitive string equality against one decoded constant; it reads
            /// no payload state.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal bool IsMarker(String text)
            {
                if (text == Memory.ProcessMemory.DecodeString(13780))
                    return true;
                return false;
            }

            /// <summary>
            /// Convert.ToInt32 returns 0 for a null string, parses using the current culture, and
            /// throws FormatException for non-digits or OverflowException for values outside the
            /// int range.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal int ParseInt(String text)
            {
                return Convert.ToInt32(text);
            }


            /// <summary>
            /// A leading minus sign, as in "-1", throws OverflowException because ulong has no
            /// negative values.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal ulong ParseULong(String text)
            {
                return Convert.ToUInt64(text);
            }


            /// <summary>
            /// Expects at least eight leading digits laid out as four for the year, two for the
            /// month and two for the day. Any characters after index 7 are ignored.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal DateTime ParseDate(String text)
            {
                String year, month, day;

                // Text shorter than eight characters makes Substring throw
                // ArgumentOutOfRangeException. Inside TryDecrypt, that exception turns into a
                // false result.
                year = text.Substring(0, 4);
                month = text.Substring(4, 2);
                day = text.Substring(6, 2);

                // An impossible month or day, such as month 13, makes the DateTime constructor
                // throw ArgumentOutOfRangeException.
                return new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day));
            }

            /// <summary>
            /// Builds the pair text from scratch on each call, so repeated calls do not accumulate.
            /// Key and IV have the same size requirements as in TryDecrypt.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal String EncryptPayload(byte[] key, byte[] iv)
            {
                byte[] plainBytes; RijndaelManaged rijndael; ICryptoTransform encryptor;

                // Resetting the text here is also what makes AppendField skip the separator before
                // the first name.
                payloadText = "";
                AppendField(CipherKeyLicenseProvider.LicenseKeys.KeyQuantityTag);
                AppendValue(Quantity);
                AppendField(CipherKeyLicenseProvider.LicenseKeys.KeyUnitsTag);
                AppendValue(Units);
                AppendField(CipherKeyLicenseProvider.LicenseKeys.KeyEditionTag);
                AppendValue(Edition);
                AppendField(CipherKeyLicenseProvider.LicenseKeys.KeyRevisionTag);
                AppendValue(Revision);
                AppendField(CipherKeyLicenseProvider.LicenseKeys.KeySerialTag);
                AppendValue(Serial);
                AppendField(CipherKeyLicenseProvider.LicenseKeys.KeyIssuedTag);
                AppendValue(IssuedOn);
                AppendField(CipherKeyLicenseProvider.LicenseKeys.KeyExpiresTag);
                AppendValue(ExpiresOn);
                AppendField(CipherKeyLicenseProvider.LicenseKeys.KeyOwnerTag);
                AppendValue(Owner);
                // UTF-16 doubles the byte count: a 40-character text becomes 80 bytes.
                plainBytes = Encoding.Unicode.GetBytes(payloadText);
                // CBC with PKCS7 padding always adds between 1 and 16 bytes, so 80 plain bytes
                // become 96 cipher bytes, and 96 cipher bytes become 128 Base64 characters.
                rijndael = new RijndaelManaged(); rijndael.Mode = CipherMode.CBC; encryptor = rijndael.CreateEncryptor(key, iv);
                MemoryStream memory = new MemoryStream(); CryptoStream crypto = new CryptoStream((Stream)memory, encryptor, CryptoStreamMode.Write);
                // payloadText now holds the Base64 string rather than the pairs, and it is
                // returned as is.
                crypto.Write(plainBytes, 0, plainBytes.Length); crypto.FlushFinalBlock(); byte[] cipherBytes = memory.ToArray(); memory.Close(); crypto.Close(); payloadText = Convert.ToBase64String(cipherBytes);
                return payloadText;
            }

            /// <summary>
            /// Adds the separator only between fields, so the text never starts with one.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void AppendField(String name)
            {
                if (payloadText.Length > 0)
                    payloadText += Memory.ProcessMemory.DecodeString(13786);
                payloadText += name;
            }


            /// <summary>
            /// Every value is preceded by its own decoded separator before being formatted by
            /// runtime type. The ordering of the type tests does not matter, because each boxed
            /// value matches exactly one of them.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void AppendValue(Object value)
            {
                payloadText += Memory.ProcessMemory.DecodeString(13792);
                // Quantity, Units, Edition and Revision arrive here boxed as int.
                if (value is int)
                {
                    payloadText += ((int)value).ToString();
                    return;
                }
                if (value is DateTime)
                {
                    // Formats the year, month and day separately with decoded format strings and
                    // concatenates them with nothing in between, which is the layout ParseDate
                    // later slices by position.
                    payloadText += ((DateTime)value).Year.ToString(Memory.ProcessMemory.DecodeString(13798)) + ((DateTime)value).Month.ToString(Memory.ProcessMemory.DecodeString(13806)) + ((DateTime)value).Day.ToString(Memory.ProcessMemory.DecodeString(13814));
                    return;
                }
                if (value is ulong)
                {
                    payloadText += ((ulong)value).ToString();
                    return;
                }
                // A null Owner fails this test, because `is` returns false for null, and falls
                // through to the exception below.
                if (value is String)
                {
                    payloadText += value.ToString();
                    return;
                }
                // Any other type throws here. By then the separator has already been appended, so
                // payloadText is left partly built.
                throw new System.Exception(Memory.ProcessMemory.DecodeString(13822));
            }
        }

        private partial class LicenseSettings
        {
            /// <summary>
            /// Holds option defaults for the provider. Most of these fields are only given values
            /// in the constructor below.
            /// </summary>
            internal String LicenseText, ProductName, QuantityLabel, UnitsLabel, ValueName, Secret1, Secret2, Secret3, Secret4, Secret5, InfoText, Secret6, Secret7, ExtraText;
            internal ArrayList Entries;
            internal bool IsTrialAllowed, IsOfflineAllowed, IsStrictCheck, IsLogging, IsNetworkCheck, IsLocalCheck, IsCacheEnabled, IsAutoRenew, Option1, Option2, Option3, Option4, Option5, Option6;
            internal int Limit1, Limit2, Limit3, Limit4, Limit5, Limit6, Limit7;
            internal bool Option7, Option8, Option9, Option10, Option11, Option12, Option13, Option14, Option15, Option16, Option17, Option18, Option19, Option20;
            internal bool Option21, Option22, Option23, Option24, Option25, Option26, Option27;
            internal DateTime TrialEnd;
            internal Hashtable Cache;


            /// <summary>
            /// Constructs the settings. Reading LicenseKeys.KeyQuantity here triggers the
            /// LicenseKeys static constructor if it has not already run.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public LicenseSettings()
            {
                // Flags not listed keep false, including Option26, and Limit2 keeps 0. TrialEnd is
                // exactly one day after the current local time, not midnight. The last statement
                // again changes the process-wide RSA key store setting.
                LicenseText = ""; Entries = new ArrayList(); IsTrialAllowed = IsOfflineAllowed = true; IsLocalCheck = Option1 = true; ProductName = ""; Option4 = true; QuantityLabel = Memory.ProcessMemory.DecodeString(13858); UnitsLabel = CipherKeyLicenseProvider.LicenseKeys.KeyQuantity; Limit1 = 5; Limit3 = 31; TrialEnd = System.DateTime.Now.AddDays(1); Limit4 = 20; Limit5 = 10; Limit6 = 60; Limit7 = 1; Option15 = Option16 = Option17 = Option18 = Option19 = Option20 = Option21 = Option22 = Option23 = Option24 = Option25 = Option27 = true; InfoText = Memory.ProcessMemory.DecodeString(13876); Secret1 = Memory.ProcessMemory.DecodeString(14188); Secret2 = Memory.ProcessMemory.DecodeString(14410); Secret3 = Memory.ProcessMemory.DecodeString(14838); Secret4 = Memory.ProcessMemory.DecodeString(15108); Secret5 = Memory.ProcessMemory.DecodeString(15282); Secret6 = Memory.ProcessMemory.DecodeString(15616); Secret7 = Memory.ProcessMemory.DecodeString(15670); ExtraText = ""; ValueName = Memory.ProcessMemory.DecodeString(15832); Cache = new Hashtable(); RSACryptoServiceProvider.UseMachineKeyStore = true;
            }


            /// <summary>
            /// Returns false instead of throwing for any failure inside the try block, such as null
            /// data, which makes the MemoryStream constructor throw.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal bool TryLoadLicense(Byte[] data)
            {
                byte[] headBytes, tailBytes;

                try
                {
                    // BinaryReader reads the Int32 prefix little-endian from the first four bytes.
                    MemoryStream stream = new MemoryStream(data); BinaryReader reader = new BinaryReader((Stream)stream);
                    stream.Position = 0;
                    // A negative prefix makes ReadBytes throw, so the method returns false. A
                    // prefix larger than what remains yields fewer bytes without an error: with 20
                    // bytes of data and a prefix of 50, the head gets the remaining 16 bytes.
                    headBytes = reader.ReadBytes(reader.ReadInt32());
                    // The tail is whatever follows the head. For 100 bytes with a prefix of 60,
                    // the tail is 100 - 4 - 60 = 36 bytes, and in the 20-byte case above it is 0
                    // bytes.
                    tailBytes = reader.ReadBytes((int)(stream.Length - 4 - headBytes.Length));
                    reader.Close();
                    // Passes the result of gMvpuOyOg on a decoded string, followed by the tail and
                    // then the head, and returns NPRcV0uG9's verdict unchanged.
                    if (CipherKeyLicenseProvider.NPRcV0uG9(CipherKeyLicenseProvider.gMvpuOyOg(Memory.ProcessMemory.DecodeString(15854)), tailBytes, headBytes)) return true; else return false;
                }
                catch { return false; }
            }
        }

        #endregion
    }
}
