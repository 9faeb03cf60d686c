/*
 * Saves and loads game objects as XML files. SerializeObject runs only for the hosting player's
 * shop. It copies the current file to a "_backup" sibling and serializes the object to an XML
 * string, which it may encrypt. It then wraps that string in a VersionedSave through
 * ServerSyncController, writes the wrapper over the file and requests an upload. A failure at the
 * XML step or the file-writing step copies the backup back over the file. DeserializeObject reads
 * a file, may decrypt it, and deserializes it, returning the type's default instead of throwing on
 * failure. The shorter overloads pass false for the flags they omit.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;

public class GameSerializer
{
	
    //快速存檔和讀檔
    public static void SerializeObject<T>(T pObject, string filePath)
    {
        SerializeObject(pObject, filePath, false);
    }
	
	public static void SerializeObject<T>(T pObject, string filePath, bool useEncryption)
	{
		//only shop owner need save
		if(!GameData.IsCurrentPlayerShop()) {
			Debug.LogWarning("Not hosting player, ignore serialization");
			return;
		};
		Debug.Log("Serializing :" + filePath);
		try
		{
			//make backup
			try
			{
				// The backup is refreshed on every save attempt, so it holds the file as it was
				// just before this call. A failure here is only logged, and the save continues.
				string backupPath = filePath + "_backup";
				if (File.Exists(backupPath))
					File.Delete(backupPath);
				
				if (File.Exists(filePath))
					File.Copy(filePath,backupPath);
				
			}
			catch(Exception pError)
			{
				Debug.LogWarning("Error at backuping file: "+pError.Message);
			}
			
			//serialize to XML
			string xmlStr = string.Empty;
			try
			{
				XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
				// Mapping the empty prefix to the empty namespace keeps XmlSerializer from adding
				// its default xsi and xsd declarations. OmitXmlDeclaration drops the <?xml ...?>
				// header, so the string holds only the object's element.
				ns.Add("", "");
				XmlSerializer xmlizer = new XmlSerializer(typeof(T));
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.OmitXmlDeclaration = true;
				using(StringWriter sw = new StringWriter())
				{
					using(XmlWriter writer = XmlWriter.Create(sw, settings))
					{
						xmlizer.Serialize(writer, pObject,ns);
					}
					// The string is read after the inner using has disposed the XmlWriter, which
					// flushes its buffered output into the StringWriter.
					xmlStr = sw.ToString();
				}

			}
			catch(Exception pError)
			{
				
				Debug.LogWarning("Error at serializing: "+pError.Message);
				FlurryController.LogEvent("Error at serializing object", "message", pError.Message );
				
				ReplaceSaveFromBackupFile(filePath);
				
				return;
				
			}
			
			//encypt when necessary
			try
			{
				
				if(useEncryption)
				{
					xmlStr = SecurityUtils.Encrypt(xmlStr);
				}
				
				// If the string is null or empty after the optional encryption, the save stops
				// here and the file on disk is left as it was.
				if(xmlStr == null || xmlStr == string.Empty)
				{
					
					Debug.LogWarning("Wrong output at encrypting: " + filePath);
					FlurryController.LogEvent("Wrong output at encrypting", "file", filePath );
					
					return;
				}
					
			}
			catch(Exception pError)
			{
				Debug.LogWarning("Error at encrypting: "+pError.Message);
				FlurryController.LogEvent("Error at encrypting", "message", pError.Message );
				
				return;
			}
			
			
			
			//update save data object
			string assetPath = filePath;
			// Stripping the document root turns an absolute path into a relative key. For example,
			// root "/docs/" and path "/docs/shop.xml" give "shop.xml". That key is used for both
			// versioning and upload.
			if(CrossPlatformManager.DocumentRoot() != string.Empty)
			{
				assetPath = filePath.Replace(CrossPlatformManager.DocumentRoot(),string.Empty);
			}	
			
			VersionedSave saveData = ServerSyncController.UpdateVersionedSaveWithNewData(assetPath,xmlStr);
			
			// A null VersionedSave stops the save before the file is opened, so the file stays
			// unchanged.
			if(saveData == null)
			{
				Debug.LogWarning("Error at updating save version: " + assetPath);
				FlurryController.LogEvent("Error at updating save version:", "file", filePath );
				
				return;
			}
			
			
			//serialize to file
			try
			{
				XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
				ns.Add("", "");
				XmlSerializer xmlizer = new XmlSerializer(typeof(VersionedSave));
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.OmitXmlDeclaration = true;
				// StreamWriter truncates the existing file when it opens it, so a Serialize
				// failure can leave a partial file. That is why the catch below restores the
				// backup.
				using (StreamWriter file = new StreamWriter(filePath))
				{
					using(XmlWriter writer = XmlWriter.Create(file, settings))
					{
						xmlizer.Serialize(writer, saveData,ns);
					}
				}
			}
			catch(Exception pError)
			{
				Debug.LogWarning("Error at serializing versioned save: "+pError.Message);
				FlurryController.LogEvent("Error at serializing versioned save", "message", pError.Message );
				
				ReplaceSaveFromBackupFile(filePath);
				
				return;
			}
			
			// An upload is requested only after the versioned wrapper has been written without
			// error.
			ServerSyncController.UploadSaveData(assetPath);
		}
		catch(Exception pError)
		{
			Debug.LogWarning("Error at serializing object from xml: "+pError.Message);
			FlurryController.LogEvent("Error at SerializeObject", "message", pError.Message );
			return;
		}
	}
	
	private static void ReplaceSaveFromBackupFile(string filePath)
	{
		string backupPath = filePath + "_backup";
		
		try
		{
			// Restoring needs both files to exist. With no backup, as on a first save, the method
			// returns quietly. Copy's true argument allows it to overwrite the save file.
			if(!File.Exists(backupPath) || !File.Exists(filePath))
				return;
			
			FlurryController.LogEvent("Replace Save From Backup", "path", filePath );
			File.Copy(backupPath,filePath,true);
		}
		catch(Exception pError)
		{
			Debug.Log("Error at replacing save from backup file: " + pError);
			FlurryController.LogEvent("Error at replacing save from backup file", "message", pError.Message );
		}
	}
	
    
    public static T DeserializeObject<T>(string filePath)
    {
        return DeserializeObject<T>(filePath, false);
    }

    public static T DeserializeObject<T>(string filePath, bool useEncryption)
    {
        return DeserializeObject<T>(filePath, useEncryption, false);
    }
	
	
	/// <summary>
	/// Reading and decrypting share one try. If either throws, byteData stays null and the method
	/// returns default(T) below, for example null for a class type.
	/// </summary>
	public static T DeserializeObject<T>(string filePath, bool useEncryption, bool useBackUpIfFailed)
	{
		string xmlStr = string.Empty;
		byte[] byteData = null;
		
		try
		{
			using(StreamReader file = new StreamReader(filePath))
			{
				xmlStr = file.ReadToEnd();
				
				if(useEncryption)
				{
						xmlStr = SecurityUtils.Decrypt(xmlStr);
				}		
				// The text is re-encoded to UTF-8 bytes so the XmlReader can parse it from a
				// MemoryStream. An empty file yields zero bytes, which leads to default(T).
				byteData = StringToUTF8ByteArray(xmlStr);
			}
		}
		catch(Exception pError)
		{
			Debug.Log("Error at reading file: "+pError.Message);
			FlurryController.LogEvent("Error at reading save file", "message", pError.Message );
		}
		
		if(byteData == null || byteData.Length == 0)
		{
			return default(T);
		}
		
		try
		{
   			XmlSerializer xmlizer = new XmlSerializer(typeof(T));
			using(MemoryStream memStream = new MemoryStream(byteData))
			{
				XmlReaderSettings readerSettings = new XmlReaderSettings();
				// A null XmlResolver stops the reader from resolving external resources, such as
				// DTDs, that the document refers to.
				readerSettings.XmlResolver = null;
				
				T result = (T) xmlizer.Deserialize(XmlReader.Create(memStream, readerSettings));
				if(result != null)
				{
 					return result;
				}
				else
				{
					Debug.Log("Error at deserializing");
 					return default(T);
				}
			}
		}
		catch(Exception pError)
		{
			Debug.Log("Error at deserializing object: " + filePath +": "+pError.Message);
			FlurryController.LogEvent("Error at Deserializing xml", "message", pError.Message );
			
			return default(T);
			
		}
		
	}
	
	/// <summary>
	/// Parses XML that is already held in a string rather than a file. It has no try, so parse
	/// errors reach the caller.
	/// </summary>
	public static T DeserializeObject2<T>(string data)
	{
		MemoryStream memStream = new MemoryStream(StringToUTF8ByteArray(data));
		XmlSerializer xmlizer = new XmlSerializer(typeof(T));
		XmlReaderSettings readerSettings = new XmlReaderSettings();
		readerSettings.XmlResolver = null;
		return (T)xmlizer.Deserialize(XmlReader.Create(memStream, readerSettings));
	}
	
    
	/// <summary>
	/// Decodes UTF-8 bytes to a string, the reverse of StringToUTF8ByteArray.
	/// </summary>
	private static string UTF8ByteArrayToString(byte[] characters) { 
		UTF8Encoding encoding = new UTF8Encoding(); 
		string constructedString = encoding.GetString(characters); 
		return (constructedString); 
	}
   
	/// <summary>
	/// GetBytes throws on a null string. Inside DeserializeObject, that exception lands in the read
	/// catch.
	/// </summary>
	private static byte[] StringToUTF8ByteArray(String pXmlString) { 
		UTF8Encoding encoding = new UTF8Encoding(); 
		Byte[] byteArray = encoding.GetBytes(pXmlString); 
		return byteArray; 
	}
    
}
