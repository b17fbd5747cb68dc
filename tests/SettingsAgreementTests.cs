/*
 * Checks that accepted agreements are stored encrypted in the application data folder and can be
 * read only under the same PCID.
 */
using System.IO;
using System.Text;
using Xunit;

namespace Lanrovia.Common.Tests.Settings
{
    /// <summary>
    /// The shared collection keeps tests that swap these globals from running at the same time.
    /// </summary>
    [Collection("Settings globals")]
    public class SettingsAgreementTests
    {
        /// <summary>
        /// Points the data folder at a temporary directory. A null Id falls back to the base PCID.
        /// </summary>
        class TempUtil : TorsaviaApplicationUtilBase
        {
            public string Dir, Id;
            public override string ApplicationDataDirectory { get { return Dir; } }
            public override string PCID { get { return Id ?? base.PCID; } }
        }

        [Fact]
        public void AgreementsAreKeptEncryptedInTheApplicationDataFolder()
        {
            // CurrentUtil is static, so it is saved here and restored in finally for the tests
            // that follow.
            var saved = TorsaviaApplicationUtilBase.CurrentUtil;
            using (var dir = new SettingsTempDir())
            {
                try
                {
                    TorsaviaApplicationUtilBase.CurrentUtil = new TempUtil { Dir = dir.Path };
                    Assert.False(AgreementManager.IsAgreed("license"));

                    AgreementManager.Agree("license");
                    AgreementManager.Agree("privacy");

                    Assert.True(AgreementManager.IsAgreed("license"));
                    Assert.True(AgreementManager.IsAgreed("privacy"));
                    Assert.False(AgreementManager.IsAgreed("other"));
                    // Neither the agreement key nor the word true appears in the file's bytes read
                    // as UTF-8.
                    string plain = Encoding.UTF8.GetString(File.ReadAllBytes(dir.File("agree.ini")));
                    Assert.DoesNotContain("license", plain);
                    Assert.DoesNotContain("true", plain);

                    // Another machine's id cannot read the file.
                    TorsaviaApplicationUtilBase.CurrentUtil = new TempUtil { Dir = dir.Path, Id = "0123456789abcdef0123456789abcdef" };
                    Assert.False(AgreementManager.IsAgreed("license"));
                }
                finally
                {
                    TorsaviaApplicationUtilBase.CurrentUtil = saved;
                }
            }
        }
    }
}
