/*
 * Keeps two in-memory lists of MailItem, mails and notices, which MailManager rebuilds every ten
 * seconds and the mail UI reads. Each RequestData call clears both lists and refills them with ten
 * items each. Mails are unread and carry resource counts; notices are marked read and carry none.
 * UI_MailButtonTip polls the unread counts every frame, and UI_MailItem reports a claim through
 * RequestReadMark, which only logs the id.
 */
using UnityEngine;
using System.Collections.Generic;

public class MailItem
{
	public bool bRead = false;
	public int id = 0;
	public long Time = 0;
	public string Title = string.Empty;
	public string Text = string.Empty;
	public string Link = string.Empty;
	public int DiamondCount = 0;
	public int CrystalCount = 0;
	public int TitaniumCount = 0;
	public int IronCount = 0;
	public int UraniumCount = 0;
}

public class MailManager : LevelSingleton<MailManager>
{
	bool mbRequestDataing = false;
	List<MailItem> mMails = new List<MailItem>();
	List<MailItem> mNotices = new List<MailItem>();
	
	void Start () 
	{
		// Calls RequestData by name at once and then every 10 seconds, so renaming the method
		// silently stops the refresh.
		InvokeRepeating("RequestData", 0, 10.0f);
	}
	
	public void RequestData()
	{
		if(mbRequestDataing)
		{
			return;
		}
		
		mbRequestDataing = true;
		
		// GetMails and GetNotices hand out these same list objects, so anyone holding them sees
		// them emptied and refilled on each refresh.
		mMails.Clear();
		for(int i=0; i<10; ++i)
		{
			MailItem mailItem = new MailItem();
			mailItem.bRead = false;
			mailItem.id = 0;
			mailItem.Time = 0;
			mailItem.Title = "Title";
			mailItem.Text = "Mail";
			mailItem.Link = "[url=http://www.baidu.com/]www.baidu.com[/u][/url]";
			mailItem.DiamondCount = 100;
			mailItem.CrystalCount = 200;
			mailItem.TitaniumCount = 300;
			mailItem.IronCount = 400;
			mailItem.UraniumCount = 500;
			mMails.Add(mailItem);
		}

		mNotices.Clear();
		for(int i=0; i<10; ++i)
		{
			MailItem mailItem = new MailItem();
			mailItem.bRead = true;
			mailItem.id = 0;
			mailItem.Time = 0;
			mailItem.Title = "Title";
			mailItem.Text = "Notice";
			mailItem.Link = string.Empty;
			mailItem.DiamondCount = 0;
			mailItem.CrystalCount = 0;
			mailItem.TitaniumCount = 0;
			mailItem.IronCount = 0;
			mailItem.UraniumCount = 0;
			mNotices.Add(mailItem);
		}
		
		mbRequestDataing = false;
	}
	
	public void RequestReadMark(int id)
	{
		UniLog.Log("MarkRead = " + id);
	}
	
	public int GetNewMailCount()
	{
		int count = 0;
		for(int i=0; i<mMails.Count; ++i)
		{
			if(mMails[i].bRead == false)
			{
				count++;
			}
		}
		return count;
	}
	
	public int GetNewNoticeCount()
	{
		int count = 0;
		for(int i=0; i<mNotices.Count; ++i)
		{
			if(mNotices[i].bRead == false)
			{
				count++;
			}
		}
		return count;
	}
	
	public List<MailItem> GetMails()
	{
		return mMails;
	}
	
	public List<MailItem> GetNotices()
	{
		return mNotices;
	}
}
