/*
 * Checks the static Utility helpers: Windows-1252 text conversion, checksum framing with and
 * without an extra 0x01, and checksum validation. It also covers the EncryptData/DecryptData round
 * trip, array joining and base-36 conversion.
 */
using System;
using MWinUtilsLib;
using Xunit;

namespace Tests
{
    public class UtilityTests
    {
        [Fact]
        public void TextIsCodePage1252()
        {
            byte[] bytes = Utility.GetBytesFromString("Aé€");

            // In code page 1252 'é' is 0xE9 and '€' is 0x80. GetStringFromBytes then reads 2 bytes
            // starting at index 1.
            Assert.Equal(new byte[] { 0x41, 0xE9, 0x80 }, bytes);
            Assert.Equal("é€", Utility.GetStringFromBytes(bytes, 1, 2));
        }

        [Fact]
        public void CheckSumEOTFramesBytesAndStrings()
        {
            byte[] data = { 0x10, 0x20 };

            // Each expected checksum is 0x100 minus the low byte of the sum. 0x10 + 0x20 = 0x30
            // gives 0xD0, and "AB" sums to 0x83, giving 0x7D.
            Assert.Equal(0xD0, Utility.GetCheckSum(data, 2));
            Assert.Equal(new byte[] { 0x10, 0x20, 0xD0, 0x04 }, Utility.AddCheckSumEOT(data));
            // The true flag adds a 0x01 between the checksum and the closing 0x04.
            Assert.Equal(new byte[] { 0x10, 0x20, 0xD0, 0x01, 0x04 }, Utility.AddCheckSumEOT(data, true));
            Assert.Equal("AB\u007D\u0004", Utility.AddCheckSumEOT("AB"));
            Assert.Equal("AB\u007D\u0001\u0004", Utility.AddCheckSumEOT("AB", true));
            // "ZZK" sums to 0xFF, so its checksum 0x01 is escaped as 0x01 0x01.
            Assert.Equal("ZZK\u0001\u0001\u0001\u0004", Utility.AddCheckSumEOT("ZZK", true));
            // 0x10 + 0xEE + 0x01 = 0xFF, so the checksum 0x01 appears doubled, followed by the
            // flag's 0x01 and the 0x04.
            Assert.Equal(new byte[] { 0x10, 0xEE, 0x01, 0x01, 0x01, 0x01, 0x04 }, Utility.AddCheckSumEOT(new byte[] { 0x10, 0xEE, 0x01 }, true));
        }

        [Fact]
        public void ValidateCheckSumAcceptsFramedDataAndRejectsChanges()
        {
            int length;
            // The out length counts only the data bytes. Text framed without the flag still
            // validates with it.
            Assert.True(Utility.ValidateCheckSum(Utility.AddCheckSumEOT("Hello"), out length, true));
            Assert.Equal(5, length);
            Assert.True(Utility.ValidateCheckSum(Utility.AddCheckSumEOT("Hello", true), out length, true));
            Assert.Equal(5, length);
            Assert.True(Utility.ValidateCheckSum(Utility.AddCheckSumEOT("ZZK", true), out length, true));
            Assert.Equal(3, length);
            // A last data byte of 0x01 is no escape when the checksum is not 0x01.
            Assert.True(Utility.ValidateCheckSum(Utility.AddCheckSumEOT("AB\u0001", true), out length, true));
            Assert.Equal(3, length);

            byte[] changed = Utility.AddCheckSumEOT(new byte[] { 0x10, 0x20 }, true);
            changed[0] = 0x11;
            Assert.False(Utility.ValidateCheckSum(changed, true));

            // Without the flag, data followed by just its checksum is accepted, while 0xD1 is one
            // off and fails.
            Assert.True(Utility.ValidateCheckSum(new byte[] { 0x10, 0x20, 0xD0 }));
            Assert.False(Utility.ValidateCheckSum(new byte[] { 0x10, 0x20, 0xD1 }));
        }

        [Fact]
        public void EncryptDataRoundTrips()
        {
            string encrypted = (string)Utility.EncryptData("secret text", "key", true);
            Assert.NotEqual("secret text", encrypted);
            Assert.Equal("secret text", Utility.DecryptData(Convert.FromBase64String(encrypted), "key"));

            byte[] data = { 1, 2, 3, 4, 5 };
            // Only the first 3 of the 5 bytes are encrypted. false returns raw bytes, here 8 of
            // them, and not the base64 string that true gives.
            byte[] raw = (byte[])Utility.EncryptData(data, 3, "key", false);
            Assert.Equal(8, raw.Length);
            Assert.Equal(new byte[] { 1, 2, 3 }, Utility.DecryptData(raw, "key", true));

            Assert.Equal(string.Empty, Utility.EncryptData("", "key", true));
        }

        [Fact]
        public void AppendArrayJoinsArrays()
        {
            Assert.Equal(new byte[] { 1, 2, 3 }, Utility.AppendArray(new byte[] { 1 }, new byte[] { 2, 3, 4 }, 2));
            Assert.Equal(new byte[] { 2, 3 }, Utility.AppendArray(null, new byte[] { 2, 3, 4 }, 2));
        }

        [Fact]
        public void Base36RoundTripsAndReadsItsRules()
        {
            // 123456 = 2*46656 + 23*1296 + 9*36 + 12, and digits above 9 are lowercase letters, so
            // 23 is 'n' and 12 is 'c'.
            Assert.Equal("2n9c", Utility.ToBase36(123456));
            Assert.Equal(123456789L, Utility.FromBase36(Utility.ToBase36(123456789)));
            Assert.Equal(123456L, Utility.FromBase36("2N9C"));
            Assert.Equal(-35L, Utility.FromBase36("-z"));
            // Parsing accepts either case and a leading minus, but a character outside base 36
            // makes the result 0.
            Assert.Equal(0L, Utility.FromBase36("a_b"));
            Assert.Throws<ArgumentOutOfRangeException>(() => Utility.ToBase36(-1));
        }
    }
}
