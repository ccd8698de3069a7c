/*
 * Writes the public half of an RSA key as a PEM "PUBLIC KEY" block. DER puts each part's length in
 * front of its content, so the structure is built inside out. Each nested part is written to its
 * own MemoryStream, and only when that stream is complete is its length known. EncodeLength then
 * writes that length into the enclosing writer, followed by the content. The finished bytes are
 * Base64-encoded and wrapped at 64 characters between the BEGIN and END lines.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Solvera.Licensing.Client.Cryptography
{
    // https://tools.ietf.org/html/rfc3447#appendix-A.1.1
    // https://msdn.microsoft.com/en-us/library/windows/desktop/bb540806(v=vs.85).aspx

    internal static class PemRsaKeyExporter
    {
        /// <summary>
        /// Overload that gathers the PEM text in a StringBuilder and returns it as a string instead
        /// of writing to a caller's writer.
        /// </summary>
        public static string ExportPublicKey(RSACryptoServiceProvider csp)
        {
            var outputStream = new StringBuilder();
            using (var stringWriter = new StringWriter(outputStream))
            {
                ExportPublicKey(csp, stringWriter);
            }

            return outputStream.ToString();
        }

        public static void ExportPublicKey(RSACryptoServiceProvider csp, TextWriter outputStream)
        {
            // Passing false exports only the modulus and exponent, so no private key part reaches
            // the output.
            var parameters = csp.ExportParameters(false);
            using (var stream = new MemoryStream())
            {
                var writer = new BinaryWriter(stream);
                writer.Write((byte)0x30); // SEQUENCE

                using (var innerStream = new MemoryStream())
                {
                    var innerWriter = new BinaryWriter(innerStream);
                    innerWriter.Write((byte)0x30); // SEQUENCE

                    // 13 is the fixed size of the algorithm identifier body: a tag byte, a length
                    // byte and 9 content bytes for the OID, then a tag byte and a length byte for
                    // NULL.
                    EncodeLength(innerWriter, 13);

                    innerWriter.Write((byte)0x06); // OBJECT IDENTIFIER

                    var rsaEncryptionOid = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x01, 0x01 };
                    EncodeLength(innerWriter, rsaEncryptionOid.Length);
                    innerWriter.Write(rsaEncryptionOid);
                    innerWriter.Write((byte)0x05); // NULL
                    EncodeLength(innerWriter, 0);
                    innerWriter.Write((byte)0x03); // BIT STRING

                    using (var bitStringStream = new MemoryStream())
                    {
                        var bitStringWriter = new BinaryWriter(bitStringStream);
                        bitStringWriter.Write((byte)0x00); // # of unused bits
                        bitStringWriter.Write((byte)0x30); // SEQUENCE
                        using (var paramsStream = new MemoryStream())
                        {
                            var paramsWriter = new BinaryWriter(paramsStream);
                            EncodeIntegerBigEndian(paramsWriter, parameters.Modulus); // Modulus
                            EncodeIntegerBigEndian(paramsWriter, parameters.Exponent); // Exponent

                            var paramsLength = (int)paramsStream.Length;
                            EncodeLength(bitStringWriter, paramsLength);
                            // GetBuffer returns the stream's internal array, which can be longer
                            // than what was written, so the byte count is always taken from
                            // Length.
                            bitStringWriter.Write(paramsStream.GetBuffer(), 0, paramsLength);
                        }

                        var bitStringLength = (int)bitStringStream.Length;
                        EncodeLength(innerWriter, bitStringLength);
                        innerWriter.Write(bitStringStream.GetBuffer(), 0, bitStringLength);
                    }

                    var length = (int)innerStream.Length;
                    EncodeLength(writer, length);
                    writer.Write(innerStream.GetBuffer(), 0, length);
                }

                var base64 = Convert.ToBase64String(stream.GetBuffer(), 0, (int)stream.Length).ToCharArray();
          
                outputStream.WriteLine("-----BEGIN PUBLIC KEY-----");
                // For a 256-byte modulus with its high bit set and a 3-byte exponent, the DER
                // output is 294 bytes. That gives 392 Base64 characters, written as six lines of
                // 64 and a last line of 8.
                for (var i = 0; i < base64.Length; i += 64)
                {
                    outputStream.WriteLine(base64, i, Math.Min(64, base64.Length - i));
                }

                outputStream.WriteLine("-----END PUBLIC KEY-----");
            }
        }

        /// <summary>
        /// Below 128 the length is one byte, and 0 yields 0x00 as used for NULL. Otherwise the loop
        /// counts how many bytes the value needs, writes that count with the high bit set, then
        /// writes the bytes most significant first. For example, 290 needs 2 bytes and is written
        /// as 0x82 0x01 0x22.
        /// </summary>
        private static void EncodeLength(BinaryWriter stream, int length)
        {
            if (length < 0) throw new ArgumentOutOfRangeException(nameof(length), "Length must be non-negative");
            if (length < 0x80)
            {
                // Short form
                stream.Write((byte)length);
            }
            else
            {
                // Long form
                var temp = length;
                var bytesRequired = 0;
                while (temp > 0)
                {
                    temp >>= 8;
                    bytesRequired++;
                }

                stream.Write((byte)(bytesRequired | 0x80));
                for (var i = bytesRequired - 1; i >= 0; i--)
                {
                    stream.Write((byte)(length >> 8 * i & 0xff));
                }
            }
        }

        private static void EncodeIntegerBigEndian(BinaryWriter stream, byte[] value, bool forceUnsigned = true)
        {
            stream.Write((byte)0x02); // INTEGER
            // Leading zero bytes are skipped so the integer takes the fewest bytes. An empty or
            // all-zero value is written as the single byte 0 with length 1.
            var prefixZeros = 0;
            for (var i = 0; i < value.Length; i++)
            {
                if (value[i] != 0) break;
                prefixZeros++;
            }
            if (value.Length - prefixZeros == 0)
            {
                EncodeLength(stream, 1);
                stream.Write((byte)0);
            }
            else
            {
                // If the first kept byte has its high bit set, a 0x00 is put in front so the value
                // reads as positive. A 256-byte modulus starting with 0xC5 is therefore written
                // with length 257.
                if (forceUnsigned && value[prefixZeros] > 0x7f)
                {
                    // Add a prefix zero to force unsigned if the MSB is 1
                    EncodeLength(stream, value.Length - prefixZeros + 1);
                    stream.Write((byte)0);
                }
                else
                {
                    EncodeLength(stream, value.Length - prefixZeros);
                }
                for (var i = prefixZeros; i < value.Length; i++)
                {
                    stream.Write(value[i]);
                }
            }
        }
    }
}
