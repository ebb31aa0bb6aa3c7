/*
 * Builds the form bodies of the client's server requests. Each packet subclass names its path
 * through a base constructor and then adds its own fields after authkey and sid, so every form
 * starts with those two. The one-argument base constructor reads the key and sid from
 * PLData.Instance at the moment the packet is built.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A request to the game server: the path after the server address and the form fields. The saved
/// auth key and sid go with every packet.
/// </summary>
public class TGPacket
{
	public string Path;
	public WWWForm Form = new WWWForm();

	public TGPacket(string InPath) : this(InPath, PLData.Instance.AuthKey, PLData.Instance.SID)
	{
	}

	public TGPacket(string InPath, string InAuthKey, string InSID)
	{
		Path = InPath;
		Form.AddField("authkey", InAuthKey);
		Form.AddField("sid", InSID);
	}
}

public class TGPacketCheckUser : TGPacket
{
	public TGPacketCheckUser(PLLoginUI.LoginType InType, string InID) : base("checkuser")
	{
		// The login type is sent as the enum's integer value, not its name.
		Form.AddField("type", ((int)InType).ToString());
		Form.AddField("id", InID);
	}
}

public class TGPacketCreate : TGPacket
{
	public TGPacketCreate(PLLoginUI.LoginType InType, string InID, string InName) : base("create")
	{
		Form.AddField("type", ((int)InType).ToString());
		Form.AddField("id", InID);
		Form.AddField("name", InName);
	}
}

public class TGPacketLogin : TGPacket
{
	/// <summary>
	/// Login passes its key and sid explicitly, so it can use values other than the ones PLData
	/// holds.
	/// </summary>
	public TGPacketLogin(string InAuthKey, string InSID) : base("login", InAuthKey, InSID)
	{
	}
}

public class TGPacketSaveUser : TGPacket
{
	public TGPacketSaveUser(long InLevel, double InResource, List<int> InBuildingLevels) : base("saveuser")
	{
		Form.AddField("level", InLevel.ToString());
		// Round-trip format with the invariant culture keeps every digit of the double and always
		// uses a dot, e.g. 1234.5 is sent as 1234.5 whatever the device locale.
		Form.AddField("resource", InResource.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
		// Levels are joined with commas, e.g. [3, 0, 1] becomes 3,0,1; an empty list sends an
		// empty string.
		Form.AddField("buildings", string.Join(",", InBuildingLevels));
	}
}

public class TGPacketSearchTarget : TGPacket
{
	public TGPacketSearchTarget() : base("searchtarget")
	{
	}
}

public class TGPacketResearchTarget : TGPacket
{
	public TGPacketResearchTarget() : base("researchtarget")
	{
	}
}

public class TGPacketStartBattle : TGPacket
{
	public TGPacketStartBattle(bool InIsAuto) : base("startbattle")
	{
		Form.AddField("auto", InIsAuto ? "1" : "0");
	}
}

public class TGPacketEndBattle : TGPacket
{
	public TGPacketEndBattle(long InTargetID, bool InIsWin) : base("endbattle")
	{
		Form.AddField("target", InTargetID.ToString());
		Form.AddField("win", InIsWin ? "1" : "0");
	}
}

public class TGPacketGetWeeklyReward : TGPacket
{
	public TGPacketGetWeeklyReward() : base("getweeklyreward")
	{
	}
}

public class TGPacketBuyItem : TGPacket
{
	public TGPacketBuyItem(int InIndex, bool InHasReceipt, string InReceipt) : base("buyitem")
	{
		Form.AddField("index", InIndex.ToString());
		Form.AddField("hasreceipt", InHasReceipt ? "1" : "0");
		Form.AddField("receipt", InReceipt);
	}
}
