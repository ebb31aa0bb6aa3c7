/*
 * Loads PvP reward rows from the XML text asset Table/pvpreward into a list and indexes them by
 * Index for lookup. PopulateDataTable refills only the list, so ResetDictionary must run
 * afterwards to rebuild the dictionary that PvPRewards and GetPvPReward read. Fields absent from a
 * row keep -1 or an empty name.
 */
using System.Collections.Generic;
using System.Xml;
using System;
using UnityEngine;
 
public class TGPvprewardTable : TGTableBase
{
	[Serializable]
	public class PvPReward
	{
		public int Index = -1;
		public int Level = -1;
		public string Name = string.Empty;
		public int RewardCristal = -1;
		public int RewardStar = -1;
	}

	/// <summary>
	/// Filled in document order by LoadAsset, and it may hold several rows with the same Index.
	/// </summary>
	public List<PvPReward> m_PvPRewards = new List<PvPReward>();
	/// <summary>
	/// Built from m_PvPRewards only by ResetDictionary, so it stays stale until that is called.
	/// </summary>
	Dictionary<int, PvPReward> m_PvPRewardsDict = new Dictionary<int, PvPReward>();

	public TGPvprewardTable()
	{
		_instance = this;
	}

	private static TGPvprewardTable _instance = null;
    public static TGPvprewardTable Instance
	{
        get
		{
			return _instance;
		}
    }

	public Dictionary<int, PvPReward> PvPRewards
	{
		get
		{
			return m_PvPRewardsDict;
		}
	}

	public PvPReward GetPvPReward(int Index)
	{
		PvPReward ret = null;
		if ( m_PvPRewardsDict.TryGetValue(Index, out ret) == false )
		{
			return null;
		}
		return ret;
	}

	public override void ResetDictionary()
	{
		m_PvPRewardsDict.Clear();
		foreach ( var item in m_PvPRewards )
		{
			// On a duplicate Index the first row in list order wins and later ones are skipped;
			// for example, two rows with Index 3 keep the earlier one.
			if( m_PvPRewardsDict.ContainsKey(item.Index) )
				continue;
			m_PvPRewardsDict.Add(item.Index, item);
		}
	}

    public override void PopulateDataTable()
	{
		m_PvPRewards.Clear();
		// An absent asset makes Resources.Load return null, leaving the list empty instead of
		// throwing.
		UnityEngine.Object asset = Resources.Load("Table/" + "pvpreward");
		if(asset)
			LoadAsset(asset as TextAsset);
	}

	void LoadAsset(TextAsset xmlTextAsset)
	{
		XmlDocument xmlDoc = TGXmlReader.loadXml(xmlTextAsset);

		XmlNodeList nodeList = xmlDoc.DocumentElement.ChildNodes;

		// Only children named PvPReward become rows, and any other node, comments included, is
		// skipped.
		foreach(XmlNode node in nodeList)
		{
			if (node.Name.Equals("PvPReward"))
			{
				PvPReward items = new PvPReward();

				// XmlAttribute에 대한 데이터 처리
				if(node.Attributes["Index"] != null)
				{
					items.Index = -1;
					// Index comes from an attribute; when the text does not parse, TryParse writes
					// 0 rather than -1, so Index="abc" gives 0.
					int.TryParse(node.Attributes["Index"].Value == null ? "-1":node.Attributes["Index"].Value, out items.Index);
				}
				if(node.Attributes["Name"] != null)
				{
					items.Name = node.Attributes["Name"].Value;
				}

				// XmlNode에 대한 데이터 처리
				XmlNodeList csvNodeList = node.ChildNodes;
				foreach( XmlNode csvNode in csvNodeList)
				{
					// Level, RewardCristal and RewardStar come from child elements' text rather
					// than attributes; unparsable text yields 0, while an absent element keeps -1.
					if (csvNode.Name.Equals("Level"))
					{
						items.Level = -1;
						int.TryParse(csvNode.InnerText == null ? "-1":csvNode.InnerText, out items.Level);
					}
					else if (csvNode.Name.Equals("RewardCristal"))
					{
						items.RewardCristal = -1;
						int.TryParse(csvNode.InnerText == null ? "-1":csvNode.InnerText, out items.RewardCristal);
					}
					else if (csvNode.Name.Equals("RewardStar"))
					{
						items.RewardStar = -1;
						int.TryParse(csvNode.InnerText == null ? "-1":csvNode.InnerText, out items.RewardStar);
					}
				}
				m_PvPRewards.Add(items);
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
