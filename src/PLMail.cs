/*
 * Holds the player's mail as received from the server. SetMail replaces the whole list from a JSON
 * array, converting each object into a Mail with typed fields and enums. RemoveMail takes a single
 * mail out of the local list by ID.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 서버에 올라온 메일을 만지는 중간자 매니저
/// </summary>
public class PLMail : MonoBehaviour
{
    public enum MailType
    {
        /// <summary>
        /// The mail_type integer from the server is cast straight to this enum, so Normal is 0 and
        /// Noti is 1.
        /// </summary>
        Normal,
        Noti,
    }

    public enum RewardType
    {
        /// <summary>
        /// reward_type is cast the same way, so None is 0, Cristal 1, Star 2 and Resource 3.
        /// </summary>
        None,
        Cristal,
        Star,
        Resource
    }

    public class Mail
    {
        public long ID;
        public long User;
        public string Title;
        public string Message;
        public bool IsAd;
        public MailType MailType;
        public RewardType RewardType;
        public double RewardValue;
    }

    public List<Mail> MailList = new List<Mail>();
    protected static System.WeakReference s_Instance = new System.WeakReference(null);

    void Awake()
    {
        s_Instance.Target = this;
    }

    /// <summary>
    /// 서버로부터 받은 메일을 메일 리스트로 리턴해줌
    /// </summary>
    /// <param name="InMails">서버로부터 받은 JSON</param>
    public void SetMail(string InMails)
    {
        // The list is cleared first, so each call replaces the mail instead of adding to it.
        MailList.Clear();
        LitJson.JsonData MailDatas = LitJson.JsonMapper.ToObject(InMails);
        for (int i = 0; i < MailDatas.Count; i++)
        {
            Mail NewMail = new Mail();
            NewMail.ID = (long)MailDatas[i]["id"];
            NewMail.User = (long)MailDatas[i]["uid"];
            NewMail.Title = (string)MailDatas[i]["title"];
            NewMail.Message = (string)MailDatas[i]["message"];
            // The server sends isad as an integer, and only 1 counts as an ad.
            NewMail.IsAd = (((int)MailDatas[i]["isad"]) == 1);
            NewMail.MailType = (MailType)((int)MailDatas[i]["mail_type"]);
            NewMail.RewardType = (RewardType)((int)MailDatas[i]["reward_type"]);
            // Parsed from text so that the value reads the same whether the JSON holds an integer
            // or a floating-point number.
            NewMail.RewardValue = double.Parse(MailDatas[i]["reward_value"].ToString());
            MailList.Add(NewMail);
        }
    }

    /// <summary>
    /// 리스트로부터 메일만 지우고 서버로부터 지워달라는 요청은 주기 전에 먼저 호출
    /// </summary>
    public void RemoveMail(long InMailID)
    {
        for (int i = 0; i < MailList.Count; i++)
        {
            if (MailList[i].ID == InMailID)
            {
                // Only the first mail with the ID is removed, and an unknown ID leaves the list
                // unchanged.
                MailList.RemoveAt(i);
                return;
            }
        }
    }

    static public PLMail Instance
    {
        get { return (PLMail)s_Instance.Target; }
    }
}
