/*
 * Loads the "planetconst" XML table from Unity Resources into one Consts record of game-wide
 * settings, stored in MainConsts. Unlike a list-based table it keeps no dictionary and does not
 * override ResetDictionary; callers read MainConsts directly after PopulateDataTable. LoadAsset
 * reads top-level numbers and four nested groups, each parsed into a fresh group object. Instance
 * refers to the table constructed last.
 */
using System;
using UnityEngine;
using System.Xml;

// PlanetConst Table
public class TGPlanetconstTable : TGTableBase
{
	////////////////////
	//ELEMENT DELARATION
	[Serializable]
	public class Consts
	{
		/// <summary>
		/// Nested groups mirror the XML structure: each group element's children become that
		/// group's fields.
		/// </summary>
		[Serializable]
		public class sAutoBattle
		{ 
			public int Price = -1;
		}			
		[Serializable]
		public class sBase
		{ 
			public int AutoSaveTime = -1;
		}			
		[Serializable]
		public class sBattle
		{ 
			public int AutoPrice = -1;
			public int Max = -1;
			public int ResearchPrice = -1;
			public int Resource = -1;
			public int Update = -1;
		}			
		[Serializable]
		public class sSearch
		{ 
			public int Price = -1;
		}			
	
		/// <summary>
		/// Every numeric setting starts at -1, which remains when its element is absent; present
		/// non-numeric text becomes 0.
		/// </summary>
		public int AdsTime = -1;
		public int AttackPowerDiv = -1;
		/// <summary>
		/// Default groups exist from construction, so a Consts element lacking a group still yields
		/// non-null groups holding -1.
		/// </summary>
		public sAutoBattle AutoBattle = new sAutoBattle();
		public sBase Base = new sBase();
		public sBattle Battle = new sBattle();
		public int FacebookReward = -1;
		public int HandPower = -1;
		public sSearch Search = new sSearch();
	}
	
	/////////////////
	//VARIABLE DELARATION
	public Consts MainConsts;

	////////////////////
	//CONSTRUCTOR
	public TGPlanetconstTable()
	{
		// A second table replaces the first as Instance.
		_instance = this;
	}

	static TGPlanetconstTable _instance = null;
	public static TGPlanetconstTable Instance
	{
		get { return _instance; }
	}
	
	////////////////////
	//METHOD DECLARATION

	// update data w/ XML table
	public override void PopulateDataTable()
	{
		// MainConsts is not cleared here, so a missing resource keeps the earlier value, or null
		// if nothing has loaded yet.
		UnityEngine.Object tableObject = Resources.Load("Table/" + "planetconst");

		if (tableObject != null)
		{
			LoadAsset(tableObject as TextAsset);
		}
	}

	void LoadAsset(TextAsset xmlTextAsset)
	{
		
		XmlDocument xml = TGXmlReader.loadXml(xmlTextAsset);
		XmlNode PlanetConstNode = xml.DocumentElement;
		
		foreach (XmlNode childNode in PlanetConstNode.ChildNodes)
		{
			// With several Consts elements each is parsed, and the last one ends up in MainConsts.
			if (childNode.Name.Equals("Consts")) {
				Consts aDataSet = new Consts();
				
				foreach (XmlNode readData in childNode.ChildNodes){
					if (readData.Name.Equals("AdsTime")) {
						aDataSet.AdsTime = -1;
						// TryParse replaces the -1 preset with the parsed value, or 0 on text such
						// as "abc".
						int.TryParse(readData.InnerText == null ? "-1" : readData.InnerText, out aDataSet.AdsTime);
					}
					else if (readData.Name.Equals("AttackPowerDiv")) {
						aDataSet.AttackPowerDiv = -1;
						int.TryParse(readData.InnerText == null ? "-1" : readData.InnerText, out aDataSet.AttackPowerDiv);
					}
					else if (readData.Name.Equals("AutoBattle")) {
						// The group is rebuilt from scratch; a repeated AutoBattle element
						// replaces the previous one.
						Consts.sAutoBattle sAutoBattle = new Consts.sAutoBattle();
						foreach (XmlNode readData2 in readData.ChildNodes)
						{
							if (readData2.Name.Equals("Price")) {
								sAutoBattle.Price = -1;
								int.TryParse(readData2.InnerText == null ? "-1" : readData2.InnerText, out sAutoBattle.Price);
							}
						}
						aDataSet.AutoBattle = sAutoBattle;
					}
					else if (readData.Name.Equals("Base")) {
						// Only AutoSaveTime is read inside Base; other children are ignored.
						Consts.sBase sBase = new Consts.sBase();
						foreach (XmlNode readData2 in readData.ChildNodes)
						{
							if (readData2.Name.Equals("AutoSaveTime")) {
								sBase.AutoSaveTime = -1;
								int.TryParse(readData2.InnerText == null ? "-1" : readData2.InnerText, out sBase.AutoSaveTime);
							}
						}
						aDataSet.Base = sBase;
					}
					else if (readData.Name.Equals("Battle")) {
						// Five Battle fields are matched by exact, case-sensitive name; a child
						// named "max" is ignored and Max stays -1.
						Consts.sBattle sBattle = new Consts.sBattle();
						foreach (XmlNode readData2 in readData.ChildNodes)
						{
							if (readData2.Name.Equals("AutoPrice")) {
								sBattle.AutoPrice = -1;
								int.TryParse(readData2.InnerText == null ? "-1" : readData2.InnerText, out sBattle.AutoPrice);
							}
							else if (readData2.Name.Equals("Max")) {
								sBattle.Max = -1;
								int.TryParse(readData2.InnerText == null ? "-1" : readData2.InnerText, out sBattle.Max);
							}
							else if (readData2.Name.Equals("ResearchPrice")) {
								sBattle.ResearchPrice = -1;
								int.TryParse(readData2.InnerText == null ? "-1" : readData2.InnerText, out sBattle.ResearchPrice);
							}
							else if (readData2.Name.Equals("Resource")) {
								sBattle.Resource = -1;
								int.TryParse(readData2.InnerText == null ? "-1" : readData2.InnerText, out sBattle.Resource);
							}
							else if (readData2.Name.Equals("Update")) {
								sBattle.Update = -1;
								// Same parse rule: "30" gives 30, empty text gives 0.
								int.TryParse(readData2.InnerText == null ? "-1" : readData2.InnerText, out sBattle.Update);
							}
						}
						aDataSet.Battle = sBattle;
					}
                    else if (readData.Name.Equals("FacebookReward")) {
						aDataSet.FacebookReward = -1;
						int.TryParse(readData.InnerText == null ? "-1" : readData.InnerText, out aDataSet.FacebookReward);
					}
					else if (readData.Name.Equals("HandPower")) {
						aDataSet.HandPower = -1;
						int.TryParse(readData.InnerText == null ? "-1" : readData.InnerText, out aDataSet.HandPower);
					}
					else if (readData.Name.Equals("Search")) {
						// Search mirrors AutoBattle: a new group holding only Price, -1 if that
						// child is absent.
						Consts.sSearch sSearch = new Consts.sSearch();
						foreach (XmlNode readData2 in readData.ChildNodes)
						{
							if (readData2.Name.Equals("Price")) {
								sSearch.Price = -1;
								int.TryParse(readData2.InnerText == null ? "-1" : readData2.InnerText, out sSearch.Price);
							}
						}
						aDataSet.Search = sSearch;
					}
				}
				
				// Assigned only after the whole element is parsed, so MainConsts never holds a
				// half-filled record.
				MainConsts = aDataSet;
			}
		}
	}
	
	
	
	/// <summary>
	/// The first comma part must parse; an absent or empty second part defaults to 1, giving (2,1)
	/// for "2".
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
		// Components after the first default to 1 when absent or blank: "0,5" gives (0,5,1).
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
