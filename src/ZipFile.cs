using UnityEngine;
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Extracts a zip held in memory into a target folder, keeping every entry inside that folder.
/// </summary>
public class ZipFile {

	//extrait le fichier dans le chemin spécifié
	public static void UnZip(string filePath, byte[] data ){

		using (ZipInputStream s = new ZipInputStream(new MemoryStream(data)))
		{
			
			ZipEntry theEntry;
			//parcours des entrées de l'archive
			while ((theEntry = s.GetNextEntry()) != null)
			{
				//récupération du nom du dossier
				string directoryName = Path.GetDirectoryName(theEntry.Name);
				//récupération du nom du fichier
				string fileName = Path.GetFileName(theEntry.Name);
				//création du dossier
				if(directoryName.Length > 0)
				{
					//combien le chemin au nom du dossier
					string fullNewDirectoryPath = Path.Combine(filePath, directoryName);
					//le dossier doit rester dans le chemin spécifié
					if(!IsInsideFolder(filePath, fullNewDirectoryPath))
					{
						// Entries whose folder resolves outside filePath are dropped whole, file
						// included.
						continue;
					}
					//creation du dossier
					Directory.CreateDirectory(fullNewDirectoryPath);
				}

				//creation de fichier
				if(fileName != string.Empty) {
					//combiner le chemin au nom de fichier (avec le nom du dossier incorporé)
					string fulleNewFilePath = Path.Combine(filePath, theEntry.Name);
					//le fichier doit rester dans le chemin spécifié
					if(!IsInsideFolder(filePath, fulleNewFilePath))
					{
						continue;
					}
					
					//création de fichier
					using (FileStream streamWriter = File.Create(fulleNewFilePath))
					{
						//limite de lecture de 2048 octets
						int size = 2048;
						byte[] buffer = new byte[size];
						// Reads the current entry until Read returns 0, which marks its end.
						while(true)
						{
							//lecture du flux dans le file system en utilisant le buffer
							size = s.Read(buffer, 0, buffer.Length);

							if(size > 0)
							{
								streamWriter.Write(buffer, 0, size);
							}else{

								break;
							}
						}
					}
				}
			}
		}
	}

	//vérifie que le chemin reste dans le dossier de base
	private static bool IsInsideFolder(string baseFolder, string path){
		string separator = Path.DirectorySeparatorChar.ToString();
		string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
		if(!root.EndsWith(separator)) {
			root += separator;
		}
		string full = Path.GetFullPath(path);
		if(!full.EndsWith(separator)) {
			full += separator;
		}
		// Ordinal comparison is case-sensitive, even on file systems that are not.
		return full.StartsWith(root, StringComparison.Ordinal);
	}
}
