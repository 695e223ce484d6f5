/*
 * Item that shows a bottle message when used. The message ID is drawn once and then kept, also
 * through save and load, so a bottle always shows the same message. Using it records the ID as
 * collected, grants any linked build plan and opens the notes screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class BottleMsgItem : Item {

	GUIControls guiC;

	int messageID = -1;
	

	void Awake ()
	{
		Init();

		guiC = FindObjectOfType<GUIControls>();
	}

	public override void Use (GameObject user)
	{
		// -1 means no message has been assigned yet.
		if (messageID == -1) 
		{
			messageID = BottleMessageController.GetRef().GetNextMessage();
		}

		Debug.Log("Fetched message id: " + messageID);
		
		//add message id to collected ones!
		List<int> msgIDs = GameController.GetRef().GetGameState().collectedMsgIDs;
		if (!msgIDs.Contains(messageID))
		{
			msgIDs.Add(messageID);
		}
		
		//add build plan to user!
		int planID = BottleMessageController.GetRef().GetPlan(messageID);
		// A plan ID of -1 means the message has no plan.
		if (planID != -1)
		{
			user.GetComponent<PlayerBuildControls>().AddPlan(planID, true);
		}

		guiC.ShowMenu();
		guiC.ShowNotesScreen(messageID);
	}

	public int GetMessageID()
	{
		return messageID;
	}

	public override Dictionary<string, object> GetSaveableProps()
	{
		Dictionary<string, object> props = base.GetSaveableProps();
		
		props.Add("msgid", GetMessageID());

		return props;
	}
	
	public override void SetSavedProps(Dictionary<string, object> props)
	{
		base.SetSavedProps(props);

		messageID = (int)props["msgid"];
	}
}
