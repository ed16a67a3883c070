/*
 * Turns a byte array into an encrypted stream record and back, using DES in ECB mode with ANSI
 * X9.23 padding and a new key for each Encrypt call. The record is an int32 ciphertext length, the
 * ciphertext, a double SHA-1 hash of the ciphertext, and the 8-byte key scrambled with a mask
 * drawn from the first and last hash bytes. Decrypt checks the hash before it unscrambles the key
 * and decrypts. Both methods wrap failures in ZenneRexDataException.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace ZenneRex.DataManager
{
	public class CryptoProcessor : IDisposable
	{
		public CryptoProcessor()
		{
			_cryptoProvider = new DESCryptoServiceProvider();
			_cryptoProvider.Mode = CipherMode.ECB;
			_cryptoProvider.Padding = PaddingMode.ANSIX923;
			// The DES key is 64 bits, or 8 bytes, and the SHA-1 hash is 160 bits, or 20 bytes.
			// These sizes set the field widths of the record.
			_keyLength = _cryptoProvider.KeySize / 8;
			_signProvider = new SHA1CryptoServiceProvider();
			_hashLength = _signProvider.HashSize / 8;
		}

		public void Encrypt(byte[] inputData, Stream outputStream)
		{
			try
			{
				// Disposing the BinaryWriter also closes outputStream, so the caller cannot write
				// after this record.
				using(BinaryWriter writer = new BinaryWriter(outputStream))
				{
					// The new key stays in the provider; it is used by the encryptor and read
					// again by _encryptKey.
					_cryptoProvider.GenerateKey();
					using(ICryptoTransform transform = _cryptoProvider.CreateEncryptor())
					{
						byte[] cryptoData = transform.TransformFinalBlock(inputData, 0, inputData.Length);
						// The length is written as a 4-byte little-endian prefix, which Decrypt
						// reads back with ReadInt32.
						writer.Write(cryptoData.Length);
						writer.Write(cryptoData);
						// sign
						byte[] hashData = _sign(cryptoData);
						writer.Write(hashData, 0, _hashLength);
						// hide key in file
						writer.Write(_encryptKey(hashData[0] ^ hashData[_hashLength - 1]), 0, _keyLength);
					}
				}
			}
			catch(Exception E)
			{
				throw new ZenneRexDataException("Fail to encrypt data", E);
			}
		}

		public byte[] Decrypt(Stream inputStream)
		{
			try
			{
				byte[] outputData = null;
				using(BinaryReader reader = new BinaryReader(inputStream))
				{
					// A truncated stream leaves the arrays below short. The comparison or the key
					// XOR then fails, and the error is wrapped as a decrypt failure.
					int length = reader.ReadInt32();
					byte[] cryptoData = reader.ReadBytes(length);
					byte[] dbHash = reader.ReadBytes(_hashLength);
					// check signature
					byte[] hashData = _sign(cryptoData);
					for(int i = 0; i < _hashLength; i++)
					{
						if(dbHash[i] != hashData[i])
						{
							throw new ZenneRexDataException("Bad Signature, file is modified illegally");
						}
					}
					// get key, and decrypt
					byte[] key = reader.ReadBytes(_keyLength);
					// The stored hash has just matched the recomputed one, so the mask equals the
					// one used when the record was written.
					_decryptKey(dbHash[0] ^ dbHash[_hashLength - 1], key);
					_cryptoProvider.Key = key;
					using(ICryptoTransform transform = _cryptoProvider.CreateDecryptor())
					{
						outputData = transform.TransformFinalBlock(cryptoData, 0, length);
					}
				}
				return outputData;
			}
			catch(Exception e)
			{
				// The signature error is passed on unwrapped; every other exception is wrapped.
				if(e is ZenneRexDataException)
				{
					throw e;
				}
				throw new ZenneRexDataException("Fail to decrypt data", e);
			}
		}

		protected bool _disposed;
		public virtual void Dispose()
		{
			_dispose(true);
			GC.SuppressFinalize(this);
		}
		~CryptoProcessor()
		{
			_dispose(false);
		}
		/// <summary>
		/// Called by both Dispose and the finalizer. Afterwards the providers are null, so Encrypt
		/// and Decrypt fail with a wrapped exception.
		/// </summary>
		protected virtual void _dispose(bool disposing)
		{
			if(!_disposed)
			{
				if(_cryptoProvider != null)
				{
					_cryptoProvider.Clear();
					_cryptoProvider = null;
				}
				if(_signProvider != null)
				{
					_signProvider.Clear();
					_signProvider = null;
				}
			}
			_disposed = true;
		}

		/// <summary>
		/// The XOR of two bytes is 0 to 255. Values above 6 are reduced mod 7, and 1 is added, so
		/// the offset is 1 to 7 and a byte is never XORed with itself. For example, 200 becomes 4
		/// and then offset 5, so newKey[0] ^= newKey[5]. Later steps use bytes the same pass has
		/// already changed.
		/// </summary>
		private byte[] _encryptKey(int mask)
		{
			if(mask > _keyLength - 2)
			{
				mask %= (_keyLength - 1);
			}
			mask += 1;
			byte[] newKey = new byte[_keyLength];
			for(int i = 0; i < _keyLength; i++)
			{
				newKey[i] = _cryptoProvider.Key[i];
			}
			for(int i = 0; i < _keyLength; i++)
			{
				newKey[i] ^= newKey[(i + mask) % _keyLength];
			}
			return newKey;
		}

		/// <summary>
		/// Works in place and undoes _encryptKey by replaying the same XORs in reverse order. At
		/// each step the partner byte holds the value it had during the forward pass, so the XOR
		/// cancels.
		/// </summary>
		private void _decryptKey(int mask, byte[] data)
		{
			if(mask > _keyLength - 2)
			{
				mask %= (_keyLength - 1);
			}
			mask += 1;
			for(int i = _keyLength - 1; i > -1; --i)
			{
				data[i] ^= data[(i + mask) % _keyLength];
			}
		}

		/// <summary>
		/// Hashes the data with SHA-1 and then hashes that digest again, giving 20 bytes.
		/// </summary>
		private byte[] _sign(byte[] data)
		{
			byte[] hashData = _signProvider.ComputeHash(data);
			return _signProvider.ComputeHash(hashData);
		}

		private DESCryptoServiceProvider _cryptoProvider;
		private int _keyLength;
		private SHA1CryptoServiceProvider _signProvider;
		private int _hashLength;
	}
}
