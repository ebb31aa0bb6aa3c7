/*
 * Loads the "levelreward" XML table from Unity Resources into a list of LevelReward records, each
 * with a level, a Google text value and an integer reward. PopulateDataTable empties the list and
 * has LoadAsset fill it from LevelReward elements. ResetDictionary must then rebuild the Index
 * dictionary before GetLevelReward sees the new rows. Instance refers to the table constructed
 * last.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

// LevelReward Table
public class TGLevelrewardTable : TGTableBase
{
	////////////////////
	//ELEMENT DELARATION
	[Serializable]
	public class LevelReward
	{
			
		public int Index = -1;
		/// <summary>
		/// -1 only when the Level attribute is absent; a present non-numeric value parses to 0.
		/// </summary>
		public int Level = -1;
		/// <summary>
		/// Raw InnerText of the Google child; empty when that child is missing.
		/// </summary>
		public string Google = string.Empty;	
		/// <summary>
		/// Stays -1 without a Reward child; with one, the parsed number or 0 when it is not an
		/// integer.
		/// </summary>
		public int Reward = -1;	
	}
	
	/////////////////
	//VARIABLE DELARATION
	public List<LevelReward> m_LevelRewards = new List<LevelReward>();

	////////////////////
	//CONSTRUCTOR
	public TGLevelrewardTable()
	{
		// Each new table replaces the static, so Instance is the latest constructed.
		_instance = this;
	}

	static TGLevelrewardTable _instance = null;
	public static TGLevelrewardTable Instance
	{
		get { return _instance; }
	}

	////////////////////
	//PROPERTY DECLARATION
	private Dictionary<int, LevelReward> m_LevelRewardsDict = new Dictionary<int, LevelReward>();
	public Dictionary<int, LevelReward> LevelRewards
	{
		get {return m_LevelRewardsDict;}
	}
	
	////////////////////
	//METHOD DECLARATION
	public LevelReward GetLevelReward(int Index)
	{
		LevelReward returnSet = null;
		// Null for an Index absent from the dictionary, which is all of them until ResetDictionary
		// has run.
		if(m_LevelRewardsDict.TryGetValue(Index, out returnSet) == false){
			return null;
		}
		return returnSet;
	}

	// Reset Dictionary
	public override void ResetDictionary()
	{
		m_LevelRewardsDict.Clear();
		foreach(LevelReward Info in m_LevelRewards)
		{
			// First record per Index wins; duplicates remain in m_LevelRewards only.
			if(m_LevelRewardsDict.ContainsKey(Info.Index))
				continue;
			m_LevelRewardsDict.Add(Info.Index, Info);
		}
	}

	// update data w/ XML table
	public override void PopulateDataTable()
	{
		// Emptied up front, so a missing resource leaves no rows.
		m_LevelRewards.Clear();
		UnityEngine.Object tableObject = Resources.Load("Table/" + "levelreward");

		if (tableObject != null)
		{
			LoadAsset(tableObject as TextAsset);
		}
	}

	void LoadAsset(TextAsset xmlTextAsset)
	{
		
		XmlDocument xml = TGXmlReader.loadXml(xmlTextAsset);
		XmlNode LevelRewardNode = xml.DocumentElement;
		
		foreach (XmlNode childNode in LevelRewardNode.ChildNodes)
		{
			if (childNode.Name.Equals("LevelReward")) {
				LevelReward aDataSet = new LevelReward();
				
				if(childNode.Attributes["Index"]  != null){
					aDataSet.Index = -1;
					// TryParse writes 0 on failure, replacing the -1 preset: Index="3" gives 3,
					// Index="" gives 0.
					int.TryParse(childNode.Attributes["Index"].Value == null ? "-1" : childNode.Attributes["Index"].Value, out aDataSet.Index);
				}
				if(childNode.Attributes["Level"]  != null){
					aDataSet.Level = -1;
					int.TryParse(childNode.Attributes["Level"].Value == null ? "-1" : childNode.Attributes["Level"].Value, out aDataSet.Level);
				}
				
				foreach (XmlNode readData in childNode.ChildNodes){
					if (readData.Name.Equals("Google")) {
						aDataSet.Google = readData.InnerText;
					}
                    else if (readData.Name.Equals("Reward")) {
						aDataSet.Reward = -1;
						// Same rule: <Reward>50</Reward> gives 50, <Reward>ten</Reward> gives 0; a
						// later Reward element overwrites an earlier one.
						int.TryParse(readData.InnerText == null ? "-1" : readData.InnerText, out aDataSet.Reward);
					}
				}
				
				m_LevelRewards.Add(aDataSet);
			}
		}
	}
	
	
	
	/// <summary>
	/// The first comma part is parsed and required; a missing or empty second part becomes 1, so
	/// "8" gives (8,1).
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
		// Each later component defaults to 1 when absent or blank: "4,5" gives (4,5,1).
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
