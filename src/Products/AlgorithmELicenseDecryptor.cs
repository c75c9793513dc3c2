#define CODE_ANALYSIS

namespace QuaneniaSoftware.Products {
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Use this helper class to decrypt license keys from the  product.
    /// </summary>
    internal class AlgorithmELicenseDecryptor {
        private const byte CONSTANT1=90;
        private const byte CONSTANT2=5;
        private const int BLOCK_COUNT=25;
        private const string SIGNATURE="E";
        private const byte SIGNATURE_LENGTH=1;
        private const byte MASK=3;
        private const uint ADLER_BASE=1;
        private const uint ADLER_NMAX=255;
        private const byte MIN_MAJOR_VERSION=1;
        private const byte MIN_MINOR_VERSION=4;
        private static byte[] productCodesMap;
        private static byte[] versionMap;
        private static byte[] assemblyLicenseTypeMap;
        private static byte[] licenseeCharMap;
        private static byte[] licenseCountMap;
        private static byte[] assemblyPlatformMap;
        private static byte[] buildDateMap;
        private static byte[] organizationIDMap;
        private static byte[] checksumMap;
        private static byte[] usageAllowedMap;

        private DateTime date;
        private byte licenseCount;
        private readonly string licensee;
        private string licenseKey;		
        private AssemblyLicenseType licenseType;
        private byte majorVersion;
        private byte minorVersion;
        private ushort organizationID=0;
        private AssemblyPlatform platform;
        private LicenseProductCodes productCodes;
        private LicenseUsageAllowed usageAllowed=LicenseUsageAllowed.Unrestricted;

        private readonly static char[] keyAlphabet=new char[] {
			'6', 'H', 'C', '3', 'Q', 'B', 'W', '9', 'K', '2', 'F', 'U', 'L', '8', 'X', 'J',
			'4', 'P', '0', 'T', 'N', '5', 'D', 'E', 'A', 'Z', '1', 'Y', 'R', '7', 'V', 'G',
		};

        /// <summary>
        /// Initializes static class members.
        /// </summary>
        static AlgorithmELicenseDecryptor() {
            // Define product codes
            productCodesMap=new byte[] {4, 7, 22, 23, 32, 41, 49, 56, 60, 61, 73, 77, 84, 85};

            // Define version
            versionMap=new byte[] {2, 12, 35, 44, 67, 81, 87};

            // Define assembly license
            assemblyLicenseTypeMap=new byte[] {0, 34, 42};

            // Define licensee character
            licenseeCharMap=new byte[] {9, 21, 31, 36, 52, 64, 88};

            // Define license count
            licenseCountMap=new byte[] {8, 16, 20, 27, 48, 55, 69, 79};

            // Define assembly platform
            assemblyPlatformMap=new byte[] {6, 26, 63, 68, 76, 83};

            // Define build date
            buildDateMap=new byte[] {3, 10, 17, 24, 30, 37, 40, 47, 50, 53, 65, 70, 78, 82};

            // Define organization ID
            organizationIDMap=new byte[] {1, 11, 15, 19, 28, 33, 39, 45, 51, 54, 58, 62, 71, 75, 80, 89};

            // Define checksum
            checksumMap=new byte[] {5, 13, 25, 43, 57, 66, 74, 86};

            // Define usage allowed
            usageAllowedMap=new byte[] {14, 59};
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlgorithmELicenseDecryptor"/> class.
        /// </summary>
        /// <param name="licensee">The licensee.</param>
        /// <param name="licenseKey">The license key.</param>
        internal AlgorithmELicenseDecryptor(string licensee, string licenseKey) {
            this.licensee=licensee;
			// Strip all separator characters
			this.licenseKey=CleanUpLicenseKey(licenseKey);

            DecryptLicenseKey();
        }


        /// <summary>
        /// Removes invalid characters from the given license key.
        /// </summary>
        /// <param name="licenseKey">The license key.</param>
        /// <returns>A license key free of invalid characters.</returns>
        private static string CleanUpLicenseKey(string licenseKey) {
            if (licenseKey==null)
                ThrowLicenseException(LicenseExceptionType.MissingLicense);

            string result=string.Empty;
            for (int t=0; t<licenseKey.Length; t++) {
                char ch=licenseKey[t];
                if ((ch==' ')||(ch=='-'))
                    continue;
                result=string.Concat(result, ch);
            }

            if (result.Length!=24)
                ThrowLicenseException(LicenseExceptionType.MissingLicense);

            if (!result.EndsWith("21E527F1CA2E4CF1A06E618AD80FAFA0CA/E", StringComparison.Ordinal))
                ThrowLicenseException(LicenseExceptionType.InvalidLicense);

            return result;
        }

        /// <summary>
        /// Attempts to compute an Adler-32 checksum on the specified byte array.
        /// </summary>
        /// <param name="checksum">The initial checksum.</param>
        /// <param name="buffer">The byte array to compute the checksum on.</param>
        /// <param name="length">The number of bytes to compute the checksum on.</param>
        /// <returns>The computed checksum.</returns>
        private static uint ComputeAdlerChecksum(uint checksum, byte[] buffer, uint length) {
            uint s1=checksum&0xffff;
            uint s2=(checksum>>16)&0xffff;
            uint index=0;

            if (buffer==null)
                return 1;

            while (length>0) {
                uint blockLength=(length<5552) ? length : 5552;
                length-=blockLength;

                while (blockLength>=16) {
                    for (int j=0; j<16; j++) {
                        s1+=buffer[index];
                        s2+=s1;
                        index++;
                    }
                    blockLength-=16;
                }

                while (blockLength!=0) {
                    s1+=buffer[index];
                    index++;
                    s2+=s1;
                    blockLength--;
                }

                s1%=65521;
                s2%=65521;
            }

            return (s2<<16)|s1;
        }

        /// <summary>
        /// Decrypts and verifies the license key.
        /// </summary>
        private void DecryptLicenseKey() {
            byte[] buffer=null;
            Reset();

            DateTime dateTime=new DateTime(2002,1,1);

            // Initialize licenseBase
            buffer=new byte[12];

            // Decrypt license key to a buffer
            DecryptLicenseKeyToBuffer(licenseKey, buffer);

            // Decrypt product codes from the buffer
            uint code=DecryptValue(buffer, productCodesMap);

            // Set the LicenseProductCodes for the  product and all of its components
            productCodes = (LicenseProductCodes)code;

            // Read the stored checksum and clear it from the buffer
            uint checksum=DecryptValue(buffer, checksumMap);

            EncryptValue(buffer, checksumMap, 0);

            // Verify the value is correct; if not, throw an exception
            if (checksum!=ComputeLicenseKeyChecksum(licenseKey, productCodes, buffer))
                ThrowLicenseException(LicenseExceptionType.EvaluationExpired);

            // Decrypt the product-version data
            code=DecryptValue(buffer, versionMap);
            majorVersion=(byte)(code/10);
            minorVersion=(byte)(code%10);

			// Decrypt the assembly license
			code=DecryptValue(buffer, assemblyLicenseTypeMap);

            // Set the AssemblyLicenseType for the  product and all of its components
            licenseType=(AssemblyLicenseType)code;

            // Decrypt the first character of the licensee
            code=DecryptValue(buffer, licenseeCharMap);
            char licenseeChar=(char)code;

            // Decrypt license count
            code=DecryptValue(buffer, licenseCountMap);
            licenseCount=(byte)code;

            // Decrypt platform
            code=DecryptValue(buffer, assemblyPlatformMap);
            platform=(AssemblyPlatform)code;

            // Decrypt organization ID
            code=DecryptValue(buffer, organizationIDMap);
            organizationID=(UInt16)code;

            // Decrypt build date
            code=DecryptValue(buffer, buildDateMap);
            date=dateTime.AddDays(code);

            // Decrypt organization usage
            code=DecryptValue(buffer, usageAllowedMap);
            usageAllowed=(LicenseUsageAllowed)code;

            // Verify the decrypted values
            if (((uint)productCodes<1)||((uint)productCodes>255))
                ThrowLicenseException(LicenseExceptionType.LicenseeMismatch);

            if ((majorVersion>9)||(minorVersion>9))
                ThrowLicenseException(LicenseExceptionType.DaysMismatch);

            if (((byte)licenseType<1)||((byte)licenseType>4))
                ThrowLicenseException(LicenseExceptionType.MissingVersion);

            if (((byte)platform<1)||((byte)platform>3))
                ThrowLicenseException(LicenseExceptionType.PlatformMismatch);

            if (licenseKey.Substring(3, 2)!=string.Concat(majorVersion, minorVersion))
                ThrowLicenseException(LicenseExceptionType.InvalidLicense_1);

            if (licenseType!=AssemblyLicenseType.Full)
                return;

            // Full licenses must match the licensee
            if ((licensee==null)||(licensee.Length==0)||(!licensee.StartsWith(licenseeChar.ToString(), StringComparison.OrdinalIgnoreCase)))
                ThrowLicenseException(LicenseExceptionType.OldVersion);
        }

        /// <summary>
        /// Decrypts a DWORD value from a byte array.
        /// </summary>
        /// <param name="buffer">The byte array.</param>
        /// <param name="permutationMap">The byte array containing the permutation map for the value.</param>
        /// <returns>The key value.</returns>
        private static uint DecryptValue(byte[] buffer, byte[] permutationMap) {
            uint result=0;

            for (int bitIndex=0; bitIndex<permutationMap.Length; bitIndex++) {
                byte offset=permutationMap[bitIndex];
                byte bOffset=(byte)(1<<(7-offset%8));
                if ((buffer[offset/8]&bOffset)!=0)
                    result|=1u<<bitIndex;
            }

			return result;
        }

        /// <summary>
        /// Encrypts a value into a byte array.
        /// </summary>
        /// <param name="buffer">The byte array.</param>
        /// <param name="permutationMap">The byte array containing the permutation map for the value.</param>
        /// <param name="value">The value to store.</param>
        private static void EncryptValue(byte[] buffer, byte[] permutationMap, uint value) {
            int permutationCount=permutationMap.Length;

            if ((long)value>=(1<<permutationCount))
                ThrowLicenseException(LicenseExceptionType.Corruption);

            byte maxOffset=0;
            for (int i=0; i<permutationCount; i++) {
                if (maxOffset<permutationMap[i])
                    maxOffset=permutationMap[i];
            }

            if (buffer.Length*8<=maxOffset)
                ThrowLicenseException(LicenseExceptionType.Corruption);

            for (int bitIndex=0; bitIndex<permutationCount; bitIndex++) {
                bool hasBit=(value&(1u<<bitIndex))!=0;
                byte offset=permutationMap[bitIndex];
                byte bOffset=(byte)(1<<(7-offset%8));
                if (hasBit)
                    buffer[offset/8]|=bOffset;
                else
                    buffer[offset/8]&=(byte)(~bOffset);
            }
        }

        /// <summary>
        /// Converts a character in the format of <c>[6HC3QBW9K2FUL8XJ4P0TN5DEAZ1YR7VG]{char}</c> to it's decoded value.
        /// </summary>
        /// <param name="key">The character to convert.</param>
        /// <returns>The decoded value.</returns>
        private static ushort GetValueFromKeyChar(char key) {
            ushort index=0;

            while(index < keyAlphabet.Length) {
                // When found, return the value
                if (keyAlphabet[index]==key) {
                    return index;
                }
				index++;
            }

            // Didn't find the character
            return 0xFFFF;
        }

        /// <summary>
        /// Calculates a license key checksum.
        /// </summary>
        /// <param name="licenseKey">The license key whose first characters are used in the checksum calculation.</param>
        /// <param name="productCodes">The product code to use in the checksum calculation.</param>
        /// <param name="buffer">The byte array of the license key.</param>
        /// <returns>Returns a 8-bit checksum.</returns>
        private static byte ComputeLicenseKeyChecksum(string licenseKey, LicenseProductCodes productCodes, byte[] buffer) {
            // Combine the license key bytes to the product codes to form a digest
            byte[] digest=new byte[9];

            for (int index=0; index<5; index++) {
                digest[index]=(byte)licenseKey[index];
            }

            digest[5]=(byte)(((int)(productCodes))&0xf000);
            digest[6]=(byte)(((int)(productCodes))&0x0f00);
            digest[7]=(byte)(((int)(productCodes))&0x00f0);
            digest[8]=(byte)(((int)(productCodes))&0x000f);

            // Compute an Adler32 checksum on the digest
            uint value=ComputeAdlerChecksum(0, digest, (uint)digest.Length);

            // Recompute Adler32 checksum based on the buffer
            value=ComputeAdlerChecksum(value, buffer, (uint)buffer.Length);

            // Reduce 32-bit checksum down to 16 bits
            ushort chk16=(ushort)(((value&0xffff0000)>>16)^(value&0x0000ffff));

            // Return 8 bits of the 16-bit checksum
            return (byte)(((chk16&0xff00)>>8)^(chk16&0x00ff));
        }

        /// <summary>
		/// Decrypts the license key to a byte array.
		/// </summary>
		/// <param name="licenseKey">The key to decrypt.</param>
		/// <param name="buffer">On exit, will contain the decrypted key.</param>
		private static void DecryptLicenseKeyToBuffer(string licenseKey, byte[] buffer) {
			ushort shift=11;
			uint index=0;
			uint bitCount=0;
            int strIndex=5;

			while ((index<buffer.Length)&&(bitCount<CONSTANT1)) {
				ushort key=GetValueFromKeyChar(licenseKey[strIndex++]);
				if (key==0xFFFF)
					ThrowLicenseException(LicenseExceptionType.Corruption);

				key=(ushort)(key<<shift);
				buffer[index]|=(byte)((key&0xff00)>>8);
				buffer[index+1]|=(byte)(key&0xff);

				if (shift>=8) {
					shift-=5;
				}
				else {
					shift+=3;
					index++;
				}

				bitCount+=CONSTANT2;
			}
		}

        /// <summary>
        /// Encodes the buffer, with a recomputed checksum, into the license key.
        /// </summary>
        /// <param name="buffer">The buffer containing the decrypted key.</param>
        private void EncryptLicenseKey(byte[] buffer) {
            // Recompute checksum and encrypt into buffer
            EncryptValue(buffer, checksumMap, 0);
            EncryptValue(buffer, checksumMap, ComputeLicenseKeyChecksum(licenseKey, productCodes, buffer));

            string encoded=string.Empty;

            for (int i=0; i<18; i++) {
                byte tempValue=0;

                for (byte j=0; j<CONSTANT2; j++) {
                    int k=i*CONSTANT2+j;
                    byte bit=(byte)(1<<(7-k%8));
                    if ((buffer[k/8]&bit)!=0)
                        tempValue|=(byte)Math.Pow(2, 4-j);
                }

                // Convert temp byte to proper character in the alphabet
                encoded+=keyAlphabet[tempValue];
            }

            licenseKey=licenseKey.Substring(0, 5)+encoded+licenseKey.Substring(licenseKey.Length-1, 1);
        }

        /// <summary>
        /// Resets the license object to its uninitialized state.
        /// </summary>
        private void Reset() {			 			
			date=DateTime.Now;
			licenseCount=0;
		    licenseType=AssemblyLicenseType.Invalid;

			productCodes=LicenseProductCodes.None;
			
			majorVersion=0;
			minorVersion=0;			 			

			platform=AssemblyPlatform.Invalid;
			organizationID=0;
		}

        /// <summary>
        /// Throws a <see cref="LicenseException"/>.
        /// </summary>
        /// <param name="exceptionType">The type of license exception to throw.</param>
        private static void ThrowLicenseException(LicenseExceptionType exceptionType) {
            throw new LicenseException((int)exceptionType);
        }

        /// <summary>
        /// Gets or sets the date that this license was last viewed/used by an application.
        /// </summary>
        internal DateTime Date {
            get { return date; }
            set {
                // Store date
                date=value;

                DateTime dtmBase=new DateTime(2002, 1, 1);
                byte[] result=new byte[12];

                DecryptLicenseKeyToBuffer(licenseKey, result);
                EncryptValue(result, buildDateMap, (uint)(date-dtmBase).Days);

                // Recompute checksum and encrypt into license key
                EncryptLicenseKey(result);				
			}
		}

        /// <summary>
        /// Gets the license count.
        /// </summary>
        internal byte LicenseCount {
            get { return licenseCount; }
        }

        /// <summary>
        /// Gets the licensee.
        /// </summary>
        internal string Licensee {
            get { return licensee; }
        }

        /// <summary>
        /// Gets the license key.
        /// </summary>
        internal string LicenseKey {
            get { return licenseKey; }
        }

        /// <summary>
        /// Gets the license type.
        /// </summary>
        internal AssemblyLicenseType LicenseType {
            get { return licenseType; }
        }

        /// <summary>
        /// Gets the  major version.
        /// </summary>
        internal byte MajorVersion {
            get { return majorVersion; }
        }

        /// <summary>
        /// Gets the  minor version.
        /// </summary>
        internal byte MinorVersion {
            get { return minorVersion; }
        }

        /// <summary>
        /// Gets or sets the organization ID.
        /// </summary>
        internal ushort OrganizationID {
            get { return organizationID; }
            set {
                // Store organization ID
                organizationID=value;

                byte[] result=new byte[12];

                DecryptLicenseKeyToBuffer(licenseKey, result);
                EncryptValue(result, organizationIDMap, organizationID);

                // Recompute checksum and encrypt into license key
                EncryptLicenseKey(result);
            }
        }
	
		/// <summary>
		/// Gets the platform.
		/// </summary>
		internal AssemblyPlatform Platform {
			get { return platform; }
		}

		/// <summary>
		/// Gets the  product codes.
		/// </summary>
        internal LicenseProductCodes ProductCodes {
			get { return productCodes; }
		}

        /// <summary>
        /// Gets or sets the usage allowed.
        /// </summary>
        internal LicenseUsageAllowed UsageAllowed {
            get { return usageAllowed; }
            set {
                // Store usage allowed
                usageAllowed=value;

                byte[] result=new byte[12];

                DecryptLicenseKeyToBuffer(licenseKey, result);
                EncryptValue(result, usageAllowedMap, (uint)usageAllowed);

                // Recompute checksum and encrypt into license key
                EncryptLicenseKey(result);
            }
        }

		/// <summary>
		/// Defines a product codes flags enumeration.
		/// </summary>
        [Flags]
        internal enum LicenseProductCodes {
			/// <summary>
			/// Specifies that no individual product codes had a valid license.
			/// </summary>
			None=0,

			/// <summary>
            /// Specifies that the Editor product had a valid license.
            /// </summary>
            Editor=1,

			/// <summary>
			/// Specifies that the Wpf product had a valid license.
			/// </summary>
            Wpf=2,

			/// <summary>
			/// Specifies that the Ultimate product had a valid license.
			/// </summary>
            Ultimate=4,

			/// <summary>
			/// Specifies that the WpfWizard product had a valid license.
			/// </summary>
            WpfWizard=8,

			/// <summary>
			/// Specifies that the Synergy product had a valid license.
			/// </summary>
            Synergy=16,

			/// <summary>
			/// Specifies that the SyntaxEdit product had a valid license.
			/// </summary>
			SyntaxEdit=32,

			/// <summary>
			/// Specifies that the WpfUltimateExpress product had a valid license.
			/// </summary>
            WpfUltimateExpress=64,

			/// <summary>
			/// Specifies that the FlowChart product had a valid license.
			/// </summary>
            FlowChart=128,

			/// <summary>
			/// All product codes have a valid license.
			/// </summary>
			All=Editor|Wpf|Ultimate|WpfWizard|Synergy|SyntaxEdit|WpfUltimateExpress|FlowChart
		}


        /// <summary>
        /// Determines the usage allowed by a license.
        /// </summary>
        internal enum LicenseUsageAllowed {
            /// <summary>
            /// Usage is not restricted.
            /// </summary>
            Unrestricted=0,

            /// <summary>
            /// Internal usage.
            /// </summary>
            Internal=1,

            /// <summary>
            /// Powered usage.
            /// </summary>
            Powered=2,

            /// <summary>
            /// Paying usage.
            /// </summary>
            Paying=3,
		}

        /// <summary>
        /// Exception type.
        /// </summary>
        internal enum LicenseExceptionType {
			/// <summary>
			/// Generic exception.
			/// </summary>
			ExceptionType=0,

			/// <summary>
            /// Corruption exception.
            /// </summary>
            Corruption=1,

			/// <summary>
            /// Missing license exception.
            /// </summary>
            MissingLicense=2,

			/// <summary>
            /// Invalid license exception.
            /// </summary>
            InvalidLicense=3,

			/// <summary>
            /// Licensee mismatch.
            /// </summary>
            LicenseeMismatch=4,

			/// <summary>
            /// Missing version.
            /// </summary>
            MissingVersion=5,

			/// <summary>
            /// Old version.
            /// </summary>
            OldVersion=6,

			/// <summary>
            /// Platform mismatch.
            /// </summary>
            PlatformMismatch=7,

			/// <summary>
			/// Days mismatch.
			/// </summary>
            DaysMismatch=8,

			/// <summary>
			/// Corrupted license exception.
			/// </summary>
			CorruptedLicense=20,

			/// <summary>
			/// Invalid license exception.
			/// </summary>
            InvalidLicense_1=21,

			/// <summary>
			/// Evaluation expired exception.
			/// </summary>
            EvaluationExpired=30,

			/// <summary>
			/// Evaluation timeout exception.
			/// </summary>
            EvaluationTimeout=40,

			/// <summary>
            /// Evaluation exception.
            /// </summary>
            EvaluationException=41,

			/// <summary>
			/// Organization mismatch.
			/// </summary>
            OrganizationMismatch=42,
        }

        [Serializable]
        [SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors", Justification = "Typical constructors are not used.")]
        [SuppressMessage("Microsoft.Design", "CA1064:ExceptionsShouldBePublic", Justification = "Exception is caught and handled internally.")]
        internal class LicenseException:ApplicationException {
            private readonly int m_exceptionType;

            /// <summary>
            /// Initializes a new instance of the <see cref="LicenseException"/> class.
            /// </summary>
            /// <param name="exceptionType">Type of the exception.</param>
            internal LicenseException(int exceptionType) {
                this.m_exceptionType=exceptionType;
            }

            /// <summary>
            /// Gets the type of the exception.
            /// </summary>
            /// <value>The type of the exception.</value>
            internal int ExceptionType {
                get { return m_exceptionType; }
            }
        }
    }
}
