/*
 * Loads the "buildings" XML table from Unity Resources into a list of BuildingTable records, each
 * with a name, an icon and ordered level-up steps. PopulateDataTable empties the list and has
 * LoadAsset fill it. Lookups by Index go through a dictionary that ResetDictionary rebuilds from
 * that list, so the two calls must run in that order before GetBuildingTable returns loaded data.
 * The static Instance holds the most recently constructed table.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

// Buildings Table
public class TGBuildingsTable : TGTableBase
{
	////////////////////
	//ELEMENT DELARATION
	[Serializable]
	public class BuildingTable
	{
			
		public int Index = -1;
		public string Name = string.Empty;	
		/// <summary>
		/// Copied verbatim from the Icon attribute; stays empty when the attribute is missing.
		/// </summary>
		public string Icon = string.Empty;	
		/// <summary>
		/// Steps keep the order of the Levelup elements; their Price and Product are unparsed text.
		/// </summary>
		public List<sLevelup> Levelups = new List<sLevelup>();
				
		[Serializable]
		public class sLevelup
		{ 
			public string Price = string.Empty;
			public string Product = string.Empty;
		}			
	}
	
	/////////////////
	//VARIABLE DELARATION
	public List<BuildingTable> m_BuildingTables = new List<BuildingTable>();

	////////////////////
	//CONSTRUCTOR
	public TGBuildingsTable()
	{
		// Shared static slot: constructing a second table replaces the first as Instance.
		_instance = this;
	}

	static TGBuildingsTable _instance = null;
	public static TGBuildingsTable Instance
	{
		get { return _instance; }
	}

	////////////////////
	//PROPERTY DECLARATION
	private Dictionary<int, BuildingTable> m_BuildingTablesDict = new Dictionary<int, BuildingTable>();
	public Dictionary<int, BuildingTable> BuildingTables
	{
		get {return m_BuildingTablesDict;}
	}
	
	////////////////////
	//METHOD DECLARATION
	public BuildingTable GetBuildingTable(int Index)
	{
		BuildingTable returnSet = null;
		// Unknown Index gives null; before ResetDictionary runs the dictionary is empty, so every
		// Index does.
		if(m_BuildingTablesDict.TryGetValue(Index, out returnSet) == false){
			return null;
		}
		return returnSet;
	}

	// Reset Dictionary
	public override void ResetDictionary()
	{
		m_BuildingTablesDict.Clear();
		foreach(BuildingTable Info in m_BuildingTables)
		{
			// Duplicate Index values keep the earliest record; the rest stay only in the list.
			if(m_BuildingTablesDict.ContainsKey(Info.Index))
				continue;
			m_BuildingTablesDict.Add(Info.Index, Info);
		}
	}

	// update data w/ XML table
	public override void PopulateDataTable()
	{
		// The list is emptied even if the resource then fails to load, so no stale rows remain.
		m_BuildingTables.Clear();
		UnityEngine.Object tableObject = Resources.Load("Table/" + "buildings") ;

		if (tableObject != null)
		{
			LoadAsset(tableObject as TextAsset);
		}
	}

	void LoadAsset(TextAsset xmlTextAsset)
	{
		
		XmlDocument xml = TGXmlReader.loadXml(xmlTextAsset);
		XmlNode BuildingTableNode = xml.DocumentElement;
		
		foreach (XmlNode childNode in BuildingTableNode.ChildNodes)
		{
			if (childNode.Name.Equals("BuildingTable")) {
				BuildingTable aDataSet = new BuildingTable();
				
				if(childNode.Attributes["Icon"]  != null)
					aDataSet.Icon = childNode.Attributes["Icon"].Value;
				if(childNode.Attributes["Index"]  != null){
					aDataSet.Index = -1;
					// The -1 preset is always replaced, because TryParse writes 0 on failure:
					// Index="12" gives 12, Index="abc" gives 0.
					int.TryParse(childNode.Attributes["Index"].Value == null ? "-1" : childNode.Attributes["Index"].Value, out aDataSet.Index);
				}
				if(childNode.Attributes["Name"]  != null)
					aDataSet.Name = childNode.Attributes["Name"].Value;
				
				foreach (XmlNode readData in childNode.ChildNodes){
                    // Only Levelup children are read; any other child element of a BuildingTable
                    // is skipped.
                    if (readData.Name.Equals("Levelup")) {
						// Each Levelup makes one step; missing Price or Product children leave
						// those strings empty.
						BuildingTable.sLevelup sLevelup = new BuildingTable.sLevelup();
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
				
				m_BuildingTables.Add(aDataSet);
			}
		}
	}
	
	
	
	/// <summary>
	/// Comma-separated text to a vector: the first part is mandatory, an absent or blank second
	/// part defaults to 1, so "5" gives (5,1).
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
		// Per component: "1,2" gives (1,2,1) and "1,,3" gives (1,1,3).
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
