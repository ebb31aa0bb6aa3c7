/*
 * Loads the artifact definitions from the XML text asset Table/artifact into m_Artifacts, one
 * Artifact per Artifact element. Each holds an Effect and a list of Levelup entries with an effect
 * value and a price. ResetDictionary then builds the Index-keyed lookup behind Artifacts and
 * GetArtifact, so it must run after PopulateDataTable for lookups to see new data. The constructor
 * sets the static Instance, so the most recently built table is the one other code reaches.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Xml;

public class TGArtifactTable : TGTableBase
{

	/// <summary>
	/// Fields keep their initial values when the XML leaves them out: Index -1, empty strings and
	/// an empty level-up list.
	/// </summary>
	[System.Serializable]
	public class Artifact
	{
		/// <summary>
		/// There is one entry per Levelup element, in file order. EffectValue and the price value
		/// stay 0 when missing or unparsable.
		/// </summary>
		[System.Serializable]
		public class sLevelup
		{
			[System.Serializable]
			public class sPrice
			{
				public Enums.ShopPriceType Type = new Enums.ShopPriceType();
				public float Value;
			}

			public sPrice Price = new sPrice();
			public float EffectValue;
		}

		public Enums.ArtifactEffect Effect = new Enums.ArtifactEffect();
		public string Desc = string.Empty;
		public string Icon = string.Empty;
		public int Index = -1;
		public List<sLevelup> Levelups = new List<sLevelup>();
		public string Name = string.Empty;
	}

	private static TGArtifactTable _instance = null;

	public TGArtifactTable()
	{
		_instance = this;
	}

	public static TGArtifactTable Instance
	{
		get
		{
			return _instance;
		}
	}

	public List<Artifact> m_Artifacts = new List<Artifact>();
	Dictionary<int, Artifact> m_ArtifactsDict = new Dictionary<int, Artifact>();

	/// <summary>
	/// Matching is exact and case-sensitive. Any other text, including text with surrounding
	/// whitespace, falls back to BasecampUpgradeMinus.
	/// </summary>
	Enums.ArtifactEffect GetArtifactEffect(string typeString)
	{
		if (typeString.Equals("BasecampUpgradeMinus"))
		{
			return Enums.ArtifactEffect.BasecampUpgradeMinus;
		}
		else if (typeString.Equals("BuildingUpgradeMinus"))
		{
			return Enums.ArtifactEffect.BuildingUpgradeMinus;
		}
		else if (typeString.Equals("TapGainPlus"))
		{
			return Enums.ArtifactEffect.TapGainPlus;
		}
		else if (typeString.Equals("TimeGainPlus"))
		{
			return Enums.ArtifactEffect.TimeGainPlus;
		}
		else if (typeString.Equals("PvPStarPlus"))
		{
			return Enums.ArtifactEffect.PvPStarPlus;
		}
		else if (typeString.Equals("PvPResourcePlus"))
		{
			return Enums.ArtifactEffect.PvPResourcePlus;
		}
		else if (typeString.Equals("PvPHPPlus"))
		{
			return Enums.ArtifactEffect.PvPHPPlus;
		}
		else if (typeString.Equals("PvPAttackPlus"))
		{
			return Enums.ArtifactEffect.PvPAttackPlus;
		}
		return Enums.ArtifactEffect.BasecampUpgradeMinus;
	}

	/// <summary>
	/// Unknown price text falls back to Free in the same way.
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

	public Dictionary<int, Artifact> Artifacts
	{
		get
		{
			return m_ArtifactsDict;
		}
	}

	/// <summary>
	/// Get the artifact by the specified Index.
	/// </summary>
	/// <param name="Index">Index.</param>
	public Artifact GetArtifact(int Index)
	{
		// Returns null for an unknown index. The dictionary has entries only after ResetDictionary
		// has run.
		Artifact result = null;
		if (!m_ArtifactsDict.TryGetValue(Index, out result))
			return null;
		return result;
	}

	public override void ResetDictionary()
	{
		m_ArtifactsDict.Clear();
		foreach(var value in m_Artifacts)
		{
			// When two artifacts share an Index, the first in file order is kept and later ones
			// are skipped. Artifacts with no Index attribute all share -1.
			if (m_ArtifactsDict.ContainsKey(value.Index))
				continue;
			m_ArtifactsDict.Add(value.Index, value);
		}
	}

	/// <summary>
	/// Populates the data table.
	/// </summary>
	public override void PopulateDataTable()
	{
		// The list is cleared first, so a reload replaces the old entries instead of appending to
		// them. If the asset is missing, the list stays empty.
		m_Artifacts.Clear();
		UnityEngine.Object obj = Resources.Load("Table/artifact");
		// The bool test on a UnityEngine.Object is false for null or destroyed objects.
		if (obj)
			LoadAsset(obj as TextAsset);
	}

	 
	private void LoadAsset(TextAsset xmlTextAsset)
	{
		XmlDocument xmlDoc = TGXmlReader.loadXml(xmlTextAsset);
		foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes)
		{
			// Only direct children named Artifact are read, and other elements are ignored.
			if (node.Name.Equals("Artifact"))
			{
				Artifact artifact = new Artifact();
				if (node.Attributes["Desc"] != null)
					artifact.Desc = node.Attributes["Desc"].Value;
				if (node.Attributes["Icon"] != null)
					artifact.Icon = node.Attributes["Icon"].Value;
				if (node.Attributes["Index"] != null)
				{
					// TryParse writes 0 when parsing fails, so an unparsable Index becomes 0, not
					// -1. The -1 assigned first is overwritten either way.
					artifact.Index = -1;
					int.TryParse(node.Attributes["Index"].Value == null ? "-1" : node.Attributes["Index"].Value, out artifact.Index);
				}
				if (node.Attributes["Name"] != null)
					artifact.Name = node.Attributes["Name"].Value;
				// Effect and Levelup children may appear in any order, and a repeated Effect keeps
				// the last one.
				foreach (XmlNode node1 in node.ChildNodes)
				{
					if (node1.Name.Equals("Effect"))
					{
						artifact.Effect = GetArtifactEffect(node1.InnerText);
					}else if (node1.Name.Equals("Levelup"))
					{
						Artifact.sLevelup levelup = new Artifact.sLevelup();
						foreach (XmlNode node2 in node1.ChildNodes)
						{
							if (node2.Name.Equals("EffectValue"))
							{
								levelup.EffectValue = 0f;
								// Invariant culture makes "1.5" parse the same under every device
								// locale. A failed parse leaves 0, since TryParse writes 0.
								float.TryParse(node2.InnerText == null ? "0" : node2.InnerText, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out levelup.EffectValue);
							}else if (node2.Name.Equals("Price"))
							{
								Artifact.sLevelup.sPrice price = new Artifact.sLevelup.sPrice();
								foreach (XmlNode node3 in node2.ChildNodes)
								{
									if (node3.Name.Equals("Type"))
									{
										price.Type = GetShopPriceType(node3.InnerText);
									}else if (node3.Name.Equals("Value"))
									{
										price.Value = 0f;
										float.TryParse(node3.InnerText == null ? "0" : node3.InnerText, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out price.Value);
									}
								}
								// A Levelup with several Price elements keeps only the last one.
								levelup.Price = price;

							}
						}
						artifact.Levelups.Add(levelup);
					}
				}
				m_Artifacts.Add(artifact);
			}
		}
	}

	/// <summary>
	/// The string is split on commas, and a missing or empty component after the first becomes 1,
	/// so "2," gives (2, 1). float.Parse uses the current culture and throws on text it cannot
	/// read.
	/// </summary>
	Vector2 GetVector2(string data)
	{
		string[] split = data.Split(',');
		Vector2 result = new Vector2(float.Parse(split[0]), (split.Length > 1 && !string.IsNullOrEmpty(split[1])) ? float.Parse(split[1]) : 1f);
		return result;
	}

	/// <summary>
	/// The same rule applies with three components, so "4,5" gives (4, 5, 1).
	/// </summary>
	Vector3 GetVector3(string data)
	{
		string[] split = data.Split(',');
		Vector3 result = new Vector3(float.Parse(split[0]), (split.Length > 1 && !string.IsNullOrEmpty(split[1])) ? float.Parse(split[1]) : 1f, (split.Length > 2 && !string.IsNullOrEmpty(split[2])) ? float.Parse(split[2]) : 1f);
		return result;
	}

	/// <summary>
	/// It applies with four components too, so "1" gives (1, 1, 1, 1).
	/// </summary>
	Vector4 GetVector4(string data)
	{
		string[] split = data.Split(',');
		Vector4 result = new Vector4(float.Parse(split[0]), (split.Length > 1 && !string.IsNullOrEmpty(split[1])) ? float.Parse(split[1]) : 1f, (split.Length > 2 && !string.IsNullOrEmpty(split[2])) ? float.Parse(split[2]) : 1f, (split.Length > 3 && !string.IsNullOrEmpty(split[3])) ? float.Parse(split[3]) : 1f);
		return result;
	}
}
