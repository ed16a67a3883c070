/*
 * Compresses a directory tree into a zip file with SharpZipLib's FastZip, and extracts a zip into
 * a directory by streaming its entries. Both methods throw ZenneRexDataNotFoundException when the
 * input is missing and create the destination directory when needed. Compression wraps library
 * failures in ZenneRexDataException; extraction lets I/O exceptions propagate.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace ZenneRex.DataManager
{
	public static class CompressionUtil
	{
		public static void Compress(string inputDirectory, string outputFile)
		{
			if(!Directory.Exists(inputDirectory))
			{
				throw new ZenneRexDataNotFoundException(inputDirectory + " is not found");
			}

			string parentDirectory = Path.GetDirectoryName(outputFile);
			if(!Directory.Exists(parentDirectory))
			{
				Directory.CreateDirectory(parentDirectory);
			}

			try
			{
				FastZip zip = new FastZip();
				// Passing true recurses into subdirectories; the null file filter includes every
				// file.
				zip.CreateZip(outputFile, inputDirectory, true, null);
			}
			catch(Exception e)
			{
				throw new ZenneRexDataException("Fail to compress " + inputDirectory + " to " + outputFile, e);
			}
		}

		public static void Decompress(string inputFile, string outputDirectory)
		{
			if(!File.Exists(inputFile))
			{
				throw new ZenneRexDataNotFoundException(inputFile + " is not found");
			}
			if(!Directory.Exists(outputDirectory))
			{
				Directory.CreateDirectory(outputDirectory);
			}

			byte[] buf = new byte[4096];
			using(FileStream reader = File.OpenRead(inputFile))
			{
				using(ZipInputStream zipReader = new ZipInputStream(reader))
				{
					ZipEntry zipEntry;
					// The root is normalized to exactly one trailing separator so that the prefix
					// test cannot match a sibling such as "out2" against "out".
					string rootDirectory = Path.GetFullPath(outputDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
					while((zipEntry = zipReader.GetNextEntry()) != null)
					{
						// An entry whose directory resolves outside the root, for example
						// "../x/a.txt", is skipped without being written.
						string localDirectory = Path.GetFullPath(Path.Combine(outputDirectory, Path.GetDirectoryName(zipEntry.Name)));
						if(!(localDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar).StartsWith(rootDirectory, StringComparison.Ordinal))
						{
							continue;
						}
						string fileName = Path.GetFileName(zipEntry.Name);
						string localFile = Path.Combine(localDirectory, fileName);
						if(!string.IsNullOrEmpty(localDirectory))
						{
							Directory.CreateDirectory(localDirectory);
						}

						// A directory entry has an empty file name and only creates its folder.
						// File.Create overwrites an existing file.
						if(!string.IsNullOrEmpty(fileName))
						{
							using(FileStream writer = File.Create(localFile))
							{
								int length = 0;
								// Read returns only the current entry's bytes until that entry
								// ends; they are copied through the 4 KB buffer.
								while((length = zipReader.Read(buf, 0, buf.Length)) > 0)
								{
									writer.Write(buf, 0, length);
								}
							}
						}
					}
				}
			}
		}
	}
}
