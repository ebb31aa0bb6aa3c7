/*
 * Builds a one- or two-button message box from a prefab instance. Awake wires the two button
 * children to OnOK and OnNo. ShowMsg stores the callbacks, lays out the buttons and sets the text.
 * A press destroys the box and then runs the matching callback. Certain error keys passed as the
 * message also set flags that make the OK press close the app.
 */
using UnityEngine;
using System.Collections;

public class PLMsgBox : MonoBehaviour {

	public delegate void ButtonDelegate();
	public enum MsgBoxType
	{
		OK,
		OKCancel
	}
	// Use this for initialization
	void Awake () {
		// The EventDelegate names its handler by string, so renaming OnOK or OnNo breaks this
		// wiring without a compile error.
		PLUtil.GetChild( this.transform, "Yes_Window" ).GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnOK"));
		PLUtil.GetChild( this.transform, "No_Window" ).GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnNo"));
	}

	ButtonDelegate YesDelegate;
	ButtonDelegate NoDelegate;

	bool InvalidVersion = false;
	bool ConnectFail = false;

	IEnumerator TerminateApp()
	{
		yield return new WaitForSeconds(5);
		Application.Quit();	
	}

	public void ShowMsg( string InMsg, MsgBoxType InType, PLMsgBox.ButtonDelegate InYesDelegate = null, PLMsgBox.ButtonDelegate InNoDelegate = null )
	{
		// These three server error keys also mark the auth key as failed; a hack check error
		// closes the app after five seconds whatever the player presses: the manager runs the
		// timer, as a press destroys this box.
		if( InMsg == "ERR_CANT_CONNECT_SERVER" )
		{
			TGWWW.Instance.AuthKeyFailed = true;
			ConnectFail = true;
		}
		if( InMsg == "ERR_INVALID_VERSION" )
		{
			TGWWW.Instance.AuthKeyFailed = true;
			InvalidVersion = true;
		}

		if( InMsg == "ERR_CHECK_HACK" )
		{
			TGWWW.Instance.AuthKeyFailed = true;
			PLMsgBoxManager.Instance.StartCoroutine( TerminateApp() );

		}

		YesDelegate = InYesDelegate;
		NoDelegate = InNoDelegate;

		// With OK, the cancel button is hidden and the yes button is centred at x 0. With
		// OKCancel, both buttons show and the yes button moves left to x -170.
		if( InType == MsgBoxType.OK )
		{
			PLUtil.GetChild( this.transform, "No_Window" ).SetActive( false );
			PLUtil.GetChild( this.transform, "Yes_Window" ).transform.localPosition 
				= new Vector3( 0.0f, -190.0f, 0.0f );
		}
		else if( InType == MsgBoxType.OKCancel )
		{
			PLUtil.GetChild( this.transform, "No_Window" ).SetActive( true );
			PLUtil.GetChild( this.transform, "Yes_Window" ).transform.localPosition 
				= new Vector3( -170.0f, -190.0f, 0.0f );
		}

		PLUtil.GetChild( this.transform, "Question_Text" ).GetComponent<UILabel>().text = InMsg;
	}

	void OnOK()
	{
		// Destroy takes effect at the end of the frame, so the callback and quit checks below
		// still run on this instance.
		Destroy( this.gameObject );
		if( YesDelegate != null )
		{
			YesDelegate();
		}
		// ConnectFail and InvalidVersion are set only by ShowMsg from the error keys. On an
		// invalid version, a fixed URL is opened before quitting.
		if( ConnectFail )
		{
			Application.Quit();
		}
		if( InvalidVersion )
		{
			Application.OpenURL("market://details?id=com.drasazo.clashplanet");
			Application.Quit();
		}
	}

	void OnNo()
	{
		Destroy( this.gameObject );
		if( NoDelegate != null )
		{
			NoDelegate();
		}
	}
}
