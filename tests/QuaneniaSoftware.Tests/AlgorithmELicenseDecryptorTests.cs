/*
 * Checks that constructing the decryptor with a null or malformed key throws its license
 * exception, carrying the expected type code.
 */
using QuaneniaSoftware.Products;
using Xunit;

namespace QuaneniaSoftware.Tests
{
    public class AlgorithmELicenseDecryptorTests
    {
        /// <summary>
        /// The cases expect a null key, or one split into five-character groups, to be reported as
        /// missing, and one split into four-character groups to be reported as invalid.
        /// </summary>
        [Theory]
        [InlineData(null, (int)AlgorithmELicenseDecryptor.LicenseExceptionType.MissingLicense)]
        [InlineData("ABCDE-FGHJK-LMNPQ-RSTUV-WXY", (int)AlgorithmELicenseDecryptor.LicenseExceptionType.MissingLicense)]
        [InlineData("ABCD-EFGH-JKLM-NPQR-STUV-WXYZ", (int)AlgorithmELicenseDecryptor.LicenseExceptionType.InvalidLicense)]
        public void RefusesKey(string licenseKey, int expected)
        {
            var exception = Assert.Throws<AlgorithmELicenseDecryptor.LicenseException>(
                () => new AlgorithmELicenseDecryptor("Licensee", licenseKey));

            Assert.Equal(expected, exception.ExceptionType);
        }
    }
}
