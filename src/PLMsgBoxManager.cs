/*
 * Holds a weakly referenced single instance. On Show, it clones the message box prefab loaded in
 * Awake under the PanelCenter child of the scene's UIRoot, resets its local position and scale,
 * and passes the arguments on to PLMsgBox.ShowMsg.
 */
using UnityEngine;

public class PLMsgBoxManager : MonoBehaviour 
{
	/// <summary>
	/// Instance is null until Awake stores this object, and Show needs Awake to have loaded
	/// MsgPrefab.
	/// </summary>
	protected static System.WeakReference s_Instance = new System.WeakReference(null);
	public static PLMsgBoxManager Instance 
	{
		get
		{
			return (PLMsgBoxManager)s_Instance.Target;
		}
	}

	GameObject MsgPrefab;
	// Use this for initialization
	void Awake () 
	{
		s_Instance.Target = this;

		MsgPrefab = Resources.Load("NewUI/Prefab/MsgBox") as GameObject;
	}

	public void Show( string InMsg, PLMsgBox.MsgBoxType InType, PLMsgBox.ButtonDelegate InYesDelegate = null, PLMsgBox.ButtonDelegate InNoDelegate = null )
	{
		GameObject uiRoot = FindObjectOfType<UIRoot>().gameObject;

		GameObject NewMsg = Instantiate(MsgPrefab) as GameObject;
		// Setting the parent keeps the world transform, so position and scale are reset afterwards
		// to put the box at the panel centre at unit scale.
		NewMsg.transform.parent = PLUtil.GetChild( uiRoot.transform, "PanelCenter" ).transform;
		NewMsg.transform.localPosition = Vector3.zero;
		NewMsg.transform.localScale = Vector3.one;

		NewMsg.GetComponent<PLMsgBox>().ShowMsg( InMsg, InType, InYesDelegate, InNoDelegate );
	}
}
