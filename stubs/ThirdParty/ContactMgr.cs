// Stand-in for the device contacts plugin (ContactMgr): there are no contacts to read.
using UnityEngine;

public class ContactMgr
{
	private static ContactMgr instance;

	public static ContactMgr Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new ContactMgr();
			}
			return instance;
		}
	}

	public void InitContacts()
	{
		Debug.Log("ContactMgr.InitContacts");
	}
}
