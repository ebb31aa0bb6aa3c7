/*
 * Repeatedly adds automatic resource gain to the planet, raised by the artifact and shop time
 * bonuses and never below 1. The gain effect and sound play only on the main scene.
 */
using UnityEngine;
using System.Collections;

public class PLAutoTouching : MonoBehaviour {
	
	void Start()
    {
        StartCoroutine("AutoStart");		
	}
	
	IEnumerator AutoStart()
    {
        while (true)
        {
            double GainRes = PLData.Instance.AutoTouch + (PLData.Instance.AutoTouch * PLArtifact.Instance.GetTimeBonus()) + (PLData.Instance.AutoTouch * PLMagicShop.Instance.GetTimeBonus());
            if (GainRes < 1.0d)
                GainRes = 1.0d;
            PLData.Instance.PlanetRes += GainRes;
            if (PLSceneManager.Instance.CurrentScene == PLSceneManager.PLScene.Main)
            {
                PLMainUI.Instance.CreateGainEffect(GainRes);
                PLAudioManager.Instance.PlayAudioClip("Cube_Sec");
            }
            // The interval shrinks as the speed bonus grows, so a bonus of 1 gives 0.5 seconds.
            yield return new WaitForSeconds(1.0f / (1 + PLMagicShop.Instance.GetSpeedBonus()));
        }
	}
}
