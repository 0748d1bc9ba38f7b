/*
 * Verifies an RSA signature with SHA-256 against a public key given as a Base64 string.
 * VerifyRSADataWithSHA256 passes that string to GetPublicKey, which walks the decoded bytes,
 * checks fixed tag values and a fixed 15-byte header, and pulls out the modulus and exponent to
 * build an RSACryptoServiceProvider. Any unexpected tag makes GetPublicKey log a numbered message
 * when PMLogger.DEBUG is set and return null.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using System.IO;

namespace PM.Utils
{
	public class PMSecurityUtils
	{
		public static string GetPubKey()
		{
			return string.Empty;
		}
		
		/// <summary>
		/// Verifies the seciurity data with SHA256.
		/// </summary>
		/// <returns><c>true</c>, if RSA data with SH a256 was verifyed, <c>false</c> otherwise.</returns>
		/// <param name="data">Data.</param>
		/// <param name="signature">Signature.</param>
		/// <param name="pubKey">Pub key.</param>
		public static bool VerifyRSADataWithSHA256(byte[] data, byte[] signature, string pubKey) {
			// When GetPublicKey rejects the key it returns null, and the VerifyData call then
			// throws NullReferenceException.
			RSACryptoServiceProvider RSAalg = GetPublicKey(pubKey);
			bool verifyData = RSAalg.VerifyData(data, "SHA256", signature);
			return verifyData;
		}

		/// <summary>
		/// Compares element by element; arrays of different length differ, and two empty arrays
		/// compare equal.
		/// </summary>
		private static bool CompareBytearrays(byte[] a, byte[] b) {
			if (a.Length != b.Length) {
				return false;
			}
			int i = 0;
			foreach (byte c in a)
			{
				if (c != b[i])
				{
					return false;
				}
				i++;
			}
			return true;
		}

		private static RSACryptoServiceProvider GetPublicKey(string publicKeyString)
		{
			byte[] encodedPublicKey = new byte[] {48,13,6,9,42,134,72,134,247,13,1,1,1,5,0};
			byte[] seq = new byte[15];
			// Invalid Base64 throws FormatException here, before the try block is entered.
			byte[] x509key = Convert.FromBase64String(publicKeyString);
			int x509size = x509key.Length;
			
			MemoryStream mem = new MemoryStream(x509key);
			BinaryReader binr = new BinaryReader(mem);

			try
			{
				// Each two-byte tag is checked against two accepted values: one means a single
				// extra byte follows and is skipped, the other means two bytes follow and are
				// skipped; anything else returns null.
				ushort twobytes = binr.ReadUInt16();
				if (twobytes == 33072) {
					binr.ReadByte();
				} else {
					if (twobytes != 33328) {
						if (PMLogger.DEBUG) {
							PMLogger.Log("RSACryptoServiceProvider GetPublicKey 1");
						}
						return null;
					}
					binr.ReadInt16();
				}
				
				seq = binr.ReadBytes(15);
				
				if (!CompareBytearrays(seq, encodedPublicKey))
				{
					if (PMLogger.DEBUG) {
						PMLogger.Log("RSACryptoServiceProvider GetPublicKey 1.5");
					}
					return null;
				}
				
				twobytes = binr.ReadUInt16();
				if (twobytes == 33027) {
					binr.ReadByte();
				} else {
					if (twobytes != 33283) {
						if (PMLogger.DEBUG) {
							PMLogger.Log("RSACryptoServiceProvider GetPublicKey 2");
						}
						return null;
					}
					binr.ReadInt16();
				}
				
				byte lowbyte = binr.ReadByte();
				if (lowbyte != 0x00) {
					if (PMLogger.DEBUG) {
						PMLogger.Log("RSACryptoServiceProvider GetPublicKey 3");
					}
					return null;
				}

				twobytes = binr.ReadUInt16();
				if (twobytes == 33072) {
					binr.ReadByte();
				} else {
					if (twobytes != 33328) {
						if (PMLogger.DEBUG) {
							PMLogger.Log("RSACryptoServiceProvider GetPublicKey 4");
						}
						return null;
					}
					binr.ReadInt16();
				}
				
				twobytes = binr.ReadUInt16();
				byte byte1 = 0x00;
				byte byte2 = 0x00;
				if (twobytes == 33026) {
					byte2 = binr.ReadByte();
				} else {
					if (twobytes != 33282) {
						if (PMLogger.DEBUG) {
							PMLogger.Log("RSACryptoServiceProvider GetPublicKey 5");
						}
						return null;
					}
					byte1 = binr.ReadByte();
					byte2 = binr.ReadByte();
				}
				// The length bytes are laid out low byte first for BitConverter, so on a
				// little-endian machine byte1 1 and byte2 0 give modsize 256.
				byte[] modint = new byte[4] {
					byte2, byte1, 0x00, 0x00
				};
				int modsize = BitConverter.ToInt32(modint, 0);
				
				// The first modulus byte is peeked and the stream rewound; a leading zero is
				// consumed and subtracted from modsize, so the modulus starts at its first
				// significant byte.
				byte firstbyte = binr.ReadByte();
				binr.BaseStream.Seek(-1, SeekOrigin.Current);
				
				if (firstbyte == 0x00) {
					binr.ReadByte();
					modsize -= 1;
				}
				
				byte[] modulus = binr.ReadBytes(modsize);
	
				if (binr.ReadByte() != 0x02) {
					if (PMLogger.DEBUG) {
						PMLogger.Log("RSACryptoServiceProvider GetPublicKey 6");
					}
					return null;
				}
				// The exponent length is held in a single byte, so at most 255 exponent bytes are
				// read.
				int expbytes = binr.ReadByte();
				byte[] exponent = binr.ReadBytes(expbytes);

				RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
				RSAParameters RSAKeyInfo = new RSAParameters();
				RSAKeyInfo.Modulus = modulus;
				RSAKeyInfo.Exponent = exponent;
				RSA.ImportParameters(RSAKeyInfo);
				
				return RSA;
			} finally
			{
				// The reader is closed in finally, so this also runs on each early null return and
				// on read exceptions.
				binr.Close();
			}
		}		
	}
}
