/*
 * Holds a weakly referenced single instance. On Show, it clones the reward window prefab loaded in
 * Awake under the UIRoot's PanelCenter, centres it at unit scale, fills it through
 * PLReward.ShowMsg and plays its Animator.
 */
using UnityEngine;

public class PLRewardManager : MonoBehaviour 
{
	protected static System.WeakReference s_Instance = new System.WeakReference(null);
	public static PLRewardManager Instance 
	{
		get
		{
			return (PLRewardManager)s_Instance.Target;
		}
	}

	GameObject MsgPrefab;

	void Awake () 
	{
		s_Instance.Target = this;

		MsgPrefab = Resources.Load("NewUI/Prefab/Reward_Window") as GameObject;
	}

	/// <summary>
	/// Awake must have run first, or MsgPrefab is null when cloned.
	/// </summary>
	public void Show( int InCristal, int InStar, double InResource )
	{
		GameObject uiRoot = FindObjectOfType<UIRoot>().gameObject;
		
		GameObject NewMsg = Instantiate(MsgPrefab) as GameObject;
		NewMsg.transform.parent = PLUtil.GetChild( uiRoot.transform, "PanelCenter" ).transform;
		NewMsg.transform.localPosition = Vector3.zero;
		NewMsg.transform.localScale = Vector3.one;

		NewMsg.GetComponent<PLReward>().ShowMsg( InCristal, InStar, InResource);

		NewMsg.GetComponent<Animator>().Play( 0 );
	}


}
