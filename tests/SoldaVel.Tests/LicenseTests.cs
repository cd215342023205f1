/*
 * xUnit tests of the licence path. They check that Validate refuses without a licence after
 * showing its message, that TryLoadLicense refuses junk and data signed with another key, and that
 * the RSA helpers accept only the exact signed bytes. They also check that NextBit repeats after
 * reseeding and that the About and message dialogs behave as expected. Private members are reached
 * by reflection.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;
using App.Licensing;
using Xunit;

namespace SoldaVel.Tests
{
    public class LicenseTests
    {
        private static bool TryLoadLicense(byte[] data)
        {
            // LicenseSettings is a non-public nested type, so both its constructor and
            // TryLoadLicense are found through reflection.
            Type settingsType = typeof(CipherKeyLicenseProvider).GetNestedType("LicenseSettings", BindingFlags.NonPublic);
            object settings = Activator.CreateInstance(settingsType, true);
            return (bool)settingsType.GetMethod("TryLoadLicense", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(settings, new object[] { data });
        }

        // head: the signature, with its length in front; tail: the signed data
        private static byte[] LicenseFile(byte[] signature, byte[] data)
        {
            // The length header uses BitConverter's machine byte order. A 1024-bit key gives a
            // 128-byte signature, so the file is 4 + 128 bytes followed by the data.
            return BitConverter.GetBytes(signature.Length).Concat(signature).Concat(data).ToArray();
        }

        [Fact]
        public void ValidateRefusesWithoutALicenceAfterShowingTheMessage()
        {
            int closed = 0;
            // A Windows Forms timer ticks only while messages are pumped. The modal message shown
            // during Validate pumps them, so the timer closes that form, and closed > 0 shows that
            // a form was shown.
            Timer closer = new Timer { Interval = 200 };
            closer.Tick += (sender, e) =>
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                {
                    open.Close();
                    closed++;
                }
            };
            closer.Start();
            try
            {
                Assert.Throws<LicenseException>(() => LicenseManager.Validate(typeof(Startup.Program)));
            }
            finally
            {
                closer.Dispose();
            }
            Assert.True(closed > 0);
        }

        [Fact]
        public void LicenceDataIsRefusedWhenJunkOrWronglySigned()
        {
            byte[] data = { 1, 2, 3, 4, 5, 6, 7, 8 };
            using (RSACryptoServiceProvider signer = new RSACryptoServiceProvider(1024))
            {
                byte[] signature = signer.SignData(data, new SHA1CryptoServiceProvider());
                // Here the header claims a length far beyond the two bytes that follow.
                Assert.False(TryLoadLicense(new byte[] { 0xFF, 0xFF, 0xFF, 0x7F, 1, 2 }));
                // The bytes are well formed but signed by a fresh key rather than the program's
                // key, so they must be refused.
                Assert.False(TryLoadLicense(LicenseFile(signature, data)));

                // Only the public part of the key is exported, which is enough to verify.
                RSACryptoServiceProvider key = CipherKeyLicenseProvider.gMvpuOyOg(signer.ToXmlString(false));
                Assert.True(CipherKeyLicenseProvider.NPRcV0uG9(key, data, signature));
                data[0] = 9;
                Assert.False(CipherKeyLicenseProvider.NPRcV0uG9(key, data, signature));
            }
        }

        [Fact]
        public void NextBitGivesBothAnswersFromOneSeed()
        {
            CipherKeyLicenseProvider provider = new CipherKeyLicenseProvider();
            provider.Seed(12345);
            // Sixty-four draws are long enough that both values are expected to appear.
            bool[] bits = Enumerable.Range(0, 64).Select(i => provider.NextBit()).ToArray();

            Assert.Contains(true, bits);
            Assert.Contains(false, bits);
            // Reseeding with the same value must replay the same sequence from the start.
            provider.Seed(12345);
            Assert.Equal(bits.Take(40), Enumerable.Range(0, 40).Select(i => provider.NextBit()));
        }

        [Fact]
        public void AboutShowsTheSummaryAndNoDetailsWhenNothingWasGranted()
        {
            using (SplitFileDialogs.AboutDialog about = new SplitFileDialogs.AboutDialog())
            {
                // The description is the single TextBox inside the dialog's first child control.
                TextBox description = (TextBox)about.Controls[0].Controls.Cast<Control>().Single(control => control is TextBox);
                Assert.EndsWith("( 0 0 )\n", description.Text);
                Assert.DoesNotContain(": ", description.Text);
                Assert.False(about.IsLicensed());
            }
        }

        [Fact]
        public void DialogBoxShowsItsTextAndItsButtonClosesIt()
        {
            using (IntelliLock.MyDialogBox dialog = new IntelliLock.MyDialogBox("the text"))
            {
                dialog.Show();
                Assert.Equal("the text", dialog.MessageLabel.Text);
                // The dialog has exactly one button, and clicking it must hide the dialog.
                dialog.Controls.OfType<Button>().Single().PerformClick();
                Assert.False(dialog.Visible);
            }
        }
    }
}
