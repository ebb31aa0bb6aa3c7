/*
 * Loads shop entries from the XML asset Table/shop and indexes them by Index. Each entry has
 * attributes for its text fields and Index, plus child elements for a Magic number, a list of
 * Goods and one Price. Goods and price type strings are mapped to enum values by two lookup
 * methods that fall back to Gold and Free. PopulateDataTable refills only the list, so
 * ResetDictionary must follow to rebuild the dictionary that Shops and GetShop read.
 */
using System.Collections.Generic;
using System.Xml;
using System;
using UnityEngine;
 
public class TGShopTable : TGTableBase
{
	[Serializable]
	public class Shop
	{
		[Serializable]
		public class sGoods
		{
			public Enums.ShopGoodsType Type;
			public int Quantity = -1;
		}

		[Serializable]
		public class sPrice
		{
			public Enums.ShopPriceType Type;
			/// <summary>
			/// Stays 0 when the Price element has no Quantity child or its text fails to parse.
			/// </summary>
			public float Quantity = 0;
		}

		/// <summary>
		/// Holds one entry per Goods element in document order, so one shop entry can grant several
		/// goods.
		/// </summary>
		public List<sGoods> Goodss = new List<sGoods>();
		public string Desc = string.Empty;
		public string Icon = string.Empty;
		public int Index = -1;
		public int Magic = -1;
		public string Name = string.Empty;
		public sPrice Price = new sPrice();
		public string StoreID = string.Empty;
	}

	/// <summary>
	/// Filled in document order by LoadAsset, and it may hold several entries with the same Index.
	/// </summary>
	public List<Shop> m_Shops = new List<Shop>();
	/// <summary>
	/// Built from m_Shops only by ResetDictionary, so it stays stale until that is called.
	/// </summary>
	Dictionary<int, Shop> m_ShopsDict = new Dictionary<int, Shop>();

	public TGShopTable()
	{
		_instance = this;
	}

	private static TGShopTable _instance = null;
    public static TGShopTable Instance
	{
        get
		{
			return _instance;
		}
    }

	/// <summary>
	/// Matching is exact and case-sensitive, and any unrecognised string, for example "gold", maps
	/// to Gold.
	/// </summary>
	Enums.ShopGoodsType GetShopGoodsType(string typeString)
	{
		if (typeString.Equals("Gold"))
		{
			return Enums.ShopGoodsType.Gold;
		}
		else if (typeString.Equals("Star"))
		{
			return Enums.ShopGoodsType.Star;
		}
		else if (typeString.Equals("Stone"))
		{
			return Enums.ShopGoodsType.Stone;
		}
		else if (typeString.Equals("Battle"))
		{
			return Enums.ShopGoodsType.Battle;
		}
		else if (typeString.Equals("TapBonus"))
		{
			return Enums.ShopGoodsType.TapBonus;
		}
		else if (typeString.Equals("TimeBonus"))
		{
			return Enums.ShopGoodsType.TimeBonus;
		}
		else if (typeString.Equals("AutoTap"))
		{
			return Enums.ShopGoodsType.AutoTap;
		}
		else if (typeString.Equals("Speed"))
		{
			return Enums.ShopGoodsType.Speed;
		}
		
		
		return Enums.ShopGoodsType.Gold;
	}

	/// <summary>
	/// Matching follows the same exact rule, and an unrecognised string such as "Gem" becomes Free.
	/// </summary>
	Enums.ShopPriceType GetShopPriceType(string typeString)
	{
		if (typeString.Equals("Free"))
		{
			return Enums.ShopPriceType.Free;
		}
		else if (typeString.Equals("Star"))
		{
			return Enums.ShopPriceType.Star;
		}
		else if (typeString.Equals("Stone"))
		{
			return Enums.ShopPriceType.Stone;
		}
		else if (typeString.Equals("Cash"))
		{
			return Enums.ShopPriceType.Cash;
		}
		
		return Enums.ShopPriceType.Free;
	}

	public Dictionary<int, Shop> Shops
	{
		get
		{
			return m_ShopsDict;
		}
	}

	public Shop GetShop(int Index)
	{
		Shop ret = null;
		if ( m_ShopsDict.TryGetValue(Index, out ret) == false )
		{
			return null;
		}
		return ret;
	}

	public override void ResetDictionary()
	{
		m_ShopsDict.Clear();
		foreach ( var item in m_Shops )
		{
			// On a duplicate Index the first entry in list order wins and later ones are skipped.
			if( m_ShopsDict.ContainsKey(item.Index) )
				continue;
			m_ShopsDict.Add(item.Index, item);
		}
	}

    public override void PopulateDataTable()
	{
		m_Shops.Clear();
		// An absent asset makes Resources.Load return null, leaving the list empty instead of
		// throwing.
		UnityEngine.Object asset = Resources.Load("Table/" + "shop");
		if(asset)
			LoadAsset(asset as TextAsset);
	}

	void LoadAsset(TextAsset xmlTextAsset)
	{
		XmlDocument xmlDoc = TGXmlReader.loadXml(xmlTextAsset);

		XmlNodeList nodeList = xmlDoc.DocumentElement.ChildNodes;

		foreach(XmlNode node in nodeList)
		{
			// Only children named Shop become entries, and any other node is skipped.
			if (node.Name.Equals("Shop"))
			{
				Shop items = new Shop();

				// XmlAttribute에 대한 데이터 처리
				if(node.Attributes["Desc"] != null)
				{
					items.Desc = node.Attributes["Desc"].Value;
				}
				if(node.Attributes["Icon"] != null)
				{
					items.Icon = node.Attributes["Icon"].Value;
				}
				if(node.Attributes["Index"] != null)
				{
					items.Index = -1;
					// When the Index text does not parse, TryParse writes 0 rather than -1, so
					// Index="x" gives 0.
					int.TryParse(node.Attributes["Index"].Value == null ? "-1":node.Attributes["Index"].Value, out items.Index);
				}
				if(node.Attributes["Name"] != null)
				{
					items.Name = node.Attributes["Name"].Value;
				}
				if(node.Attributes["StoreID"] != null)
				{
					items.StoreID = node.Attributes["StoreID"].Value;
				}

				// XmlNode에 대한 데이터 처리
				XmlNodeList csvNodeList = node.ChildNodes;
				foreach( XmlNode csvNode in csvNodeList)
				{
					// Each Goods element adds a new sGoods; one without a Quantity child keeps -1,
					// and one without a Type child keeps the enum's default.
					if (csvNode.Name.Equals("Goods"))
					{
						Shop.sGoods subitems = new Shop.sGoods();
						XmlNodeList subcsvNodeList = csvNode.ChildNodes;
						foreach( XmlNode subcsvNode in subcsvNodeList)
						{
							if (subcsvNode.Name.Equals("Quantity"))
							{
								subitems.Quantity = -1;
								int.TryParse(subcsvNode.InnerText == null ? "-1":subcsvNode.InnerText, out subitems.Quantity);
							}
							else if (subcsvNode.Name.Equals("Type"))
							{
								subitems.Type = GetShopGoodsType(subcsvNode.InnerText);
							}
						}
						items.Goodss.Add(subitems);
					}
					else if (csvNode.Name.Equals("Magic"))
					{
						// Unparsable Magic text yields 0, while an absent Magic element keeps -1.
						items.Magic = -1;
						int.TryParse(csvNode.InnerText == null ? "-1":csvNode.InnerText, out items.Magic);
					}
					else if (csvNode.Name.Equals("Price"))
					{
						Shop.sPrice subitems = new Shop.sPrice();
						XmlNodeList subcsvNodeList = csvNode.ChildNodes;
						foreach( XmlNode subcsvNode in subcsvNodeList)
						{
							if (subcsvNode.Name.Equals("Quantity"))
							{
								subitems.Quantity = 0f;
								// The table writes decimals with a dot, whatever the device's
								// culture; failure gives 0.
								float.TryParse(subcsvNode.InnerText == null ? "0":subcsvNode.InnerText, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out subitems.Quantity);
							}
							else if (subcsvNode.Name.Equals("Type"))
							{
								subitems.Type = GetShopPriceType(subcsvNode.InnerText);
							}
						}
						// Assigning only after the inner loop means that a later Price element
						// replaces an earlier one.
						items.Price = subitems;
					}
				}
				m_Shops.Add(items);
			}
		}
	}

	Vector2 GetVector2(string data)
	{
		string[] vectorText = data.Split(new char[] { ',' });
		Vector2 ret = new Vector2(float.Parse(vectorText[0]), vectorText.Length > 1 && !string.IsNullOrEmpty(vectorText[1]) ? float.Parse(vectorText[1]) : 1f);
		return ret;
	}

	Vector3 GetVector3(string data)
	{
		string[] vectorText = data.Split(new char[] { ',' });
		Vector3 ret = new Vector3(
			float.Parse(vectorText[0]),
			vectorText.Length > 1 && !string.IsNullOrEmpty(vectorText[1]) ? float.Parse(vectorText[1]) : 1f,
			vectorText.Length > 2 && !string.IsNullOrEmpty(vectorText[2]) ? float.Parse(vectorText[2]) : 1f);
		return ret;
	}

	Vector4 GetVector4(string data)
	{
		string[] vectorText = data.Split(new char[] { ',' });
		Vector4 ret = new Vector4(
			float.Parse(vectorText[0]),
			vectorText.Length > 1 && !string.IsNullOrEmpty(vectorText[1]) ? float.Parse(vectorText[1]) : 1f,
			vectorText.Length > 2 && !string.IsNullOrEmpty(vectorText[2]) ? float.Parse(vectorText[2]) : 1f,
			vectorText.Length > 3 && !string.IsNullOrEmpty(vectorText[3]) ? float.Parse(vectorText[3]) : 1f);
		return ret;
	}
}
