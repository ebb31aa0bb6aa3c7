/*
 * Turns a text asset or a byte array into an XmlDocument, returning null for null input or
 * unparsable XML, and saves a document to a file path.
 */
using System;
using System.IO;
using System.Xml;
using UnityEngine;

[Serializable]
[ExecuteInEditMode]
public static class TGXmlReader
{
	public static XmlDocument loadXml(TextAsset xmlFile)
	{
		if( xmlFile == null )
			return null;

		return loadXml(xmlFile.bytes);
	}


	public static XmlDocument loadXml(byte[] buffer)
	{
		if( buffer == null )
			return null;

		using (Stream stream = new MemoryStream(buffer))
		{
			XmlReader xreader = XmlReader.Create(stream);
			XmlDocument xmlDoc = new XmlDocument();
			
			try
			{
				// Any load exception is swallowed, so callers see only null and get no error
				// detail.
				xmlDoc.Load(xreader);
			}
			catch
			{
				return null;
			}
			
			return xmlDoc;
		}
	}

	public static void writeXml(string filepath, XmlDocument xmlDoc)
	{
		using (StreamWriter sw = File.CreateText(filepath))
		{
			xmlDoc.Save(sw);
		}
	}
}
