/*
 * Fills a reward popup with one gain. The first positive amount among crystals, stars and resource
 * picks the sprite and the "+" text. Crystals and stars are shown with group separators and the
 * resource in GetABCString form.
 */
using UnityEngine;

public class PLReward : MonoBehaviour {

	UISprite SpriteGain;
	UILabel LabelGain;

	// Use this for initialization
	void Awake () {

		SpriteGain = PLUtil.GetChild( this.transform, "Cristal" ).GetComponent<UISprite>();
		LabelGain = PLUtil.GetChild( this.transform, "Cristal_Text" ).GetComponent<UILabel>();
	}

	public void ShowMsg( int InCristal, int InStar, double InResource)
	{
	

		// When all three amounts are zero or less, the sprite and label keep the prefab's values.
		if( InCristal > 0 )
		{
			SpriteGain.spriteName = "Planet_Item_Cristal";
			LabelGain.text = "+"+InCristal.ToString("n0");
		}
		else if( InStar > 0 )
		{
			SpriteGain.spriteName = "Planet_Item_Star";
			LabelGain.text = "+"+InStar.ToString("n0");
		}
		else if( InResource > 0 )
		{
			SpriteGain.spriteName = "Planet_Icon_Cube";
			LabelGain.text = "+"+PLUtil.GetABCString( InResource );
		}


	}

}
