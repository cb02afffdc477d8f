/*
 * Keeps a list of pictures keyed by number, each with a file name, revision and the time it was
 * added, and stores it as XML in the temporary cache folder. AddPicture changes only the in-memory
 * list. Save writes the whole list, Load replaces the list from the file, and Flush deletes the
 * file and clears the list. The XML is built in a shared StringBuilder, which Save empties
 * afterwards.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

internal class Versioning
{
    public class Picture
    {
        public string revision;
        public string filename;
        public long number;
        public DateTime date;

        public override bool Equals(object o)
        {
            if (o is Picture)
            {
                Picture p = o as Picture;
                // Dates are compared as strings, so a date read back from XML, which kept only its
                // string form, still equals the one in memory.
                return this.number == p.number && this.revision == p.revision && this.filename == p.filename && this.date.ToString() == p.date.ToString();
            }

            return base.Equals(o);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        /// <summary>
        /// Both operators call lhs.Equals, so the left operand must not be null. A right side that
        /// is not a Picture goes to base.Equals.
        /// </summary>
        public static bool operator ==(Picture lhs, Picture rhs)
        {
            return lhs.Equals(rhs);
        }
        public static bool operator !=(Picture lhs, Picture rhs)
        {
            return !lhs.Equals(rhs);
        }
    }

	private static string _path = Application.temporaryCachePath + "/versions.xml";
	private static StringBuilder _contents = new StringBuilder();
	/// <summary>
	/// Keeps entries in ascending number order, which is the order WriteXml writes. There is one
	/// entry per number.
	/// </summary>
	private static SortedList<long, Picture> _dictionary = new SortedList<long, Picture>();

	public static void Save()
	{
		try
		{
			WriteXml();
			
			using (StreamWriter outfile = File.CreateText(_path))
			{
				outfile.Write(_contents.ToString());
				outfile.Close();
			}
		}
		catch(Exception e)
		{
			Logger.LogWarning(e.Message);
			Logger.LogError(e.StackTrace);
		}
		
		_contents.Remove(0, _contents.Length);
	}
	
	public static void Flush()
	{
		try
		{
			File.Delete(_path);
			// Goes through the property, which returns the same list. If the delete throws, the
			// list is not cleared.
			dictionary.Clear();
		}
		catch (Exception e)
		{
			Logger.LogWarning(e.StackTrace);
			Logger.LogError(e.Message);
		}
	}
	
	/// <summary>
	/// Returns false only when the file exists but is empty, and the list is then empty. A missing
	/// or unparsable file leaves the previous in-memory list as it was, and an unparsable one is
	/// also deleted.
	/// </summary>
	public static bool Load()
	{
		try
		{
			_dictionary = ReadXml(_path);
		}
		catch(FileNotFoundException e)
		{
			Logger.LogWarning(e.Message);
		}
		catch(Exception e)
		{
			Logger.LogWarning(e.Message);
			Logger.LogError(e.StackTrace);
			File.Delete(_path);
		}
		
		if (_dictionary != null) return true;
		// An empty file leaves an empty list, so later adds, saves and flushes still work.
		_dictionary = new SortedList<long, Picture>();
		return false;
	}
	
	public static void AddPicture(Picture pic)
	{
		// Overwrites any date the caller set.
		pic.date = DateTime.Now;
		// An existing entry with the same number is replaced, not duplicated.
		_dictionary[pic.number] = pic;
	}
	
	/// <summary>
	/// Round-trip check. It adds numbers 0 to 4, saves, reads the file back and compares the count
	/// and each entry with ==, printing "error!" on any mismatch.
	/// </summary>
	public void Test()
	{
		for(int i = 0; i < 5; i++)
		{
			AddPicture(new Picture(){
				number = i,
				filename = i + ".png",
				revision = i.ToString()
			});
		}
		
		Save();
		
		SortedList<long, Picture> sl = ReadXml(_path);
		if(sl.Count != _dictionary.Count)
		{
			Console.WriteLine("error!");
		}
			
		foreach(var item in sl)
		{
			// Throws KeyNotFoundException if the file holds a number the list lacks.
			Picture pic = _dictionary[item.Key];
			if(pic != item.Value)
			{
				Console.WriteLine("error!");
			}
		}
	}
	
	public static SortedList<long, Picture> dictionary {
		get {
			return _dictionary;
		}
	}
    
    private static void WriteXml()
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

			foreach(var item in _dictionary)
			{
				writer.WriteStartElement("picture");
				writer.WriteAttributeString(null, "number", null, item.Key.ToString());
				writer.WriteAttributeString(null, "filename", null, item.Value.filename);
				writer.WriteAttributeString(null, "revision", null, item.Value.revision);
				// The default ToString drops sub-second parts, and Equals compares the same string
				// form.
				writer.WriteAttributeString(null, "date", null, item.Value.date.ToString());
				writer.WriteEndElement();
			}
			
			writer.WriteEndElement();
			
			writer.WriteEndDocument();
			
			writer.Flush();
		}
	}
	
	private static SortedList<long, Picture> ReadXml(string path)
	{
		SortedList<long, Picture> ret = null;
		
		using (StreamReader infile = File.OpenText(path))
		{
			string contents = infile.ReadToEnd();
			
			if(contents == null || contents.Length == 0)
			{
				// Load turns this null into an empty list and returns false.
				return null;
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
	
	private static SortedList<long, Picture> Parse(XmlReader reader)
	{
		SortedList<long, Picture> dic = new SortedList<long, Picture>();
		
		string currentName = string.Empty;
		
		while(reader.Read())
		{
			switch(reader.NodeType)
			{
			case XmlNodeType.Element:
				currentName = reader.Name;
				if(currentName == "picture")
				{
					Picture pic = ParseAttributes(reader);
					// Add throws on a repeated number. A picture element without attributes
					// returns null and fails on pic.number. In Load, either error deletes the
					// file.
					dic.Add(pic.number, pic);
				}
				break;
				
			case XmlNodeType.ProcessingInstruction:
			case XmlNodeType.Comment:
				break;
				
			case XmlNodeType.Text:
				break;
			}
		}
		
		return dic;
	}

	private static Picture ParseAttributes(XmlReader reader)
	{
		if(reader.HasAttributes == false) return null;
		
		Picture p = new Picture();
		
		while(reader.MoveToNextAttribute())
		{
			switch(reader.Name)
			{
			case "number":
				// A missing or bad number becomes 0, a missing filename or revision stays null,
				// and a bad date leaves DateTime.MinValue.
				long.TryParse(reader.Value, out p.number);
				break;
				
			case "filename":
				p.filename = reader.Value;
				break;
				
			case "revision":
				p.revision = reader.Value;
				break;
				
			case "date":
				DateTime.TryParse(reader.Value, out p.date);
				break;
			}
		}
		
		return p;
	}
}
