/*
 * Loads the "basecamp" XML table from Unity Resources into a list of BaseTable records and serves
 * them by Index through a dictionary. PopulateDataTable empties the list and has LoadAsset parse
 * every BaseTable element into it. The dictionary is filled only by ResetDictionary, so
 * GetBaseTable and BaseTables see newly loaded data only after that call. The static Instance
 * refers to whichever object was constructed last.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

// Basecamp Table
public class TGBasecampTable : TGTableBase
{
	////////////////////
	//ELEMENT DELARATION
	[Serializable]
	public class BaseTable
	{
			
		/// <summary>
		/// Stays -1 only when the Index attribute is absent; a present but non-numeric value ends
		/// up as 0, as traced in LoadAsset.
		/// </summary>
		public int Index = -1;
		/// <summary>
		/// One entry per IndexRef child, in document order; an IndexRef with empty text contributes
		/// -1.
		/// </summary>
		public List<int> IndexRefs = new List<int>();
		/// <summary>
		/// Level-up steps in document order; Price and Product stay raw text and are never
		/// converted to numbers here.
		/// </summary>
		public List<sLevelup> Levelups = new List<sLevelup>();
		public string Name = string.Empty;
				
		[Serializable]
		public class sLevelup
		{ 
			public string Price = string.Empty;
			public string Product = string.Empty;
		}			
	}
	
	/////////////////
	//VARIABLE DELARATION
	public List<BaseTable> m_BaseTables = new List<BaseTable>();

	////////////////////
	//CONSTRUCTOR
	public TGBasecampTable()
	{
		// Every construction overwrites the shared static, so with two instances Instance returns
		// the newer one.
		_instance = this;
	}

	static TGBasecampTable _instance = null;
	public static TGBasecampTable Instance
	{
		get { return _instance; }
	}

	////////////////////
	//PROPERTY DECLARATION
	private Dictionary<int, BaseTable> m_BaseTablesDict = new Dictionary<int, BaseTable>();
	public Dictionary<int, BaseTable> BaseTables
	{
		get {return m_BaseTablesDict;}
	}
	
	////////////////////
	//METHOD DECLARATION
	public BaseTable GetBaseTable(int Index)
	{
		BaseTable returnSet = null;
		// An Index with no entry gives null, and so does every Index before ResetDictionary has
		// first filled the dictionary.
		if(m_BaseTablesDict.TryGetValue(Index, out returnSet) == false){
			return null;
		}
		return returnSet;
	}

	// Reset Dictionary
	public override void ResetDictionary()
	{
		m_BaseTablesDict.Clear();
		foreach(BaseTable Info in m_BaseTables)
		{
			// With duplicate Index values the first record in list order wins; later ones remain
			// in m_BaseTables but cannot be reached by Index.
			if(m_BaseTablesDict.ContainsKey(Info.Index))
				continue;
			m_BaseTablesDict.Add(Info.Index, Info);
		}
	}

	// update data w/ XML table
	public override void PopulateDataTable()
	{
		// Clearing first means a missing resource leaves the list empty instead of holding the
		// previous load.
		m_BaseTables.Clear();
		UnityEngine.Object tableObject = Resources.Load("Table/" + "basecamp");

		if (tableObject != null)
		{
			LoadAsset(tableObject as TextAsset);
		}
	}

	void LoadAsset(TextAsset xmlTextAsset)
	{
		
		XmlDocument xml = TGXmlReader.loadXml(xmlTextAsset);
		XmlNode BaseTableNode = xml.DocumentElement;
		
		foreach (XmlNode childNode in BaseTableNode.ChildNodes)
		{
			if (childNode.Name.Equals("BaseTable")) {
				BaseTable aDataSet = new BaseTable();
				
				if(childNode.Attributes["Index"]  != null){
					aDataSet.Index = -1;
					// TryParse overwrites the field even on failure, so the -1 set above never
					// survives: Index="7" gives 7, Index="x" gives 0.
					int.TryParse(childNode.Attributes["Index"].Value == null ? "-1" : childNode.Attributes["Index"].Value, out aDataSet.Index);
				}
				if(childNode.Attributes["Name"]  != null)
					aDataSet.Name = childNode.Attributes["Name"].Value;
				
				foreach (XmlNode readData in childNode.ChildNodes){
					if (readData.Name.Equals("IndexRef")) {
						// int.Parse throws on text such as "a1", which ends the load with only the
						// earlier records already added to m_BaseTables.
						aDataSet.IndexRefs.Add(readData.InnerText != null && !readData.InnerText.Equals(string.Empty) ? int.Parse(readData.InnerText) : -1);
					}
                    else if (readData.Name.Equals("Levelup")) {
						// A Levelup with no Price or Product child still adds a step, holding
						// empty strings.
						BaseTable.sLevelup sLevelup = new BaseTable.sLevelup();
						foreach (XmlNode readData2 in readData.ChildNodes)
						{
							if (readData2.Name.Equals("Price")) {
								sLevelup.Price = readData2.InnerText;
							}
							else if (readData2.Name.Equals("Product")) {
								sLevelup.Product = readData2.InnerText;
							}
						}
						aDataSet.Levelups.Add(sLevelup);
					}
				}
				
				m_BaseTables.Add(aDataSet);
			}
		}
	}
	
	
	
	/// <summary>
	/// Splits on commas and parses the first part, which must exist; a missing or empty second part
	/// becomes 1, so "3" gives (3,1) and "3,4" gives (3,4).
	/// </summary>
	Vector2 GetVector2(string data)
	{
		string[] values = data.Split(',');
		Vector2 vector = new Vector2(float.Parse(values[0]), values.Length > 1 && !string.IsNullOrEmpty(values[1]) ? float.Parse(values[1]) : 1f);
		return vector;
	}
	Vector3 GetVector3(string data)
	{
		string[] values = data.Split(',');
		// Same rule per component: "2,,5" gives (2,1,5), while a first part that is empty or not a
		// number makes float.Parse throw.
		Vector3 vector = new Vector3(float.Parse(values[0]), values.Length > 1 && !string.IsNullOrEmpty(values[1]) ? float.Parse(values[1]) : 1f, values.Length > 2 && !string.IsNullOrEmpty(values[2]) ? float.Parse(values[2]) : 1f);
		return vector;
	}
	Vector4 GetVector4(string data)
	{
		string[] values = data.Split(',');
		Vector4 vector = new Vector4(float.Parse(values[0]), values.Length > 1 && !string.IsNullOrEmpty(values[1]) ? float.Parse(values[1]) : 1f, values.Length > 2 && !string.IsNullOrEmpty(values[2]) ? float.Parse(values[2]) : 1f, values.Length > 3 && !string.IsNullOrEmpty(values[3]) ? float.Parse(values[3]) : 1f);
		return vector;
	}
}
