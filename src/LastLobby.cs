/*
 * Remembers one lobby id, with the time it was saved, in an XML file in the temporary cache
 * folder. Save builds the XML in a shared StringBuilder, writes it out and empties the buffer.
 * Load returns uint.MaxValue, meaning no lobby, when the file is missing, empty, unreadable or
 * stale. Flush deletes the file.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

internal class LastLobby
{
	private static string _path = Application.temporaryCachePath + "/lastlobby.xml";
	/// <summary>
	/// Scratch buffer for WriteXml. Save empties it afterwards, even when writing fails.
	/// </summary>
	private static StringBuilder _contents = new StringBuilder();

	public static void Save(uint id)
	{
		try
		{
			WriteXml(id);
			
			using (StreamWriter outfile = File.CreateText(_path))
			{
				outfile.Write(_contents.ToString());
				outfile.Close();
			}
		}
		catch(Exception e)
		{
			Debug.LogWarning(e.Message);
			Debug.LogError(e.StackTrace);
		}
		
		_contents.Remove(0, _contents.Length);
	}
	
	public static void Flush()
	{
		try
		{
			File.Delete(_path);
		}
		catch (Exception e)
		{
			Debug.LogWarning(e.StackTrace);
			Debug.LogError(e.Message);
		}
	}
	
	public static uint Load()
	{
		try
		{
			return ReadXml(_path);
		}
		catch(FileNotFoundException e)
		{
			Debug.LogWarning(e.Message);
		}
		catch(Exception e)
		{
			// Any other error, such as malformed XML, also deletes the file, so the next Load does
			// not fail the same way.
			Debug.LogWarning(e.Message);
			Debug.LogError(e.StackTrace);
			File.Delete(_path);
		}
		
		return uint.MaxValue;
	}
	
	private static void WriteXml(uint id)
	{
		XmlWriterSettings settings = new XmlWriterSettings();
		settings.IndentChars = "\t";
		settings.Indent = true;
		settings.NewLineChars = "\n";
		settings.Encoding = System.Text.Encoding.UTF8;
		
		using(XmlWriter writer = XmlWriter.Create(_contents, settings))
		{
			writer.WriteStartDocument();
			
			writer.WriteStartElement("pf","root", "http://ns");
			
			writer.WriteStartElement("lastlobby");
			writer.WriteAttributeString(null, "id", null, id.ToString());
			// Written with the default ToString and read back with DateTime.TryParse, so both
			// sides use the current culture's format.
			writer.WriteAttributeString(null, "time", null, DateTime.Now.ToString());
			writer.WriteEndElement();
			
			writer.WriteEndElement();
			
			writer.WriteEndDocument();
			
			writer.Flush();
		}
	}
	
	private static uint ReadXml(string path)
	{
		uint ret = uint.MaxValue;
		
		using (StreamReader infile = File.OpenText(path))
		{
			string contents = infile.ReadToEnd();
			
			if(contents == null || contents.Length == 0)
			{
				return uint.MaxValue;
			}

			XmlReaderSettings settings = new XmlReaderSettings();
			settings.ProhibitDtd = true;
			settings.IgnoreWhitespace = true;
			settings.IgnoreComments = true;
			
			XmlReader reader = XmlReader.Create(new StringReader(contents), settings);
			
			try
			{
				_contents.Remove(0, _contents.Length);
				ret = Parse(reader);
			}
			finally
			{
				if(reader != null) reader.Dispose();
			}
			
			infile.Close();
		}
		
		return ret;
	}

	private static uint Parse(XmlReader reader)
	{
		string currentName = string.Empty;
		uint id = uint.MaxValue;
		
		// If several lastlobby elements exist, the last one wins. With none, uint.MaxValue is
		// returned.
		while(reader.Read())
		{
			switch(reader.NodeType)
			{
			case XmlNodeType.Element:
				currentName = reader.Name;

				if(currentName == "lastlobby")
				{
					id = ParseAttributes(reader);
				}
				
				break;
				
			case XmlNodeType.ProcessingInstruction:
			case XmlNodeType.Comment:
				break;
				
			case XmlNodeType.Text:
				break;
			}
		}
		
		return id;
	}
	
	private static uint ParseAttributes(XmlReader reader)
	{
		// An element with no attributes yields 0, not uint.MaxValue.
		if(reader.HasAttributes == false) return 0;
		
		uint id = uint.MaxValue;
		DateTime time = DateTime.MinValue;
		
		while(reader.MoveToNextAttribute())
		{
			switch(reader.Name)
			{
			case "id":
				// A failed parse leaves id at 0, since TryParse sets its out value to the default.
				if(uint.TryParse(reader.Value, out id))
				{
					Console.WriteLine("parse = " + id);
				}
				break;
				
			case "time":
				// A missing or unparsable time stays DateTime.MinValue, so the age check below
				// discards the id.
				DateTime.TryParse(reader.Value, out time);
				break;
			}
		}

		TimeSpan diff = DateTime.Now - time;
		// Ids ten minutes old or older are dropped. Saved 9 min ago gives 540 s and keeps the id;
		// 10 min gives 600 s and returns uint.MaxValue.
		if(diff.TotalSeconds >= 10.0 * 60.0)
		{
			id = uint.MaxValue;
		}
		
		return id;
	}
}
