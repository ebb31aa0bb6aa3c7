/*
 * Wires a child button's click to a weekly-reward HTTP request and shows a success or failure
 * message box when the response arrives; the latest awakened instance is reachable through a weak
 * static reference.
 */
using UnityEngine;
using LitJson;
using System;

public class PLAdminUI : MonoBehaviour
{
	protected static WeakReference s_Instance = new WeakReference(null);

	void Awake()
	{
        s_Instance.Target = this;

		UIButton btnGetWeeklyReward = PLUtil.GetChild(transform, "LabelGetWeeklyReward").GetComponent<UIButton>();
		// The handler is bound by method name, so renaming GetWeeklyReward breaks this click
		// binding.
		btnGetWeeklyReward.onClick.Add(new EventDelegate(this, "GetWeeklyReward"));
	}

	void Start()
	{
	}

	void OnResponseGetReward(bool Success, JsonData Recv)
	{
		if (Success)
			PLMsgBoxManager.Instance.Show("보상 받기 완료", PLMsgBox.MsgBoxType.OK, null);
		else
			PLMsgBoxManager.Instance.Show("보상 받기 실패", PLMsgBox.MsgBoxType.OK, null);
	}

	public void GetWeeklyReward()
	{
		TGWWW.Instance.RequestHttp(new TGPacketGetWeeklyReward(), OnResponseGetReward, true);
	}

	public static PLAdminUI Instance
	{
		get { return (PLAdminUI)s_Instance.Target; }
	}
}
