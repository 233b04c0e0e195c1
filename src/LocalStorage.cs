/*
 * Saves and loads raw bytes under persistentDataPath. Load returns null when the file is missing
 * or reading fails.
 */
using System;
using System.IO;


public class LocalStorage {
	public static void Save (string fileName, byte[] data) {
		string filePath = UnityEngine.Application.persistentDataPath + "/" + fileName;
		
		try {
			File.WriteAllBytes(filePath, data);
			
			Logger.Log(fileName + " saved.");
		}
		catch (IOException e) {
			Logger.Log(fileName + " write failed: " + e);
		}
	}

	public static byte[] Load (string fileName) {
		string filePath = UnityEngine.Application.persistentDataPath + "/" + fileName;
		// Null stays the result unless the read succeeds.
		byte[] data = null;
		
		if (File.Exists(filePath)) {
			try {
				data = File.ReadAllBytes(filePath);
				Logger.Log(fileName + " loaded");
			}
			catch (IOException e) {
				Logger.Log("File read failed + (" + fileName + "): " + e);
			} catch (Exception e) {
				Logger.Log("File read failed (" + fileName + "): " + e);
			}
		}
		
		return data;
	}
}
