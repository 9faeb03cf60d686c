/*
 * Saves and loads objects as XML files, optionally encrypted through SecurityUtils, and keeps a
 * copy of the previous save at the path with "_backup" appended. Saving copies the current file to
 * the backup, then writes plain XML, reads it back, encrypts it if asked and rewrites the file. If
 * any later step fails, the backup is copied over the file. Loading reads the text, optionally
 * decrypts it and deserializes it. If the text is empty or unreadable, or XML parsing fails, and
 * fallback is on, it loads the backup instead. Errors are logged and passed to
 * FlurryController.LogEvent.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Xml.Serialization;

public class XMLSerializer_Backup
{
	public XMLSerializer_Backup()
	{

	}
	
	//Serializes an object.
	public static void SerializeObject<T>(T pObject, string filePath)
	{
		SerializeObject(pObject, filePath, false);
	}

	public static void SerializeObject<T>(T pObject, string filePath, bool useEncryption)
	{
		SerializeObject(pObject, filePath, useEncryption, true);
	}

	public static void SerializeObject<T>(T pObject, string filePath, bool useEncryption, bool saveBackup)
	{
		try
		{
			try
			{
				// The old backup is deleted first because File.Copy without overwrite throws when
				// the target exists. A failure here is only logged, and saving continues.
				string backupFilePath = filePath + "_backup";
				if (File.Exists(backupFilePath))
				{
					File.Delete(backupFilePath);
				}
				if (File.Exists(filePath))
				{
					File.Copy(filePath, backupFilePath);
				}
			}catch(Exception e)
			{
				UnityEngine.Debug.Log("Error at backuping file: " +  e.Message);
			}


			try
			{
				XmlSerializer xmlizer = new XmlSerializer(typeof(T));
				using (TextWriter writer = new StreamWriter(filePath))
				{
					xmlizer.Serialize(writer, pObject);
				}
			}catch(Exception e)
			{
				UnityEngine.Debug.Log("Error at serializing: " + e.Message);
				FlurryController.LogEvent("Error at serializing object", "message", e.Message);

				// Restoring and returning keeps the later steps from working on a half-written
				// file.
				ReplaceSaveFromBackupFile(filePath);
				return;
			}


			string xmlString = string.Empty;
			try
			{
				// The XML just written is read back as text so it can be encrypted and written
				// over the same path. Without encryption, the same text is written again with a
				// trailing newline.
				using (StreamReader SR = File.OpenText(filePath))
				{
					xmlString = SR.ReadToEnd();
				}
				if (useEncryption)
				{
					xmlString = SecurityUtils.Encrypt(xmlString);
				}
			}catch(Exception e)
			{
				UnityEngine.Debug.Log("Error at encrypting: " + e.Message);
				FlurryController.LogEvent("Error at reading file and encrypting", "message", e.Message);

				ReplaceSaveFromBackupFile(filePath);
				return;
			}

			try
			{
				using (StreamWriter SW = new StreamWriter(filePath))
				{
					SW.WriteLine(xmlString);
				}
			}catch(Exception e)
			{
				UnityEngine.Debug.Log("Error at writing encrypted file: " + e.Message);
				FlurryController.LogEvent("Error at writing encrypted file", "message", e.Message);

				ReplaceSaveFromBackupFile(filePath);
				return;
			}

		}
		catch (Exception e)
		{
			UnityEngine.Debug.Log("Error at serializing object from xml: " + e.Message);
			FlurryController.LogEvent("Error at SerializeObject", "message", e.Message);
		}


	}


	private static void ReplaceSaveFromBackupFile(string filePath)
	{
		string backupFilePath = filePath + "_backup";
		try
		{
			// Nothing is restored unless both files exist, so a failed first save with no backup
			// leaves the file as it is.
			if (!File.Exists(backupFilePath))
			{
				return;
			}
			if (File.Exists(filePath))
			{
				File.Copy(backupFilePath, filePath, true);
			}

		}catch(Exception e)
		{
			UnityEngine.Debug.Log("Error at replacing save from backup file: " + e);
			FlurryController.LogEvent("Error at replacing save from backup file", "message", e.Message);
		}
	}

	//Deserializes an xml file into an object
	public static T DeserializeObject<T>(string filePath)
	{
		return DeserializeObject<T>(filePath, false);
	}

	public static T DeserializeObject<T>(string filePath, bool useEncryption)
	{
		return DeserializeObject<T>(filePath, useEncryption, false);
	}

	public static T DeserializeObject<T>(string filePath, bool useEncryption, bool useBackUpIfFailed)
	{
		
		string xmlString = string.Empty;
		byte[] xmlDataBuffer = null;
		try
		{
			using (StreamReader streamReader = new StreamReader(filePath))
			{

				xmlString = streamReader.ReadToEnd();
				if (useEncryption)
				{
					xmlString = SecurityUtils.Decrypt(xmlString);
				}
				xmlDataBuffer = StringToUTF8ByteArray(xmlString);
			}
		}catch(Exception e)
		{
			UnityEngine.Debug.Log("Error at reading file: " + e.Message);
			FlurryController.LogEvent("Error at reading save file", "message", e.Message);
		}

		// A missing file, a read or decrypt error, or an empty file all leave the buffer null or
		// empty and end up here.
		if (xmlDataBuffer == null || xmlDataBuffer.Length==0)
		{
			if (useBackUpIfFailed)
			{
				string backupFilePath = filePath + "_backup";
				// Passing false stops the backup load from falling back again. The backup is then
				// copied over the main file whether or not it loaded, and a failed load returns
				// default(T).
				T restoreObject = DeserializeObject<T>(backupFilePath, useEncryption, false);

				ReplaceSaveFromBackupFile(filePath);
				FlurryController.LogEvent("Use Backup Save", "Data Type", typeof(T).ToString());

				return restoreObject;
			}
			else
			{
				return default(T);
			}

		}
		

		


		try{
			XmlSerializer xmlizer = new XmlSerializer(typeof(T));
			using (MemoryStream memStream = new MemoryStream(xmlDataBuffer))
			{
				T obj = (T)xmlizer.Deserialize(memStream);
				if (obj != null)
				{
					return obj;
				}
				else
				{
					UnityEngine.Debug.Log("Error at deserializing");
					return default(T);
				}
			}
		} catch (Exception e)
		{
			UnityEngine.Debug.Log("Error at deserializing object: " + e.Message);
			FlurryController.LogEvent("Error at Deserializing xml", "message", e.Message);

			// XmlSerializer reports malformed XML as InvalidOperationException, so only that
			// exception gets the backup fallback; any other exception is rethrown to the caller.
			if (e is InvalidOperationException)
			{
				if (useBackUpIfFailed)
				{
					string backupFilePath = filePath + "_backup";
					T restoreObject = DeserializeObject<T>(backupFilePath, useEncryption, false);

					ReplaceSaveFromBackupFile(filePath);
					FlurryController.LogEvent("Use Backup Save", "Data Type", typeof(T).ToString());

					return restoreObject;
				}
				else
				{
					return default(T);
				}
			}
			else
			{
				throw e;
			}
		}
	}

	/// <summary>
	/// Parses XML held in a string, with no decryption, backup or error handling.
	/// </summary>
	public static T DeserializeObject2<T>(string data)
	{
		MemoryStream memStream = new MemoryStream(StringToUTF8ByteArray(data));
		XmlSerializer xmlizer = new XmlSerializer(typeof(T));
		return (T)xmlizer.Deserialize(memStream);
	}

	private static string UTF8ByteArrayToString(byte[] characters)
	{
		UTF8Encoding encoding = new UTF8Encoding();
		string constructedString = encoding.GetString(characters);
		return (constructedString);
	}

	private static byte[] StringToUTF8ByteArray(string pXmlString)
	{
		UTF8Encoding encoding = new UTF8Encoding();
		byte[] byteArray = encoding.GetBytes(pXmlString);
		return byteArray;
	}
}
