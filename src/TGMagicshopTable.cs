/*
 * Loads the "magicshop" XML table from Unity Resources into a list of MagicShop items, each with
 * display text, an effect with its value, and a Use block of price type, duration and price.
 * PopulateDataTable empties the list and has LoadAsset fill it, mapping Effect and Type text to
 * enums through two lookup helpers. GetMagicShop reads a dictionary that only ResetDictionary
 * rebuilds, so it must follow each load. Instance holds the most recently constructed table.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

// MagicShop Table
public class TGMagicshopTable : TGTableBase
{
	////////////////////
	//ELEMENT DELARATION
	[Serializable]
	public class MagicShop
	{
			
		public int Index = -1;
		public string Name = string.Empty;	
		public string Desc = string.Empty;	
		/// <summary>
		/// False unless a Show attribute equals "true" in any letter case; "True" and "TRUE" both
		/// count, "1" does not.
		/// </summary>
		public bool Show;	
		/// <summary>
		/// Left at the enum's default value when an item has no Effect child.
		/// </summary>
		public Enums.EngineeringEffect Effect;	
		/// <summary>
		/// -1 without an EffectValue child; a non-integer value parses to 0.
		/// </summary>
		public int EffectValue = -1;	
		public string Icon = string.Empty;	
		/// <summary>
		/// Default block has Duration and Price -1 until a Use element replaces it as a whole.
		/// </summary>
		public sUse Use = new sUse();
				
		[Serializable]
		public class sUse
		{ 
			public Enums.ShopPriceType Type;
			public int Duration = -1;
			public int Price = -1;
		}			
	}
	/// <summary>
	/// Exact, case-sensitive match against four names; anything else, e.g. "autotap", falls back to
	/// TapGainMultiply.
	/// </summary>
	private Enums.EngineeringEffect GetEngineeringEffect(string typeString)
	{
		if ( typeString.Equals("TapGainMultiply")) {
			return Enums.EngineeringEffect.TapGainMultiply;
		}
		if ( typeString.Equals("TimeGainMultiply")) {
			return Enums.EngineeringEffect.TimeGainMultiply;
		}
		if ( typeString.Equals("AutoTap")) {
			return Enums.EngineeringEffect.AutoTap;
		}
		if ( typeString.Equals("TimeSpeed")) {
			return Enums.EngineeringEffect.TimeSpeed;
		}
		return Enums.EngineeringEffect.TapGainMultiply;
	}

	/// <summary>
	/// Exact, case-sensitive match against four names; unknown text such as "Gold" falls back to
	/// Free.
	/// </summary>
	private Enums.ShopPriceType GetShopPriceType(string typeString)
	{
		if ( typeString.Equals("Free")) {
			return Enums.ShopPriceType.Free;
		}
		if ( typeString.Equals("Star")) {
			return Enums.ShopPriceType.Star;
		}
		if ( typeString.Equals("Stone")) {
			return Enums.ShopPriceType.Stone;
		}
		if ( typeString.Equals("Cash")) {
			return Enums.ShopPriceType.Cash;
		}
		return Enums.ShopPriceType.Free;
	}
	/////////////////
	//VARIABLE DELARATION
	public List<MagicShop> m_MagicShops = new List<MagicShop>();

	////////////////////
	//CONSTRUCTOR
	public TGMagicshopTable()
	{
		// Overwrites the shared static, so the last table constructed becomes Instance.
		_instance = this;
	}

	static TGMagicshopTable _instance = null;
	public static TGMagicshopTable Instance
	{
		get { return _instance; }
	}

	////////////////////
	//PROPERTY DECLARATION
	private Dictionary<int, MagicShop> m_MagicShopsDict = new Dictionary<int, MagicShop>();
	public Dictionary<int, MagicShop> MagicShops
	{
		get {return m_MagicShopsDict;}
	}
	
	////////////////////
	//METHOD DECLARATION
	public MagicShop GetMagicShop(int Index)
	{
		MagicShop returnSet = null;
		// Returns null when Index is absent, including every Index before ResetDictionary fills
		// the dictionary.
		if(m_MagicShopsDict.TryGetValue(Index, out returnSet) == false){
			return null;
		}
		return returnSet;
	}

	// Reset Dictionary
	public override void ResetDictionary()
	{
		m_MagicShopsDict.Clear();
		foreach(MagicShop Info in m_MagicShops)
		{
			// Duplicate Index values keep the first item; later ones are reachable only through
			// m_MagicShops.
			if(m_MagicShopsDict.ContainsKey(Info.Index))
				continue;
			m_MagicShopsDict.Add(Info.Index, Info);
		}
	}

	// update data w/ XML table
	public override void PopulateDataTable()
	{
		// Emptied first, so a missing resource leaves an empty list.
		m_MagicShops.Clear();
		UnityEngine.Object tableObject = Resources.Load("Table/" + "magicshop");

		if (tableObject != null)
		{
			LoadAsset(tableObject as TextAsset);
		}
	}

	void LoadAsset(TextAsset xmlTextAsset)
	{
		
		XmlDocument xml = TGXmlReader.loadXml(xmlTextAsset);
		XmlNode MagicShopNode = xml.DocumentElement;
		
		foreach (XmlNode childNode in MagicShopNode.ChildNodes)
		{
			if (childNode.Name.Equals("MagicShop")) {
				MagicShop aDataSet = new MagicShop();
				
				if(childNode.Attributes["Desc"]  != null)
					aDataSet.Desc = childNode.Attributes["Desc"].Value;
				if(childNode.Attributes["Icon"]  != null)
					aDataSet.Icon = childNode.Attributes["Icon"].Value;
				if(childNode.Attributes["Index"]  != null){
					aDataSet.Index = -1;
					// TryParse replaces the -1 preset in every case, writing 0 when the text is
					// not an integer.
					int.TryParse(childNode.Attributes["Index"].Value == null ? "-1" : childNode.Attributes["Index"].Value, out aDataSet.Index);
				}
				if(childNode.Attributes["Name"]  != null)
					aDataSet.Name = childNode.Attributes["Name"].Value;
				if(childNode.Attributes["Show"]  != null)
					aDataSet.Show = childNode.Attributes["Show"].Value.ToUpper().Equals("TRUE");
				
				foreach (XmlNode readData in childNode.ChildNodes){
					if (readData.Name.Equals("Effect")) {
						aDataSet.Effect = GetEngineeringEffect(readData.InnerText);
					}
                    else if (readData.Name.Equals("EffectValue")) {
						aDataSet.EffectValue = -1;
						// Parsed like Index: "25" gives 25, "x" gives 0.
						int.TryParse(readData.InnerText == null ? "-1" : readData.InnerText, out aDataSet.EffectValue);
					}
                    else if (readData.Name.Equals("Use")) {
						// A fresh block per Use element, so a second Use replaces the first
						// entirely; fields missing inside it keep -1 or the enum default for Type.
						MagicShop.sUse sUse = new MagicShop.sUse();
						foreach (XmlNode readData2 in readData.ChildNodes)
						{
							if (readData2.Name.Equals("Duration")) {
								sUse.Duration = -1;
								int.TryParse(readData2.InnerText == null ? "-1" : readData2.InnerText, out sUse.Duration);
							}
							else if (readData2.Name.Equals("Price")) {
								sUse.Price = -1;
								// Price "100" gives 100; non-numeric text gives 0 rather than -1.
								int.TryParse(readData2.InnerText == null ? "-1" : readData2.InnerText, out sUse.Price);
							}
							else if (readData2.Name.Equals("Type")) {
								// Unknown or differently cased type text becomes Free through
								// GetShopPriceType.
								sUse.Type = GetShopPriceType(readData2.InnerText);
							}
						}
						aDataSet.Use = sUse;
					}
				}
				
				m_MagicShops.Add(aDataSet);
			}
		}
	}
	
	
	
	/// <summary>
	/// Splits on commas; the first part is required, an absent or blank second part becomes 1, so
	/// "6" gives (6,1).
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
		// Later components default to 1 each: "1,,2" gives (1,1,2).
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
